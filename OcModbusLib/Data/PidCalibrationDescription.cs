/*
 * Plain record of five public fields; PidDBData initializes one per instance.
 */
using System;

namespace OcModbusLib.Data
{
    public class PidCalibrationDescription
    {
        public ushort Index;
        public DateTime Date;
        public String Name;
        public bool FactoryLock;
        public uint CalibrationType;
    }
}
