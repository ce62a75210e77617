/*
 * Runs the FO and KM view models and Modbus wrappers against a StandIn over TCP or RTU, the way
 * the service pages use them. Values are edited through commands and properties and then written.
 * They are read back either through a freshly built view model, so the page reloads from
 * registers, or directly from the StandIn through Words. Which KM offset rows and pages exist
 * depends on the code signature passed to the KM view models.
 */
using System;
using System.Linq;
using CS.FO.Modbus;
using CS.FO.Modbus.Model;
using Sensor_Service_Software.DeviceSpecific.ViewModel;
using Sensor_Service_Software.KM;
using Sensor_Service_Software.Model;
using Sensor_Service_Software.Sensor;
using SensorData;
using Xunit;

namespace SensorService.Tests
{
    /// <summary>The FO jobs (P15, P16) and the KM jobs (P17, L6) through their pages' view models.</summary>
    public class FoKmJobTests
    {
        [Fact]
        public void FoCalibrationTableIsEditedWrittenAndReadBack()
        {
            using var standIn = StandIn.Tcp();
            var calibration = new FoServiceVM(standIn.Modbus).CalibrationData;
            // A new StandIn holds no calibration rows, so the table starts empty.
            Assert.Equal(0, calibration.CalibrationCnt);

            calibration.AddCalibrationItemCmd.Execute(null);
            calibration.AddCalibrationItemCmd.Execute(0);
            calibration.AddCalibrationItemCmd.Execute(1);
            calibration.DeleteCalibrationItemCmd.Execute(0);
            // Three adds and one delete leave two rows.
            Assert.Equal(2, calibration.CalibrationCnt);
            calibration.Calibration[0].Raw = 0.5f;
            calibration.Calibration[1].Raw = 2.5f;
            calibration.Calibration[1].Calibration = 3f;
            calibration.SetCalibrationCmd.Execute(null);

            // A second view model reads the rows from the registers, so the comparison proves the
            // write, not the first list. The first row's Calibration was never set and reads 0.
            var read = new FoServiceVM(standIn.Modbus).CalibrationData;
            Assert.Equal(new[] { (0.5f, 0f), (2.5f, 3f) }, read.Calibration.Select(c => (c.Raw, c.Calibration)));
            // Writing stamps the table with the current time, so the read date must fall within a
            // minute of now.
            Assert.InRange(read.Date, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void FoCalibrationTableKeepsAtMostTenRowsAndIgnoresRowsOutOfRange()
        {
            using var standIn = StandIn.Tcp();
            var calibration = new FoServiceVM(standIn.Modbus).CalibrationData;
            calibration.AddCalibrationItemCmd.Execute(null);
            calibration.AddCalibrationItemCmd.Execute(null);
            calibration.DeleteCalibrationItemCmd.Execute(5);
            calibration.AddCalibrationItemCmd.Execute(5);
            Assert.Equal(1, calibration.CalibrationCnt);

            // Twelve adds would exceed the limit, but the count stops at CalibrationCntMax.
            for (int i = 0; i < 12; i++)
                calibration.AddCalibrationItemCmd.Execute(0);
            Assert.Equal(calibration.CalibrationCntMax, calibration.CalibrationCnt);
        }

        [Fact]
        public void FoOilParameterIsReadWrittenAndAPresetOilSelected()
        {
            using var standIn = StandIn.Tcp();
            var parameter = new FoServiceVM(standIn.Modbus).OilParameterData;
            parameter.OilParameter.A = -979.96f;
            parameter.OilParameter.B = 5.85f;
            parameter.OilParameter.Temperature = 20f;
            // These values are expected to match the lubrication oil preset, so the settings page
            // selects that oil when it loads.
            parameter.SetOilParameterCommand.Execute(null);

            var selection = new FoSettingsVM(standIn.Modbus).OilSelectionData;
            Assert.Equal("Lubrication oil", selection.SelectedOil.Name);
            selection.SelectedOil = selection.Oils.First(oil => oil.Name == "Transformer oil");
            selection.SetOilParameterCommand.Execute(null);
            OilParameter written = new FoModbus(standIn.Modbus).getOilParameter();
            // Selecting transformer oil and writing puts its preset parameters into the sensor,
            // and a newly built service page reads them back.
            Assert.Equal((-1663.33f, 7.36f, 20f), (written.A, written.B, written.Temperature));
            Assert.Equal(-1663.33f, new FoServiceVM(standIn.Modbus).OilParameterData.OilParameter.A);
        }

        [Fact]
        public void ParametersOfNoPresetOilSelectCustomWhichCannotBeWritten()
        {
            using var standIn = StandIn.Tcp();
            // A and B match transformer oil but the temperature is 21, so no preset matches.
            // Custom is selected, and the write command stays disabled.
            new FoModbus(standIn.Modbus).setOilParameter(new OilParameter(-1663.33f, 7.36f, 21f));

            var selection = new FoSettingsVM(standIn.Modbus).OilSelectionData;
            Assert.Equal("Custom", selection.SelectedOil.Name);
            Assert.False(selection.SetOilParameterCommand.CanExecute(null));
        }

        [Fact]
        public void KmUserAndFactoryOffsetsAreReadAndWritten()
        {
            using var standIn = StandIn.Tcp();
            uint km50H = SensorType.GetCodeSignature(eType.Km50H);
            standIn.Sensor.Preset(2118, Words.Of(1.25f));
            // The Humidity user offset is preset at 2118 and the Pressure factory offset at 62026.
            // The first user offset is expected to be written at 2114 and the third factory offset
            // at 62028.
            standIn.Sensor.Preset(62026, Words.Of(-3f));

            var user = new KmSettingsVM(standIn.Modbus, km50H).UserOffsetsData;
            Assert.Equal(1.25f, user.Offsets.Single(o => o.Name == "Humidity").Value);
            user.Offsets[0].Value = 0.5f;
            user.SetOffsetsCommand.Execute(null);
            Assert.Equal(0.5f, Words.Float(standIn, 2114));

            var factory = new KmServiceVM(standIn.Modbus, km50H, null).FactoryOffsetsData;
            Assert.Equal(-3f, factory.Offsets.Single(o => o.Name == "Pressure").Value);
            factory.Offsets[2].Value = 2f;
            factory.SetOffsetsCommand.Execute(null);
            Assert.Equal(2f, Words.Float(standIn, 62028));
        }

        [Fact]
        public void OffsetsDependOnTheKmModelAndKm422UsesTheFaPages()
        {
            using var standIn = StandIn.Tcp();
            uint km = SensorType.GetCodeSignature(eType.KM), km50H = SensorType.GetCodeSignature(eType.Km50H), km422 = SensorType.GetCodeSignature(eType.KM422);

            // The plain KM has two offsets on both pages, while Km50H has three factory offsets.
            Assert.Equal(new[] { "Temperature", "Pressure" }, new KmSettingsVM(standIn.Modbus, km).UserOffsetsData.Offsets.Select(o => o.Name));
            Assert.Equal(new[] { "Temperature", "Pressure" }, new KmServiceVM(standIn.Modbus, km, null).FactoryOffsetsData.Offsets.Select(o => o.Name));
            Assert.Equal(3, new KmServiceVM(standIn.Modbus, km50H, null).FactoryOffsetsData.Offsets.Count);

            var settings = new KmSettingsVM(standIn.Modbus, km422);
            var service = new KmServiceVM(standIn.Modbus, km422, null);
            // KM422 gets no offset pages and has system pressure and humidity calibration instead.
            Assert.Null(settings.UserOffsetsData);
            Assert.NotNull(settings.SystemPressureData);
            Assert.Null(service.FactoryOffsetsData);
            Assert.NotNull(service.HumidityCalibrationData);
        }

        [Fact]
        public void KmModbusMaterialNumberCustomerSerialAndMaximumPressure()
        {
            using var standIn = StandIn.Rtu();
            var km = new KmModbus(standIn.Modbus);
            km.SetMaterialNumber("4711-0815");
            km.SetSerialEvrato("20240042");
            // The test expects register value 0x0034 to mean a maximum pressure of 16.
            standIn.Sensor.Preset(12201, 0x0034);

            Assert.Equal("4711-0815", km.GetMaterialNumber());
            Assert.Equal("20240042", km.GetSerialEvrato());
            Assert.Equal(16f, km.GetMaxPressure());
            var row = new FactoryDataModel(standIn.Modbus);
            row.GetCommand.Execute("MaxPressure");
            Assert.Equal("16", row.Value);
            // The factory data row and the customer data both format that maximum pressure as
            // "16".
            Assert.Equal("16", new CS_Sensor(standIn.Modbus, new SensorConfiguration(), null).GetCustomerSpecificData()["MaxPressure"]);
            standIn.Sensor.Preset(12201, 0x0009);
            // With 0x0009 the maximum pressure is expected to be NaN.
            Assert.True(float.IsNaN(km.GetMaxPressure()));
        }
    }
}
