/*
 * Groups the FO service sections for binding: one FoModbus wrapper is built from the connection
 * and shared by the calibration and oil parameter sections.
 */
using CS.FO.Modbus;
using ModbusLib;
using MvvmFoundation.Wpf;

namespace Sensor_Service_Software.DeviceSpecific.ViewModel
{
    // View model of the device specific service user control for FO sensors.
    public class FoServiceVM
    {
        public FoServiceVM(CsModbus modbus)
        {
            FoModbus foModbus = new FoModbus(modbus);

            // The calibration section comes from the OI5xx view models, not FO5xx, yet still uses
            // the FO wrapper.
            CalibrationData = new Sensor_Service_Software.OI5xx.ViewModel.FoCalibrationVM(foModbus);
            OilParameterData = new FO5xx.ViewModel.FoOilParameterVM(foModbus);
        }   

        public Sensor_Service_Software.FO5xx.ViewModel.FoOilParameterVM OilParameterData
        {
            get; set;
        }

        public Sensor_Service_Software.OI5xx.ViewModel.FoCalibrationVM CalibrationData
        {
            get; set;
        }
    }
}
