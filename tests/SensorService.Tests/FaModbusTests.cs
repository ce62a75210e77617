using System;
using System.Collections.Generic;
using FA5xx_Common;
using FaModbusLib;
using HumCalibration;
using Xunit;

namespace SensorService.Tests
{
    public class FaModbusTests
    {
        [Fact]
        public void SettingsAndCalibrationReadBackAndLiveValuesComeFromTheSensor()
        {
            using var standIn = StandIn.Tcp();
            var fa = new FaModbus(standIn.Modbus);

            fa.setCalVal(new List<CalibrationPoint>
            {
                new CalibrationPoint(23f, 10f, 300, 100, 200, 53.5f),
                new CalibrationPoint(22f, -40f, 301, 101, 201, 0.8f),
            });
            List<CalibrationPoint> points = fa.getCalVal();
            Assert.Equal(new[] { -40f, 10f }, points.ConvertAll(p => p.FrostP));
            Assert.Equal((22f, 301u, 101u, 201u, 0.8f), (points[0].Temp, points[0].CntM, points[0].CntR, points[0].CntS, (float)points[0].RelHum));

            fa.setTempCompVal(new CalibrationPoint(60f, -10f, 7, 8, 9, 3.5f), true);
            var tempComp = new CalibrationPoint();
            Assert.True(fa.getTempCompVal(ref tempComp));
            Assert.Equal((60f, -10f, 7u, 8u, 9u), (tempComp.Temp, tempComp.FrostP, tempComp.CntM, tempComp.CntR, tempComp.CntS));

            var filter = new FilterGrade { InputFilterGrade = 3, Filter2StageGrade = 4 };
            filter.Filter2Stage[1] = new S2StageFilter { FilterGrade = 5, Boundary = -20f, Hysteresis = 2.5f };
            fa.SetInputFilterGrade(filter);
            FilterGrade readFilter = fa.GetInputFilterGrade();
            Assert.Equal((3, 4), (readFilter.InputFilterGrade, readFilter.Filter2StageGrade));
            Assert.Equal(filter.Filter2Stage, readFilter.Filter2Stage);

            fa.setAutoCalStability(new AutoCalibrationStability { Enable = true, Prescaler = 12, TemperatureDeviation = 0.25f });
            AutoCalibrationStability stability = fa.getAutoCalStability();
            Assert.Equal((true, 12, 0.25f), (stability.Enable, stability.Prescaler, stability.TemperatureDeviation));

            fa.setSysPresSet(new SystemPressure { SysPresExtEnable = true, SysPres = 7.5f, RefPres = 1.013f });
            SystemPressure pressure = fa.getSysPresSet();
            Assert.Equal((true, 7.5f, 1.013f), (pressure.SysPresExtEnable, pressure.SysPres, pressure.RefPres));

            fa.setStdOffset(new Offset { Cnt = 4, Temp = 21f, SensorDp = -30f, RefDp = -31f, RelHumOffset = 0.5f });
            Offset offset = fa.getStdOffset();
            Assert.Equal((4, 21f, -30f, -31f, 0.5f), (offset.Cnt, offset.Temp, offset.SensorDp, offset.RefDp, offset.RelHumOffset));

            var date = new DateTime(2024, 5, 6, 7, 8, 9);
            fa.setOnePointCalibDate(date);
            Assert.Equal(date, fa.getOnePointCalibDate());
            fa.resetOnePointCalib();
            Assert.True(float.IsNaN(standIn.Modbus.getFloat(FaModbus.MOD_ADR_ONEPC_VAL)));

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
            standIn.Modbus.setU32(FaModbus.MOD_ADR_RTCOUNT, 90061);
            Assert.Equal((21.5f, -42f), (fa.getTemp(), fa.getFrostP()));
            CntRs counts = fa.getCntRS();
            Assert.Equal((1000u, 2000u), (counts.CntR, counts.CntS));
            Assert.Equal("1d 1h 1m 1s", fa.getRTCount());
            fa.ResetRTCount();
            Assert.Equal(0u, standIn.Modbus.getU32(FaModbus.MOD_ADR_RTCOUNT_PROD));
        }

        [Theory]
        [InlineData(false, false, 0x0000)]
        [InlineData(true, false, 0x0001)]
        [InlineData(false, true, 0x0100)]
        [InlineData(true, true, 0x0101)]
        public void BoundaryEnablesTravelInOneStateWord(bool autoCal, bool boundary, ushort stateWord)
        {
            using var standIn = StandIn.Tcp();
            var fa = new FaModbus(standIn.Modbus);

            fa.setBoundary(new Boundary { AutoCalEnable = autoCal, BoundaryEnable = boundary, AutoCalReloadEnable = true, UpperBoundary = 1.5f, BoundaryRandomDeviation = -2f });

            Assert.Equal(new ushort[] { stateWord, 1 }, standIn.Sensor.Read(FaModbus.MOD_ADR_BOUNDARY, 2));
            Boundary read = fa.getBoundary();
            Assert.Equal((autoCal, boundary, true, 1.5f, -2f), (read.AutoCalEnable, read.BoundaryEnable, read.AutoCalReloadEnable, read.UpperBoundary, read.BoundaryRandomDeviation));
        }

        [Fact]
        public void AnySetBitOfAStateByteEnablesIt()
        {
            using var standIn = StandIn.Tcp();
            standIn.Sensor.Preset(FaModbus.MOD_ADR_BOUNDARY, 0x8040, 0);

            Boundary read = new FaModbus(standIn.Modbus).getBoundary();

            Assert.Equal((true, true, false), (read.AutoCalEnable, read.BoundaryEnable, read.AutoCalReloadEnable));
        }

        [Theory]
        [InlineData(ePressureType.ePTYPE_barometric, 0u)]
        [InlineData(ePressureType.ePTYPE_gauge, 1u)]
        public void AWrittenInternalPressureTypeReadsBackTheSame(ePressureType type, uint register)
        {
            using var standIn = StandIn.Tcp();
            var fa = new FaModbus(standIn.Modbus);

            fa.setInternalPressureSettings(new InternalPressure { Type = type, Offset = 0.75f });

            Assert.Equal(register, standIn.Modbus.getU32(FaModbus.MOD_ADR_INTERNAL_PRES));
            InternalPressure read = fa.getInternalPressureSettings();
            Assert.Equal((type, 0.75f), (read.Type, read.Offset));
        }
    }
}
