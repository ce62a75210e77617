/*
 * Hosts the calibration data grid and hands its view model in through the Data dependency
 * property, so a parent view can bind the calibration view model onto this control.
 */
namespace Sensor_Service_Software.FO5xx.UserControls
{
    using System.Windows.Controls;

    /// <summary>
    ///     Interaction logic for FoCalibrationUC.xaml
    /// </summary>
    public partial class FoCalibrationUC : UserControl
    {
        /// <summary>
        /// Registered as "Data" with a null default, so the control has no view model until a
        /// binding or setter supplies one.
        /// </summary>
        public static readonly System.Windows.DependencyProperty DataProperty = System.Windows.DependencyProperty.Register("Data", typeof(Sensor_Service_Software.OI5xx.ViewModel.FoCalibrationVM), typeof(FoCalibrationUC), new System.Windows.PropertyMetadata(null));
        public FoCalibrationUC()
        {
            InitializeComponent();
        }
        public Sensor_Service_Software.OI5xx.ViewModel.FoCalibrationVM Data
        {
            // Reads the value stored in the dependency property system and casts it to the type
            // the property was registered with.
            get { return (Sensor_Service_Software.OI5xx.ViewModel.FoCalibrationVM)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }
        /// <summary>
        /// The grid's summary: how many calibration points the table holds, of the most the sensor keeps.
        /// </summary>
        private void GridControl_CustomSummary(object sender, DevExpress.Data.CustomSummaryEventArgs e)
        {
            e.TotalValue = Data == null ? null : e.Rows.Count + " / " + Data.CalibrationCntMax;
        }
    }
}
