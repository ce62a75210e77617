/*
 * Builds a calibration certificate from exported calibration JSON. Populate parses the data and
 * pairs each check with the calibration point at the same concentration. calculateResults then
 * derives voltage deltas and mV/ppb quotients for each pair, and further Populate methods fill the
 * bottle and conditions from the same JSON. A customer property string fills the sensor serial,
 * certificate and option, and ToJson serialises the finished object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Utilities;

namespace OcModbusLib.Data
{
    public class PidCertification
    {
        public PidCertOption        Options;
        public PidCertBottle        Bottle;
        public PidCertConditions    Conditions;
        public PidCertFASensor      FASensor;

        public string               Cert_Number;     
        public string               Part_Number;
        public string               Serial_Number;
        public string               Sensor_Unit_Serial_Number;
        public string               Sensor_Serial_Number;
        public string               Sensor_Type;
        public string               Tester_Name;
        public string               Tester_Signature;
        public string               Technician_Name;
        public string               Technician_Signature;

        public DateTime             Cert_Date;
        public DateTime             Calibration_Date;
        public DateTime             Next_Calibration_Date;

        public List<PidCertMeasResult> Results;
        /// <summary>
        /// All three dates start at the local current time, and the next calibration is two years
        /// later. Only the five identity strings set here start empty; Cert_Number and the names
        /// and signatures stay null.
        /// </summary>
        public PidCertification()
        {
            Serial_Number               = "";
            Sensor_Unit_Serial_Number   = "";
            Sensor_Serial_Number        = "";
            Sensor_Type                 = "";
            Part_Number                 = "";

            Cert_Date               = DateTime.Now;
            Calibration_Date        = Cert_Date;
            Next_Calibration_Date   = Calibration_Date.AddYears(2);

            Options     = new PidCertOption();
            Bottle      = new PidCertBottle();
            Conditions  = new PidCertConditions();
            FASensor    = new PidCertFASensor();
            Results     = new List<PidCertMeasResult>();
        }

        /// <summary>
        /// Returns the first point whose Reference times 1000, rounded to three decimals, equals
        /// the check's rounded Concentration. For example, Reference 0.032 matches Concentration
        /// 32. A point scaled to zero or below never matches, and null means there was no match.
        /// </summary>
        private PidCalibrationPoint getCalibPoint(List<PidCalibrationPoint> points, PidCheck chk)
        {
            foreach (PidCalibrationPoint pt in points)
            {
                double pointRef = Math.Round(pt.Reference * 1000, 3);
                double checkRef = Math.Round(chk.Concentration, 3);
                if ((pointRef > 0) && (pointRef == checkRef))
                {
                    return pt;
                }
            }
            return null;
        }

        private void calculateResults()
        {
            double checkZero = 0;
            double calibZero = 0;
            double quotMvppb = 0;

            // The zero is the last result requested below 0.03 ppb. Without such a result both
            // zeros stay 0, and each delta equals its voltage.
            foreach (PidCertMeasResult r in Results)
            {
                if (r.Req_Value_PPB < 0.03)
                {
                    calibZero = r.CalibRun.Voltage;
                    checkZero = r.CheckRun.Voltage;
                }
            }

            foreach (PidCertMeasResult r in Results)
            {
                r.CalibRun.Delta = r.CalibRun.Voltage - calibZero;
                r.CheckRun.Delta = r.CheckRun.Voltage - checkZero;
                // Example: voltage 150 over a zero of 22 gives a delta of 128, and at 32 ppb that
                // is a quotient of 4 mV/ppb. If several results have ideal 32, the last one wins.
                if (r.Req_Value_PPB_Ideal == 32)
                {
                    quotMvppb = r.CalibRun.Delta  / r.Req_Value_PPB;
                }
            }

            foreach (PidCertMeasResult r in Results)
            {
                // Points with an ideal value of 32 ppb or less share the 32 ppb quotient, which
                // stays 0 if no such point exists. Higher points divide their own delta by their
                // requested value.
                if (r.Req_Value_PPB_Ideal <= 32)
                {
                    r.CalibRun.Quot_mvppb = quotMvppb;
                } else
                {
                    r.CalibRun.Quot_mvppb = r.CalibRun.Delta / r.Req_Value_PPB;
                }
            }

            foreach (PidCertMeasResult r in Results)
            {
                // Runs only after every quotient has been set.
                r.CalcReadings();
            }
            
            // Needs at least two results; the first is adjusted with the quotient of the second.
            if (Results.Count > 1)
                Results[0].BeautifyFirst(Results[1].CalibRun.Quot_mvppb);
        }

        /// <summary>
        /// Results is cleared first, so a null calData leaves it empty and no calculation runs.
        /// Checks without a matching point and results at Position 12 or above are dropped.
        /// </summary>
        public void PopulateResults(PidDBData calData)
        {
            Results.Clear();

            if (calData == null)
            {
                return;
            }

            foreach (PidCheck chk in calData.CheckList)
            {
                PidCalibrationPoint pt = getCalibPoint(calData.Calibration.Points,  chk);

                if (pt != null)
                {
                    PidCertMeasResult r = new PidCertMeasResult(pt, chk);
                    if (r.Position < 12)
                        Results.Add(r);
                }
            }

            calculateResults();
        }

        public void Populate(string jsonstr)
        {
            // The points are parsed a second time from the Calibration/Points content and replace
            // the list the whole-document parse produced.
            PidDBData calData   = JsonExport.FromString<PidDBData>(jsonstr);

            string calibStr     = JsonExport.GetContent(jsonstr, "Calibration");
            string pointStr     = JsonExport.GetContent(calibStr, "Points");

            calData.Calibration.Points    = JsonExport.FromString<List<PidCalibrationPoint>>(pointStr);

            // Results are built from the parsed data; every later section parses the raw JSON
            // again.
            PopulateResults(          calData);
            PopulateBottle(           jsonstr);
            PopulateOptions(          jsonstr);
            PopulateFA(               jsonstr);
            PopulateConditions( jsonstr);
        }

        public void PopulateConditions(string jsonstr)
        {
            dynamic      data    = Newtonsoft.Json.JsonConvert.DeserializeObject(JsonExport.GetContent(JsonExport.GetContent(jsonstr, "Calibration"), "CalibrationCondition"));
            Conditions.TemperatureReference    = data["Tref"];
            Conditions.PressureReference       = data["PressureReference"];
            Conditions.PressureProcess         = data["PressureProcess"];
            Conditions.LampIntenisityRef       = data["LampIntenisityRef"];

            // float.Parse uses the current culture, so under a decimal comma "23.5" reads as 235.
            // A value over 100 is therefore parsed again with the dot made a comma, giving 23.5,
            // which is stored back as "23.5 °C".
            double tempref = float.Parse(Conditions.TemperatureReference);
            if (tempref > 100)
            {
                tempref = float.Parse(Conditions.TemperatureReference.Replace(".", ","));
            }
            Conditions.TemperatureReference = tempref.ToString("#0.0 °C");
        }

        public void PopulateBottle(string jsonstr)
        {
            dynamic      data       = Newtonsoft.Json.JsonConvert.DeserializeObject(jsonstr);
            Bottle.SerialNumber     = data["BottleSerialNumber"];
            Bottle.CertNum_Analysis = data["BottleSerialNumber"];
        }

        public void PopulateOptions(string jsonstr)
        {
            
        }

        public void PopulateFA(string jsonstr)
        {
            
        }

        /// <summary>
        /// Expects "serial;certificate;option". Type is set before the length check, so it is set
        /// even for shorter strings. Option 1 means mobile, 2 means sensor element, and any other
        /// number means stationary. A null string or a bad option is swallowed, leaving whatever
        /// was already assigned.
        /// </summary>
        public void PopulateByCustProp01(string prop01)
        {
            try
            {
                FASensor.Type = "FA-505";
                string[] vals = prop01.Split(';');
                if (vals.Length < 3)
                {
                    return;
                }

                FASensor.SerialNumber   = vals[0];
                FASensor.Certificate    = vals[1];

                int optVal = Int16.Parse(vals[2]);

                Options.Stationary  = false;
                Options.Mobile      = false;
                Options.Sensor_Element = false;
                if (optVal == 1)
                {
                    Options.Mobile  = true;
                } else if (optVal == 2)
                {
                    Options.Sensor_Element = true;
                } else
                {
                    Options.Stationary = true;
                }
            } catch { }
        }

        public string ToJson()
        {
            return JsonExport.ToString(this, true);
        }

        /// <summary>
        /// Read errors from the fixed local file are not caught here.
        /// </summary>
        public void PopulateTest()
        {
            
            string file = @"C:\data\tmp\pid_calibdata.json";

           
            string jsonData = File.ReadAllText(file);

            this.Populate(jsonData);

        }
        public void SaveJsonTest()
        {
            
            string file = @"C:\data\tmp\pid_certdata.json";

            JsonExport.ToFile(this, file, true);

        }

    }
}
