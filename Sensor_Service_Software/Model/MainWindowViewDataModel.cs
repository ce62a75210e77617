/*
 * Keeps the whole state of the main window in one bindable object: connection and user-rights
 * flags, analogue output ranges, two alarm channels, meter bus, Ethernet and Modbus TCP data,
 * display options and the two user controls hosted as pages. Nearly every setter stores the value
 * and then calls ObservableObject's RaisePropertyChanged with the property's name, so WPF bindings
 * refresh on each assignment. There is no equality check, so assigning the current value also
 * notifies. The two alarm index setters also derive a unit label through SSUnits.getUnitName,
 * which keeps UnitAlarm and UnitAlarmCh2 in step with their index. Collections and settings
 * objects are created when the object is built, so they start empty rather than null.
 */
using MvvmFoundation.Wpf;
using System;
using System.Collections.ObjectModel;
using DevExpress.Xpf.Core;
using System.Windows.Media.Animation;
using System.Windows;
using System.Windows.Controls;
using SensorData;

namespace Sensor_Service_Software.Model
{
    /// <summary>
    /// The string passed to RaisePropertyChanged must match the property name exactly, or bindings
    /// to that property never refresh. Renaming a property means changing its literal as well.
    /// </summary>
    public class MainWindowViewDataModel : ObservableObject
    {
        /// <summary>
        /// Starts false, so the window opens in the disconnected state until a caller sets it.
        /// </summary>
        private bool _IsConnected = false;
        public bool IsConnected
        {
            get { return _IsConnected; }
            set
            {
                _IsConnected = value;
                RaisePropertyChanged("IsConnected");
            }
        }

        private string _title;
        public string Title
        {
            get { return _title; }
            set 
            { 
                _title = value;
                RaisePropertyChanged("Title");
            }
        }

        /// <summary>
        /// Both menu flags start false, so the service and factory menus stay off until something
        /// grants them.
        /// </summary>
        private bool _IsServiceMenuEnabled = false;
        public bool IsServiceMenuEnabled
        {
            get { return _IsServiceMenuEnabled; }
            set
            {
                _IsServiceMenuEnabled = value;
                RaisePropertyChanged("IsServiceMenuEnabled");
            }
        }
        private bool _IsFactoryMenuEnabled = false;
        public bool IsFactoryMenuEnabled
        {
            get { return _IsFactoryMenuEnabled; }
            set 
            { 
                _IsFactoryMenuEnabled = value;
                RaisePropertyChanged("IsFactoryMenuEnabled");
            }
        }
        /// <summary>
        /// Unlike most properties here, assigning raises no notification, so a bound view picks up
        /// a new theme only when it reads the property again.
        /// </summary>
        private Theme _selectedTheme;
        public Theme SelectedTheme
        {
            get { return _selectedTheme; }
            set { _selectedTheme = value; }
        }
        private string _LogoPath;
        public string LogoPath
        {
            get { return _LogoPath; }
            set 
            { 
                _LogoPath = value;
                RaisePropertyChanged("LogoPath");
            }
        }
        /// <summary>
        /// Has no initializer, but as a bool it defaults to false like the other menu flags.
        /// </summary>
        private bool _IsAboutMenuEnabled;
        public bool IsAboutMenuEnabled
        {
            get { return _IsAboutMenuEnabled; }
            set 
            { 
                _IsAboutMenuEnabled = value;
                RaisePropertyChanged("IsAboutMenuEnabled");
            }
        }
        /// <summary>
        /// Until first assigned, this holds the eConnectionStatus member whose value is 0.
        /// </summary>
        private eConnectionStatus _ConnectionState;
        public eConnectionStatus ConnectionState
        {
            get { return _ConnectionState; }
            set
            {
                _ConnectionState = value;
                RaisePropertyChanged("ConnectionState");
            }
        }
        /// <summary>
        /// Defaults to false, so extended rights are off unless granted.
        /// </summary>
        private bool _isSuperUser;
        public bool IsSuperUser
        {
            get { return _isSuperUser; }
            set
            {
                _isSuperUser = value;
                RaisePropertyChanged("IsSuperUser");
            }
        }

