/*
 * A sensor's identity as read from its identity block (CS_Sensor.GetFactoryData): the property
 * names are the field names the factory data rows use.
 */
using System;

namespace SensorData
{
    public class FactoryData
    {
        public uint CodeSignature { get; set; }
        public uint ProductionCode { get; set; }
        public string SerialNumber { get; set; }
        public string SoftwareVersion { get; set; }
        public string HardwareVersion { get; set; }
        public DateTime ProductionDate { get; set; }
        public DateTime CalibrationDate { get; set; }
        public string PartNumber { get; set; }
    }
}
