/*
 * Hosts the calibration panel and holds its view model in the Data dependency property, which the
 * host window binds or sets.
 */
namespace Sensor_Service_Software.Oc.UserControls
{
    using SensorData;
    using System.Windows;
    using System.Windows.Controls;
    using System.Diagnostics.CodeAnalysis;
    using Sensor_Service_Software.Oc.ViewModel;

    /// <summary>
    /// Interaktionslogik für OcCalibrationUC.xaml
    /// </summary>
    public partial class OcCalibrationUC : UserControl
    {
        /// <summary>
        /// The registered name "Data" must match the wrapper property for XAML and bindings to
        /// resolve it, and each control instance keeps its own value.
        /// </summary>
        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data",
                typeof(OcCalibrationVM),
                typeof(OcCalibrationUC));

        public OcCalibrationUC()
        {
            InitializeComponent();
        }

        public OcCalibrationVM Data
        {
            get => (OcCalibrationVM)GetValue(DataProperty);
            set => SetValue(DataProperty, value);
        }
    }
}