        private bool _IsSensorError = false;
        public bool IsSensorError
        {
            get { return _IsSensorError; }
            set
            {
                _IsSensorError = value;
                RaisePropertyChanged("IsSensorError");
            }
        }



        /// <summary>
        /// Created eagerly so that bindings into its members have a target before any connection.
        /// Replacing the instance raises ModbusSerialSettings, and binding paths through it then
        /// resolve against the new object.
        /// </summary>
        private ModbusSerialSettingsModel _ModbusSerialSettings = new ModbusSerialSettingsModel();
        public ModbusSerialSettingsModel ModbusSerialSettings
        {
            get { return _ModbusSerialSettings; }
            set
            {
                _ModbusSerialSettings = value;
                RaisePropertyChanged("ModbusSerialSettings");
            }
        }

        private bool _IsExtendedValuesAvailable;
        /// <summary>
        /// Indicates whether all 4 probe elements are available for measurement based on 
        /// product type and chemicals connencted
        /// </summary>
        public bool IsExtendedValuesAvailable
        {
            get { return _IsExtendedValuesAvailable; }
            set
            {
                _IsExtendedValuesAvailable = value;
                RaisePropertyChanged("IsExtendedValuesAvailable");
            }
        }

        private bool _IsActualValuesAvailable;
        /// <summary>
        /// Indicates whether calculated actual values are available for measurement based on 
        /// product type and chemicals connencted
        /// </summary>
        public bool IsActualValuesAvailable
        {
            get { return _IsActualValuesAvailable; }
            set
            {
                _IsActualValuesAvailable = value;
                RaisePropertyChanged("IsActualValuesAvailable");
            }
        }

        private bool _IsRawValuesAvailable;
        /// <summary>
        /// Indicates whether raw values are available for measurement based on 
        /// product type and chemicals connencted
        /// </summary>
        public bool IsRawValuesAvailable
        {
            get { return _IsRawValuesAvailable; }
            set
            {
                _IsRawValuesAvailable = value;
                RaisePropertyChanged("IsRawValuesAvailable");
            }
        }


        /// <summary>
        /// Time for sensor to startup measurement
        /// </summary>
        private TimeSpan _StartupTime;
        public TimeSpan StartupTime
        {
            get { return _StartupTime; }
            set
            {
                _StartupTime = value;
                RaisePropertyChanged("StartupTime");
            }
        }

        /// <summary>
        /// Starts as an empty collection. Adding or removing items notifies through the
        /// collection's own events, while assigning a new collection raises AnalogOutputValues so
        /// bound lists switch over to it.
        /// </summary>
        private ObservableCollection<string> _AnalogOutputValues = new ObservableCollection<string>();
        public ObservableCollection<string> AnalogOutputValues
        {
            get { return _AnalogOutputValues; }
            set
            {
                _AnalogOutputValues = value;
                RaisePropertyChanged("AnalogOutputValues");
            }
        }

        /// <summary>
        /// Same pattern as AnalogOutputValues: an empty collection at start, and replacing it
        /// notifies.
        /// </summary>
        private ObservableCollection<string> _AlarmValues = new ObservableCollection<string>();
        public ObservableCollection<string> AlarmValues
        {
            get { return _AlarmValues; }
            set
            {
                _AlarmValues = value;
                RaisePropertyChanged("AlarmValues");
            }
        }

        /// <summary>
        /// Defaults to 0, which is the first entry. The value is not checked against
        /// AnalogOutputValues.Count, so with three entries a value of 5 is stored as is.
        /// </summary>
        private int _AnalogValueSetIndex_Ch1;
        /// <summary>
        /// index to analog value from Index property of AnalogOutputValues 
        /// </summary>
        public int AnalogValueSetIndex_Ch1
        {
            get { return _AnalogValueSetIndex_Ch1; }
            set
            {
                _AnalogValueSetIndex_Ch1 = value;
                RaisePropertyChanged("AnalogValueSetIndex_Ch1");
            }
        }
        
        private int _AnalogValueSetIndex_Ch2;
        /// <summary>
        /// index to analog value from Index property of AnalogOutputValues 
        /// </summary>
        public int AnalogValueSetIndex_Ch2
        {
            get { return _AnalogValueSetIndex_Ch2; }
            set
            {
                _AnalogValueSetIndex_Ch2 = value;
                RaisePropertyChanged("AnalogValueSetIndex_Ch2");
            }
        }

