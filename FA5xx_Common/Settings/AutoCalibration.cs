namespace FA5xx_Common
{
    /// <summary>
    /// Auto-calibration offset and the temperature it was taken at.
    /// </summary>
    public class AutoCalibration
    {
        public float Offset;
        public float Temperature;
    }

    /// <summary>
    /// Temperature compensation of the auto-calibration: a factor at a low and at a high temperature.
    /// </summary>
    public class AutoCalibrationTemperatureCompensation
    {
        public bool Enable;
        public float TempLow;
        public float FactorLow;
        public float TempHigh;
        public float FactorHigh;
    }

    /// <summary>
    /// Stability condition of the auto-calibration.
    /// </summary>
    public class AutoCalibrationStability
    {
        public bool Enable;
        public ushort Prescaler;
        public float TemperatureDeviation;
    }
}
