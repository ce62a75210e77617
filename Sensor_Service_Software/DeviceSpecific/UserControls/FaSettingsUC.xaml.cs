using ModbusLib;
using System.Windows.Controls;

namespace Sensor_Service_Software.DeviceSpecific.UserControls
{
    // Device specific settings user control for FA sensors.
    public partial class FaSettingsUC : UserControl
    {
        public FaSettingsUC(CsModbus modbus)
        {
            InitializeComponent();
            DataContext = new ViewModel.FaSettingsVM(modbus);
        }
    }
}
