using ModbusLib;
using System.Windows.Controls;

namespace Sensor_Service_Software.DeviceSpecific.UserControls
{
    // Device specific settings user control for FO sensors.
    public partial class FoSettingsUC : UserControl
    {
        public FoSettingsUC(CsModbus modbus)
        {
            InitializeComponent();
            DataContext = new ViewModel.FoSettingsVM(modbus);
        }
    }
}
