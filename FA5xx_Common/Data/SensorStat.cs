/*
 * Turns a raw sensor status word into a single SensorStat value: the first set flag in a fixed
 * priority order, so a word with several flags reports only one of them.
 */
namespace FA5xx_Common.Data
{
    public enum SensorStat
    {
        ERR_NOERROR             = 0x00,
        ERR_NOT_CALIBRATED      = 0x01,
        ERR_LOW_VOLTAGE         = 0x02,
        ERR_INTERNAL            = 0x04,
        ERR_HUM                 = 0x08,
        ERR_HUM_RANGE           = 0x10,
        ERR_TEMP                = 0x20,
        ERR_TEMP_RANGE          = 0x40,
        ERR_NextCalElapsed      = 0x80,
    }

    public static class SSensorState
    {
        /// <summary>
        /// Example: 0x48 has ERR_HUM and ERR_TEMP_RANGE set, and the ERR_HUM test comes first, so
        /// ERR_HUM is returned. ERR_TEMP is tested before the range flags, and ERR_TEMP_RANGE
        /// before ERR_HUM_RANGE.
        /// </summary>
        public static SensorStat
        getSensorStat(uint stat)
        {
            if (stat == (uint)SensorStat.ERR_NOERROR)
                return SensorStat.ERR_NOERROR;
            else if ((stat & (uint)SensorStat.ERR_NOT_CALIBRATED) != 0x00)
                return SensorStat.ERR_NOT_CALIBRATED;
            else if ((stat & (uint)SensorStat.ERR_LOW_VOLTAGE) != 0x00)
                return SensorStat.ERR_LOW_VOLTAGE;
            else if ((stat & (uint)SensorStat.ERR_INTERNAL) != 0x00)
                return SensorStat.ERR_INTERNAL;
            else if ((stat & (uint)SensorStat.ERR_HUM) != 0x00)
                return SensorStat.ERR_HUM;
            else if ((stat & (uint)SensorStat.ERR_TEMP) != 0x00)
                return SensorStat.ERR_TEMP;
            else if ((stat & (uint)SensorStat.ERR_TEMP_RANGE) != 0x00)
                return SensorStat.ERR_TEMP_RANGE;
            else if ((stat & (uint)SensorStat.ERR_HUM_RANGE) != 0x00)
                return SensorStat.ERR_HUM_RANGE;
            else if ((stat & (uint)SensorStat.ERR_NextCalElapsed) != 0x00)
                return SensorStat.ERR_NextCalElapsed;
            // Reached only for a nonzero word with no tested bit set, one holding only bits above
            // 0x80 such as 0x100, which therefore reads as no error.
            return SensorStat.ERR_NOERROR;
        }
    }
}
