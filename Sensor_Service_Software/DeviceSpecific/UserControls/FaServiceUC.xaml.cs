/*
 * Creates the FA service panel: loads its XAML layout, then binds it to a new FaServiceVM built
 * from the given Modbus connection and selected theme.
 */
using ModbusLib;
using DevExpress.Xpf.Core;
using System.Windows.Controls;

namespace Sensor_Service_Software.DeviceSpecific.UserControls
{
    // Device specific service user control for FA sensors.
    public partial class FaServiceUC : UserControl
    {
        public FaServiceUC(CsModbus modbus, Theme selectedTheme)
        {
            InitializeComponent();
            DataContext = new ViewModel.FaServiceVM(modbus, selectedTheme);
        }
    }
}
