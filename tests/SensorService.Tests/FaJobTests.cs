using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FA5xx_Common;
using HumCalibration;
using Sensor_Service_Software.DeviceSpecific.ViewModel;
using Sensor_Service_Software.FA5xx.Model;
using SensorData;
using Xunit;

namespace SensorService.Tests
{
    /// <summary>The FA jobs (P5, P7-P14) through the FA service and settings pages' view models.</summary>
    public class FaJobTests
    {
        [Fact]
        public void HumidityCalibrationTableIsEditedWrittenSortedAndReadBack()
        {
            using var standIn = StandIn.Tcp();
            var table = new FaServiceVM(standIn.Modbus, null).HumidityCalibrationData;
            Assert.Equal(0, table.ValuesCount);

            // Two blank points are added and filled, with FrostP 10 before -5. Adding under the
            // selected first point inserts a blank at index 1, whose FrostP of 0 the next
            // assertion checks. Deleting that selection returns the table to the two filled
            // points.
            table.AddNewValueCommand.Execute(null);
            table.AddNewValueCommand.Execute(null);
            table.CalibrationPoints[0].Temp = 20f;
            table.CalibrationPoints[0].FrostP = 10f;
            table.CalibrationPoints[0].CntM = 1000;
            table.CalibrationPoints[1].Temp = 20f;
            table.CalibrationPoints[1].FrostP = -5f;
            table.SelectedCalibrationPoint = table.CalibrationPoints[0];
            table.AddValueUnderSelectedCommand.Execute(null);
            Assert.Equal(3, table.ValuesCount);
            Assert.Equal(0f, table.CalibrationPoints[1].FrostP);
            table.SelectedCalibrationPoint = table.CalibrationPoints[1];
            table.DeleteValueCommand.Execute(null);
            // Only the first point gets a RelHum check after calculating. It is compared exactly
            // with CalcRelHum(20, 10), as it has not yet gone through the sensor.
            table.CalculateValuesCommand.Execute(null);
            Assert.Equal(HumCalib.CalcRelHum(20, 10), table.CalibrationPoints[0].RelHum);
            table.SetCalibrationValuesCommand.Execute(null);

            var read = new FaServiceVM(standIn.Modbus, null).HumidityCalibrationData;
            Assert.Equal(2, read.ValuesCount);
            // Read back through a new view model, the points come in ascending FrostP order. The
            // point written first, with CntM 1000, therefore now sits at index 1. RelHum is
            // compared only at float precision after the round trip.
            Assert.Equal(new[] { -5f, 10f }, read.CalibrationPoints.Select(p => p.FrostP));
            Assert.Equal(1000u, read.CalibrationPoints[1].CntM);
            Assert.Equal((float)HumCalib.CalcRelHum(20, 10), (float)read.CalibrationPoints[1].RelHum);

            // The arguments are Temp, CntR, CntS, CntM, FrostP and RelHum, as the XML test's
            // assertions show; RelHum starts at 0.
            read.TempCalPoint = new SensorCalibrationPoint(25f, 1, 2, 3, -2f, 0f);
            read.TempCompEnabled = true;
            read.CalculateTemperatureCommand.Execute(null);
            read.SetTemperatureCalibrationValuesCommand.Execute(null);
            // The flag is cleared locally before the get, which shows that the true read back
            // comes from the sensor and not from the view model.
            read.TempCompEnabled = false;
            read.GetTemperatureCalibrationValuesCommand.Execute(null);
            Assert.True(read.TempCompEnabled);
            Assert.Equal((25f, 3u, -2f), (read.TempCalPoint.Temp, read.TempCalPoint.CntM, read.TempCalPoint.FrostP));
            // The point was built with RelHum 0, so the CalcRelHum(25, -2) read back is a computed
            // value.
            Assert.Equal((float)HumCalib.CalcRelHum(25, -2), (float)read.TempCalPoint.RelHum);
        }

        [Fact]
        public void CalibrationTableLimitsItsCommandsToTenPointsAndToAFilledTable()
        {
            using var standIn = StandIn.Tcp();
            var table = new FaServiceVM(standIn.Modbus, null).HumidityCalibrationData;
            // On an empty table the commands that need points are disabled. CanExecute is asked
            // directly, so no CommandManager requery is involved.
            Assert.False(table.DeleteValueCommand.CanExecute(null));
            Assert.False(table.ClearTableCommand.CanExecute(null));
            Assert.False(table.SaveSettingsCommand.CanExecute(null));
            Assert.False(table.CalibrateValueCommand.CanExecute(null));

            // ValuesMaximumCount adds fill the table. After that both ways of adding are refused
            // while deleting is allowed.
            for (int i = 0; i < table.ValuesMaximumCount; i++)
                table.AddNewValueCommand.Execute(null);
            Assert.False(table.AddNewValueCommand.CanExecute(null));
            Assert.False(table.AddValueUnderSelectedCommand.CanExecute(null));
            Assert.True(table.DeleteValueCommand.CanExecute(null));

            table.ClearTableCommand.Execute(null);
            Assert.Equal(0, table.ValuesCount);
            Assert.True(table.AddNewValueCommand.CanExecute(null));
        }

