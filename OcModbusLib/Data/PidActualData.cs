/*
 * Holds three float readings that OcModbus.GetPidActualData decodes from one register block.
 */
namespace OcModbusLib.Data
{
    public class PidActualData
    {
        public float OilVapor { get; set; }
        public float OilVaporFast { get; set; }
        public float VolumePollution { get; set; }
    }
}
