/*
 * A value a sensor can send over its meter bus, with the units it can be sent in.
 */
using System.Collections.Generic;

namespace SensorData
{
    public class ValUnit
    {
        public string Value { get; set; }
        public List<string> UnitList { get; set; } = new List<string>();
    }
}
