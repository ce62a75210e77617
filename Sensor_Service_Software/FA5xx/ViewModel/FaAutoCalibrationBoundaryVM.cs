/*
 * Binds the auto-calibration settings of an FA sensor to a view. Five settings objects are read
 * from the sensor on construction and by the Get command, each property reads or writes a field of
 * one of them, and the Set command writes four of them back. Edits change only these local objects
 * until Set runs. The actual offset and temperature are read only and never written. Errors of
 * either command go to the themed exception handler and are not thrown on.
 */
using MvvmFoundation.Wpf;
using System;
using Utilities;
using FaModbusLib;
using FA5xx_Common;

namespace Sensor_Service_Software.FA5xx.ViewModel
{
    // Auto-calibration of an FA sensor: its boundary, extended settings, temperature compensation
    // and stability (read and written), and the actual auto-calibration offset (read).
    public class FaAutoCalibrationBoundaryVM : FaBaseVM
    {
        #region private vars
        /// <summary>
        /// These defaults stand until the first read succeeds, so they are what a view shows after
        /// a failed read.
        /// </summary>
        private Boundary _Boundary = new Boundary();
        private BoundaryExtended _BoundaryExtended = new BoundaryExtended();
        private AutoCalibrationTemperatureCompensation _TempComp = new AutoCalibrationTemperatureCompensation();
        private AutoCalibrationStability _Stability = new AutoCalibrationStability();
        private AutoCalibration _ActualAutoCalibration = new AutoCalibration();

        /// <summary>
        /// Each command is created on the first access of its property.
        /// </summary>
        RelayCommand _GetAutoCalibrationBoundaryCommand;
        /// <summary>
        /// Both flags start true and nothing here changes them, so both commands can always
        /// execute.
        /// </summary>
        private bool IsGetAutoCalibrationBoundaryAble = true;
        RelayCommand _SetAutoCalibrationBoundaryCommand;
        private bool IsSetAutoCalibrationBoundaryAble = true;
        #endregion

        #region constructor
        public FaAutoCalibrationBoundaryVM(FaModbus sensor) : base(sensor)
        {
            // Reads at once so the view opens on the sensor's values. A failure is reported rather
            // than thrown from the constructor.
            GetAutoCalibrationBoundary();
        }
        #endregion
        #region public 
        /// <summary>
        /// Each setter changes only the local Boundary and raises its own property. The sensor sees
        /// the change only when the Set command sends the whole object.
        /// </summary>
        public bool AutoCalEnable
        {
            get { return _Boundary.AutoCalEnable; }
            set { _Boundary.AutoCalEnable = value; RaisePropertyChanged("AutoCalEnable"); }
        }
        public bool BoundaryEnable
        {
            get { return _Boundary.BoundaryEnable; }
            set { _Boundary.BoundaryEnable = value; RaisePropertyChanged("BoundaryEnable"); }
        }
        public bool AutoCalReloadEnable
        {
            get { return _Boundary.AutoCalReloadEnable; }
            set { _Boundary.AutoCalReloadEnable = value; RaisePropertyChanged("AutoCalReloadEnable"); }
        }
        public float UpperBoundary
        {
            get { return _Boundary.UpperBoundary; }
            set { _Boundary.UpperBoundary = value; RaisePropertyChanged("UpperBoundary"); }
        }
        public float LowerBoundary
        {
            get { return _Boundary.LowerBoundary; }
            set { _Boundary.LowerBoundary = value; RaisePropertyChanged("LowerBoundary"); }
        }
        public float AutoCalOffset
        {
            get { return _Boundary.AutoCalOffset; }
            set { _Boundary.AutoCalOffset = value; RaisePropertyChanged("AutoCalOffset"); }
        }
        public float AutoCalResetVal
        {
            get { return _Boundary.AutoCalResetVal; }
            set { _Boundary.AutoCalResetVal = value; RaisePropertyChanged("AutoCalResetVal"); }
        }
        public float BoundaryRandomOffset
        {
            get { return _Boundary.BoundaryRandomOffset; }
            set { _Boundary.BoundaryRandomOffset = value; RaisePropertyChanged("BoundaryRandomOffset"); }
        }
        public float AutoCalBndLow
        {
            get { return _Boundary.AutoCalBndLow; }
            set { _Boundary.AutoCalBndLow = value; RaisePropertyChanged("AutoCalBndLow"); }
        }
        public float BoundaryRandomDeviation
        {
            get { return _Boundary.BoundaryRandomDeviation; }
            set { _Boundary.BoundaryRandomDeviation = value; RaisePropertyChanged("BoundaryRandomDeviation"); }
        }
        /// <summary>
        /// Kept in BoundaryExtended and sent by its own write, separately from the boundary.
        /// </summary>
        public uint AutoCalDelay
        {
            get { return _BoundaryExtended.AutoCalDelay; }
            set { _BoundaryExtended.AutoCalDelay = value; RaisePropertyChanged("AutoCalDelay"); }
        }
        /// <summary>
        /// The compensation and stability properties follow the same pattern; their objects go to
        /// setAutoCalTempComp and setAutoCalStability.
        /// </summary>
        public bool TempCompEnable
        {
            get { return _TempComp.Enable; }
            set { _TempComp.Enable = value; RaisePropertyChanged("TempCompEnable"); }
        }
        public float TempCompTempLow
        {
            get { return _TempComp.TempLow; }
            set { _TempComp.TempLow = value; RaisePropertyChanged("TempCompTempLow"); }
        }
        public float TempCompFactorLow
        {
            get { return _TempComp.FactorLow; }
            set { _TempComp.FactorLow = value; RaisePropertyChanged("TempCompFactorLow"); }
        }
        public float TempCompTempHigh
        {
            get { return _TempComp.TempHigh; }
            set { _TempComp.TempHigh = value; RaisePropertyChanged("TempCompTempHigh"); }
        }
        public float TempCompFactorHigh
        {
            get { return _TempComp.FactorHigh; }
            set { _TempComp.FactorHigh = value; RaisePropertyChanged("TempCompFactorHigh"); }
        }
        public bool StabilityEnable
        {
            get { return _Stability.Enable; }
            set { _Stability.Enable = value; RaisePropertyChanged("StabilityEnable"); }
        }
        public ushort StabilityPrescaler
        {
            get { return _Stability.Prescaler; }
            set { _Stability.Prescaler = value; RaisePropertyChanged("StabilityPrescaler"); }
        }
        public float StabilityTemperatureDeviation
        {
            get { return _Stability.TemperatureDeviation; }
            set { _Stability.TemperatureDeviation = value; RaisePropertyChanged("StabilityTemperatureDeviation"); }
        }
        /// <summary>
        /// No setter: these show the values from the last read and change only when Get runs again.
        /// </summary>
        public float ActualAutoCalOffset
        {
            get { return _ActualAutoCalibration.Offset; }
        }
        public float ActualAutoCalTemperature
        {
            get { return _ActualAutoCalibration.Temperature; }
        }

