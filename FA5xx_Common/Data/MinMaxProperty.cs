/*
 * A bindable value with its minimum and maximum; assigning MinMax notifies bound views.
 */
using MvvmFoundation.Wpf;
using SensorData;

namespace FA5xx_Common.Data
{
    public class MinMaxProperty : ObservableObject
    {
        MinMaxValue _MinMax = new MinMaxValue();
        public MinMaxValue MinMax
        {
            get { return _MinMax; }
            set { _MinMax = value; RaisePropertyChanged("MinMax"); }
        }
    }
}
