/*
 * Replacement for the ModbusLib library (not served here): Modbus TCP, each request behind an
 * MBAP header (transaction id, protocol 0, length, unit id).
 */
using System;
using System.IO;
using System.Net.Sockets;

namespace ModbusLib
{
    public class ModbusTcpInterface : ModbusInterface
    {
        private readonly string _host;
        private readonly int _port;
        private TcpClient _client;
        private ushort _transaction;

        public ModbusTcpInterface(string host, int port, byte slaveId) : base(slaveId)
        {
            _host = host;
            _port = port;
        }

        public override void Connect()
        {
            Disconnect();
            _client = new TcpClient();
            _client.Connect(_host, _port);
        }

        public override void Disconnect()
        {
            _client?.Close();
            _client = null;
        }

        public override bool GetConnectionStatus() => _client != null && _client.Connected;

        protected override byte[] Transfer(byte[] request)
        {
            NetworkStream stream = _client.GetStream();
            stream.ReadTimeout = _readTimeout;
            stream.WriteTimeout = _writeTimeout;

            _transaction++;
            var frame = new byte[7 + request.Length];
            frame[0] = (byte)(_transaction >> 8);
            frame[1] = (byte)_transaction;
            frame[4] = (byte)((request.Length + 1) >> 8);
            frame[5] = (byte)(request.Length + 1);
            frame[6] = _slaveId;
            request.CopyTo(frame, 7);
            try
            {
                stream.Write(frame, 0, frame.Length);
                byte[] header;
                do
                    header = ReadExactly(stream, 7);
                while ((ushort)(header[0] << 8 | header[1]) != _transaction);
                return ReadExactly(stream, (header[4] << 8 | header[5]) - 1);
            }
            catch (IOException ex) when (ex.InnerException is SocketException socketError && socketError.SocketErrorCode == SocketError.TimedOut)
            {
                throw new TimeoutException("No Modbus TCP reply within " + _readTimeout + " ms", ex);
            }
        }

        private static byte[] ReadExactly(NetworkStream stream, int count)
        {
            var buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n == 0)
                    throw new IOException("Modbus TCP connection closed by the sensor");
                read += n;
            }
            return buffer;
        }
    }
}
