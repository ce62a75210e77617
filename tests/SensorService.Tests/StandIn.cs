/*
 * Starts a SensorStandIn in process and connects a CsModbus to it, either over TCP or over an RTU
 * serial line at 19200 baud with even parity. Tests create it through Tcp or Rtu and dispose it,
 * which closes the client before the server.
 */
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
        public readonly SerialPort SerialPort;

        private StandIn(bool rtu)
        {
            if (rtu)
            {
                SerialPort = new SerialPort(Sensor.StartRtu(), 19200, Parity.Even, 8, StopBits.One);
                Modbus = new CsModbus(SerialPort, 1, eMbWordOrder.HiByte_LoByte_HiWord_HiByte_LoByte_LoWord);
            }
            else
                Modbus = new CsModbus("127.0.0.1", Sensor.StartTcp(), 1);
            // Connecting here means each test has a live connection as soon as construction
            // returns.
            Modbus.Interface.Connect();
        }

        public static StandIn Tcp() => new StandIn(false);

        public static StandIn Rtu() => new StandIn(true);

        public void Dispose()
        {
            Modbus.Dispose();
            Sensor.Dispose();
        }
    }
}
