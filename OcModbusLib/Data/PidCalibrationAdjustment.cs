/*
 * Mutable data holder: Offset starts at zero, ResponseFactor at 1.
 */
namespace OcModbusLib.Data
{
    public class PidCalibrationAdjustment
    {
        public float Offset;
        public float ResponseFactor = 1;
    }
}
