/*
 * Reads and writes a calibration adjustment, made of an offset and a response factor, over an
 * OcModbus connection. OcBaseVM holds the connection that derived view models share.
 * OcCalibrationAdjustmentVM reads the adjustment once when it is built and again on GetCommand,
 * putting the result into the Data of its PidCalibrationAdjustmentVM. SetCommand writes that same
 * Data back to the device. A failure in either transfer goes to ExceptionHandler.HandleThemed
 * instead of being thrown to the caller.
 */
using MvvmFoundation.Wpf;
using Utilities;
using OcModbusLib;
using System;
using OcModbusLib.Data;
using MvvM_Helpers.ViewModel;

namespace Sensor_Service_Software.Oc.ViewModel
{
    public class OcBaseVM : ObservableObject
    {
        protected OcModbus _modbus;
        public OcBaseVM(OcModbus modbus)
        {
            _modbus = modbus;
        }
    }

    public class OcCalibrationAdjustmentVM : OcBaseVM
    {
        private PidCalibrationAdjustmentVM _CalibrationAdjustment = new PidCalibrationAdjustmentVM();

        public OcCalibrationAdjustmentVM(OcModbus modbus) : base(modbus)
        {
            // Reading here means the view starts with the device's current values; if the read
            // fails, the default-constructed adjustment stays in place.
            Get();
        }

        public PidCalibrationAdjustmentVM CalibrationAdjustment
        {
            get { return _CalibrationAdjustment; }
            set
            {
                _CalibrationAdjustment = value;
                RaisePropertyChanged("CalibrationAdjustment");
            }
        }

        /// <summary>
        /// Nothing in this class changes this flag, so CanGet always returns true.
        /// </summary>
        private bool IsGetAble = true;

        private RelayCommand _GetCommand;

        public RelayCommand GetCommand
        {
            get => _GetCommand ?? (_GetCommand = new RelayCommand(() => Get(), () => CanGet()));
        }

        private bool CanGet()
        {
            return IsGetAble;
        }

        private void Get()
        {
            try
            {
                // The Data object is replaced, not filled in, so the Offset and ResponseFactor
                // wrappers read from the newly returned object from now on.
                CalibrationAdjustment.Data = _modbus.getCalibrationAdjustment();
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleThemed(e);
            }
        }

        private bool IsSetAble = true;

        private RelayCommand _SetCommand;

        public RelayCommand SetCommand
        {
            get => _SetCommand ?? (_SetCommand = new RelayCommand(() => Set(), () => CanSet()));
        }

        private bool CanSet()
        {
            return IsSetAble;
        }

        private void Set()
        {
            try
            {
                // This sends whatever Data holds at the moment, including edits made through the
                // Offset and ResponseFactor properties.
                _modbus.setCalibrationAdjustment(CalibrationAdjustment.Data);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleThemed(e);
            }
        }
    }

    public class PidCalibrationAdjustmentVM : DataViewModel<PidCalibrationAdjustment>
    {
        public PidCalibrationAdjustmentVM()
        {
            Data = new PidCalibrationAdjustment();
        }

        public float Offset
        {
            get { return Data.Offset; }
            set 
            { 
                // The value goes straight into Data, so the next Set sends it without any further
                // copying.
                Data.Offset = value;
                RaisePropertyChanged("Offset");
            }
        }

        public float ResponseFactor
        {
            get { return Data.ResponseFactor; }
            set 
            { 
                Data.ResponseFactor = value;
                RaisePropertyChanged("ResponseFactor");
            }
        }
    }
}