        /// <summary>
        /// The four range ends are independent floats that start at 0. Nothing here ties a 4 mA
        /// value to its 20 mA value, so either may be the larger or both may be equal.
        /// </summary>
        private float _Analog_4mA_Ch1;
        public float Analog_4mA_Ch1
        {
            get { return _Analog_4mA_Ch1; }
            set
            {
                _Analog_4mA_Ch1 = value;
                RaisePropertyChanged("Analog_4mA_Ch1");
            }
        }
        private float _Analog_4mA_Ch2;
        public float Analog_4mA_Ch2
        {
            get { return _Analog_4mA_Ch2; }
            set
            {
                _Analog_4mA_Ch2 = value;
                RaisePropertyChanged("Analog_4mA_Ch2");
            }
        }
        private float _Analog_20mA_Ch1;

        public float Analog_20mA_Ch1
        {
            get { return _Analog_20mA_Ch1; }
            set
            {
                _Analog_20mA_Ch1 = value;
                RaisePropertyChanged("Analog_20mA_Ch1");
            }
        }

        private float _Analog_20mA_Ch2;
        public float Analog_20mA_Ch2
        {
            get { return _Analog_20mA_Ch2; }
            set
            {
                _Analog_20mA_Ch2 = value;
                RaisePropertyChanged("Analog_20mA_Ch2");
            }
        }
        /// <summary>
        /// Holds the eAnalogError member with value 0 until assigned.
        /// </summary>
        private FA5xx.ViewModel.FaAnalogOutputCalibrationVM.eAnalogError _ErrorIndex;

        public FA5xx.ViewModel.FaAnalogOutputCalibrationVM.eAnalogError ErrorIndex
        {
            get { return _ErrorIndex; }
            set
            {
                _ErrorIndex = value;
                RaisePropertyChanged("ErrorIndex");
            }
        }

        /// <summary>
        /// Only a flag: the channel 2 range and index keep their values whether it is true or
        /// false.
        /// </summary>
        private bool _IsAnalogCh2Enabled;
        public bool IsAnalogCh2Enabled
        {
            get { return _IsAnalogCh2Enabled; }
            set
            {
                _IsAnalogCh2Enabled = value;
                RaisePropertyChanged("IsAnalogCh2Enabled");
            }
        }

        private bool _IsAlarmEnabled = false;
        public bool IsAlarmEnabled
        {
            get { return _IsAlarmEnabled; }
            set
            {
                _IsAlarmEnabled = value;
                RaisePropertyChanged("IsAlarmEnabled");
            }
        }

        /// <summary>
        /// Unsigned, unlike the analogue indexes, so negative values cannot be stored.
        /// </summary>
        private uint _AlarmValueIndex;
        /// <summary>
        /// index to alarm value from Index property of AlarmsValues
        /// </summary>
        public uint AlarmValueIndex
        {
            get { return _AlarmValueIndex; }
            set
            {
                _AlarmValueIndex = value;
                UnitAlarm = SSUnits.getUnitName(_AlarmValueIndex);
                RaisePropertyChanged("AlarmValueIndex");
            }
        }

        private int _AlarmLimitIndex;
        public int AlarmLimitIndex
        {
            get { return _AlarmLimitIndex; }
            set
            {
                _AlarmLimitIndex = value;
                RaisePropertyChanged("AlarmLimitIndex");
            }
        }

        private float _AlarmValue;
        public float AlarmValue
        {
            get { return _AlarmValue; }
            set
            {
                _AlarmValue = value;
                RaisePropertyChanged("AlarmValue");
            }
        }
        /// <summary>
        /// Public setter, so the label can be overwritten directly. The next AlarmValueIndex
        /// assignment replaces it again.
        /// </summary>
        private string _UnitAlarm;
        public string UnitAlarm
        {
            get { return _UnitAlarm; }
            set
            {
                _UnitAlarm = value;
                RaisePropertyChanged("UnitAlarm");
            }
        }
        /// <summary>
        /// Stored as given, with no check against AlarmValue or any sign.
        /// </summary>
        private float _AlarmHysterese;
        public float AlarmHysterese
        {
            get { return _AlarmHysterese; }
            set
            {
                _AlarmHysterese = value;
                RaisePropertyChanged("AlarmHysterese");
            }
        }
        /// <summary>
        /// flag that second alarm is enabled
        /// </summary>
        private bool _AlarmCh2Enabled;
        /// <summary>
        /// Kept separately from IsAlarmCh2Enabled below. Neither setter touches the other, so the
        /// two flags can disagree.
        /// </summary>
        public bool AlarmCh2Enabled
        {
            get { return _AlarmCh2Enabled; }
            set
            {
                _AlarmCh2Enabled = value;
                RaisePropertyChanged("AlarmCh2Enabled");
            }
        }

