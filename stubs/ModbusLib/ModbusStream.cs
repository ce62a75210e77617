/*
 * Replacement for the ModbusLib library (not served here): reads and writes values in register
 * blocks. A 32-bit value takes two registers, their order set by eMbWordOrder; a string takes two
 * characters a register (trailing NULs dropped on reading); a DateTime is U32 Unix seconds.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SensorData;

namespace ModbusLib
{
    public class ModbusStreamReader
    {
        private readonly ushort[] _registers;
        private readonly eMbWordOrder _wordOrder;
        private int _position;

        public ModbusStreamReader(ushort[] registers, eMbWordOrder wordOrder)
        {
            _registers = registers;
            _wordOrder = wordOrder;
        }

        public ushort ReadU16() => _registers[_position++];

        public uint ReadU32()
        {
            ushort first = ReadU16();
            ushort second = ReadU16();
            return _wordOrder == eMbWordOrder.WORD_ORDER_LE ? (uint)(second << 16 | first) : (uint)(first << 16 | second);
        }

        public float ReadFloat() => BitConverter.UInt32BitsToSingle(ReadU32());

        public DateTime ReadDateTime() => CsModbus.ToCSharpTime(ReadU32());

        public string ReadString(int registers)
        {
            var text = new StringBuilder();
            for (int i = 0; i < registers; i++)
            {
                ushort register = ReadU16();
                text.Append((char)(register >> 8)).Append((char)(register & 0xFF));
            }
            return text.ToString().TrimEnd('\0');
        }
    }

    public class ModbusStreamWriter
    {
        private readonly List<ushort> _registers = new List<ushort>();
        private readonly eMbWordOrder _wordOrder;

        public ModbusStreamWriter(eMbWordOrder wordOrder)
        {
            _wordOrder = wordOrder;
        }

        public void Write(ushort value) => _registers.Add(value);

        public void Write(uint value)
        {
            if (_wordOrder == eMbWordOrder.WORD_ORDER_LE)
            {
                Write((ushort)value);
                Write((ushort)(value >> 16));
            }
            else
            {
                Write((ushort)(value >> 16));
                Write((ushort)value);
            }
        }

        public void Write(float value) => Write(BitConverter.SingleToUInt32Bits(value));

        public void Write(DateTime value) => Write((uint)CsModbus.ToUnixtime(value));

        public void Write(string value, int registers)
        {
            value ??= string.Empty;
            for (int i = 0; i < registers; i++)
            {
                char high = 2 * i < value.Length ? value[2 * i] : '\0';
                char low = 2 * i + 1 < value.Length ? value[2 * i + 1] : '\0';
                Write((ushort)((byte)high << 8 | (byte)low));
            }
        }

        public ushort[] GetBuffer() => _registers.ToArray();
    }
}
