/*
 * Builds the KM settings sections. General settings are always created on the raw connection; the
 * rest depends on the code signature: KM422 gets the FA system pressure and one-point calibration
 * settings through an FaModbus wrapper, any other signature gets KM user offsets through KmModbus.
 */
using FaModbusLib;
using ModbusLib;
using Sensor_Service_Software.KM;
using SensorData;

namespace Sensor_Service_Software.DeviceSpecific.ViewModel
{
    // View model of the device specific settings user control for KM sensors.
    public class KmSettingsVM
    {
        public KmSettingsVM(CsModbus modbus, uint codeSignature)
        {
            GeneralSettingsData = new Sensor_Service_Software.UserControls.ViewModel.GeneralSettingsVM(modbus);

            // For KM422 UserOffsetsData stays null; otherwise SystemPressureData and
            // OnePointCalibrationSettingsData stay null.
            if (codeSignature != SensorType.GetCodeSignature(eType.KM422))
            {
                var kmModbus = new KmModbus(modbus);

                UserOffsetsData = new KM.ViewModel.KmUserOffsetsVM(kmModbus, codeSignature);
            }
            else
            {
                var faModbus = new FaModbus(modbus);
                SystemPressureData = new FA5xx.ViewModel.FaSystemPressureVM(faModbus);
                OnePointCalibrationSettingsData = new FA5xx.ViewModel.FaOnePointCalibrationSettingsVM(faModbus);
            }
        }

        /// <summary>
        /// Set in every case, unlike the three properties below.
        /// </summary>
        public Sensor_Service_Software.UserControls.ViewModel.GeneralSettingsVM GeneralSettingsData
        {
            get; set;
        }

        public KM.ViewModel.KmUserOffsetsVM UserOffsetsData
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
