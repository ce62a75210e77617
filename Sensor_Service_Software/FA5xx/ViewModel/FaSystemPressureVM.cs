/*
 * Edits two records together, the system pressure settings and the internal pressure sensor
 * settings; the properties change them in place, and they move to and from the sensor as a pair. A
 * read replaces both records and raises a change for every property. A write sends the system
 * pressure record first, then the internal pressure record. The constructor reads once so the view
 * starts with sensor data, and all errors go to the themed exception handler.
 */
using MvvmFoundation.Wpf;
using System;
using Utilities;
using FaModbusLib;
using FA5xx_Common;

namespace Sensor_Service_Software.FA5xx.ViewModel
{
    // System pressure settings (external system pressure on or off, system and reference pressure)
    // and internal pressure sensor settings (type, offset) of an FA sensor.
    public class FaSystemPressureVM : FaBaseVM
    {
        #region private vars
        /// <summary>
        /// Both records start empty so the properties have values when the first read fails.
        /// </summary>
        private SystemPressure _SystemPressure = new SystemPressure();
        private InternalPressure _InternalPressure = new InternalPressure();

        RelayCommand _GetSystemPressureCommand;
        private bool IsGetSystemPressureAble = true;
        RelayCommand _SetSystemPressureCommand;
        private bool IsSetSystemPressureAble = true;
        #endregion

        #region constructor
        public FaSystemPressureVM(FaModbus sensor) : base(sensor)
        {
            GetSystemPressure();
        }
        #endregion
        #region public 
        public bool SysPresExtEnable
        {
            get { return _SystemPressure.SysPresExtEnable; }
            set { _SystemPressure.SysPresExtEnable = value; RaisePropertyChanged("SysPresExtEnable"); }
        }
        public float SysPres
        {
            get { return _SystemPressure.SysPres; }
            set { _SystemPressure.SysPres = value; RaisePropertyChanged("SysPres"); }
        }
        public float RefPres
        {
            get { return _SystemPressure.RefPres; }
            set { _SystemPressure.RefPres = value; RaisePropertyChanged("RefPres"); }
        }
        public ePressureType InternalPressureType
        {
            get { return _InternalPressure.Type; }
            set { _InternalPressure.Type = value; RaisePropertyChanged("InternalPressureType"); }
        }
        public float InternalPressureOffset
        {
            get { return _InternalPressure.Offset; }
            set { _InternalPressure.Offset = value; RaisePropertyChanged("InternalPressureOffset"); }
        }

        public RelayCommand GetSystemPressureCommand
        {
            get { return _GetSystemPressureCommand ?? (_GetSystemPressureCommand = new RelayCommand(GetSystemPressure, CanGetSystemPressure)); }
        }
        private bool CanGetSystemPressure()
        {
            return IsGetSystemPressureAble;
        }

        private void GetSystemPressure()
        {
            try
            {
                // If this read throws, the second is skipped and both records stay as they were;
                // if only the second throws, the system pressure record is already replaced but no
                // change is raised, so the view still shows its old values.
                _SystemPressure = _sensor.getSysPresSet();
                _InternalPressure = _sensor.getInternalPressureSettings();
                // Null names every property, since both records were replaced.
                RaisePropertyChanged(null);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleThemed(e);
            }
        }

        public RelayCommand SetSystemPressureCommand
        {
            get { return _SetSystemPressureCommand ?? (_SetSystemPressureCommand = new RelayCommand(SetSystemPressure, CanSetSystemPressure)); }
        }
        private bool CanSetSystemPressure()
        {
            return IsSetSystemPressureAble;
        }

        private void SetSystemPressure()
        {
            try
            {
                // If this write throws, the internal pressure settings are not written.
                _sensor.setSysPresSet(_SystemPressure);
                _sensor.setInternalPressureSettings(_InternalPressure);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleThemed(e);
            }
        }
        #endregion

    }
}
