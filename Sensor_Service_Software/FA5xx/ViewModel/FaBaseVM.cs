using DevExpress.Xpf.Core;
using FaModbusLib;
using MvvmFoundation.Wpf;

namespace Sensor_Service_Software.FA5xx.ViewModel
{
    // Base of the FA view models: the sensor they talk to and the theme their dialogs take.
    public class FaBaseVM : ObservableObject
    {
        protected FaModbus _sensor;
        protected Theme _selectedTheme;

        public FaBaseVM(FaModbus sensor)
        {
            _sensor = sensor;
        }

        public FaBaseVM(FaModbus sensor, Theme selectedTheme) : this(sensor)
        {
            _selectedTheme = selectedTheme;
        }
    }
}