        public RelayCommand GetAutoCalibrationBoundaryCommand
        {
            get { return _GetAutoCalibrationBoundaryCommand ?? (_GetAutoCalibrationBoundaryCommand = new RelayCommand(GetAutoCalibrationBoundary, CanGetAutoCalibrationBoundary)); }
        }
        private bool CanGetAutoCalibrationBoundary()
        {
            return IsGetAutoCalibrationBoundaryAble;
        }

        /// <summary>
        /// The five reads replace the objects one after another. If one throws, the objects before
        /// it already hold new values, the rest keep their old ones, and no change notice is
        /// raised.
        /// </summary>
        private void GetAutoCalibrationBoundary()
        {
            try
            {
                _Boundary = _sensor.getBoundary();
                _BoundaryExtended = _sensor.getBoundaryExtended();
                _TempComp = _sensor.getAutoCalTempComp();
                _Stability = _sensor.getAutoCalStability();
                _ActualAutoCalibration = _sensor.getActAutoCalOffset();
                // A null name tells bindings that every property changed, since the objects behind
                // all of them were replaced.
                RaisePropertyChanged(null);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleThemed(e);
            }
        }

        public RelayCommand SetAutoCalibrationBoundaryCommand
        {
            get { return _SetAutoCalibrationBoundaryCommand ?? (_SetAutoCalibrationBoundaryCommand = new RelayCommand(SetAutoCalibrationBoundary, CanSetAutoCalibrationBoundary)); }
        }
        private bool CanSetAutoCalibrationBoundary()
        {
            return IsSetAutoCalibrationBoundaryAble;
        }

        /// <summary>
        /// The writes run in this order and stop at the first that throws, so later settings are
        /// not sent. Nothing is read back afterwards.
        /// </summary>
        private void SetAutoCalibrationBoundary()
        {
            try
            {
                _sensor.setBoundary(_Boundary);
                _sensor.setBoundaryExtended(_BoundaryExtended);
                _sensor.setAutoCalTempComp(_TempComp);
                _sensor.setAutoCalStability(_Stability);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleThemed(e);
            }
        }
        #endregion

    }
}
