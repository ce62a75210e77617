namespace Sensor_Service_Software.Model
{
    // The look the user picks: the system's, or the branding's light or dark theme.
    public enum eTheme
    {
        System,
        Light,
        Dark
    }
}
