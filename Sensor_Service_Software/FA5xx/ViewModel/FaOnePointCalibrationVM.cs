/*
 * Plugs the sensor's one-point calibration read and write calls into the shared offset view model
 * and exposes its two commands under calibration names.
 */
using MvvmFoundation.Wpf;
using FaModbusLib;

namespace Sensor_Service_Software.FA5xx.ViewModel
{
    // The one-point calibration record of an FA sensor.
    public class FaOnePointCalibrationVM : FaOffsetBaseVM
    {
        public FaOnePointCalibrationVM(FaModbus sensor) : base(sensor, sensor.getOnePointCalibration, sensor.setOnePointCalibration)
        {
        }

        public RelayCommand GetOnePointCalibrationCommand => GetCommand;

        public RelayCommand SetOnePointCalibrationCommand => SetCommand;
    }
}
