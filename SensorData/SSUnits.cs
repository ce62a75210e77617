/*
 * The units a sensor shows its values in. A display unit register holds the index of its unit in
 * `units`; the three short lists are the choices for temperature, pressure and absolute humidity.
 */
using System;

namespace SensorData
{
    public static class SSUnits
    {
        public static readonly string[] units = { "°C", "°F", "K", "%rH", "°Ctd", "°Ftd", "g/m³", "g/kg", "ppmV", "hPa", "mbar", "bar", "psi", "kPa", "MPa" };

        public static readonly string[] UnitTempList = { "°C", "°F", "K" };

        public static readonly string[] UnitPresList = { "hPa", "mbar", "bar", "psi", "kPa", "MPa" };

        public static readonly string[] UnitAbsHumList = { "g/m³", "g/kg", "ppmV" };

        public static uint getUnitIndex(string unit)
        {
            return (uint)Array.IndexOf(units, unit);
        }

        public static string getUnitName(uint index)
        {
            return index < units.Length ? units[index] : string.Empty;
        }
    }
}
