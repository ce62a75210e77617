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
            Assert.Equal(("12345678", "00501234", "00000042"), (oc.getPidSerial(), oc.getPidPartNum(), oc.getPidProductionCode()));
            Assert.Equal(("2.07", "3.01"), (oc.getPidSwVersion(), oc.getPidHwVersion()));
            Assert.Equal(new DateTime(2023, 1, 2, 3, 4, 5), oc.getPidProductionDate());
            Assert.Equal(new DateTime(2024, 6, 7), oc.getPidCalDate());
        }

        [Fact]
        public void CalibrationRecordsAndDeviceDataGoThroughTheirRegisters()
        {
            using var standIn = StandIn.Tcp();
            var oc = new OcModbus(standIn.Modbus);

            Assert.Equal("unused", oc.getPidCalibrationDescription(3).Name);
            oc.setPidCalibrationDescription(new PidCalibrationDescription { Date = new DateTime(2024, 2, 3), Name = "Benzene 1", FactoryLock = true, CalibrationType = 2 }, 3);
            PidCalibrationDescription description = oc.getPidCalibrationDescription(3);
            Assert.Equal((3, new DateTime(2024, 2, 3), "Benzene 1", true, 2u), (description.Index, description.Date, description.Name, description.FactoryLock, description.CalibrationType));

            oc.setPidCalibrationParameter(new PidCalibrationParameter { PidIdentifier = "PID-7", SelectedGas = 1, PidZero_mV = 12.5f, PidTk_mV = -0.5f });
            PidCalibrationParameter parameter = oc.getPidCalibrationParameter();
            Assert.Equal(("PID-7", 1u, 12.5f, -0.5f), (parameter.PidIdentifier, parameter.SelectedGas, parameter.PidZero_mV, parameter.PidTk_mV));

            var item = new PidCalibrationItem { PointNumber = 15 };
            item.Points[14] = new PidCalibrationPoint { Raw = 950f, Reference = 0.5f };
            item.CalibrationCondition.LampIntenisityRef = 77f;
            item.Parameters[9] = -1.25f;
            oc.setPidCalibrationItem(item, 14);
            PidCalibrationItem readItem = oc.getPidCalibrationItem(14);
            Assert.Equal((15u, 950f, 0.5f, 77f, -1.25f), (readItem.PointNumber, readItem.Points[14].Raw, readItem.Points[14].Reference, readItem.CalibrationCondition.LampIntenisityRef, readItem.Parameters[9]));

            oc.copyPidCalibrationItem(2, 5);
            Assert.Equal(0x00050002u, standIn.Modbus.getU32(33002));
            oc.unlockPidCalibrationItem(6);
            Assert.Equal(6u, standIn.Modbus.getU32(33006));

            oc.setCalibrationAdjustment(new PidCalibrationAdjustment { Offset = 0.1f, ResponseFactor = 1.2f });
            PidCalibrationAdjustment adjustment = oc.getCalibrationAdjustment();
            Assert.Equal((0.1f, 1.2f), (adjustment.Offset, adjustment.ResponseFactor));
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
            oc.SetHeatingCartridgeMounted(!oc.GetHeatingCartridgeMounted());

            Assert.Equal(3u, standIn.Modbus.getU32(stateRegister));
            Assert.Equal(0u, standIn.Modbus.getU32((ushort)(4802 - stateRegister)));
            Assert.Equal(toggled, standIn.Modbus.getU32(60100));
        }
    }
}
