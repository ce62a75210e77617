/*
 * Holds one calibration point, pairing a raw reading with its calibrated value; both constructors
 * set only these two fields.
 */
namespace CS.FO.Modbus.Model
{
    public class CalibrationValueModel
    {
        public float Raw;
        public float Calibration;

        public CalibrationValueModel()
        {
        }

        public CalibrationValueModel(float raw, float calibration)
        {
            Raw = raw;
            Calibration = calibration;
        }
    }
}
