using ModbusLib;
using System.Windows.Controls;

namespace Sensor_Service_Software.DeviceSpecific.UserControls
{
    // Device specific settings user control for KM sensors.
    public partial class KmSettingsUC : UserControl
    {
        public KmSettingsUC(CsModbus modbus, uint codeSignature)
        {
            InitializeComponent();

            DataContext = new ViewModel.KmSettingsVM(modbus, codeSignature);
        }
    }
}
