/*
 * Stand-in for Network.ViewModel.IpAddressVM (the library is not served here), written from its
 * callers: an IPv4 address given and taken as its four bytes.
 */
using MvvmFoundation.Wpf;

namespace Network.ViewModel
{
    public class IpAddressVM : ObservableObject
    {
        private byte[] _Bytes;

        public IpAddressVM(byte[] bytes)
        {
            _Bytes = (byte[])bytes.Clone();
        }

        public byte[] Bytes
        {
            get { return _Bytes; }
            set
            {
                _Bytes = value;
                RaisePropertyChanged("Bytes");
            }
        }
    }
}
