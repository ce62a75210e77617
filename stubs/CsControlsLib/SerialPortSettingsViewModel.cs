/*
 * Stand-in for CsControlsLib.ViewModel.SerialPortSettingsViewModel (the library is not served
 * here), written from its callers: the settings of one serial port (name, baud rate, parity, stop
 * bits) and the choice lists whose indexes a sensor's Rs485Setting stores (baud rate 4 is 19200,
 * parity 1 is Even, stop bits 0 is One). It is XML-serialised inside the program's settings; the
 * lists are fixed and not serialised.
 */
using System.Collections.Generic;
using System.IO.Ports;
using System.Xml.Serialization;
using MvvmFoundation.Wpf;

namespace CsControlsLib.ViewModel
{
    public class SerialPortSettingsViewModel : ObservableObject
    {
        private string _PortName = "COM1";
        private int _Baudrate = 19200;
        private Parity _Parity = Parity.Even;
        private StopBits _Stopbits = StopBits.One;

        public string PortName
        {
            get { return _PortName; }
            set
            {
                _PortName = value;
                RaisePropertyChanged("PortName");
            }
        }

        public int Baudrate
        {
            get { return _Baudrate; }
            set
            {
                _Baudrate = value;
                RaisePropertyChanged("Baudrate");
            }
        }

        public Parity Parity
        {
            get { return _Parity; }
            set
            {
                _Parity = value;
                RaisePropertyChanged("Parity");
            }
        }

        public StopBits Stopbits
        {
            get { return _Stopbits; }
            set
            {
                _Stopbits = value;
                RaisePropertyChanged("Stopbits");
            }
        }

        [XmlIgnore]
        public List<int> BaudrateList { get; } = new List<int> { 1200, 2400, 4800, 9600, 19200, 38400, 57600, 115200 };

        [XmlIgnore]
        public List<string> ParityList { get; } = new List<string> { "None", "Even", "Odd" };

        [XmlIgnore]
        public List<string> StopbitList { get; } = new List<string> { "One", "Two" };
    }
}
