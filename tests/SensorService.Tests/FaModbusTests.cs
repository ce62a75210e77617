/*
 * Checks FaModbus against a StandIn reached over TCP. Setters are checked through the matching
 * getters or by reading the StandIn's registers directly. Live values are preset into registers
 * and then read through the getters. The boundary flags and the internal pressure type are checked
 * at register level, so these tests fix the word layout the sensor expects.
 */
using FA5xx_Common;
using FaModbusLib;
using Xunit;

namespace SensorService.Tests
{
    public class FaModbusTests
    {
        [Fact]
        public void IoLinkSettingsReadBackAndLiveValuesComeFromTheSensor()
        {
            // Each test builds and disposes its own StandIn, so register contents never carry over
            // from one test to the next.
            using var standIn = StandIn.Tcp();
            var fa = new FaModbus(standIn.Modbus);

            fa.SetIOLProductName("FA 515");
            fa.SetIOLVendorID(0x1234);
            Assert.Equal(("FA 515", 0x1234u), (fa.GetIOLProductName(), fa.GetIOLVendorID()));
            fa.RestoreIOLDefaults();
            Assert.Equal(0xFF00FF00u, standIn.Modbus.getU32(FaModbus.MOD_ADR_IOL_DEFAULTS));

            standIn.Modbus.setFloat(FaModbus.MOD_ADR_TEMP_C, 21.5f);
            standIn.Modbus.setFloat(FaModbus.MOD_ADR_FP, -42f);
            standIn.Modbus.setU32(FaModbus.MOD_ADR_CNTR, 1000);
            standIn.Modbus.setU32(FaModbus.MOD_ADR_FREQR, 99);
            standIn.Modbus.setU32(FaModbus.MOD_ADR_CNTS, 2000);
            // 90061 seconds is 86400 + 3600 + 60 + 1, so the run-time counter is expected to
            // format as one day, hour, minute and second.
            standIn.Modbus.setU32(FaModbus.MOD_ADR_RTCOUNT, 90061);
            Assert.Equal((21.5f, -42f), (fa.getTemp(), fa.getFrostP()));
            CntRs counts = fa.getCntRS();
            Assert.Equal((1000u, 2000u), (counts.CntR, counts.CntS));
            Assert.Equal("1d 1h 1m 1s", fa.getRTCount());
            fa.ResetRTCount();
            // The reset is checked on the production run-time register, not on the register that
            // was preset above.
            Assert.Equal(0u, standIn.Modbus.getU32(FaModbus.MOD_ADR_RTCOUNT_PROD));
        }

        [Theory]
        [InlineData(true, false, 0x0001)]
        [InlineData(false, true, 0x0100)]
        public void BoundaryEnablesTravelInOneStateWord(bool autoCal, bool boundary, ushort stateWord)
        {
            using var standIn = StandIn.Tcp();
            var fa = new FaModbus(standIn.Modbus);

            fa.setBoundary(new Boundary { AutoCalEnable = autoCal, BoundaryEnable = boundary, AutoCalReloadEnable = true, UpperBoundary = 1.5f, BoundaryRandomDeviation = -2f });

            // Auto calibration is expected in the low byte of the first word and the boundary
            // enable in its high byte. The reload enable, set true in every case, shows as 1 in
            // the second word.
            Assert.Equal(new ushort[] { stateWord, 1 }, standIn.Sensor.Read(FaModbus.MOD_ADR_BOUNDARY, 2));
            Boundary read = fa.getBoundary();
            Assert.Equal((autoCal, boundary, true, 1.5f, -2f), (read.AutoCalEnable, read.BoundaryEnable, read.AutoCalReloadEnable, read.UpperBoundary, read.BoundaryRandomDeviation));
        }

        [Fact]
        public void AnySetBitOfAStateByteEnablesIt()
        {
            using var standIn = StandIn.Tcp();
            // 0x8040 sets one bit in each byte of the first word, neither of them the lowest bit.
            // The second word is 0, so reload reads back false.
            standIn.Sensor.Preset(FaModbus.MOD_ADR_BOUNDARY, 0x8040, 0);

            Boundary read = new FaModbus(standIn.Modbus).getBoundary();

            Assert.Equal((true, true, false), (read.AutoCalEnable, read.BoundaryEnable, read.AutoCalReloadEnable));
        }

        [Theory]
        [InlineData(ePressureType.ePTYPE_barometric, 0u)]
        public void AWrittenInternalPressureTypeReadsBackTheSame(ePressureType type, uint register)
        {
            using var standIn = StandIn.Tcp();
            var fa = new FaModbus(standIn.Modbus);

            fa.setInternalPressureSettings(new InternalPressure { Type = type, Offset = 0.75f });

            // Barometric is expected to be stored as 0 in the internal pressure register.
            Assert.Equal(register, standIn.Modbus.getU32(FaModbus.MOD_ADR_INTERNAL_PRES));
            InternalPressure read = fa.getInternalPressureSettings();
            Assert.Equal((type, 0.75f), (read.Type, read.Offset));
        }
    }
}
