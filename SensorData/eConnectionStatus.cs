namespace SensorData
{
    /// <summary>
    /// State of the link to the sensor; a new main window starts disconnected.
    /// </summary>
    public enum eConnectionStatus
    {
        Disconnected,
        Connected
    }
}
