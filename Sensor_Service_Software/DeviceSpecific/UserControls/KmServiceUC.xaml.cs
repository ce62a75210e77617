/*
 * Creates the KM service panel and binds it to a new KmServiceVM; the code signature passed in
 * decides which service sections that view model fills.
 */
using ModbusLib;
using DevExpress.Xpf.Core;
using System.Windows.Controls;

namespace Sensor_Service_Software.DeviceSpecific.UserControls
{
    // Device specific service user control for KM sensors.
    public partial class KmServiceUC : UserControl
    {
        public KmServiceUC(CsModbus modbus, uint codeSignature, Theme selectedTheme)
        {
            InitializeComponent();
            DataContext = new ViewModel.KmServiceVM(modbus, codeSignature, selectedTheme);
        }
    }
}
