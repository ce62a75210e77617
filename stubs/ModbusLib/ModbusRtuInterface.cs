/*
 * Replacement for the ModbusLib library (not served here): Modbus RTU over a serial port, each
 * frame the slave id, the PDU and a CRC-16. The port is the caller's: an uploader may close it
 * and open it again at another baud rate.
 */
using System;
using System.IO;
using System.IO.Ports;

namespace ModbusLib
{
    public class ModbusRtuInterface : ModbusInterface
    {
        private readonly SerialPort _port;

        public ModbusRtuInterface(SerialPort port, byte slaveId) : base(slaveId)
        {
            _port = port;
        }

        public override void Connect()
        {
            if (!_port.IsOpen)
                _port.Open();
        }

        public override void Disconnect()
        {
            if (_port.IsOpen)
                _port.Close();
        }

        public override bool GetConnectionStatus() => _port.IsOpen;

        protected override byte[] Transfer(byte[] request)
        {
            var frame = new byte[request.Length + 3];
            frame[0] = _slaveId;
            request.CopyTo(frame, 1);
            ushort crc = Crc16(frame, frame.Length - 2);
            frame[frame.Length - 2] = (byte)crc;
            frame[frame.Length - 1] = (byte)(crc >> 8);

            _port.ReadTimeout = _readTimeout;
            _port.WriteTimeout = _writeTimeout;
            _port.DiscardInBuffer();
            _port.Write(frame, 0, frame.Length);

            var reply = new MemoryStream();
            var head = ReadExactly(2);
            reply.Write(head);
            if ((head[1] & 0x80) != 0)
                reply.Write(ReadExactly(3));
            else if (head[1] == 3)
            {
                var byteCount = ReadExactly(1);
                reply.Write(byteCount);
                reply.Write(ReadExactly(byteCount[0] + 2));
            }
            else
                reply.Write(ReadExactly(6));
            return CheckReply(reply.ToArray());
        }

        private byte[] CheckReply(byte[] reply)
        {
            ushort expected = Crc16(reply, reply.Length - 2);
            if (reply[reply.Length - 2] != (byte)expected || reply[reply.Length - 1] != (byte)(expected >> 8))
                throw new IOException("Modbus RTU reply with a wrong CRC");
            if (reply[0] != _slaveId)
                throw new IOException("Modbus RTU reply from slave " + reply[0] + " instead of " + _slaveId);

            var pdu = new byte[reply.Length - 3];
            Array.Copy(reply, 1, pdu, 0, pdu.Length);
            return pdu;
        }

        private byte[] ReadExactly(int count)
        {
            var buffer = new byte[count];
            int read = 0;
            while (read < count)
                read += _port.Read(buffer, read, count - read);
            return buffer;
        }

        public static ushort Crc16(byte[] data, int length)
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
    }
}
