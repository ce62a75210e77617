/*
 * Keeps two separate sets of values: the value and date the user enters, held in fields and
 * written by the set command, and the record read back from the sensor, whose offset and count are
 * read-only. A read replaces the record and the date, so it overwrites a date the user typed but
 * leaves the entered value alone. Reset clears the calibration on the sensor and then reads again,
 * so the shown offset, count and date follow the sensor. Each operation catches its own errors and
 * hands them to the themed exception handler.
 */
using MvvmFoundation.Wpf;
using System;
using Utilities;
using FaModbusLib;
using FA5xx_Common;

namespace Sensor_Service_Software.FA5xx.ViewModel
{
    // One-point calibration settings of an FA sensor: the reference value to calibrate to and the
    // calibration date are written; the offset and count in force and the date are read; reset
    // drops the one-point calibration.
    public class FaOnePointCalibrationSettingsVM : FaBaseVM
    {
        #region private vars
        private float _OnePointCalibrationValue;
        private DateTime _OnePointCalibrationDate;
        /// <summary>
        /// Replaced whole on each read; it starts empty so RelHumOffset and Cnt have values before
        /// the first read succeeds.
        /// </summary>
        private OnePointCalibration _OnePointCalibration = new OnePointCalibration();

        RelayCommand _GetOnePointCalibrationSettingsCommand;
        private bool IsGetOnePointCalibrationSettingsAble = true;
        RelayCommand _SetOnePointCalibrationSettingsCommand;
        private bool IsSetOnePointCalibrationSettingsAble = true;
        RelayCommand _ResetOnePointCalibrationCommand;
        private bool IsResetOnePointCalibrationAble = true;
        #endregion

        #region constructor
        public FaOnePointCalibrationSettingsVM(FaModbus sensor) : base(sensor)
        {
            GetOnePointCalibrationSettings();
        }
        #endregion
        #region public 
        public float OnePointCalibrationValue
        {
            get { return _OnePointCalibrationValue; }
            set
            {
                _OnePointCalibrationValue = value;
                RaisePropertyChanged("OnePointCalibrationValue");
            }
        }
        public DateTime OnePointCalibrationDate
        {
            get { return _OnePointCalibrationDate; }
            set
            {
                _OnePointCalibrationDate = value;
                RaisePropertyChanged("OnePointCalibrationDate");
            }
        }
        public float RelHumOffset
        {
            get { return _OnePointCalibration.relHumOffset; }
        }
        public int Cnt
        {
            get { return _OnePointCalibration.cnt; }
        }

        public RelayCommand GetOnePointCalibrationSettingsCommand
        {
            get { return _GetOnePointCalibrationSettingsCommand ?? (_GetOnePointCalibrationSettingsCommand = new RelayCommand(GetOnePointCalibrationSettings, CanGetOnePointCalibrationSettings)); }
        }
        private bool CanGetOnePointCalibrationSettings()
        {
            return IsGetOnePointCalibrationSettingsAble;
        }

        private void GetOnePointCalibrationSettings()
        {
            try
            {
                // Both reads share one try: if the record read throws, the date is not read and no
                // change is raised.
                _OnePointCalibration = _sensor.getOnePointCalib();
                // Goes through the property setter, which raises its own change; RelHumOffset and
                // Cnt have no setter, so their changes are raised by hand below.
                OnePointCalibrationDate = _sensor.getOnePointCalibDate();
                RaisePropertyChanged("RelHumOffset");
                RaisePropertyChanged("Cnt");
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleThemed(e);
            }
        }

        public RelayCommand SetOnePointCalibrationSettingsCommand
        {
            get { return _SetOnePointCalibrationSettingsCommand ?? (_SetOnePointCalibrationSettingsCommand = new RelayCommand(SetOnePointCalibrationSettings, CanSetOnePointCalibrationSettings)); }
        }
        private bool CanSetOnePointCalibrationSettings()
        {
            return IsSetOnePointCalibrationSettingsAble;
        }

        private void SetOnePointCalibrationSettings()
        {
            try
            {
                // The value is written before the date; if the value write throws, the date is not
                // written.
                _sensor.setOnePointCalib(_OnePointCalibrationValue);
                _sensor.setOnePointCalibDate(_OnePointCalibrationDate);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleThemed(e);
            }
        }

        public RelayCommand ResetOnePointCalibrationCommand
        {
            get { return _ResetOnePointCalibrationCommand ?? (_ResetOnePointCalibrationCommand = new RelayCommand(ResetOnePointCalibration, CanResetOnePointCalibration)); }
        }
        private bool CanResetOnePointCalibration()
        {
            return IsResetOnePointCalibrationAble;
        }

        private void ResetOnePointCalibration()
        {
            try
            {
                _sensor.resetOnePointCalib();
                // Reads back after the reset so the view shows what the sensor now holds; a
                // failure in this read is handled inside it, not by the catch below.
                GetOnePointCalibrationSettings();
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleThemed(e);
            }
        }
        #endregion

    }
}
