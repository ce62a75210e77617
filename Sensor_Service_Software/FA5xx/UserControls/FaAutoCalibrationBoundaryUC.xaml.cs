/*
 * Keeps an autocalibration boundary view model in a Data dependency property, so the value takes
 * part in WPF binding and change notification, and loads the control's markup when constructed.
 */
using System.Windows;
using System.Windows.Controls;
using Sensor_Service_Software.FA5xx.ViewModel;

namespace Sensor_Service_Software.FA5xx.UserControls
{
    /// <summary>
    /// User control that shows the autocalibration boundary view model.
    /// </summary>
    public partial class FaAutoCalibrationBoundaryUC : UserControl
    {
        /// <summary>
        /// Identifies the Data dependency property, which holds the autocalibration boundary view model.
        /// </summary>
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(FaAutoCalibrationBoundaryVM), typeof(FaAutoCalibrationBoundaryUC));

        /// <summary>
        /// Gets or sets the autocalibration boundary view model.
        /// </summary>
        public FaAutoCalibrationBoundaryVM Data
        {
            // The property type given to Register makes SetValue reject values of any other type,
            // so this cast only ever sees null or the view model.
            get { return (FaAutoCalibrationBoundaryVM)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        /// <summary>
        /// Constructor of the <see cref="FaAutoCalibrationBoundaryUC"/> class. Initializes the user control.
        /// </summary>
        public FaAutoCalibrationBoundaryUC()
        {
            // Creates the elements declared in the markup, so it must run before any of them is
            // used.
            InitializeComponent();
        }
    }
}
