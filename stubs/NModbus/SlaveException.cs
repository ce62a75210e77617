/*
 * Stand-in for NModbus.SlaveException (the NModbus library is not served here): raised by the
 * ModbusLib replacement when the sensor answers a request with a Modbus exception reply.
 */
using System;

namespace NModbus
{
    public class SlaveException : Exception
    {
        public SlaveException(byte functionCode, byte slaveExceptionCode)
            : base("Modbus exception reply: function " + functionCode + ", exception code " + slaveExceptionCode)
        {
        }
    }
}
