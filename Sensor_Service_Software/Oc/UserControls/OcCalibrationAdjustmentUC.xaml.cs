/*
 * Hosts the adjustment panel, whose layout comes from the paired markup loaded in the constructor,
 * and holds its view model in a bindable Data property that a host can bind or assign.
 */
namespace Sensor_Service_Software.Oc.UserControls
{
    using SensorData;
    using System.Windows;
    using System.Windows.Controls;
    using System.Diagnostics.CodeAnalysis;
    using Sensor_Service_Software.Oc.ViewModel;

    /// <summary>
    /// Interaktionslogik für OcCalibrationAdjustmentUC.xaml
    /// </summary>
    public partial class OcCalibrationAdjustmentUC : UserControl
    {
        /// <summary>
        /// Registered without metadata, so Data defaults to null and no callback runs when the
        /// value changes.
        /// </summary>
        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data",
                typeof(OcCalibrationAdjustmentVM),
                typeof(OcCalibrationAdjustmentUC));

        public OcCalibrationAdjustmentUC()
        {
            InitializeComponent();
        }

        public OcCalibrationAdjustmentVM Data
        {
            get => (OcCalibrationAdjustmentVM)GetValue(DataProperty);
            set => SetValue(DataProperty, value);
        }
    }
}
