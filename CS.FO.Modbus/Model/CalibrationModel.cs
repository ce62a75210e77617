/*
 * Holds a calibration Date word together with its list of raw-to-calibrated point pairs.
 */
using System.Collections.Generic;

namespace CS.FO.Modbus.Model
{
    public class CalibrationModel
    {
        public uint Date;
        public List<CalibrationValueModel> CalibrationValues;

        public CalibrationModel()
        {

        }
    }
}
