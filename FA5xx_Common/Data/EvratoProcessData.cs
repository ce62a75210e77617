/*
 * Process values of an Evrato sensor: the measured values with their minimum and maximum, and the
 * values derived from them.
 */
using SensorData;

namespace FA5xx_Common.Data
{
    public class EvratoProcessData
    {
        public MinMaxValue Temperature = new MinMaxValue();
        public MinMaxValue DewPoint = new MinMaxValue();
        public MinMaxValue PressureRelative = new MinMaxValue();
        public MinMaxValue PressureAbsolute = new MinMaxValue();
        public float RelativeHumidity;
        public float AbsoluteHumidity;
        public float VaporRatio;
        public float PartialPressure;
        public float AtmosphericDewpoint;
    }
}
