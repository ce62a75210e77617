/*
 * Holds one calibration: a fixed-size set of 16 point pairs, 10 float parameters, a point count
 * and the measurement conditions, and renders them as multi-line text. The constructor pre-fills
 * both lists so ToString can index them with fixed bounds.
 */
using System.Collections.Generic;

namespace OcModbusLib.Data
{
    public class PidCalibrationItem
    {
        /// <summary>
        /// Stored independently of Points.Count; nothing here changes it from zero.
        /// </summary>
        public uint PointNumber;
        public List<PidCalibrationPoint> Points = new List<PidCalibrationPoint>();
        public PidCalibrationCondition   CalibrationCondition = new PidCalibrationCondition();
        public List<float> Parameters = new List<float>();
        public PidCalibrationItem()
        {
            // Pre-filling 16 points and 10 zero parameters lets ToString index Points[0..15] and
            // Parameters[0..9]; shrinking either list below these sizes makes ToString throw
            // ArgumentOutOfRangeException, while extra entries are never printed.
            for (int i = 0; i < 16; i++)
            {
                Points.Add(new PidCalibrationPoint());
            }
            for (int i = 0; i < 10; i++)
            {
                Parameters.Add(0);
            }
        }

        public override string ToString()
        {
            string s = $"Points: {{";
            for (int i = 0; i < 16; i++)
            {
                // Doubled braces produce literal braces, so Raw 1234.56 and Reference 0.5 print as
                // {1234.6; 0.500}; the decimal separator follows the current culture.
                s += $"{{{Points[i].Raw.ToString("F1")}; {Points[i].Reference.ToString("F3")}}}";
                // Skipping the separator at the last index avoids a trailing "; ".
                if (i < 15)
                {
                    s += $"; ";
                }
            }
            s += $"}}\n";
            s += $"Parameters: {{";
            for (int i = 0; i < 10; i++)
            {
                s += $"{Parameters[i].ToString("F1")}";
                if (i < 9)
                {
                    s += $"; ";
                }
            }
            s += $"}}\n";
            // Each condition value is printed to one decimal on its own line.
            s += $"PointNumber: {PointNumber.ToString()}\n";
            s += $"Tref: {CalibrationCondition.Tref.ToString("F1")}\n";
            s += $"PressureReference: {CalibrationCondition.PressureReference.ToString("F1")}\n";
            s += $"PressureProcess: {CalibrationCondition.PressureProcess.ToString("F1")}\n";
            s += $"LampIntenisityRef: {CalibrationCondition.LampIntenisityRef.ToString("F1")}\n";
            return s;
        }
    }
}
