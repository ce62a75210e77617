/*
 * Holds a humidity calibration view model in a Data dependency property, so the value takes part
 * in WPF binding, and loads the control's markup on construction.
 */
using Sensor_Service_Software.FA5xx.ViewModel;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Data;
using DevExpress.Xpf.Grid;

namespace Sensor_Service_Software.FA5xx.UserControls
{
    /// <summary>
    /// User control that shows the humidity calibration view model.
    /// </summary>
    public partial class FaHumidityCalibrationUC : UserControl
    {
        /// <summary>
        /// Identifies the Data dependency property, which holds the humidity calibration view model.
        /// </summary>
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(FaHumidityCalibrationVM), typeof(FaHumidityCalibrationUC));

        /// <summary>
        /// Gets or sets the FaHumidityCalibrationVM data.
        /// </summary>
        public FaHumidityCalibrationVM Data
        {
            // Returns null until Data is set, because the property was registered without metadata
            // and so has a null default; code that reads it early must handle that.
            get { return (FaHumidityCalibrationVM)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        /// <summary>
        /// Constructor of the <see cref="FaHumidityCalibrationUC"/> class.
        /// </summary>
        public FaHumidityCalibrationUC()
        {
            // Initialize the user control
            InitializeComponent();
        }
    }
}
