/*
 * Wraps an OilParameter for data binding: each property reads and writes straight through to the
 * wrapped Data object, then raises a change notification under its own name.
 */
using MvvM_Helpers.ViewModel;

namespace CS.FO.Modbus.Model
{
    public class OilParameterModel : DataViewModel<OilParameter>
    {
        public float A
        {
            get { return Data.A; }
            // The wrapped object is updated before notifying, so listeners see the new value; the
            // notification fires even when the value is unchanged.
            set
            {
                Data.A = value;
                RaisePropertyChanged("A");
            }
        }

        public float B
        {
            get { return Data.B; }
            set
            {
                Data.B = value;
                RaisePropertyChanged("B");
            }
        }

        public float Temperature
        {
            get { return Data.Temperature; }
            set
            {
                Data.Temperature = value;
                RaisePropertyChanged("Temperature");
            }
        }
    }
}
