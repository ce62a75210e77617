using ModbusLib;
using System.Windows.Controls;

namespace Sensor_Service_Software.DeviceSpecific.UserControls
{
    // Device specific settings user control for OC sensors.
    public partial class OcSettingsUC : UserControl
    {
        public OcSettingsUC(CsModbus modbus)
        {
            InitializeComponent();
            DataContext = new ViewModel.OcSettingsVM(modbus);
        }
    }
}
