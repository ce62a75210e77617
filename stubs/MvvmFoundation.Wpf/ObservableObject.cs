/*
 * Stand-in for MvvmFoundation.Wpf.ObservableObject (the library is not served here):
 * a base class that raises PropertyChanged.
 */
using System.ComponentModel;

namespace MvvmFoundation.Wpf
{
    public abstract class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
