/*
 * Holds an analog output calibration view model in a Data dependency property and loads the
 * control's markup in the constructor; the property is registered without metadata, so it has no
 * change callback and its default is null.
 */
using System.Windows;
using System.Windows.Controls;
using Sensor_Service_Software.FA5xx.ViewModel;

namespace Sensor_Service_Software.FA5xx.UserControls
{
    /// <summary>
    /// User control that shows the analog output calibration view model.
    /// </summary>
    public partial class FaAnalogOutputCalibrationUC : UserControl
    {
        /// <summary>
        /// Identifies the Data dependency property, which holds the analog output calibration view model.
        /// </summary>
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(FaAnalogOutputCalibrationVM), typeof(FaAnalogOutputCalibrationUC));

        /// <summary>
        /// Gets or sets the analog output calibration view model.
        /// </summary>
        public FaAnalogOutputCalibrationVM Data
        {
            get { return (FaAnalogOutputCalibrationVM)GetValue(DataProperty); }
            // WPF bindings and XAML assignments call SetValue directly and skip this wrapper, so
            // any logic added here would not run for them; checks or reactions to a new value
            // belong in property metadata.
            set { SetValue(DataProperty, value); }
        }

        /// <summary>
        /// Constructor of the <see cref="FaAnalogOutputCalibrationUC"/> class.
        /// </summary>
        public FaAnalogOutputCalibrationUC()
        {
            // Initialize the user control
            InitializeComponent();
        }
    }
}
