/*
 * Reads and writes the ambient temperature offset of an FA5xx sensor. The value is loaded once at
 * construction and can be reloaded or written back through two commands. Any exception from the
 * sensor is shown by ExceptionHandler.HandleThemed and does not reach the view.
 */
using MvvmFoundation.Wpf;
using Newtonsoft.Json;
using Sensor_Service_Software.FA5xx.Model;
using SensorData;
using System;
using System.Windows;
using Utilities;
using CsControlsLib;
using HumCalibration;
using FaModbusLib;
using FA5xx_Common;

namespace Sensor_Service_Software.FA5xx.ViewModel
{
    public class FaAmbientTemperatureVM : FaBaseVM
    {
        #region private vars
        /// <summary>
        /// Local copy of the offset. Editing it through the binding changes nothing on the sensor
        /// until SetAmbientTemperatureOffsetCommand runs.
        /// </summary>
        private float _AmbientTemperatureOffset = 0;

        RelayCommand _GetAmbientTemperatureOffsetCommand;
        private bool IsGetAmbientTemperatureOffsetAble = true;
        RelayCommand _SetAmbientTemperatureOffsetCommand;
        private bool IsSetAmbientTemperatureOffsetAble = true;
        #endregion

        #region constructor
        public FaAmbientTemperatureVM(FaModbus sensor) : base(sensor)
        {
            // Loads the device value so the view opens with it. If the read fails, the error is
            // reported and the offset stays 0.
            GetAmbientTemperatureOffset();
        }
        #endregion
        #region public 
        public float AmbientTemperatureOffset
        {
            get { return _AmbientTemperatureOffset; }
            set
            {
                _AmbientTemperatureOffset = value;
                RaisePropertyChanged("AmbientTemperatureOffset");
            }
        }
        public RelayCommand GetAmbientTemperatureOffsetCommand
        {
            // Created on first access and reused afterwards.
            get { return _GetAmbientTemperatureOffsetCommand ?? (_GetAmbientTemperatureOffsetCommand = new RelayCommand(GetAmbientTemperatureOffset, CanGetAmbientTemperatureOffset)); }
        }
        private bool CanGetAmbientTemperatureOffset()
        {
            return IsGetAmbientTemperatureOffsetAble;
        }

        private void GetAmbientTemperatureOffset()
        {
            try
            {
                AmbientTemperatureOffset = _sensor.getAmbientTempOffset();
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleThemed(e);
            }
        }

        public RelayCommand SetAmbientTemperatureOffsetCommand
        {
            get { return _SetAmbientTemperatureOffsetCommand ?? (_SetAmbientTemperatureOffsetCommand = new RelayCommand(SetAmbientTemperatureOffset, CanSetAmbientTemperatureOffset)); }
        }
        private bool CanSetAmbientTemperatureOffset()
        {
            return IsSetAmbientTemperatureOffsetAble;
        }

        private void SetAmbientTemperatureOffset()
        {
            try
            {
                // Sends the backing field, which holds the last value assigned through the
                // property, not a fresh read from the sensor.
                _sensor.setAmbientTempOffset(_AmbientTemperatureOffset);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleThemed(e);
            }
        }
        #endregion

    }
}