        [Fact]
        public void CalPointSettingsAreSavedToAndLoadedFromXml()
        {
            // A unique file in the temp folder keeps runs apart, and the finally block removes it
            // whether or not the assertions pass.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            var settings = new CalPointSettings
            {
                CalPointList = new() { new SensorCalibrationPoint(21.5f, 11, 12, 13, -3.5f, 40.25f) },
                TempCalPoint = new SensorCalibrationPoint(30f, 1, 2, 3, 4f, 5f)
            };
            try
            {
                settings.Save(path);
                CalPointSettings loaded = CalPointSettings.Load(path, FileAccess.ReadWrite);
                SensorCalibrationPoint point = Assert.Single(loaded.CalPointList);
                // Every field of the point survives the XML round trip; the counters compare as
                // uint and RelHum against a double literal.
                Assert.Equal((21.5f, 11u, 12u, 13u, -3.5f, 40.25), (point.Temp, point.CntR, point.CntS, point.CntM, point.FrostP, point.RelHum));
                Assert.Equal(30f, loaded.TempCalPoint.Temp);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void AmbientTemperatureOffsetIsReadAndWritten()
        {
            using var standIn = StandIn.Tcp();
            // 62010 holds the ambient temperature offset as a float. The preset value must show as
            // soon as the view model is built, and the written one must land at the same address.
            standIn.Sensor.Preset(62010, Words.Of(1.5f));
            var offset = new FaServiceVM(standIn.Modbus, null).AmbientTemperatureData;
            Assert.Equal(1.5f, offset.AmbientTemperatureOffset);

            offset.AmbientTemperatureOffset = -0.75f;
            offset.SetAmbientTemperatureOffsetCommand.Execute(null);
            Assert.Equal(-0.75f, Words.Float(standIn, 62010));
        }

        [Fact]
        public void AnalogOutputCalibrationOldSchemeOnTheFaPage()
        {
            using var standIn = StandIn.Tcp();
            // Only the measured low and high currents are preset, at 60204 and 60208, and with
            // that the page reports the old calibration scheme.
            standIn.Sensor.Preset(60204, Words.Of(3.9f));
            standIn.Sensor.Preset(60208, Words.Of(20.1f));
            var analog = new FaServiceVM(standIn.Modbus, null).AnalogOutputCalibrationData;
            Assert.Equal(eAnalogCalibrationVersion.Old, analog.AnalogCalibrationVersion);
            Assert.Equal((3.9f, 20.1f), (analog.Channel.CurrentLowIs, analog.Channel.CurrentHighIs));

            analog.SetAnalogOuputCurrentLowCommand.Execute(null);
            Assert.Equal((uint)AnalogCalState.Ch1Low, Words.U32(standIn, 60202));
            analog.Channel.CurrentLowIs = 4.02f;
            analog.Channel.CurrentHighIs = 19.97f;
            analog.SetAnalogOutputCalibrationValuesCommand.Execute(null);
            Assert.Equal((4.02f, 19.97f), (Words.Float(standIn, 60204), Words.Float(standIn, 60208)));
            Assert.Equal((uint)AnalogCalState.Save, Words.U32(standIn, 60202));
            analog.Channel.TestCurrent = 12f;
            analog.SetAnalogOutputTestCurrentCommand.Execute(null);
            Assert.Equal(12f, Words.Float(standIn, 60212));

            var changed = new List<string>();
            analog.Channel.PropertyChanged += (_, e) => changed.Add(e.PropertyName);
            // The get must announce exactly the two measured currents, in this order, and nothing
            // else on the channel.
            analog.GetAnalogOutputCalibrationValuesCommand.Execute(null);
            Assert.Equal(new[] { "CurrentLowIs", "CurrentHighIs" }, changed);
        }

        [Fact]
        public void FilterGradeIsWrittenAndReadBack()
        {
            using var standIn = StandIn.Tcp();
            var filter = new FaServiceVM(standIn.Modbus, null).FilterGradeData;
            // Five settings are written by one view model and read back by a new one; the casts
            // let the grades compare with int literals.
            filter.InputFilterGrade = 3;
            filter.Filter2StageGrade = 2;
            filter.Stage2FilterGrade = 7;
            filter.Stage2Boundary = 5.5f;
            filter.Stage1Hysteresis = 0.25f;
            filter.SetFilterGradeCommand.Execute(null);

            var read = new FaServiceVM(standIn.Modbus, null).FilterGradeData;
            Assert.Equal((3, 2, 7, 5.5f, 0.25f), ((int)read.InputFilterGrade, (int)read.Filter2StageGrade, (int)read.Stage2FilterGrade, read.Stage2Boundary, read.Stage1Hysteresis));
        }

        [Fact]
        public void AutoCalibrationBoundaryWithItsSettingsIsWrittenAndTheActualOffsetRead()
        {
            using var standIn = StandIn.Tcp();
            // 61022 is preset with the actual auto-calibration offset, which the new view model
            // must show.
            standIn.Sensor.Preset(61022, Words.Of(0.8f));
            var autoCal = new FaServiceVM(standIn.Modbus, null).FaAutoCalibrationBoundaryData;
            Assert.Equal(0.8f, autoCal.ActualAutoCalOffset);

            autoCal.AutoCalEnable = true;
            autoCal.UpperBoundary = 2.5f;
            autoCal.AutoCalDelay = 3600;
            autoCal.TempCompEnable = true;
            autoCal.TempCompFactorHigh = 1.2f;
            autoCal.StabilityEnable = true;
            autoCal.StabilityTemperatureDeviation = 0.3f;
            autoCal.SetAutoCalibrationBoundaryCommand.Execute(null);

            // The stand-in keeps one plain register store, and FaModbus's blocks from 62006 on
            // overlap there: the fields below are the ones no later block overwrites.
            var read = new FaServiceVM(standIn.Modbus, null).FaAutoCalibrationBoundaryData;
            Assert.True(read.AutoCalEnable);
            Assert.Equal((2.5f, 3600u), (read.UpperBoundary, read.AutoCalDelay));
            Assert.True(read.StabilityEnable);
            Assert.Equal(0.3f, read.StabilityTemperatureDeviation);
            // TempCompFactorHigh is checked in the write log, not in the store. The test looks for
            // some write at 62020 that starts with 1 and carries the factor's words after its
            // first seven.
            Assert.Contains(standIn.Sensor.Writes, w => w.Address == 62020 && w.Data[0] == 1 && Words.Of(1.2f).SequenceEqual(w.Data.Skip(7)));
        }

        [Fact]
        public void StandardOffsetAndOnePointCalibrationRecordsAreWrittenAndReadBack()
        {
            using var standIn = StandIn.Tcp();
            var page = new FaServiceVM(standIn.Modbus, null);
            // One page writes both records. Each is checked through its own fresh view model, so
            // the values come from the sensor.
            page.FaStandardOffsetData.Cnt = 4;
            page.FaStandardOffsetData.RefDp = -40f;
            page.FaStandardOffsetData.SetStandardOffsetCommand.Execute(null);
            var standardOffset = new FaServiceVM(standIn.Modbus, null).FaStandardOffsetData;
            Assert.Equal((4, -40f), ((int)standardOffset.Cnt, standardOffset.RefDp));

            page.FaOnePointCalibrationData.Temp = 22f;
            page.FaOnePointCalibrationData.RelHumOffset = 1.5f;
            page.FaOnePointCalibrationData.SetOnePointCalibrationCommand.Execute(null);
            var read = new FaServiceVM(standIn.Modbus, null).FaOnePointCalibrationData;
            Assert.Equal((22f, 1.5f), (read.Temp, read.RelHumOffset));
        }

        [Fact]
        public void SystemAndInternalPressureAreWrittenAndReadBack()
        {
            using var standIn = StandIn.Tcp();
            var pressure = new FaSettingsVM(standIn.Modbus).SystemPressureData;
            // The InternalPressureType enum must survive the round trip along with the floats and
            // the enable flag.
            pressure.SysPresExtEnable = true;
            pressure.SysPres = 7000f;
            pressure.InternalPressureType = ePressureType.ePTYPE_gauge;
            pressure.InternalPressureOffset = -2f;
            pressure.SetSystemPressureCommand.Execute(null);

            var read = new FaSettingsVM(standIn.Modbus).SystemPressureData;
            Assert.True(read.SysPresExtEnable);
            Assert.Equal((7000f, ePressureType.ePTYPE_gauge, -2f), (read.SysPres, read.InternalPressureType, read.InternalPressureOffset));
        }

        [Fact]
        public void OnePointCalibrationSettingsValueDateAndReset()
        {
            using var standIn = StandIn.Tcp();
            // 2020 gets the one-point offset as a float and 2022 the counter as a 32-bit value;
            // the view model must show both right after construction.
            standIn.Sensor.Preset(2020, Words.Of(0.5f));
            standIn.Sensor.Preset(2022, Words.Of(3u));
            var settings = new FaSettingsVM(standIn.Modbus).OnePointCalibrationSettingsData;
            Assert.Equal((0.5f, 3), (settings.RelHumOffset, settings.Cnt));

            settings.OnePointCalibrationValue = 55f;
            settings.OnePointCalibrationDate = new DateTime(2025, 6, 1);
            settings.SetOnePointCalibrationSettingsCommand.Execute(null);
            // The value lands at 2018. The date is checked through a fresh view model, so what is
            // asserted is what was stored.
            Assert.Equal(55f, Words.Float(standIn, 2018));
            Assert.Equal(new DateTime(2025, 6, 1), new FaSettingsVM(standIn.Modbus).OnePointCalibrationSettingsData.OnePointCalibrationDate);

            settings.ResetOnePointCalibrationCommand.Execute(null);
            // Resetting writes NaN to 2018, the register the value was set in.
            Assert.True(float.IsNaN(Words.Float(standIn, 2018)));
        }
    }
}
