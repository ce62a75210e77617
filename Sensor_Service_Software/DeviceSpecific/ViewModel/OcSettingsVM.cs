using ModbusLib;
using OcModbusLib;

namespace Sensor_Service_Software.DeviceSpecific.ViewModel
{
    // View model of the device specific settings user control for OC sensors.
    class OcSettingsVM
    {
        public OcSettingsVM(CsModbus modbus)
        {
            var ocModbus = new OcModbus(modbus);
            OcCalibrationCurveData = new Oc.ViewModel.OcCalibrationCurveVM(ocModbus);
        }

        public Oc.ViewModel.OcCalibrationCurveVM OcCalibrationCurveData
        {
            get; set;
        }

    }
}
