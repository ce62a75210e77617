/*
 * Tests PidCertification and PidCertMeasResult. A certificate is built from calibration data
 * serialised to JSON, where the calibration has first made a round trip through OcModbus
 * registers. Single results are fed chosen deltas to check the ISO class bands, the in-range
 * tolerance, the halving of the zero point and the parsing of the customer property.
 */
using System.Collections.Generic;
using System.Globalization;
using OcModbusLib;
using OcModbusLib.Data;
using Utilities;
using Xunit;

namespace SensorService.Tests
{
    public class PidCertificationTests
    {
        [Fact]
        public void CertificateFromTheCalibrationReadFromTheSensor()
        {
            // Invariant culture keeps formatted text such as "20.5 °C" independent of the
            // machine's settings.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            using var standIn = StandIn.Tcp();
            var oc = new OcModbus(standIn.Modbus);
            var item = new PidCalibrationItem { PointNumber = 4 };
            float[,] points = { { 100f, 0.00001f }, { 110f, 0.001f }, { 420f, 0.032f }, { 740f, 0.064f } };
            for (int i = 0; i < 4; i++)
                item.Points[i] = new PidCalibrationPoint { Raw = points[i, 0], Reference = points[i, 1] };
            item.CalibrationCondition.Tref = 20.5f;
            oc.setPidCalibrationItem(item, 0);
            var calData = new PidDBData { BottleSerialNumber = "B-17", Calibration = oc.getPidCalibrationItem(0) };
            // Only positions 1, 2, 7 and 8 end up in the results, so checks 5 and 12 are passed
            // over.
            foreach (var (number, concentration, voltage) in new[] { (1, 0.01f, 101f), (2, 1f, 111f), (5, 8f, 180f), (7, 32f, 421f), (8, 64f, 735f), (12, 64f, 740f) })
                calData.CheckList.Add(new PidCheck { Number = number, Concentration = concentration, ActualVoltage = voltage });

            var certificate = new PidCertification();
            certificate.Populate(JsonExport.ToString(calData, false));

            Assert.Equal(new[] { 1, 2, 7, 8 }, certificate.Results.ConvertAll(r => r.Position));
            PidCertMeasResult high = certificate.Results[3];
            Assert.Equal(10, high.CalibRun.Quot_mvppb, 6);
            // Against the 64 required at position 8, the reading of 63.4 gives the −0.6 deviation
            // used in the next assertion.
            Assert.Equal(63.4, high.Act_Value_PPB, 6);
            Assert.Equal(-0.6 * 0.003204660771582171, high.Deviation_Absolute_MGM3, 9);
            Assert.Equal((true, 3, "III"), (high.InRange, high.IsoClass, high.IsoClassRoman));
            Assert.Equal((0.1, 0.0), (certificate.Results[0].Act_Value_PPB, certificate.Results[0].Req_Value_MGM3));
            Assert.Equal(("B-17", "20.5 °C"), (certificate.Bottle.SerialNumber, certificate.Conditions.TemperatureReference));
            Assert.Contains("\"IsoClassRoman\": \"III\"", certificate.ToJson());
        }

        [Theory]
        [InlineData(3.0, 1, "I")]
        [InlineData(30.0, 2, "II")]
        [InlineData(300.0, 3, "III")]
        [InlineData(1500.0, 4, "IV")]
        [InlineData(3000.0, 5, "V")]
        [InlineData(3200.0, 6, "VI")]
        public void TheIsoClassFollowsTheMeasuredConcentration(double ppb, int isoClass, string roman)
        {
            var result = new PidCertMeasResult { Req_Value_PPB_Ideal = 1 };
            result.CheckRun.Delta = ppb;
            // With Quot_mvppb at 1, the delta stands directly for the reading, so each row places
            // it in one ISO band.
            result.CalibRun.Quot_mvppb = 1;

            result.CalcReadings();

            Assert.Equal((isoClass, roman), (result.IsoClass, result.IsoClassRoman));
        }

        [Theory]
        [InlineData(0.01, 0.0, 0.93, true)]
        [InlineData(0.01, 0.0, 0.94, false)]
        [InlineData(1.0, 0.0, 1.56, true)]
        [InlineData(1.0, 0.0, 1.57, false)]
        [InlineData(64.0, 0.2, 68.0, true)]
        [InlineData(64.0, 0.2, 70.0, false)]
        [InlineData(64.0, 0.2, 1.0, false)]
        public void AReadingIsInRangeWithinTenPercentWithFloorsForSmallValues(double ideal, double requiredMgm3, double actualPpb, bool inRange)
        {
            var result = new PidCertMeasResult { Req_Value_PPB_Ideal = ideal, Req_Value_MGM3 = requiredMgm3 };
            result.CheckRun.Delta = actualPpb;
            result.CalibRun.Quot_mvppb = 1;

            result.CalcReadings();

            Assert.Equal(inRange, result.InRange);
        }

        [Fact]
        public void ResultsArePopulatedFromFewerThanTwoMatchingChecks()
        {
            var calData = new PidDBData();
            calData.Calibration.Points[0] = new PidCalibrationPoint { Raw = 100f, Reference = 0.00001f };
            var certificate = new PidCertification();

            // With no checks there are no results, and a single check still yields a result at
            // position 1.
            certificate.PopulateResults(calData);
            Assert.Empty(certificate.Results);
            calData.CheckList.Add(new PidCheck { Number = 1, Concentration = 0.01f, ActualVoltage = 101f });
            certificate.PopulateResults(calData);
            Assert.Equal(1, Assert.Single(certificate.Results).Position);
        }

        [Fact]
        public void TheZeroPointIsHalvedUntilItIsInRange()
        {
            var result = new PidCertMeasResult(new PidCalibrationPoint { Raw = 100f }, new PidCheck { Number = 1, Concentration = 0.01f, ActualVoltage = 150f });

            result.BeautifyFirst(10);

            Assert.Equal((0.625, true), (result.Act_Value_PPB, result.InRange));
        }

        [Theory]
        [InlineData("0815;C-1;1", "0815", true, false, false)]
        [InlineData("0815;C-1;2", "0815", false, true, false)]
        [InlineData("0815;C-1;0", "0815", false, false, true)]
        [InlineData("0815;C-1", "", false, false, true)]
        [InlineData("0815;C-1;x", "0815", false, false, true)]
        public void TheCustomerPropertyNamesTheFaSensorAndItsOption(string prop01, string serial, bool mobile, bool sensorElement, bool stationary)
        {
            var certificate = new PidCertification();

            certificate.PopulateByCustProp01(prop01);

            // The sensor type is fixed and does not come from the property.
            Assert.Equal(("FA-505", serial), (certificate.FASensor.Type, certificate.FASensor.SerialNumber));
            Assert.Equal((mobile, sensorElement, stationary), (certificate.Options.Mobile, certificate.Options.Sensor_Element, certificate.Options.Stationary));
        }
    }
}