        private bool _IsAlarmCh2Enabled;
        public bool IsAlarmCh2Enabled
        {
            get { return _IsAlarmCh2Enabled; }
            set
            {
                _IsAlarmCh2Enabled = value;
                RaisePropertyChanged("IsAlarmCh2Enabled");
            }
        }

        /// <summary>
        /// Mirrors AlarmValueIndex for channel 2: the unit label is updated and notified before
        /// AlarmCh2ValueIndex itself.
        /// </summary>
        private uint _AlarmCh2ValueIndex;
        public uint AlarmCh2ValueIndex
        {
            get { return _AlarmCh2ValueIndex; }
            set
            {
                _AlarmCh2ValueIndex = value;
                UnitAlarmCh2 = SSUnits.getUnitName(_AlarmCh2ValueIndex);
                RaisePropertyChanged("AlarmCh2ValueIndex");
            }
        }

        private int _AlarmCh2LimitIndex;
        public int AlarmCh2LimitIndex
        {
            get { return _AlarmCh2LimitIndex; }
            set
            {
                _AlarmCh2LimitIndex = value;
                RaisePropertyChanged("AlarmCh2LimitIndex");
            }
        }

        /// <summary>
        /// Channel 2 value, limit index and hysteresis are stored independently of channel 1, with
        /// no check between them.
        /// </summary>
        private float _AlarmCh2Value;
        public float AlarmCh2Value
        {
            get { return _AlarmCh2Value; }
            set
            {
                _AlarmCh2Value = value;
                RaisePropertyChanged("AlarmCh2Value");
            }
        }
        private string _UnitAlarmCh2;
        public string UnitAlarmCh2
        {
            get { return _UnitAlarmCh2; }
            set
            {
                _UnitAlarmCh2 = value;
                RaisePropertyChanged("UnitAlarmCh2");
            }
        }
        private float _AlarmCh2Hysterese;
        public float AlarmCh2Hysterese
        {
            get { return _AlarmCh2Hysterese; }
            set
            {
                _AlarmCh2Hysterese = value;
                RaisePropertyChanged("AlarmCh2Hysterese");
            }
        }
        /// <summary>
        /// Starts false.
        /// </summary>
        private bool _IsMbusEnabled = false;
        public bool IsMbusEnabled
        {
            get { return _IsMbusEnabled; }
            set
            {
                _IsMbusEnabled = value;
                RaisePropertyChanged("IsMbusEnabled");
            }
        }
        /// <summary>
        /// Assigning raises no notification, so a bound view keeps reading the old instance until
        /// it re-evaluates. Changes to the object's own members depend on that type.
        /// </summary>
        private SensorData.MBusData _mBusDat = new SensorData.MBusData();
        public SensorData.MBusData MBusDat
        {
            get { return _mBusDat; }
            set
            {
                _mBusDat = value;
            }
        }
        /// <summary>
        /// Null until assigned, and assigning raises no notification.
        /// </summary>
        private SensorData.BusValue _selMBusVal;
        public SensorData.BusValue SelMBusVal
        {
            get { return _selMBusVal; }
            set
            {
                _selMBusVal = value;
            }
        }
        /// <summary>
        /// Starts empty. Replacing the list notifies, and item changes come from the collection's
        /// own events.
        /// </summary>
        private ObservableCollection<SensorData.BusValue> _MBusValueList = new ObservableCollection<BusValue>();
        public ObservableCollection<SensorData.BusValue> MBusValueList
        {
            get { return _MBusValueList; }
            set
            {
                _MBusValueList = value;
                RaisePropertyChanged("MBusValueList");
            }
        }

