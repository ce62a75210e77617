/*
 * Binds the filter settings of an FA sensor to a view. One FilterGrade object is read on
 * construction and by the Get command, the properties edit it in place, and the Set command writes
 * it back whole. Errors of both commands go to the themed exception handler.
 */
using MvvmFoundation.Wpf;
using System;
using Utilities;
using FaModbusLib;
using FA5xx_Common;

namespace Sensor_Service_Software.FA5xx.ViewModel
{
    // Input filter grade and the two-stage filter (a grade, and per stage its grade, boundary and
    // hysteresis) of an FA sensor.
    public class FaFilterGradeVM : FaBaseVM
    {
        #region private vars
        /// <summary>
        /// Replaced whole by every successful read; until then it holds the defaults.
        /// </summary>
        private FilterGrade _FilterGrade = new FilterGrade();

        RelayCommand _GetFilterGradeCommand;
        /// <summary>
        /// Both flags stay true, so both commands are always enabled.
        /// </summary>
        private bool IsGetFilterGradeAble = true;
        RelayCommand _SetFilterGradeCommand;
        private bool IsSetFilterGradeAble = true;
        #endregion

        #region constructor
        /// <summary>
        /// Reads at once. A failed read is reported and the defaults stay.
        /// </summary>
        public FaFilterGradeVM(FaModbus sensor) : base(sensor)
        {
            GetFilterGrade();
        }
        #endregion
        #region public 
        public ushort InputFilterGrade
        {
            get { return _FilterGrade.InputFilterGrade; }
            set { _FilterGrade.InputFilterGrade = value; RaisePropertyChanged("InputFilterGrade"); }
        }
        public ushort Filter2StageGrade
        {
            get { return _FilterGrade.Filter2StageGrade; }
            set { _FilterGrade.Filter2StageGrade = value; RaisePropertyChanged("Filter2StageGrade"); }
        }
        /// <summary>
        /// The Stage1 properties use element 0 of Filter2Stage and the Stage2 properties use
        /// element 1. Each setter changes only the local object.
        /// </summary>
        public ushort Stage1FilterGrade
        {
            get { return _FilterGrade.Filter2Stage[0].FilterGrade; }
            set { _FilterGrade.Filter2Stage[0].FilterGrade = value; RaisePropertyChanged("Stage1FilterGrade"); }
        }
        public float Stage1Boundary
        {
            get { return _FilterGrade.Filter2Stage[0].Boundary; }
            set { _FilterGrade.Filter2Stage[0].Boundary = value; RaisePropertyChanged("Stage1Boundary"); }
        }
        public float Stage1Hysteresis
        {
            get { return _FilterGrade.Filter2Stage[0].Hysteresis; }
            set { _FilterGrade.Filter2Stage[0].Hysteresis = value; RaisePropertyChanged("Stage1Hysteresis"); }
        }
        public ushort Stage2FilterGrade
        {
            get { return _FilterGrade.Filter2Stage[1].FilterGrade; }
            set { _FilterGrade.Filter2Stage[1].FilterGrade = value; RaisePropertyChanged("Stage2FilterGrade"); }
        }
        public float Stage2Boundary
        {
            get { return _FilterGrade.Filter2Stage[1].Boundary; }
            set { _FilterGrade.Filter2Stage[1].Boundary = value; RaisePropertyChanged("Stage2Boundary"); }
        }
        public float Stage2Hysteresis
        {
            get { return _FilterGrade.Filter2Stage[1].Hysteresis; }
            set { _FilterGrade.Filter2Stage[1].Hysteresis = value; RaisePropertyChanged("Stage2Hysteresis"); }
        }

        public RelayCommand GetFilterGradeCommand
        {
            get { return _GetFilterGradeCommand ?? (_GetFilterGradeCommand = new RelayCommand(GetFilterGrade, CanGetFilterGrade)); }
        }
        private bool CanGetFilterGrade()
        {
            return IsGetFilterGradeAble;
        }

        /// <summary>
        /// On failure the previous object stays and no change notice is raised. On success, the
        /// null name refreshes every bound property, because all of them now read from the new
        /// object.
        /// </summary>
        private void GetFilterGrade()
        {
            try
            {
                _FilterGrade = _sensor.GetInputFilterGrade();
                RaisePropertyChanged(null);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleThemed(e);
            }
        }

        public RelayCommand SetFilterGradeCommand
        {
            get { return _SetFilterGradeCommand ?? (_SetFilterGradeCommand = new RelayCommand(SetFilterGrade, CanSetFilterGrade)); }
        }
        private bool CanSetFilterGrade()
        {
            return IsSetFilterGradeAble;
        }

        /// <summary>
        /// Sends the whole object, including values the user did not touch, and nothing is read
        /// back after the write.
        /// </summary>
        private void SetFilterGrade()
        {
            try
            {
                _sensor.SetInputFilterGrade(_FilterGrade);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleThemed(e);
            }
        }
        #endregion

    }
}
