/*
 * Hosts the one-point calibration panel and takes its view model through a bindable Data
 * dependency property, which a parent view sets or binds.
 */
using Sensor_Service_Software.FA5xx.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Sensor_Service_Software.FA5xx.UserControls
{
    /// <summary>
    /// Interaction logic for FaOnePointCalibrationUC.xaml
    /// </summary>
    public partial class FaOnePointCalibrationUC : UserControl
    {
        public FaOnePointCalibrationUC()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Registered with no metadata, so Data defaults to null and no callback runs when its
        /// value changes.
        /// </summary>
        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(FaOnePointCalibrationVM), typeof(FaOnePointCalibrationUC));

        public FaOnePointCalibrationVM Data
        {
            set { SetValue(DataProperty, value); }
            get { return (FaOnePointCalibrationVM)GetValue(DataProperty); }
        }
    }
}
