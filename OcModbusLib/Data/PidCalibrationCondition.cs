/*
 * Four zero-default floats, embedded in PidCalibrationItem and printed there to one decimal.
 */
namespace OcModbusLib.Data
{
    public class PidCalibrationCondition
    {
        public float Tref;
        public float PressureReference;
        public float PressureProcess;
        public float LampIntenisityRef;
    }
}
