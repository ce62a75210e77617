/*
 * Value type bundling Modbus TCP word order, identifier, port and socket timeout.
 */
using System;

namespace FA5xx_Common.Data
{
    public struct ModbusTcpSettings
    {
        public SensorData.eMbWordOrder WordOrder;
        public UInt32 Id;
        public UInt32 Port;
        public UInt32 SocketTimeout;
    }
}
