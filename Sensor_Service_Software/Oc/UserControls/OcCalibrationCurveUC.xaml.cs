/*
 * Hosts the calibration curve panel: the constructor builds the tree defined in markup, and the
 * Data dependency property carries the curve view model supplied from outside.
 */
namespace Sensor_Service_Software.Oc.UserControls
{
    using SensorData;
    using System.Windows;
    using System.Windows.Controls;
    using System.Diagnostics.CodeAnalysis;
    using Sensor_Service_Software.Oc.ViewModel;

    /// <summary>
    /// Interaktionslogik für OcCalibrationCurveUC.xaml
    /// </summary>
    public partial class OcCalibrationCurveUC : UserControl
    {
        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data",
                typeof(OcCalibrationCurveVM),
                typeof(OcCalibrationCurveUC));

        public OcCalibrationCurveUC()
        {
            InitializeComponent();
        }

        public OcCalibrationCurveVM Data
        {
            get => (OcCalibrationCurveVM)GetValue(DataProperty);
            // XAML and bindings write through SetValue directly and skip this wrapper, so logic
            // added here would not always run.
            set => SetValue(DataProperty, value);
        }
    }
}
