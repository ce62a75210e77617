/*
 * Runs the manual calibration of one point by hand. A CalibrationSet is stepped from WAIT through
 * SAMPLE to END while counts and a temperature are written into the StandIn's registers and then
 * read back through CalibrationSensor.GetCalibValues. Every value written is also recorded, so the
 * expected averages can be recomputed afterwards. Resetting the sensor's running sums at the
 * change from WAIT to SAMPLE is what keeps waiting values out of the averages. The second test
 * checks that failing reads set CalibrationError and that ResetCalibValues clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using FaModbusLib;
using Sensor_Service_Software.FA5xx.Model;
using Sensor_Service_Software.FA5xx.ViewModel;
using Xunit;

namespace SensorService.Tests
{
    // P6: the manual calibration of one point, joined as FaManualHumidityCalibrationVM joins it
    // (its loop runs on a task that reports through the WPF dispatcher, so the test runs the loop).
    public class ManualCalibrationTests
    {
        [Fact]
        public void WaitsThenAveragesOnlyTheCountsAndTemperatureSampledAfterTheWait()
        {
            using var standIn = StandIn.Tcp();
            var sensor = new CalibrationSensor(new FaModbus(standIn.Modbus));
            var set = new CalibrationSet();
            var sampled = new List<uint>();

            set.Start(1, 1);
            var timing = set.TimingState;
            Assert.Equal(CalibrationSet.TimState.WAIT, timing);
            do
            {
                // counts of 5000 while waiting, rising from 1000 while sampling
                uint cnt = timing == CalibrationSet.TimState.WAIT ? 5000u : 1000u + (uint)sampled.Count;
                standIn.Modbus.setU32(FaModbus.MOD_ADR_CNTM, cnt);
                standIn.Modbus.setU32(FaModbus.MOD_ADR_CNTR, cnt + 1);
                standIn.Modbus.setU32(FaModbus.MOD_ADR_CNTS, cnt + 2);
                standIn.Modbus.setFloat(FaModbus.MOD_ADR_TEMP_C, cnt / 100f);
                sensor.GetCalibValues();
                sampled.Add(cnt);
                // timing holds the state from before the last UpdateTime. The value just read was
                // written for WAIT, so the reset drops it along with all earlier waiting reads,
                // and the list stays in step with the sensor's sums.
                if (timing == CalibrationSet.TimState.WAIT && set.TimingState == CalibrationSet.TimState.SAMPLE)
                {
                    sensor.ResetCalibValues();
                    sampled.Clear();
                }
                timing = set.TimingState;
                set.UpdateTime();
                Thread.Sleep(20);
            } while (set.TimingState != CalibrationSet.TimState.END);

            Assert.False(sensor.CalibrationError);
            Assert.Equal(sampled.Last(), sensor.CntM);
            // Each pass sleeps 20 ms, so the sampling phase can only be bounded by a range, not
            // given an exact count.
            Assert.InRange(sampled.Count, 10, 60);
            double average = sampled.Average(c => (double)c);
            Assert.Equal((uint)average, sensor.AverageCntM);
            Assert.Equal((uint)(average + 1), sensor.AverageCntR);
            Assert.Equal((uint)(average + 2), sensor.AverageCntS);
            Assert.Equal(average / 100, sensor.TempAverage, 3);
        }

        [Fact]
        public void ReadErrorsFlagTheCalibrationUntilTheSamplingStarts()
        {
            using var standIn = StandIn.Tcp();
            var sensor = new CalibrationSensor(new FaModbus(standIn.Modbus));
            // A short timeout keeps the five unanswered reads quick.
            standIn.Modbus.Interface.SetReadTimeout(50);
            standIn.Sensor.SlaveId = 2;   // the sensor no longer answers
            for (int i = 0; i < 5; i++)
                sensor.GetCalibValues();
            Assert.True(sensor.CalibrationError);

            // Starting a new sampling phase clears the error flag together with the sums.
            sensor.ResetCalibValues();
            Assert.False(sensor.CalibrationError);
        }
    }
}
