/*
 * Stand-in for MvvM_Helpers.ViewModel.DataViewModel<T> (the library is not served here):
 * a view model that wraps one data object (a new one until another is set); Set swaps the object
 * and announces every property.
 */
using MvvmFoundation.Wpf;

namespace MvvM_Helpers.ViewModel
{
    public class DataViewModel<T> : ObservableObject where T : new()
    {
        protected T _Data;

        public DataViewModel()
        {
            _Data = new T();
        }

        public DataViewModel(T data)
        {
            _Data = data;
        }

        public T Data
        {
            get { return _Data; }
            set { Set(value); }
        }

        public void Set(T data)
        {
            _Data = data;
            foreach (var property in GetType().GetProperties())
                RaisePropertyChanged(property.Name);
        }

        public T Get()
        {
            return _Data;
        }
    }
}
