/*
 * Replacement for the HumCalibration library (not served here), written from its callers: one point
 * of an FA humidity calibration table, the sensor's counts at a temperature and frost point.
 */
using System;

namespace HumCalibration
{
    public class CalibrationPoint
    {
        public float Temp { get; set; }
        public float FrostP { get; set; }
        public UInt32 CntM { get; set; }
        public UInt32 CntR { get; set; }
        public UInt32 CntS { get; set; }
        public double RelHum { get; set; }

        public CalibrationPoint() { }

        public CalibrationPoint(float temp, float frostP, UInt32 cntM, UInt32 cntR, UInt32 cntS, float relHum)
        {
            Temp = temp;
            FrostP = frostP;
            CntM = cntM;
            CntR = cntR;
            CntS = cntS;
            RelHum = relHum;
        }
    }
}
