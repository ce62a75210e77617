/*
 * Types of the analog (4-20 mA) outputs that CsModbus reads and writes: the channel, the steps of
 * the old calibration scheme, a channel's calibration in the new scheme (set currents and the
 * currents measured at them), and a channel's scaling (which value it outputs, the error current,
 * the values at 4 and 20 mA).
 */
namespace SensorData
{
    public enum eAnalogChannel
    {
        Channel1,
        Channel2
    }

    public enum eAnalogCalibrationVersion
    {
        Old,
        New
    }

    /// <summary>Steps of the old calibration scheme, written to the calibration state register.</summary>
    public enum AnalogCalState
    {
        Ch1Low = 1,
        Ch1High = 2,
        Save = 3
    }

    public class Analog4_20Calibration
    {
        public Analog4_20Calibration(float currentLow, float currentLowIs, float currentHigh, float currentHighIs)
        {
            CurrentLow = currentLow;
            CurrentLowIs = currentLowIs;
            CurrentHigh = currentHigh;
            CurrentHighIs = currentHighIs;
        }

        public float CurrentLow { get; set; }
        public float CurrentLowIs { get; set; }
        public float CurrentHigh { get; set; }
        public float CurrentHighIs { get; set; }
    }

    public class AnaSetDat
    {
        public int Index { get; set; }
        public int ErrorIndex { get; set; }
        public float ScaleLow { get; set; }
        public float ScaleHigh { get; set; }
    }
}
