/*
 * Exposes an ambient temperature view model through a Data dependency property, so a parent can
 * assign or bind it, and builds the control's visual tree from its markup in the constructor.
 */
using Sensor_Service_Software.FA5xx.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Sensor_Service_Software.FA5xx.UserControls
{
    /// <summary>
    /// User control that shows the ambient temperature view model.
    /// </summary>
    public partial class FaAmbientTemperatureUC : UserControl
    {
        /// <summary>
        /// Identifies the Data dependency property.
        /// </summary>
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(FaAmbientTemperatureVM), typeof(FaAmbientTemperatureUC));

        /// <summary>
        /// Gets or sets the ambient temperature view model.
        /// </summary>
        public FaAmbientTemperatureVM Data
        {
            // Casts the stored value to the view model type; the property was registered without
            // metadata, so its default is null and Data reads null until a value is set.
            get { return (FaAmbientTemperatureVM)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        /// <summary>
        /// Initializes the user control and its components.
        /// </summary>
        public FaAmbientTemperatureUC()
        {
            InitializeComponent();
        }
    }
}
