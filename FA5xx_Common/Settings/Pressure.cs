namespace FA5xx_Common
{
    /// <summary>
    /// System pressure: the set system pressure (used when the external one is enabled) and the reference pressure.
    /// </summary>
    public class SystemPressure
    {
        public bool SysPresExtEnable;
        public float SysPres;
        public float RefPres;
    }

    /// <summary>
    /// Internal pressure sensor: its type and offset.
    /// </summary>
    public class InternalPressure
    {
        public ePressureType Type;
        public float Offset;
    }
}
