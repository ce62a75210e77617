/*
 * A value with its minimum and maximum, as the sensor keeps them side by side in its registers.
 * They hold floats or U32 counts alike, so each formats itself with the unit's format ("F2", "D").
 */
namespace SensorData
{
    public class MinMaxValue
    {
        public dynamic Value { get; set; }
        public dynamic Min { get; set; }
        public dynamic Max { get; set; }
    }
}
