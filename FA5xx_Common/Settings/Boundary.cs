using System;

namespace FA5xx_Common
{
    /// <summary>
    /// Auto-calibration boundary (register 62006); the two enables travel in one state word.
    /// </summary>
    public class Boundary
    {
        public bool AutoCalEnable;
        public bool BoundaryEnable;
        public bool AutoCalReloadEnable;
        public float UpperBoundary;
        public float LowerBoundary;
        public float AutoCalOffset;
        public float AutoCalResetVal;
        public float BoundaryRandomOffset;
        public float AutoCalBndLow;
        public float BoundaryRandomDeviation;
    }

    /// <summary>
    /// Extended auto-calibration boundary settings (register 62016).
    /// </summary>
    public class BoundaryExtended
    {
        public UInt32 AutoCalDelay;
    }
}
