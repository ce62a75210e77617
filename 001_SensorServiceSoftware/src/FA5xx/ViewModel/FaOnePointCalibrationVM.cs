using MvvmFoundation.Wpf;
using System;
using Utilities;
using FaModbusLib;

namespace Sensor_Service_Software.FA5xx.ViewModel
{
    // The one-point calibration record of an FA sensor.
    public class FaOnePointCalibrationVM : FaOffsetBaseVM
    {
        #region private vars
        RelayCommand _GetOnePointCalibrationCommand;
        private bool IsGetOnePointCalibrationAble = true;
        RelayCommand _SetOnePointCalibrationCommand;
        private bool IsSetOnePointCalibrationAble = true;
        #endregion

        #region constructor
        public FaOnePointCalibrationVM(FaModbus sensor) : base(sensor)
        {
            GetOnePointCalibration();
        }
        #endregion
        #region public 
        public RelayCommand GetOnePointCalibrationCommand
        {
            get { return _GetOnePointCalibrationCommand ?? (_GetOnePointCalibrationCommand = new RelayCommand(GetOnePointCalibration, CanGetOnePointCalibration)); }
        }
        private bool CanGetOnePointCalibration()
        {
            return IsGetOnePointCalibrationAble;
        }

        private void GetOnePointCalibration()
        {
            try
            {
                _Offset = _sensor.getOnePointCalibration();
                RaisePropertyChanged(null);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleThemed(e);
            }
        }

        public RelayCommand SetOnePointCalibrationCommand
        {
            get { return _SetOnePointCalibrationCommand ?? (_SetOnePointCalibrationCommand = new RelayCommand(SetOnePointCalibration, CanSetOnePointCalibration)); }
        }
        private bool CanSetOnePointCalibration()
        {
            return IsSetOnePointCalibrationAble;
        }

        private void SetOnePointCalibration()
        {
            try
            {
                _sensor.setOnePointCalibration(_Offset);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleThemed(e);
            }
        }
        #endregion

    }
}
