/*
 * Replacement for the ModbusLib library (not served here), written from its callers: the
 * Modbus master link that CsModbus hands out as its Interface. Function codes 3 (read holding
 * registers) and 16 (write multiple registers); an exception reply raises NModbus.SlaveException,
 * no reply in time a TimeoutException.
 */
using System;
using NModbus;

namespace ModbusLib
{
    public abstract class ModbusInterface : IDisposable
    {
        protected readonly byte _slaveId;
        protected int _readTimeout = 1000;
        protected int _writeTimeout = 1000;
        protected int _retries;

        protected ModbusInterface(byte slaveId)
        {
            _slaveId = slaveId;
        }

        public abstract void Connect();

        public abstract void Disconnect();

        public abstract bool GetConnectionStatus();

        /// <summary>Sends one request PDU and returns the reply PDU (function code first).</summary>
        protected abstract byte[] Transfer(byte[] request);

        public void InitModbusMaster(int readTimeout, int writeTimeout, int retries)
        {
            SetReadTimeout(readTimeout);
            SetWriteTimeout(writeTimeout);
            _retries = retries;
        }

        public int GetReadTimeout() => _readTimeout;

        public virtual void SetReadTimeout(int timeout) => _readTimeout = timeout;

        public int GetWriteTimeout() => _writeTimeout;

        public virtual void SetWriteTimeout(int timeout) => _writeTimeout = timeout;

        public ushort[] ReadHoldingRegisters(ushort address, ushort count)
        {
            byte[] reply = Request(new byte[] { 3, (byte)(address >> 8), (byte)address, (byte)(count >> 8), (byte)count });
            var registers = new ushort[count];
            for (int i = 0; i < count; i++)
                registers[i] = (ushort)(reply[2 + 2 * i] << 8 | reply[3 + 2 * i]);
            return registers;
        }

        public void WriteMultipleRegisters(ushort address, ushort[] data)
        {
            var request = new byte[6 + 2 * data.Length];
            request[0] = 16;
            request[1] = (byte)(address >> 8);
            request[2] = (byte)address;
            request[3] = (byte)(data.Length >> 8);
            request[4] = (byte)data.Length;
            request[5] = (byte)(2 * data.Length);
            for (int i = 0; i < data.Length; i++)
            {
                request[6 + 2 * i] = (byte)(data[i] >> 8);
                request[7 + 2 * i] = (byte)data[i];
            }
            Request(request);
        }

        /// <summary>One request at a time: the program polls from a timer while its pages read and write.</summary>
        private byte[] Request(byte[] request)
        {
            lock (this)
            {
                for (int attempt = 0; ; attempt++)
                {
                    try
                    {
                        byte[] reply = Transfer(request);
                        if (reply[0] == (request[0] | 0x80))
                            throw new SlaveException(request[0], reply[1]);
                        return reply;
                    }
                    catch (TimeoutException) when (attempt < _retries)
                    {
                    }
                }
            }
        }

        public void Dispose() => Disconnect();
    }
}
