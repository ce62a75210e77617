/*
 * Defines the oil coefficients A and B and a temperature, plus an Oil type that pairs a name with
 * one parameter set.
 */
namespace CS.FO.Modbus.Model
{
    public class OilParameter
    {
        /// <summary>
        /// Default coefficients are filled in rather than zeros, so a new instance already carries
        /// usable values before any device read.
        /// </summary>
        public OilParameter()
        {
            A = -1663.33f;
            B = 7.36f;
            Temperature = 20.0f;
        }

        public OilParameter(float a, float b, float temperature)
        {
            A = a;
            B = b;
            Temperature = temperature;
        }

        public float A{ get; set; }
        public float B { get; set; }
        public float Temperature { get; set; }
    }

    public class Oil
    {
        public string Name { get; set; }
        public OilParameter Parameter { get; set; }
    }
}
