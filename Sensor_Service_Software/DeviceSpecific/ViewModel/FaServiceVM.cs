/*
 * Groups the FA service sections into one binding source. The constructor wraps the connection in
 * a single FaModbus and hands it to seven section view models, one per property, so every section
 * reads and writes the sensor through the same wrapper. Only the humidity calibration section also
 * receives the theme. The properties raise no change notification, so a view sees the instances
 * set in the constructor; assigning a new one later would not refresh existing bindings.
 */
using FaModbusLib;
using ModbusLib;
using MvvmFoundation.Wpf;
using DevExpress.Xpf.Core;

namespace Sensor_Service_Software.DeviceSpecific.ViewModel
{
    // View model of the device specific service user control for FA sensors.
    public class FaServiceVM : ObservableObject
    {
        public FaServiceVM(CsModbus modbus, Theme selectedTheme)
        {
            // One wrapper per view model instance; a second FaServiceVM builds its own.
            FaModbus faModbus = new FaModbus(modbus);

            FilterGradeData = new Sensor_Service_Software.FA5xx.ViewModel.FaFilterGradeVM(faModbus);
            HumidityCalibrationData = new FA5xx.ViewModel.FaHumidityCalibrationVM(faModbus, selectedTheme);
            AmbientTemperatureData = new FA5xx.ViewModel.FaAmbientTemperatureVM(faModbus);
            AnalogOutputCalibrationData = new FA5xx.ViewModel.FaAnalogOutputCalibrationVM(faModbus);
            FaAutoCalibrationBoundaryData = new FA5xx.ViewModel.FaAutoCalibrationBoundaryVM(faModbus);
            FaStandardOffsetData = new FA5xx.ViewModel.FaStandardOffsetVM(faModbus);
            FaOnePointCalibrationData = new FA5xx.ViewModel.FaOnePointCalibrationVM(faModbus);
        }

        public Sensor_Service_Software.FA5xx.ViewModel.FaFilterGradeVM FilterGradeData
        {
            get; set;
        }

        public Sensor_Service_Software.FA5xx.ViewModel.FaHumidityCalibrationVM HumidityCalibrationData
        {
            get; set;
        }

        public Sensor_Service_Software.FA5xx.ViewModel.FaAmbientTemperatureVM AmbientTemperatureData
        {
            get; set;
        }

        public Sensor_Service_Software.FA5xx.ViewModel.FaAnalogOutputCalibrationVM AnalogOutputCalibrationData
        {
            get; set;
        }

        public Sensor_Service_Software.FA5xx.ViewModel.FaAutoCalibrationBoundaryVM FaAutoCalibrationBoundaryData
        {
            get; set;
        }

        public FA5xx.ViewModel.FaStandardOffsetVM FaStandardOffsetData
        {
            get; set;
        }

        public FA5xx.ViewModel.FaOnePointCalibrationVM FaOnePointCalibrationData
        {
            get; set;
        }

    }

}
