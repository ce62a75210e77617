/*
 * Auto-property record of one check entry, with every value zero or false by default. Nothing here
 * derives Difference or Result from the voltages and Tolerance, so the code that fills an instance
 * must set them consistently.
 */
namespace OcModbusLib.Data
{
    public class PidCheck
    {
        public int        Number            { get; set; }
        public float      Concentration     { get; set; }
        public float      TargetVoltage     { get; set; }
        public float      TargetVoltage_1   { get; set; }
        public float      TargetVoltage_2   { get; set; }
        public float      ActualVoltage_1   { get; set; }
        public float      ActualVoltage_2   { get; set; }
        public float      ActualVoltage     { get; set; }
        public float      Tolerance         { get; set; }
        public float      Difference        { get; set; }
        public float      Pressure          { get; set; }   
        public bool       Result            { get; set; }
    }
}
