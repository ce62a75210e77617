/*
 * Holds one Offset record that the bound properties edit in place, and moves it between view and
 * sensor only through the two delegates the derived class passes in. The constructor reads the
 * record at once, so the view starts with sensor data. Get swaps in a freshly read record, while
 * Set writes the current record back as the user left it. Read and write errors go to the themed
 * exception handler; a failed read leaves the previous record in place.
 */
using System;
using FaModbusLib;
using FA5xx_Common;
using MvvmFoundation.Wpf;
using Utilities;

namespace Sensor_Service_Software.FA5xx.ViewModel
{
    // Base of the view models of one offset record (standard offset, one-point calibration): its
    // counts, temperature, sensor and reference dew point and relative humidity offset, read and
    // written through the record's FaModbus get/set pair.
    public class FaOffsetBaseVM : FaBaseVM
    {
        /// <summary>
        /// Starts as an empty record so the properties have values even when the first read in the
        /// constructor fails.
        /// </summary>
        protected Offset _Offset = new Offset();
        private readonly Func<Offset> _get;
        private readonly Action<Offset> _set;
        private RelayCommand _GetCommand;
        private RelayCommand _SetCommand;

        public FaOffsetBaseVM(FaModbus sensor, Func<Offset> get, Action<Offset> set) : base(sensor)
        {
            _get = get;
            _set = set;
            Get();
        }

        protected RelayCommand GetCommand
        {
            get { return _GetCommand ?? (_GetCommand = new RelayCommand(Get)); }
        }

        protected RelayCommand SetCommand
        {
            get { return _SetCommand ?? (_SetCommand = new RelayCommand(Set)); }
        }

        private void Get()
        {
            try
            {
                _Offset = _get();
                // A null property name tells bindings that every property changed, since all of
                // them now read from the new record.
                RaisePropertyChanged(null);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleThemed(e);
            }
        }

        private void Set()
        {
            try
            {
                // Sends the edited record as it stands; nothing is read back, so the view keeps
                // the values the user entered.
                _set(_Offset);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleThemed(e);
            }
        }

        public ushort Cnt
        {
            get { return _Offset.Cnt; }
            set { _Offset.Cnt = value; RaisePropertyChanged("Cnt"); }
        }
        public float Temp
        {
            get { return _Offset.Temp; }
            set { _Offset.Temp = value; RaisePropertyChanged("Temp"); }
        }
        public float SensorDp
        {
            get { return _Offset.SensorDp; }
            set { _Offset.SensorDp = value; RaisePropertyChanged("SensorDp"); }
        }
        public float RefDp
        {
            get { return _Offset.RefDp; }
            set { _Offset.RefDp = value; RaisePropertyChanged("RefDp"); }
        }
        public float RelHumOffset
        {
            get { return _Offset.RelHumOffset; }
            set { _Offset.RelHumOffset = value; RaisePropertyChanged("RelHumOffset"); }
        }
    }
}
