/*
 * Aggregates one stored record: file names, bottle details, description, parameter, calibration
 * and check list. Initializers make the nested objects and list non-null, while strings start null
 * and BottleDate at DateTime.MinValue.
 */
using System;
using System.Collections.Generic;

namespace OcModbusLib.Data
{
    public class PidDBData
    {
        public String   CalibrationFileName         { get; set; }
        public String   CheckFileName               { get; set; }

        public int      GasBottleId                 { get; set; }

        public String   BottleSerialNumber          { get; set; }
        public DateTime BottleDate                  { get; set; }

        public PidCalibrationDescription Description { get; set; } = new PidCalibrationDescription();
        public PidCalibrationParameter   Parameter   { get; set; } = new PidCalibrationParameter();
        /// <summary>
        /// A fresh PidCalibrationItem already holds 16 points and 10 parameters.
        /// </summary>
        public PidCalibrationItem        Calibration { get; set; } = new PidCalibrationItem();

        public List<PidCheck>            CheckList   { get; set; } = new List<PidCheck>();

    }
}
