namespace FA5xx_Common
{
    /// <summary>
    /// One offset record (standard offset and one-point calibration): counts, temperature, sensor and
    /// reference dew point, and the relative humidity offset.
    /// </summary>
    public class Offset
    {
        public ushort Cnt;
        public float Temp;
        public float SensorDp;
        public float RefDp;
        public float RelHumOffset;
    }

    /// <summary>
    /// The one-point calibration in force: its relative humidity offset and count.
    /// </summary>
    public class OnePointCalibration
    {
        public float relHumOffset;
        public int cnt;
    }
}
