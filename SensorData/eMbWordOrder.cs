namespace SensorData
{
    /// <summary>
    /// Order of the two registers of a 32-bit value: 0xABCD sends the high word first, 0xCDAB the low word.
    /// </summary>
    public enum eMbWordOrder : ushort
    {
        HiByte_LoByte_HiWord_HiByte_LoByte_LoWord = 0xABCD,
        WORD_ORDER_LE = 0xCDAB,
        CsNetWordOrder = 0xABCD
    }
}
