/*
 * Replacement for the HumCalibration library (not served here), written from its callers: relative
 * humidity from temperature and frost point with the Magnus formulas (Sonntag 1990 coefficients),
 * vapour pressure over ice below 0 °C and over water above.
 */
using System;

namespace HumCalibration
{
    public static class HumCalib
    {
        /// <summary>Saturation vapour pressure in hPa over water (t in °C).</summary>
        private static double SatVapPresWater(double t) => 6.112 * Math.Exp(17.62 * t / (243.12 + t));

        /// <summary>Saturation vapour pressure in hPa over ice (t in °C).</summary>
        private static double SatVapPresIce(double t) => 6.112 * Math.Exp(22.46 * t / (272.62 + t));

        /// <summary>Relative humidity in % at the temperature for the frost point (both in °C).</summary>
        public static double CalcRelHum(double temperature, double frostPoint)
        {
            double partial = frostPoint < 0 ? SatVapPresIce(frostPoint) : SatVapPresWater(frostPoint);
            return 100.0 * partial / SatVapPresWater(temperature);
        }
    }
}
