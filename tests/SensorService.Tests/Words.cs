/*
 * Splits 32-bit integers and floats into two 16-bit words, high word first, and joins them again
 * from words read directly from the StandIn's register store.
 */
using System;

namespace SensorService.Tests
{
    /// <summary>32-bit values as the stand-in's registers hold them (high word first).</summary>
    internal static class Words
    {
        public static ushort[] Of(uint value) => new[] { (ushort)(value >> 16), (ushort)value };

        public static ushort[] Of(float value) => Of(BitConverter.SingleToUInt32Bits(value));

        public static uint U32(StandIn standIn, ushort address)
        {
            ushort[] words = standIn.Sensor.Read(address, 2);
            // For example, 93784 is stored as words 1 and 0x6E58, and 1 << 16 | 0x6E58 gives 93784
            // again.
            return (uint)(words[0] << 16 | words[1]);
        }

        public static float Float(StandIn standIn, ushort address) => BitConverter.UInt32BitsToSingle(U32(standIn, address));
    }
}
