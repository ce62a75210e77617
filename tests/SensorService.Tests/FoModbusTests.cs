using System;
using System.Collections.Generic;
using CS.FO.Modbus;
using CS.FO.Modbus.Model;
using ModbusLib;
using NModbus;
using SensorData;
using Xunit;

namespace SensorService.Tests
{
    public class FoModbusTests
    {
        private static void CalibrationAndOilParameterReadBack(StandIn standIn)
        {
            var fo = new FoModbus(standIn.Modbus);
            var table = new CalibrationModel
            {
                Date = 1700000000,
                CalibrationValues = new List<CalibrationValueModel> { new CalibrationValueModel(0.5f, 1.5f), new CalibrationValueModel(2.25f, -3f) }
            };

            fo.SetCalibration(table);
            fo.setOilParameter(new OilParameter(-1500f, 6.5f, 25f));

            CalibrationModel read = fo.GetCalibration();
            Assert.Equal(1700000000u, read.Date);
            Assert.Equal(2, read.CalibrationValues.Count);
            Assert.Equal(2.25f, read.CalibrationValues[1].Raw);
            Assert.Equal(-3f, read.CalibrationValues[1].Calibration);
            OilParameter oil = fo.getOilParameter();
            Assert.Equal((-1500f, 6.5f, 25f), (oil.A, oil.B, oil.Temperature));
        }

        [Fact]
        public void CalibrationTableAndOilParameterReadBackOverTcp()
        {
            using var standIn = StandIn.Tcp();
            CalibrationAndOilParameterReadBack(standIn);
        }

        [Fact]
        public void CalibrationTableAndOilParameterReadBackOverRtu()
        {
            using var standIn = StandIn.Rtu();
            CalibrationAndOilParameterReadBack(standIn);
        }

        [Theory]
        [InlineData(eMbWordOrder.HiByte_LoByte_HiWord_HiByte_LoByte_LoWord, 0x1234, 0x5678)]
        [InlineData(eMbWordOrder.WORD_ORDER_LE, 0x5678, 0x1234)]
        public void WordOrderDecidesWhichRegisterOfA32BitValueComesFirst(eMbWordOrder order, ushort first, ushort second)
        {
            using var standIn = StandIn.Tcp(order);
            standIn.Modbus.setU32(100, 0x12345678);

            Assert.Equal(new ushort[] { first, second }, standIn.Sensor.Read(100, 2));
            Assert.Equal(0x12345678u, standIn.Modbus.getU32(100));
            standIn.Modbus.setFloat(102, 21.5f);
            Assert.Equal(21.5f, standIn.Modbus.getFloat(102));
        }

        [Fact]
        public void StringsTakeTwoCharactersARegisterAndDropTrailingNuls()
        {
            var writer = new ModbusStreamWriter(eMbWordOrder.HiByte_LoByte_HiWord_HiByte_LoByte_LoWord);
            writer.Write("ABC", 3);

            ushort[] registers = writer.GetBuffer();
            Assert.Equal(new ushort[] { 0x4142, 0x4300, 0 }, registers);
            Assert.Equal("ABC", new ModbusStreamReader(registers, eMbWordOrder.WORD_ORDER_LE).ReadString(3));
        }

        [Fact]
        public void AnExceptionReplyRaisesSlaveException()
        {
            using var standIn = StandIn.Rtu();
            var error = Assert.Throws<SlaveException>(() => standIn.Modbus.Interface.ReadHoldingRegisters(65530, 10));
            Assert.Equal(2, error.SlaveExceptionCode);
        }

        [Fact]
        public void NoReplyRaisesTimeoutException()
        {
            using var standIn = StandIn.Tcp();
            standIn.Sensor.SlaveId = 7;
            standIn.Modbus.Interface.SetReadTimeout(300);
            Assert.Throws<TimeoutException>(() => standIn.Modbus.getU32(100));
        }
    }
}