        private bool _IsEthernetEnabled = false;
        public bool IsEthernetEnabled
        {
            get { return _IsEthernetEnabled; }
            set
            {
                _IsEthernetEnabled = value;
                RaisePropertyChanged("IsEthernetEnabled");
            }
        }
        /// <summary>
        /// Starts as its own new instance, separate from EthernetDataActual, so changing members of
        /// one leaves the other untouched.
        /// </summary>
        private SensorData.EthernetData _ethernetData = new SensorData.EthernetData();
        public SensorData.EthernetData EthernetData
        {
            get { return _ethernetData; }
            set
            {
                _ethernetData = value;
                RaisePropertyChanged("EthernetData");
            }
        }
        private SensorData.EthernetData _ethernetDataActual = new SensorData.EthernetData();
        public SensorData.EthernetData EthernetDataActual
        {
            get { return _ethernetDataActual; }
            set
            {
                _ethernetDataActual = value;
                RaisePropertyChanged("EthernetDataActual");
            }
        }
        /// <summary>
        /// Created eagerly, but the setter raises no notification, the same as MBusDat.
        /// </summary>
        private FA5xx_Common.Data.ModbusTcpSettings _modbusTcpData = new FA5xx_Common.Data.ModbusTcpSettings();
        public FA5xx_Common.Data.ModbusTcpSettings ModbusTcpData
        {
            get { return _modbusTcpData; }
            set
            {
                _modbusTcpData = value;
            }
        }
        /// <summary>
        /// Null until a selection is assigned.
        /// </summary>
        private string _WordOrderMBTCPSelItem;
        public string WordOrderMBTCPSelItem
        {
            get { return _WordOrderMBTCPSelItem; }
            set
            {
                _WordOrderMBTCPSelItem = value;
                RaisePropertyChanged("WordOrderMBTCPSelItem");
            }
        }
        /// <summary>
        /// Starts false.
        /// </summary>
        private bool _IsDisplayInstalled = false;
        public bool IsDisplayInstalled
        {
            get { return _IsDisplayInstalled; }
            set
            {
                _IsDisplayInstalled = value;
                RaisePropertyChanged("IsDisplayInstalled");
            }
        }
        /// <summary>
        /// Unsigned and stored without a range check.
        /// </summary>
        private uint _BlBrightness;
        public uint BlBrightness
        {
            get { return _BlBrightness; }
            set
            {
                _BlBrightness = value;
                RaisePropertyChanged("BlBrightness");
            }
        }
        /// <summary>
        /// LCDRotate and LCDDim are independent flags that each notify on their own.
        /// </summary>
        private bool _LCDRotate;
        public bool LCDRotate
        {
            get { return _LCDRotate; }
            set
            {
                _LCDRotate = value;
                RaisePropertyChanged("LCDRotate");
            }
        }
        private bool _LCDDim;
        public bool LCDDim
        {
            get { return _LCDDim; }
            set
            {
                _LCDDim = value;
                RaisePropertyChanged("LCDDim");
            }
        }
        /// <summary>
        /// Unsigned, defaults to 0, and is stored without a range check.
        /// </summary>
        private uint _LCDTimeOut;
        public uint LCDTimeOut
        {
            get { return _LCDTimeOut; }
            set
            {
                _LCDTimeOut = value;
                RaisePropertyChanged("LCDTimeOut");
            }
        }

        /// <summary>
        /// Holds a control instance, not a description of one. A WPF element can have only one
        /// logical parent, so the same instance cannot be shown in two places at once. Assigning
        /// raises ServiceUC so a bound content host swaps to it, and null shows nothing.
        /// </summary>
        private UserControl _ServiceUC;
        public UserControl ServiceUC
        {
            get
            {
                return _ServiceUC;
            }
            set
            {
                _ServiceUC = value;
                RaisePropertyChanged("ServiceUC");
            }
        }
        private UserControl _SettingsUC;

        /// <summary>
        /// Same contract as ServiceUC: the last control assigned is the one shown, and null clears
        /// it.
        /// </summary>
        public UserControl SettingsUC
        {
            get { return _SettingsUC; }
            set
            {
                _SettingsUC = value;
                RaisePropertyChanged("SettingsUC");
            }
        }
    }
}
