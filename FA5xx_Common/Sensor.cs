namespace FA5xx_Common
{
    public enum ePressureType
    {
        Absolute,
        Relative,
        ePTYPE_barometric = Absolute,
        ePTYPE_gauge = Relative
    }

    /// <summary>
    /// This enum represents all the available options on SM500.
    /// Its values are generated in a bitmask because some combinations even if tehnically possible are not supported in firmware
    /// </summary>
    public enum OptionSelection
    {
        None = 0,
        AnalogActive = (1 << 0),
        Ethernet = (1 << 1),
        MBus = (1 << 2),
        Profinet = (1 << 3),
        Sdi = (1 << 4),
        Profibus = (1 << 7),
        PowerOverEthernet = 0xFFFD,
        AnalogPassive = 0xFFFE,
        OptionError = 0xFFFF,
        IOLink = (1 << 14),
    }

    public struct S2StageFilter
    {
        public ushort FilterGrade;
        public float Boundary;
        public float Hysteresis;
    }
}
