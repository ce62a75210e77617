/*
 * Sensor stand-in: a stand-in for the device, not a model of it. It answers Modbus function codes
 * 3 (read holding registers) and 16 (write multiple registers) from a plain store of 65536
 * registers, on a loopback TCP port and on a serial line (on Linux a pseudo-terminal pair that it
 * opens itself). What is written is read back; every write is logged for tests to read.
 * Requests for another slave id get no reply; a block past the last register, an exception reply.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;

namespace SensorStandIn
{
    /// <summary>
    /// Preset, Read and Answer share one 65536-word array and lock it for every access, and Writes
    /// is appended under that same lock, so a read made while a request is served sees a whole
    /// block. Both transports only frame requests and replies. Each TCP client gets its own thread,
    /// which reads the 7-byte header, takes the PDU length from bytes 4 and 5 less the unit id,
    /// passes id and PDU to Answer, and copies the first four header bytes back into the reply. The
    /// serial thread gathers bytes from the pseudo-terminal master until RtuFrameLength gives a
    /// complete request, checks its CRC and appends a new CRC, low byte first. Dispose sets the
    /// stop flag, stops the listener so the blocking accept ends in a caught exception, and closes
    /// both terminal descriptors.
    /// </summary>
    public class SensorStandIn : IDisposable
    {
        public readonly ushort[] Registers = new ushort[65536];
        public readonly List<(ushort Address, ushort[] Data)> Writes = new List<(ushort, ushort[])>();
        public byte SlaveId { get; set; } = 1;

        private TcpListener _listener;
        private int _master = -1;
        private int _slave = -1;
        private volatile bool _stopped;

        public void Preset(ushort address, params ushort[] values)
        {
            lock (Registers)
                values.CopyTo(Registers, address);
        }

        public ushort[] Read(ushort address, int count)
        {
            lock (Registers)
                return Registers.AsSpan(address, count).ToArray();
        }

        /// <summary>Answers one request PDU for the given slave id; null when no reply is due.</summary>
        public byte[] Answer(byte id, byte[] pdu)
        {
            if (id != SlaveId || pdu.Length < 5)
                return null;
            int address = pdu[1] << 8 | pdu[2];
            int count = pdu[3] << 8 | pdu[4];
            if (pdu[0] != 3 && pdu[0] != 16)
                return new byte[] { (byte)(pdu[0] | 0x80), 1 };
            if (count == 0 || count > 125 || pdu[0] == 16 && pdu.Length < 6 + 2 * count)
                return new byte[] { (byte)(pdu[0] | 0x80), 3 };
            if (address + count > Registers.Length)
                return new byte[] { (byte)(pdu[0] | 0x80), 2 };
            lock (Registers)
            {
                if (pdu[0] == 3)
                {
                    var reply = new byte[2 + 2 * count];
                    reply[0] = 3;
                    reply[1] = (byte)(2 * count);
                    for (int i = 0; i < count; i++)
                    {
                        reply[2 + 2 * i] = (byte)(Registers[address + i] >> 8);
                        reply[3 + 2 * i] = (byte)Registers[address + i];
                    }
                    return reply;
                }
                var data = new ushort[count];
                for (int i = 0; i < count; i++)
                    data[i] = (ushort)(pdu[6 + 2 * i] << 8 | pdu[7 + 2 * i]);
                data.CopyTo(Registers, address);
                Writes.Add(((ushort)address, data));
                return new byte[] { 16, pdu[1], pdu[2], pdu[3], pdu[4] };
            }
        }

        #region Modbus TCP
        /// <summary>Listens on 127.0.0.1; port 0 takes a free one. Returns the port.</summary>
        public int StartTcp(int port = 0)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            new Thread(AcceptClients) { IsBackground = true }.Start();
            return ((IPEndPoint)_listener.LocalEndpoint).Port;
        }

        private void AcceptClients()
        {
            try
            {
                while (!_stopped)
                {
                    TcpClient client = _listener.AcceptTcpClient();
                    new Thread(() => ServeClient(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void ServeClient(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    while (!_stopped)
                    {
                        byte[] header = ReadExactly(stream, 7);
                        byte[] pdu = ReadExactly(stream, (header[4] << 8 | header[5]) - 1);
                        byte[] reply = Answer(header[6], pdu);
                        if (reply == null)
                            continue;
                        var frame = new byte[7 + reply.Length];
                        Array.Copy(header, frame, 4);
                        frame[4] = (byte)((reply.Length + 1) >> 8);
                        frame[5] = (byte)(reply.Length + 1);
                        frame[6] = header[6];
                        reply.CopyTo(frame, 7);
                        stream.Write(frame, 0, frame.Length);
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n == 0)
                    throw new IOException("closed");
                read += n;
            }
            return buffer;
        }
        #endregion

        #region Modbus RTU on a pseudo-terminal
        [DllImport("libc", SetLastError = true)] private static extern int posix_openpt(int flags);
        [DllImport("libc", SetLastError = true)] private static extern int grantpt(int fd);
        [DllImport("libc", SetLastError = true)] private static extern int unlockpt(int fd);
        [DllImport("libc", SetLastError = true)] private static extern int ptsname_r(int fd, byte[] buffer, IntPtr length);
        [DllImport("libc", SetLastError = true)] private static extern int open(string path, int flags);
        [DllImport("libc", SetLastError = true)] private static extern int close(int fd);
        [DllImport("libc", SetLastError = true)] private static extern IntPtr read(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc", SetLastError = true)] private static extern IntPtr write(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc", SetLastError = true)] private static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc", SetLastError = true)] private static extern int tcsetattr(int fd, int action, byte[] termios);
        [DllImport("libc")] private static extern void cfmakeraw(byte[] termios);

        private const int O_RDWR = 2, O_NOCTTY = 0x100;

        /// <summary>Opens a pseudo-terminal pair and answers on it; returns the serial port name.</summary>
        public string StartRtu()
        {
            _master = posix_openpt(O_RDWR | O_NOCTTY);
            if (_master < 0 || grantpt(_master) != 0 || unlockpt(_master) != 0)
                throw new IOException("no pseudo-terminal: errno " + Marshal.GetLastWin32Error());
            var name = new byte[128];
            ptsname_r(_master, name, (IntPtr)name.Length);
            string path = System.Text.Encoding.ASCII.GetString(name).TrimEnd('\0');
            // Kept open so that the line stays up while the program closes and opens its port.
            _slave = open(path, O_RDWR | O_NOCTTY);
            var termios = new byte[256];
            tcgetattr(_slave, termios);
            cfmakeraw(termios);
            tcsetattr(_slave, 0, termios);
            new Thread(ServeSerial) { IsBackground = true }.Start();
            return path;
        }

        private void ServeSerial()
        {
            var buffer = new byte[512];
            var frame = new List<byte>();
            while (!_stopped)
            {
                int n = (int)read(_master, buffer, (IntPtr)buffer.Length);
                if (n <= 0)
                {
                    Thread.Sleep(10);
                    continue;
                }
                for (int i = 0; i < n; i++)
                    frame.Add(buffer[i]);
                int length;
                while ((length = RtuFrameLength(frame)) > 0 && frame.Count >= length)
                {
                    byte[] request = frame.GetRange(0, length).ToArray();
                    frame.RemoveRange(0, length);
                    ushort crc = Crc16(request, length - 2);
                    if (request[length - 2] != (byte)crc || request[length - 1] != (byte)(crc >> 8))
                    {
                        frame.Clear();
                        break;
                    }
                    byte[] reply = Answer(request[0], request.AsSpan(1, length - 3).ToArray());
                    if (reply == null)
                        continue;
                    var answer = new byte[reply.Length + 3];
                    answer[0] = request[0];
                    reply.CopyTo(answer, 1);
                    ushort replyCrc = Crc16(answer, answer.Length - 2);
                    answer[answer.Length - 2] = (byte)replyCrc;
                    answer[answer.Length - 1] = (byte)(replyCrc >> 8);
                    write(_master, answer, (IntPtr)answer.Length);
                }
            }
        }

        /// <summary>Length of the request that starts the buffer, or 0 while it is still unknown.</summary>
        private static int RtuFrameLength(List<byte> frame)
        {
            if (frame.Count < 2)
                return 0;
            if (frame[1] != 16)
                return 8;
            return frame.Count < 7 ? 0 : 9 + frame[6];
        }

        private static ushort Crc16(byte[] data, int length)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < length; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 1) != 0 ? (ushort)(crc >> 1 ^ 0xA001) : (ushort)(crc >> 1);
            }
            return crc;
        }
        #endregion

        public void Dispose()
        {
            _stopped = true;
            _listener?.Stop();
            if (_slave >= 0)
                close(_slave);
            if (_master >= 0)
                close(_master);
        }
    }
}
