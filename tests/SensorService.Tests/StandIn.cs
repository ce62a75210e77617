using System;
using System.IO.Ports;
using ModbusLib;
using SensorData;

namespace SensorService.Tests
{
    /// <summary>The sensor stand-in started in-process, with a CsModbus connected to it.</summary>
    public sealed class StandIn : IDisposable
    {
        public readonly SensorStandIn.SensorStandIn Sensor = new SensorStandIn.SensorStandIn();
        public readonly CsModbus Modbus;
        public readonly string PortName;
        public readonly SerialPort SerialPort;
        public readonly int TcpPort;

        private StandIn(bool rtu, eMbWordOrder wordOrder)
        {
            if (rtu)
            {
                PortName = Sensor.StartRtu();
                SerialPort = new SerialPort(PortName, 19200, Parity.Even, 8, StopBits.One);
                Modbus = new CsModbus(SerialPort, 1, wordOrder);
            }
            else
            {
                TcpPort = Sensor.StartTcp();
                Modbus = new CsModbus("127.0.0.1", TcpPort, 1, wordOrder);
            }
            Modbus.Interface.Connect();
        }

        public static StandIn Tcp(eMbWordOrder wordOrder = eMbWordOrder.HiByte_LoByte_HiWord_HiByte_LoByte_LoWord) => new StandIn(false, wordOrder);

        public static StandIn Rtu(eMbWordOrder wordOrder = eMbWordOrder.HiByte_LoByte_HiWord_HiByte_LoByte_LoWord) => new StandIn(true, wordOrder);

        public void Dispose()
        {
            Modbus.Dispose();
            Sensor.Dispose();
        }
    }
}
