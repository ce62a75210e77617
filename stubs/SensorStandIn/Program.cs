/*
 * Sensor stand-in, command line: starts the register store on a loopback TCP port and a serial
 * line, with registers preset from the arguments, and runs until Enter or Ctrl+C.
 *   --tcp PORT           Modbus TCP port on 127.0.0.1 (default 1502)
 *   --id N               slave id (default 1)
 *   --set ADDR=V[,V...]  registers from ADDR on (decimal or 0x hex)
 *   --u32 ADDR=V         a 32-bit value, high word first (word order 0xABCD)
 *   --float ADDR=V       a float, high word first
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace SensorStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var sensor = new SensorStandIn();
            int port = 1502;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                string[] preset = args[i + 1].Split('=');
                ushort address = preset.Length > 1 ? (ushort)Number(preset[0]) : (ushort)0;
                switch (args[i])
                {
                    case "--tcp": port = (int)Number(args[i + 1]); break;
                    case "--id": sensor.SlaveId = (byte)Number(args[i + 1]); break;
                    case "--set": sensor.Preset(address, preset[1].Split(',').Select(v => (ushort)Number(v)).ToArray()); break;
                    case "--u32": PresetU32(sensor, address, (uint)Number(preset[1])); break;
                    case "--float": PresetU32(sensor, address, BitConverter.SingleToUInt32Bits(float.Parse(preset[1], CultureInfo.InvariantCulture))); break;
                    default: Console.Error.WriteLine("unknown option " + args[i]); return;
                }
            }

            Console.WriteLine("Modbus TCP on 127.0.0.1:" + sensor.StartTcp(port));
            if (OperatingSystem.IsLinux())
                Console.WriteLine("Modbus RTU on " + sensor.StartRtu());
            Console.WriteLine("slave id " + sensor.SlaveId + "; Enter or Ctrl+C stops");
            if (Console.IsInputRedirected)
                Thread.Sleep(Timeout.Infinite);
            Console.ReadLine();
            sensor.Dispose();
        }

        private static void PresetU32(SensorStandIn sensor, ushort address, uint value) =>
            sensor.Preset(address, (ushort)(value >> 16), (ushort)value);

        private static long Number(string text) =>
            text.StartsWith("0x") ? Convert.ToInt64(text.Substring(2), 16) : long.Parse(text);
    }
}
