/*
 * Tests OcModbus directly at register level. Identity strings and dates are written over an RTU
 * serial line opened by port name. Calibration copy and device data registers are checked over
 * TCP. Calibration record indices are bounds-checked, and the test also covers which register the
 * heating state goes to depending on the options word. Values go in through OcModbus setters or
 * raw register writes through the StandIn's CsModbus and are checked from the other side.
 */
using System;
using OcModbusLib;
using OcModbusLib.Data;
using Xunit;

namespace SensorService.Tests
{
    public class OcModbusTests
    {
        [Fact]
        public void PidIdentityReadsBackOverTheSerialLineOpenedByName()
        {
            using var sensor = new SensorStandIn.SensorStandIn();
            string portName = sensor.StartRtu();
            // The two words preset here read back as the software version "2.07".
            sensor.Preset(30002, 2, 7);
            using var oc = new OcModbus(portName);
            oc.Connect();

            oc.setPidSerial("12345678");
            oc.setPidPartNum("501234");
            oc.setPidProductionCode("42");
            oc.setPidHwVersion("3.01");
            oc.setPidProductionDate(new DateTime(2023, 1, 2, 3, 4, 5));
            oc.setPidCalibrationDate(new DateTime(2024, 6, 7));

            Assert.True(oc.TestConnection());
            // Numeric identity fields come back zero-padded to eight digits, so "501234" reads as
            // "00501234".
            Assert.Equal(("12345678", "00501234", "00000042"), (oc.getPidSerial(), oc.getPidPartNum(), oc.getPidProductionCode()));
            Assert.Equal(("2.07", "3.01"), (oc.getPidSwVersion(), oc.getPidHwVersion()));
            Assert.Equal(new DateTime(2023, 1, 2, 3, 4, 5), oc.getPidProductionDate());
            Assert.Equal(new DateTime(2024, 6, 7), oc.getPidCalDate());
        }

        [Fact]
        public void CalibrationCopyAndDeviceDataGoThroughTheirRegisters()
        {
            using var standIn = StandIn.Tcp();
            var oc = new OcModbus(standIn.Modbus);

            oc.copyPidCalibrationItem(2, 5);
            // The copy request packs the target index in the high word and the source in the low
            // word: copying 2 to 5 gives 0x00050002.
            Assert.Equal(0x00050002u, standIn.Modbus.getU32(33002));
            oc.setForcedPressureRefSlope(0.03f);
            Assert.Equal(0.03f, oc.getForcedPressureRefSlope());

            standIn.Modbus.setFloat(20008, 123.5f);
            standIn.Modbus.setFloat(20036, 120.25f);
            standIn.Modbus.setFloat(20110, 9.5f);
            standIn.Modbus.setFloat(1030, 0.004f);
            PidDiagnosticData diagnostic = oc.GetPidDiagnosticData();
            Assert.Equal((123.5f, 120.25f, 9.5f), (diagnostic.PidVoltage, diagnostic.PidVoltageFiltered, diagnostic.PidIlluminationRaw));
            Assert.Equal((123.5f, 120.25f), (oc.getPidVoltage(), oc.getPidVoltageFiltered()));
            Assert.Equal((0.004f, 0.004f), (oc.GetPidActualData().VolumePollution, oc.GetVolumePollution()));

            oc.synchronizeLocalTime();
            // The value written is Unix seconds and must lie within the five seconds before the
            // check.
            Assert.InRange(standIn.Modbus.getU32(3002), (uint)ModbusLib.CsModbus.ToUnixtime(DateTime.Now) - 5, (uint)ModbusLib.CsModbus.ToUnixtime(DateTime.Now));
            oc.SetLampIntensityToLow(0.2f);
            Assert.Equal(0.2f, standIn.Modbus.getFloat(oc.MOD_ADR_LAMP_INTENSITY_TO_LOW));
            oc.setFactoryMode();
            Assert.Equal(1u, standIn.Modbus.getU32(ModbusLib.CsModbus.MOD_ADR_FACTORY_MODE));
        }

        [Theory]
        [InlineData("getDescription")]
        [InlineData("setDescription")]
        [InlineData("getItem")]
        [InlineData("setItem")]
        [InlineData("clear")]
        [InlineData("copyFrom")]
        [InlineData("copyTo")]
        [InlineData("lock")]
        [InlineData("unlock")]
        public void ACalibrationIndexPastTheLastRecordIsRefusedBeforeAnyTransfer(string operation)
        {
            using var standIn = StandIn.Tcp();
            var oc = new OcModbus(standIn.Modbus);
            Action<ushort> call = operation switch
            {
                "getDescription" => i => oc.getPidCalibrationDescription(i),
                "setDescription" => i => oc.setPidCalibrationDescription(new PidCalibrationDescription { Name = "x" }, i),
                "getItem" => i => oc.getPidCalibrationItem(i),
                "setItem" => i => oc.setPidCalibrationItem(new PidCalibrationItem(), i),
                "clear" => i => oc.clearPidCalibrationItem(i),
                "copyFrom" => i => oc.copyPidCalibrationItem(i, 0),
                "copyTo" => i => oc.copyPidCalibrationItem(0, i),
                "lock" => i => oc.lockPidCalibrationItem(i),
                _ => i => oc.unlockPidCalibrationItem(i),
            };

            // Index 15 throws before any request reaches the device, and 14 is still accepted, so
            // the valid range is 0 to 14.
            Assert.Throws<IndexOutOfRangeException>(() => call(15));
            Assert.Empty(standIn.Sensor.Writes);
            call(14);
        }

        [Theory]
        [InlineData(0x00000006u, 2400, 0x00000007u)]
        [InlineData(0x00000007u, 2402, 0x00000006u)]
        public void TheCartridgeFlagDecidesWhereTheHeatingStateGoes(uint options, ushort stateRegister, uint toggled)
        {
            using var standIn = StandIn.Tcp();
            var oc = new OcModbus(standIn.Modbus);
            standIn.Modbus.setU32(60100, options);

            oc.SetHeatingState(3);
            // Inverting the read flag flips only bit 0 of the options word, so 6 becomes 7 and 7
            // becomes 6.
            oc.SetHeatingCartridgeMounted(!oc.GetHeatingCartridgeMounted());

            // With bit 0 clear the state goes to 2400, and with it set the state goes to 2402.
            Assert.Equal(3u, standIn.Modbus.getU32(stateRegister));
            // Subtracting from 4802 gives the other register, 2400 or 2402, which must stay
            // untouched.
            Assert.Equal(0u, standIn.Modbus.getU32((ushort)(4802 - stateRegister)));
            Assert.Equal(toggled, standIn.Modbus.getU32(60100));
        }
    }
}
