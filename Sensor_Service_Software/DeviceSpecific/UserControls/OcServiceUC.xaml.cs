using ModbusLib;
using System.Windows.Controls;

namespace Sensor_Service_Software.DeviceSpecific.UserControls
{
    // Device specific service user control for OC sensors.
    public partial class OcServiceUC : UserControl
    {
        public OcServiceUC(CsModbus modbus)
        {
            InitializeComponent();
            DataContext = new ViewModel.OcServiceVM(modbus);
        }
    }
}
