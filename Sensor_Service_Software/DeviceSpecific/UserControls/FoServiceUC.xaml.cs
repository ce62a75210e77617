using ModbusLib;
using System.Windows.Controls;

namespace Sensor_Service_Software.DeviceSpecific.UserControls
{
    // Device specific service user control for FO sensors.
    public partial class FoServiceUC : UserControl
    {
        public FoServiceUC(CsModbus modbus)
        {
            InitializeComponent();
            DataContext = new ViewModel.FoServiceVM(modbus);
        }
    }
}
