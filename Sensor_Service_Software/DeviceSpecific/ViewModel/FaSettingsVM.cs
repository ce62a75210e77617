/*
 * Groups the FA settings sections for binding: general settings, system pressure and one-point
 * calibration settings, each created once in the constructor.
 */
using FaModbusLib;
using ModbusLib;
using MvvmFoundation.Wpf;

namespace Sensor_Service_Software.DeviceSpecific.ViewModel
{
    // View model of the device specific settings user control for FA sensors.
    public class FaSettingsVM : ObservableObject
    {
        public FaSettingsVM(CsModbus modbus)
        {
            FaModbus faModbus = new FaModbus(modbus);

            // General settings take the raw CsModbus connection, whereas the two FA sections below
            // go through the FaModbus wrapper built from that same connection.
            GeneralSettingsData = new Sensor_Service_Software.UserControls.ViewModel.GeneralSettingsVM(modbus);
            SystemPressureData = new FA5xx.ViewModel.FaSystemPressureVM(faModbus);
            OnePointCalibrationSettingsData = new FA5xx.ViewModel.FaOnePointCalibrationSettingsVM(faModbus);
        }

        public Sensor_Service_Software.UserControls.ViewModel.GeneralSettingsVM GeneralSettingsData
        {
            get; set;
        }

        public FA5xx.ViewModel.FaSystemPressureVM SystemPressureData
        {
            get; set;
        }

        public FA5xx.ViewModel.FaOnePointCalibrationSettingsVM OnePointCalibrationSettingsData
        {
            get; set;
        }
    }
}
