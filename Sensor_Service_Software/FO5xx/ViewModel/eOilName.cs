using System.ComponentModel;

namespace Sensor_Service_Software.FO5xx.ViewModel
{
    // The oils an FO sensor can be set to; Custom stands for any other parameters.
    public enum eOilName
    {
        [Description("Transformer oil")]
        Transformer,
        [Description("Lubrication oil")]
        Lubrication,
        [Description("Custom")]
        Custom
    }
}
