/*
 * Wraps a one-point calibration settings view model in a Data dependency property, so a parent
 * view can set or bind it, and builds the control from its markup when constructed.
 */
using System.Windows;
using System.Windows.Controls;
using Sensor_Service_Software.FA5xx.ViewModel;

namespace Sensor_Service_Software.FA5xx.UserControls
{
    /// <summary>
    /// User control that shows the one-point calibration settings view model.
    /// </summary>
    public partial class FaOnePointCalibrationSettingsUC : UserControl
    {
        /// <summary>
        /// Identifies the Data dependency property of the <see cref="FaOnePointCalibrationSettingsUC"/> control.
        /// </summary>
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(FaOnePointCalibrationSettingsVM), typeof(FaOnePointCalibrationSettingsUC));

        /// <summary>
        /// Gets or sets the data of the <see cref="FaOnePointCalibrationSettingsUC"/> control.
        /// </summary>
        public FaOnePointCalibrationSettingsVM Data
        {
            get { return (FaOnePointCalibrationSettingsVM)GetValue(DataProperty); }
            // Bindings and XAML set the value through SetValue and skip this wrapper, so checks or
            // side effects belong in property metadata, not here.
            set { SetValue(DataProperty, value); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FaOnePointCalibrationSettingsUC"/> class.
        /// </summary>
        public FaOnePointCalibrationSettingsUC()
        {
            // Loads the markup; the elements it declares exist only after this returns.
            InitializeComponent();
        }
    }
}
