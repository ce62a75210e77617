/*
 * Tests the FA common layer in two ways. The device state word is decoded into single flags and
 * into one prioritized error, and EvratoData is checked as it takes in a new process data record.
 */
using System.Collections.Generic;
using FA5xx_Common.Data;
using FaModbusLib;
using SensorData;
using Xunit;

namespace SensorService.Tests
{
    public class FaCommonTests
    {
        [Fact]
        public void DeviceStateFromTheSensorSetsTheFlagsAndTheError()
        {
            using var standIn = StandIn.Tcp();
            // 0x28 sets only bits 0x20 and 0x08. The humidity flag's 0x08 is among them and the
            // low-voltage flag's 0x02 is not. The test expects SetState to return false for the
            // first and true for the second, and one State notification from humidity, the only
            // flag subscribed.
            standIn.Modbus.setU32(FaModbus.MOD_ADR_DEVSTAT, 0x28);
            uint state = new FaModbus(standIn.Modbus).getDeviceState();
            var humidity = new SensorState("humidity", true, 0x08);
            var lowVoltage = new SensorState("low voltage", false, 0x02);
            var changed = new List<string>();
            humidity.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            Assert.False(humidity.SetState(state));
            Assert.True(lowVoltage.SetState(state));
            Assert.Equal(new[] { "State" }, changed);
            Assert.Equal(SensorStat.ERR_HUM, SSensorState.getSensorStat(state));
        }

        /// <summary>
        /// Each row from 0xFF down clears the bit that the row above reported, so the rows trace
        /// the priority: 0x01, 0x02, 0x04 and 0x08, then 0x20 (0xF0 to 0xD0), 0x40 (0xD0 to 0x90),
        /// 0x10 (0x90 to 0x80) and 0x80 last. 0x100 alone gives no error.
        /// </summary>
        [Theory]
        [InlineData(0x00u, SensorStat.ERR_NOERROR)]
        [InlineData(0xFFu, SensorStat.ERR_NOT_CALIBRATED)]
        [InlineData(0xFEu, SensorStat.ERR_LOW_VOLTAGE)]
        [InlineData(0xFCu, SensorStat.ERR_INTERNAL)]
        [InlineData(0xF8u, SensorStat.ERR_HUM)]
        [InlineData(0xF0u, SensorStat.ERR_TEMP)]
        [InlineData(0xD0u, SensorStat.ERR_TEMP_RANGE)]
        [InlineData(0x90u, SensorStat.ERR_HUM_RANGE)]
        [InlineData(0x80u, SensorStat.ERR_NextCalElapsed)]
        [InlineData(0x100u, SensorStat.ERR_NOERROR)]
        public void TheFirstErrorInPriorityOrderIsReported(uint status, SensorStat expected)
        {
            Assert.Equal(expected, SSensorState.getSensorStat(status));
        }

        [Fact]
        public void NewProcessDataUpdatesTheMinMaxValuesAndAnnouncesTheDerivedOnes()
        {
            var evrato = new EvratoData();
            var changed = new List<string>();
            evrato.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            var data = new EvratoProcessData { RelativeHumidity = 45.5f, VaporRatio = 3.25f };
            data.DewPoint = new MinMaxValue { Value = -40f, Min = -60f, Max = -20f };

            evrato.ProcessData = data;

            Assert.Same(data.Temperature, evrato.Temperature.MinMax);
            Assert.Equal(-60f, (float)evrato.DewPoint.MinMax.Min);
            Assert.Same(data.PressureAbsolute, evrato.PressureAbsolute.MinMax);
            Assert.Equal((45.5f, 3.25f), (evrato.RelativeHumidity, evrato.VaporRatio));
            Assert.Equal(new[] { "RelativeHumidity", "AbsoluteHumidity", "PartialPressure", "AtmosphericDewpoint", "VaporRatio", "ProcessData" }, changed);
        }
    }
}
