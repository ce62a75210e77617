using MvvmFoundation.Wpf;
using System;
using Utilities;
using FaModbusLib;

namespace Sensor_Service_Software.FA5xx.ViewModel
{
    // The standard offset record (the calibration data taken in the standard offset state) of an FA sensor.
    public class FaStandardOffsetVM : FaOffsetBaseVM
    {
        #region private vars
        RelayCommand _GetStandardOffsetCommand;
        private bool IsGetStandardOffsetAble = true;
        RelayCommand _SetStandardOffsetCommand;
        private bool IsSetStandardOffsetAble = true;
        #endregion

        #region constructor
        public FaStandardOffsetVM(FaModbus sensor) : base(sensor)
        {
            GetStandardOffset();
        }
        #endregion
        #region public 
        public RelayCommand GetStandardOffsetCommand
        {
            get { return _GetStandardOffsetCommand ?? (_GetStandardOffsetCommand = new RelayCommand(GetStandardOffset, CanGetStandardOffset)); }
        }
        private bool CanGetStandardOffset()
        {
            return IsGetStandardOffsetAble;
        }

        private void GetStandardOffset()
        {
            try
            {
                _Offset = _sensor.getStdOffset();
                RaisePropertyChanged(null);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleThemed(e);
            }
        }

        public RelayCommand SetStandardOffsetCommand
        {
            get { return _SetStandardOffsetCommand ?? (_SetStandardOffsetCommand = new RelayCommand(SetStandardOffset, CanSetStandardOffset)); }
        }
        private bool CanSetStandardOffset()
        {
            return IsSetStandardOffsetAble;
        }

        private void SetStandardOffset()
        {
            try
            {
                _sensor.setStdOffset(_Offset);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleThemed(e);
            }
        }
        #endregion

    }
}
