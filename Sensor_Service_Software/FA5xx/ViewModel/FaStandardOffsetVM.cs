using MvvmFoundation.Wpf;
using FaModbusLib;

namespace Sensor_Service_Software.FA5xx.ViewModel
{
    // The standard offset record (the calibration data taken in the standard offset state) of an FA sensor.
    public class FaStandardOffsetVM : FaOffsetBaseVM
    {
        public FaStandardOffsetVM(FaModbus sensor) : base(sensor, sensor.getStdOffset, sensor.setStdOffset)
        {
        }

        public RelayCommand GetStandardOffsetCommand => GetCommand;

        public RelayCommand SetStandardOffsetCommand => SetCommand;
    }
}
