/*
 * Bindable device model that raises WPF change notifications through ObservableObject for
 * identity, version, date, Ethernet, offset and measurement properties. Assigning ProcessData
 * brings in new readings: the setter copies four of its readings into the existing MinMaxProperty
 * objects. It then announces the read-only humidity and pressure properties, which read straight
 * from the stored process data and have no setters of their own. Every other property is
 * independent: its setter stores the value and raises a notification under its own name.
 */
using MvvmFoundation.Wpf;
using System;

namespace FA5xx_Common.Data
{
    public class EvratoData : ObservableObject
    {
        /// <summary>
        /// Created up front so the pass-through getters below have an object to read before the
        /// first ProcessData assignment; assigning null later makes the setter throw when it reads
        /// Temperature.
        /// </summary>
        EvratoProcessData _processData = new EvratoProcessData();
        public EvratoProcessData ProcessData
        {
            get { return _processData; }
            set 
            { 
                _processData = value; 
                // Writes into the current MinMaxProperty instances instead of replacing them, so
                // no Temperature, DewPoint or pressure notification is raised from this setter.
                Temperature.MinMax = _processData.Temperature; 
                DewPoint.MinMax = _processData.DewPoint;
                PressureRelative.MinMax = _processData.PressureRelative;
                PressureAbsolute.MinMax = _processData.PressureAbsolute;

                // Additional derived values - Do not remove this call!
                RaisePropertyChanged("RelativeHumidity");  
                // These strings must match the property names exactly; the derived properties have
                // no setters, so these calls are their only refresh, and a renamed property with a
                // stale string would silently stop updating in bindings.
                RaisePropertyChanged("AbsoluteHumidity");
                RaisePropertyChanged("PartialPressure");
                RaisePropertyChanged("AtmosphericDewpoint");
                RaisePropertyChanged("VaporRatio");

                // Raised after the min/max updates and the derived notifications, so a listener
                // reacting to ProcessData already finds all the new values in place.
                RaisePropertyChanged("ProcessData");  
            }
        }

        #region private members
        /// <summary>
        /// Backing fields for the public properties. Only the Ethernet and MinMaxProperty fields
        /// start with objects; the strings start null and both DateTime fields start at
        /// DateTime.MinValue until set.
        /// </summary>
        bool _isEvrato;
        string _Serial;
        string _CsSerial;
        string _materialNumber;
        string _softwareVersion;
        string _hardwareVersion;
        DateTime _productionDate;
        DateTime _calibrationDate;
        string _runtime;
        SensorData.EthernetData _ethernet = new SensorData.EthernetData();
        MinMaxProperty _Temperature = new MinMaxProperty();
        MinMaxProperty _DewPoint = new MinMaxProperty();
        MinMaxProperty _PressureRelative = new MinMaxProperty();
        MinMaxProperty _PressureAbsolute = new MinMaxProperty();
        float _TemperatureOffset;
        float _TemperatureOffsetFactory;
        float _PressureOffset;
        float _PressureOffsetFactory;
        float _HumidityOffset;
        float _HumidityOffsetFactory;
        #endregion

        public bool IsEvrato
        {
            get { return _isEvrato; }
            set { _isEvrato = value; RaisePropertyChanged("IsEvrato"); }
        }

        /// <summary>
        /// Replacing the instance raises a notification, and a later ProcessData assignment writes
        /// into whichever instance is current at that time.
        /// </summary>
        public MinMaxProperty Temperature
        {
            get { return _Temperature; }
            set { _Temperature = value; RaisePropertyChanged("Temperature"); }
        }

        public MinMaxProperty DewPoint
        {
            get { return _DewPoint; }
            set { _DewPoint = value; RaisePropertyChanged("DewPoint"); }
        }


        public MinMaxProperty PressureRelative
        {
            get { return _PressureRelative; }
            set { _PressureRelative = value; RaisePropertyChanged("PressureRelative"); }
        }

        public MinMaxProperty PressureAbsolute
        {
            get { return _PressureAbsolute; }
            set { _PressureAbsolute = value; RaisePropertyChanged("PressureAbsolute"); }
        }



        /// <summary>
        /// Read-only pass-through; a binding only sees a new value when ProcessData is reassigned,
        /// because that setter is the only place this name is announced.
        /// </summary>
        public float RelativeHumidity
        {
            get { return _processData.RelativeHumidity; }
        }
        public float AbsoluteHumidity
        {
            get { return _processData.AbsoluteHumidity; }
        }
        public float VaporRatio
        {
            get { return _processData.VaporRatio; }
        }

        public float PartialPressure
        {
            get { return _processData.PartialPressure; }
        }

        public float AtmosphericDewpoint
        {
            get { return _processData.AtmosphericDewpoint; }
        }

        /// <summary>
        /// Like the other simple setters, this one notifies even when the new value equals the old
        /// one.
        /// </summary>
        public string Serial
        {
            get { return _Serial; }
            set { _Serial = value; RaisePropertyChanged("Serial"); }
        }
        public string CsSerial
        {
            get { return _CsSerial; }
            set { _CsSerial = value; RaisePropertyChanged("CsSerial"); }
        }

        public string MaterialNumber
        {
            get { return _materialNumber; }
            set { _materialNumber = value; RaisePropertyChanged("MaterialNumber"); }
        }

        public string SoftwareVersion
        {
            get { return _softwareVersion; }
            set { _softwareVersion = value; RaisePropertyChanged("SoftwareVersion"); }
        }

        public string HardwareVersion
        {
            get { return _hardwareVersion; }
            set { _hardwareVersion = value; RaisePropertyChanged("HardwareVersion"); }
        }

        public DateTime ProductionDate
        {
            get { return _productionDate; }
            set { _productionDate = value; RaisePropertyChanged("ProductionDate"); }
        }

        public DateTime CalibrationDate
        {
            get { return _calibrationDate; }
            set { _calibrationDate = value; RaisePropertyChanged("CalibrationDate"); }
        }

        public string Runtime
        {
            get { return _runtime; }
            set { _runtime = value; RaisePropertyChanged("Runtime"); }
        }

        public SensorData.EthernetData Ethernet
        {
            get { return _ethernet; }
            set { _ethernet = value; RaisePropertyChanged("Ethernet"); }
        }

        /// <summary>
        /// Each offset and its Factory counterpart are stored and announced separately; nothing in
        /// this class combines them or keeps them in step.
        /// </summary>
        public float TemperatureOffset
        {
            get { return _TemperatureOffset; }
            set { _TemperatureOffset = value; RaisePropertyChanged("TemperatureOffset"); }
        }

        public float TemperatureOffsetFactory
        {
            get { return _TemperatureOffsetFactory; }
            set { _TemperatureOffsetFactory = value; RaisePropertyChanged("TemperatureOffsetFactory"); }
        }

        public float PressureOffset
        {
            get { return _PressureOffset; }
            set { _PressureOffset = value; RaisePropertyChanged("PressureOffset"); }
        }

        public float PressureOffsetFactory
        {
            get { return _PressureOffsetFactory; }
            set { _PressureOffsetFactory = value; RaisePropertyChanged("PressureOffsetFactory"); }
        }

        public float HumidityOffset
        {
            get { return _HumidityOffset; }
            set { _HumidityOffset = value; RaisePropertyChanged("HumidityOffset"); }
        }

        public float HumidityOffsetFactory
        {
            get { return _HumidityOffsetFactory; }
            set { _HumidityOffsetFactory = value; RaisePropertyChanged("HumidityOffsetFactory"); }
        }
    }
}
