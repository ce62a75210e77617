/*
 * Plain data holder with a single float Slope field, initially zero.
 */
namespace OcModbusLib.Data
{
    public class ForcedPressureSetting
    {
        public float Slope;
    }
}
