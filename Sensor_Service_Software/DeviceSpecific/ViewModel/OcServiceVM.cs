/*
 * Groups the OC service sections. Two wrappers are built over the same connection: an FaModbus
 * used only for analog output calibration, and an OcModbus shared by the calibration, calibration
 * adjustment and threshold parameter sections.
 */
using FaModbusLib;
using ModbusLib;
using OcModbusLib;

namespace Sensor_Service_Software.DeviceSpecific.ViewModel
{
    // View model of the device specific service user control for OC sensors.
    public class OcServiceVM
    {
        public OcServiceVM(CsModbus modbus)
        {
            FaModbus faModbus = new FaModbus(modbus);
            // Analog output calibration reuses the FA section view model rather than an
            // OC-specific one.
            AnalogOutputCalibrationData = new FA5xx.ViewModel.FaAnalogOutputCalibrationVM(faModbus);

            // All three OC sections below share this single wrapper.
            OcModbus ocModbus = new OcModbus(modbus);
            OcCalibrationData = new Oc.ViewModel.OcCalibrationVM(ocModbus);
            OcCalibrationAdjustmentData = new Oc.ViewModel.OcCalibrationAdjustmentVM(ocModbus);
            OcThresholdParametersData = new Oc.ViewModel.OcThresholdParametersVM(ocModbus);
        }

        public FA5xx.ViewModel.FaAnalogOutputCalibrationVM AnalogOutputCalibrationData
        {
            get; set;
        }

        public Oc.ViewModel.OcCalibrationVM OcCalibrationData
        {
            get; set;
        }

        public Oc.ViewModel.OcCalibrationAdjustmentVM OcCalibrationAdjustmentData
        {
            get; set;
        }

        public Oc.ViewModel.OcThresholdParametersVM OcThresholdParametersData
        {
            get; set;
        }

    }
}
