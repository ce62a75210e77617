/*
 * Builds the KM service sections, choosing them by the code signature passed in. When it equals
 * the signature SensorType gives for KM422, the sensor is handled through an FaModbus wrapper and
 * the seven FA service sections are created; for any other signature only the KM factory offsets
 * section is created, via KmModbus. Whichever group is not chosen stays null, so the view must
 * tolerate null sections. The properties raise no change notifications.
 */
using FaModbusLib;
using ModbusLib;
using Sensor_Service_Software.KM;
using SensorData;
using DevExpress.Xpf.Core;

namespace Sensor_Service_Software.DeviceSpecific.ViewModel
{
    // View model of the device specific service user control for KM sensors.
    class KmServiceVM
    {
        public KmServiceVM(CsModbus modbus, uint codeSignature, Theme selectedTheme)
        {
            // Example: a KM422 signature makes this test false and takes the FA branch, leaving
            // FactoryOffsetsData null; any other value leaves all FA properties null.
            if (codeSignature != SensorType.GetCodeSignature(eType.KM422))
            {
                var kmModbus = new KmModbus(modbus);

                // The signature is forwarded so this section receives the same value the branch
                // was chosen on.
                FactoryOffsetsData = new KM.ViewModel.KmFactoryOffsetsVM(kmModbus, codeSignature);
            }
            else
            {
                var faModbus = new FaModbus(modbus);

                FilterGradeData = new FA5xx.ViewModel.FaFilterGradeVM(faModbus);
                HumidityCalibrationData = new FA5xx.ViewModel.FaHumidityCalibrationVM(faModbus, selectedTheme);
                AmbientTemperatureData = new FA5xx.ViewModel.FaAmbientTemperatureVM(faModbus);
                AnalogOutputCalibrationData = new FA5xx.ViewModel.FaAnalogOutputCalibrationVM(faModbus);
                FaAutoCalibrationBoundaryData = new FA5xx.ViewModel.FaAutoCalibrationBoundaryVM(faModbus);
                FaStandardOffsetData = new FA5xx.ViewModel.FaStandardOffsetVM(faModbus);
                FaOnePointCalibrationData = new FA5xx.ViewModel.FaOnePointCalibrationVM(faModbus);
            }
        }

        public KM.ViewModel.KmFactoryOffsetsVM FactoryOffsetsData
        {
            get; set;
        }

        public FA5xx.ViewModel.FaFilterGradeVM FilterGradeData
        {
            get; set;
        }

        public FA5xx.ViewModel.FaHumidityCalibrationVM HumidityCalibrationData
        {
            get; set;
        }

        public FA5xx.ViewModel.FaAmbientTemperatureVM AmbientTemperatureData
        {
            get; set;
        }

        public FA5xx.ViewModel.FaAnalogOutputCalibrationVM AnalogOutputCalibrationData
        {
            get; set;
        }

        public FA5xx.ViewModel.FaAutoCalibrationBoundaryVM FaAutoCalibrationBoundaryData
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
