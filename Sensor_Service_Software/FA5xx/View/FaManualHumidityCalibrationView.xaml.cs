/*
 * Hosts the manual humidity calibration window. It applies the chosen theme and binds a view model
 * built from the sensor and calibration point. It closes when the Close button is clicked or when
 * a "CalibrationClose" message arrives on the application messenger.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Sensor_Service_Software.FA5xx.ViewModel;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Core;
using Sensor_Service_Software.FA5xx.Model;
using FaModbusLib;

namespace Sensor_Service_Software.Fa5xx.View
{
    /// <summary>
    /// Interaktionslogik für FaManualHumidityCalibrationView.xaml
    /// </summary>
    public partial class FaManualHumidityCalibrationView : DevExpress.Xpf.Core.ThemedWindow
    {
        public FaManualHumidityCalibrationView(FaModbus sensor, SensorCalibrationPoint calibrationPoint, Theme selectedTheme)
        {
            InitializeComponent();
            ThemeManager.SetTheme(this, selectedTheme);
            this.DataContext = new FaManualHumidityCalibrationVM(sensor, calibrationPoint);
            // The window subscribes to "CalibrationClose", so any code that sends that message
            // closes this window through CloseView.
            App.Messenger.Register("CalibrationClose", new Action(CloseView));
        }
        private void CloseView()
        {
            this.Close();
        }

        // The Close button runs the view model's CloseCommand (after this handler) and closes the view.
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
