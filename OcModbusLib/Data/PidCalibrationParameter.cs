/*
 * Four public fields, null or zero until assigned; PidDBData creates one per instance.
 */
using System;

namespace OcModbusLib.Data
{
    public class PidCalibrationParameter
    {
        public String PidIdentifier;
        public uint SelectedGas;
        public float PidZero_mV;
        public float PidTk_mV;
    }
}
