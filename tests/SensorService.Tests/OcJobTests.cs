/*
 * Drives the OC service and settings view models against the StandIn. Values are preset either
 * through an OcModbus on the same connection or as raw words in the register store, and then a
 * view model is built. Its loaded properties are checked, edits are pushed through its commands,
 * and the registers or recorded writes are inspected. The tests cover the calibration curves and
 * their lock, the adjustment and threshold parameters, and the analog output calibration with both
 * channels' 4–20 mA scaling. Where a command would show a WPF message box, the private method
 * behind it is invoked instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using OcModbusLib;
using OcModbusLib.Data;
using Sensor_Service_Software.DeviceSpecific.ViewModel;
using Sensor_Service_Software.FA5xx.ViewModel;
using SensorData;
using Xunit;

namespace SensorService.Tests
{
    /// <summary>The OC jobs (P18, P19) and the new analog calibration scheme (P8) through the OC pages' view models.</summary>
    public class OcJobTests
    {
        [Fact]
        public void OcCalibrationIsReadEditedWrittenAndLocked()
        {
            using var standIn = StandIn.Tcp();
            var oc = new OcModbus(standIn.Modbus);
            oc.setPidCalibrationDescription(new PidCalibrationDescription { Date = new DateTime(2024, 5, 2), Name = "Isobutylene" }, 0);
            oc.setPidCalibrationParameter(new PidCalibrationParameter { PidIdentifier = "PID-7", SelectedGas = 0, PidZero_mV = 12.5f });

            // Building OcServiceVM reads the calibration from the device, so the presets above
            // must already be in place.
            var calibration = new OcServiceVM(standIn.Modbus).OcCalibrationData;
            // The 15 entries match the index range in OcModbusTests, where index 15 is refused.
            Assert.Equal(15, calibration.CalibrationList.Count);
            Assert.Equal(("Isobutylene", "PID-7", 12.5f), (calibration.SelectedCalibrationDescription.Name, calibration.CalibrationParameter.PidIdentifier, calibration.CalibrationParameter.PidZero_mV));

            calibration.SelectedCalibrationDescription.Name = "Toluene";
            calibration.CalibrationParameter.PidTk_mV = 0.2f;
            calibration.SelectedCalibrationItem.PointNumber = 2;
            calibration.SelectedCalibrationItem.Points[1].Reference = 5f;
            calibration.SelectedCalibrationItem.Parameters[9].Value = 7f;
            // One SetCommand writes the item, the description and the parameter, as the three
            // reads through oc confirm.
            calibration.SetCommand.Execute(null);
            PidCalibrationItem item = oc.getPidCalibrationItem(0);
            Assert.Equal((2u, 5f, 7f), (item.PointNumber, item.Points[1].Reference, item.Parameters[9]));
            Assert.Equal(("Toluene", 0.2f), (oc.getPidCalibrationDescription(0).Name, oc.getPidCalibrationParameter().PidTk_mV));

            calibration.SelectedCalibrationDescription.FactoryLock = true;
            calibration.FactoryLockCheckboxCheckedCommand.Execute(null);
            calibration.SelectedCalibrationDescription.FactoryLock = false;
            calibration.FactoryLockCheckboxCheckedCommand.Execute(null);
            // Locking and then unlocking produces exactly these two writes in the band, in that
            // order. This also shows that SetCommand above wrote nothing in it.
            Assert.Equal(new ushort[] { 33004, 33006 }, standIn.Sensor.Writes.Where(w => w.Address >= 33000 && w.Address < 33100).Select(w => w.Address));
        }

        [Fact]
        public void OcSettingsPageShowsTheCurveSelectedInTheDevice()
        {
            using var standIn = StandIn.Tcp();
            new OcModbus(standIn.Modbus).setPidCalibrationParameter(new PidCalibrationParameter { PidIdentifier = "PID-7", SelectedGas = 3 });

            var curves = new OcSettingsVM(standIn.Modbus).OcCalibrationCurveData;
            // The selected index follows the SelectedGas written to the device.
            Assert.Equal(3, curves.CalibrationDescriptionSelectedIndex);
            Assert.Equal(15, curves.CalibrationList.Count);
        }

        [Fact]
        public void OcCalibrationAdjustmentAndThresholdParameters()
        {
            using var standIn = StandIn.Tcp();
            new OcModbus(standIn.Modbus).setCalibrationAdjustment(new PidCalibrationAdjustment { Offset = 0.5f, ResponseFactor = 1.1f });
            // Thresholds are floats two registers apart from 2500, so the words at 2504 appear as
            // ThresholdParameters[2] and 2506 holds index 3.
            standIn.Sensor.Preset(2504, Words.Of(3f));
            var page = new OcServiceVM(standIn.Modbus);

            var adjustment = page.OcCalibrationAdjustmentData.CalibrationAdjustment;
            Assert.Equal((0.5f, 1.1f), (adjustment.Offset, adjustment.ResponseFactor));
            adjustment.ResponseFactor = 0.9f;
            page.OcCalibrationAdjustmentData.SetCommand.Execute(null);
            Assert.Equal(0.9f, Words.Float(standIn, 33502));

            var thresholds = page.OcThresholdParametersData;
            Assert.Equal(3f, thresholds.ThresholdParameters[2].Value);
            thresholds.ThresholdParameters[0].Value = 90f;
            thresholds.SetCommand.Execute(null);
            Assert.Equal(90f, Words.Float(standIn, 2500));
            // SetDefaultCommand both replaces the four values and writes them to the device, as
            // the 2000 read back at 2506 shows.
            thresholds.SetDefaultCommand.Execute(null);
            Assert.Equal(new[] { 94.7f, 89.3f, 2f, 2000f }, thresholds.ThresholdParameters.Select(p => p.Value));
            Assert.Equal(2000f, Words.Float(standIn, 2506));
        }

        [Fact]
        public void AnalogOutputCalibrationNewSchemeAndScalingOfBothChannelsOnTheOcPage()
        {
            using var standIn = StandIn.Tcp();
            standIn.Sensor.Preset(60200, Words.Of(1u));
            // The two floats here surface as the second channel's CurrentLow and CurrentLowIs.
            standIn.Sensor.Preset(60228, Words.Of(4f).Concat(Words.Of(4.1f)).ToArray());
            FaAnalogOutputCalibrationVM analog = new OcServiceVM(standIn.Modbus).AnalogOutputCalibrationData;
            Assert.Equal(eAnalogCalibrationVersion.New, analog.AnalogCalibrationVersion);

            analog.SelectedChannel = eAnalogChannel.Channel2;
            Assert.Equal((4f, 4.1f), (analog.Channel.CurrentLow, analog.Channel.CurrentLowIs));
            var changed = new List<string>();
            // Change notifications are recorded to check that the get command refreshes all four
            // current properties in this order.
            analog.Channel.PropertyChanged += (_, e) => changed.Add(e.PropertyName);
            analog.GetAnalogOutputCalibrationValuesCommand.Execute(null);
            Assert.Equal(new[] { "CurrentLow", "CurrentLowIs", "CurrentHigh", "CurrentHighIs" }, changed);
            analog.Channel.CurrentHigh = 20f;
            analog.SetAnalogOutputCurrentHighCommand.Execute(null);
            Assert.Equal(20f, Words.Float(standIn, 60242));
            analog.Channel.CurrentHighIs = 19.9f;
            analog.SetAnalogOutputCalibrationValuesCommand.Execute(null);
            Assert.Equal(19.9f, Words.Float(standIn, 60234));
            Assert.Equal(1u, Words.U32(standIn, 60250));
            analog.SetAnalogOutputTestCurrentCommand.Execute(null);
            // The value 5 is written although the test never set a test current.
            Assert.Equal(5f, Words.Float(standIn, 60246));

            analog.AnalogCh2Enabled = true;
            analog.Analog_20ValSetIndex = 2;
            analog.ErrorIdx = FaAnalogOutputCalibrationVM.eAnalogError.ErrorLowLimit;
            analog.Analog20mA = 100f;
            analog.Analog_20ValCh2SetIndex = 3;
            analog.Analog4mACh2 = -20f;
            // The scaling of both channels is written here and read back by a new view model. The
            // check therefore covers the register round trip, not values kept in memory.
            Run(analog, "set4_20");

            var read = new OcServiceVM(standIn.Modbus).AnalogOutputCalibrationData;
            // This is enabled as on the writing side before get4_20 runs.
            read.AnalogCh2Enabled = true;
            Run(read, "get4_20");
            Assert.Equal((2, 100f, 3, -20f), (read.Analog_20ValSetIndex, read.Analog20mA, read.Analog_20ValCh2SetIndex, read.Analog4mACh2));
            Assert.Equal(FaAnalogOutputCalibrationVM.eAnalogError.ErrorLowLimit, read.ErrorIdx);
        }

        // Set4_20Command and Get4_20Command run these inside a catch that shows WPF's MessageBox,
        // which does not load without WPF (Linux); the work they do is run directly.
        private static void Run(FaAnalogOutputCalibrationVM analog, string method) =>
            typeof(FaAnalogOutputCalibrationVM).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(analog, null);
    }
}
