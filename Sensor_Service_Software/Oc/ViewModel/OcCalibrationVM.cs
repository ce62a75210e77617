/*
 * Wraps the device's PID calibration records in bindable view models and drives a calibration
 * editor over OcModbus. The small wrapper classes expose each field of a description, parameter
 * block, condition and point, raising change notification on every set. PidCalibrationItemVM
 * copies a whole item into 15 point wrappers and 10 parameter wrappers and back. OcCalibrationVM
 * keeps two slot indexes: the selected slot, used for every read, write, lock and clear, and the
 * copy destination slot. Each command that changes the device either writes at the selected index
 * or waits briefly and calls Get again, so the screen shows what the device now holds.
 */
using CS.FO.Modbus;
using DevExpress.Xpf.Grid;
using MvvmFoundation.Wpf;
using MvvM_Helpers.ViewModel;
using OcModbusLib;
using OcModbusLib.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;

namespace Sensor_Service_Software.Oc.ViewModel
{
    /// <summary>
    /// Bindable view of one calibration slot's description; every setter writes straight into the
    /// wrapped record and raises a change for that property.
    /// </summary>
    public class CalibrationDescriptionVM : DataViewModel<PidCalibrationDescription>
    {
           public CalibrationDescriptionVM()
        {
            _Data = new PidCalibrationDescription();
        }

        public ushort Index
        {
            get { return _Data.Index; }
            set
            {
                _Data.Index = value;
                RaisePropertyChanged("Index");
            }
        }

        public DateTime Date
        {
            get { return _Data.Date; }
            set
            {
                _Data.Date = value;
                RaisePropertyChanged("Date");
            }
        }

        public String Name
        {
            get { return _Data.Name; }
            set
            {
                _Data.Name = value;
                RaisePropertyChanged("Name");
            }
        }

        public bool FactoryLock
        {
            get { return _Data.FactoryLock; }
            set
            {
                _Data.FactoryLock = value;
                RaisePropertyChanged("FactoryLock");
            }
        }

        public UInt32 CalibrationType
        {
            get { return _Data.CalibrationType; }
            set
            {
                _Data.CalibrationType = value;
                RaisePropertyChanged("CalibrationType");
            }
        }
    }

    /// <summary>
    /// Bindable view of the device-wide calibration parameter block; SelectedGas holds the active
    /// slot number that the commands write.
    /// </summary>
    public class CalibrationParameterVM : DataViewModel<PidCalibrationParameter>
    {
        public CalibrationParameterVM()
        {
            _Data = new PidCalibrationParameter();
        }

        public String PidIdentifier
        {
            get { return _Data.PidIdentifier; }
            set
            {
                _Data.PidIdentifier = value;
                RaisePropertyChanged("PidIdentifier");
            }
        }

        public UInt32 SelectedGas
        {
            get { return _Data.SelectedGas; }
            set
            {
                _Data.SelectedGas = value;
                RaisePropertyChanged("SelectedGas");
            }
        }

        public Single PidZero_mV
        {
            get { return _Data.PidZero_mV; }
            set
            {
                _Data.PidZero_mV = value;
                RaisePropertyChanged("PidZero_mV");
            }
        }

        public Single PidTk_mV
        {
            get { return _Data.PidTk_mV; }
            set
            {
                _Data.PidTk_mV = value;
                RaisePropertyChanged("PidTk_mV");
            }
        }
    }

    /// <summary>
    /// Bindable view of the conditions stored with a calibration item; like the other wrappers, it
    /// just reads and writes the wrapped record.
    /// </summary>
    public class PidCalibrationConditionVM : DataViewModel<PidCalibrationCondition>
    {
        public PidCalibrationConditionVM()
        {
            _Data = new PidCalibrationCondition();
        }

        public Single Tref
        {
            get { return _Data.Tref; }
            set
            {
                _Data.Tref = value;
                RaisePropertyChanged("Tref");
            }
        }

        public Single PressureReference
        {
            get { return _Data.PressureReference; }
            set
            {
                _Data.PressureReference = value;
                RaisePropertyChanged("PressureReference");
            }
        }

        public Single PressureProcess
        {
            get { return _Data.PressureProcess; }
            set
            {
                _Data.PressureProcess = value;
                RaisePropertyChanged("PressureProcess");
            }
        }

        public Single LampIntenisityRef
        {
            get { return _Data.LampIntenisityRef; }
            set
            {
                _Data.LampIntenisityRef = value;
                RaisePropertyChanged("LampIntenisityRef");
            }
        }
    }

    /// <summary>
    /// One calibration point, a raw reading paired with its reference value.
    /// </summary>
    public class PidCalibrationPointVM : DataViewModel<PidCalibrationPoint>
    {
        public PidCalibrationPointVM()
        {
            _Data = new PidCalibrationPoint();
        }

        public Single Raw
        {
            get { return _Data.Raw; }
            set
            {
                _Data.Raw = value;
                RaisePropertyChanged("Raw");
            }
        }

        public Single Reference
        {
            get { return _Data.Reference; }
            set
            {
                _Data.Reference = value;
                RaisePropertyChanged("Reference");
            }
        }
    }

    /// <summary>
    /// Float holder used for the item's parameter list, so each entry can be bound and edited on
    /// its own.
    /// </summary>
    public class ObservableFloat : ObservableObject
    {
        public float Value
        {
            get { return _value; }
            set
            {
                // A change is raised only when the value differs; NaN never compares equal, so
                // assigning NaN raises each time.
                if (_value != value)
                {
                    _value = value;
                    RaisePropertyChanged("Value");
                }
            }
        }
        private float _value;
    }

    /// <summary>
    /// The point and parameter lists have fixed sizes (15 and 10) set in the constructor, and Set
    /// and Get copy by position across them.
    /// </summary>
    public class PidCalibrationItemVM : DataViewModel<PidCalibrationItem>
    {
        public List<PidCalibrationPointVM> Points { get; set; } = new List<PidCalibrationPointVM>();

        public PidCalibrationConditionVM CalibrationCondition { get; set; } = new PidCalibrationConditionVM();

        public List<ObservableFloat> Parameters { get; set; } = new List<ObservableFloat>();

        public PidCalibrationItemVM()
        {
            _Data = new PidCalibrationItem();
            for (int i = 0; i < 15; i++)
                Points.Add(new PidCalibrationPointVM());

            for (int i = 0; i < 10; i++)
                Parameters.Add(new ObservableFloat());
        }

        public UInt32 PointNumber
        {
            get { return _Data.PointNumber; }
            set
            {
                _Data.PointNumber = value;
                RaisePropertyChanged("PointNumber");
            }
        }

        /// <summary>
        /// Copies the condition, then points 0 to 14 and parameters 0 to 9 by position, and stores
        /// the record last through the base Set. The source must hold at least 15 points and 10
        /// parameters, or indexing throws partway through.
        /// </summary>
        public new void Set(PidCalibrationItem data)
        {
            CalibrationCondition.Set(data.CalibrationCondition);
            int i = 0;
            foreach (PidCalibrationPointVM point in Points)
                point.Set(data.Points[i++]);
            i = 0;
            foreach (ObservableFloat parameter in Parameters)
                parameter.Value = data.Parameters[i++];
            base.Set(data);
        }

        /// <summary>
        /// Writes the condition, the 15 points and the 10 parameters back into the wrapped record
        /// before returning it, so edits made in the UI are in what the caller sends.
        /// </summary>
        public new PidCalibrationItem Get()
        {
            _Data.CalibrationCondition = CalibrationCondition.Data;
            int i = 0;
            foreach (PidCalibrationPointVM point in Points)
                _Data.Points[i++] = point.Get();
            i = 0;
            foreach (ObservableFloat parameter in Parameters)
                _Data.Parameters[i++] = parameter.Value;
            return base.Get();
        }
    }

    public class OcCalibrationVM : OcBaseVM
    {
        /// <summary>
        /// Slot used by every device call here; Get fills it from the device's SelectedGas.
        /// </summary>
        private ushort _CalibrationDescriptionSelectedIndex;
        /// <summary>
        /// Destination slot for Copy; Get resets it to the same slot as the selection.
        /// </summary>
        private ushort _CalibrationDescriptionCopiedSelectedIndex;

        private MvvmFoundation.Wpf.RelayCommand _GetCommand;
        private MvvmFoundation.Wpf.RelayCommand _SetCommand;
        private MvvmFoundation.Wpf.RelayCommand _SetCalibrationCurveCommand;
        private MvvmFoundation.Wpf.RelayCommand _ClearCommand;
        private MvvmFoundation.Wpf.RelayCommand _CopyCommand;
        private MvvmFoundation.Wpf.RelayCommand _FactoryLockCheckboxCheckedCommand;

        public ObservableCollection<CalibrationDescriptionVM> CalibrationList { get; set; } = new ObservableCollection<CalibrationDescriptionVM>();

        private CalibrationDescriptionVM _SelectedCalibrationDescription = new CalibrationDescriptionVM();

        /// <summary>
        /// Starts null, so a destination must be chosen before Copy can read its lock flag.
        /// </summary>
        private CalibrationDescriptionVM _SelectedCalibrationDescriptionCopied;
        public CalibrationParameterVM CalibrationParameter { get; set; } = new CalibrationParameterVM();

        public PidCalibrationItemVM SelectedCalibrationItem { get; set; } = new PidCalibrationItemVM();

 
        // control variables
        private bool IsGetAble = true;
        private bool IsSetAble = true;
        private bool IsSetCalibrationCurveAble = true;
        private bool IsClearAble = true;
        private bool IsCopyAble = true;
        private bool IsFactoryLockCheckboxCheckedAble = true;



        // constructor
        public OcCalibrationVM(OcModbus modbus) : base(modbus)
        {

            Get();
        }


                public ushort CalibrationDescriptionSelectedIndex
        {
            get
            {
                return _CalibrationDescriptionSelectedIndex;
            }

            set
            {
                _CalibrationDescriptionSelectedIndex = value;
                RaisePropertyChanged("CalibrationDescriptionSelectedIndex");
            }
        }

        public ushort CalibrationDescriptionCopiedSelectedIndex
        {
            get
            {
                return _CalibrationDescriptionCopiedSelectedIndex;
            }

            set
            {
                _CalibrationDescriptionCopiedSelectedIndex = value;
                RaisePropertyChanged("CalibrationDescriptionCopiedSelectedIndex");
            }
        }

        public CalibrationDescriptionVM SelectedCalibrationDescription
        {
            get
            {
                return _SelectedCalibrationDescription;
            }

            set
            {
                _SelectedCalibrationDescription = value;
                RaisePropertyChanged("SelectedCalibrationDescription");
            }
        }

        public CalibrationDescriptionVM SelectedCalibrationDescriptionCopied
        {
            get
            {
                return _SelectedCalibrationDescriptionCopied;
            }

            set
            {
                _SelectedCalibrationDescriptionCopied = value;
                RaisePropertyChanged("SelectedCalibrationDescriptionCopied");
            }
        }


        // get command
        public RelayCommand GetCommand
        {
            get
            {
                return _GetCommand ?? (_GetCommand = new RelayCommand(() => { Get(); }, () => CanGet()));
            }
        }

        bool CanGet()
        {
            return IsGetAble;
        }

        /// <summary>
        /// Reads the description for the index held before this call, which is slot 0 on
        /// construction, then the 15-slot list and the parameter block. Both indexes are then set
        /// from SelectedGas, and the item is loaded for that slot.
        /// </summary>
        void Get()
        {
            try
            {
                SelectedCalibrationDescription.Set(_modbus.getPidCalibrationDescription(_CalibrationDescriptionSelectedIndex));
                CalibrationList.Clear();
                for (ushort x = 0; x < 15; x++)
                    CalibrationList.Add(new CalibrationDescriptionVM { Data = _modbus.getPidCalibrationDescription(x) });

                CalibrationParameter.Set(_modbus.getPidCalibrationParameter());
                CalibrationDescriptionSelectedIndex = CalibrationDescriptionCopiedSelectedIndex = (ushort)CalibrationParameter.Data.SelectedGas;
                SelectedCalibrationItem.Set(_modbus.getPidCalibrationItem(_CalibrationDescriptionSelectedIndex));
                // Writes the narrowed index back into the cached parameter block, so later writes
                // of that block carry the same slot number as the selection.
                CalibrationParameter.Data.SelectedGas = _CalibrationDescriptionSelectedIndex;
            }
            catch (Exception ex)
            {
                Utilities.ExceptionHandler.HandleThemed(ex);
            }
        }

        // set command
        public RelayCommand SetCommand
        {
            get
            {
                return _SetCommand ?? (_SetCommand = new RelayCommand(() => { Set(); }, () => CanSet()));
            }
        }

        bool CanSet()
        {
            return IsSetAble;
        }

        /// <summary>
        /// Writes description, parameter block and item to the device, all tied to the selected
        /// slot. A failure stops the sequence and the earlier writes stay.
        /// </summary>
        void Set()
        {
            try
            {
                CalibrationParameter.Data.SelectedGas = _CalibrationDescriptionSelectedIndex;
                _modbus.setPidCalibrationDescription(SelectedCalibrationDescription.Data, _CalibrationDescriptionSelectedIndex);
                _modbus.setPidCalibrationParameter(CalibrationParameter.Data);
                _modbus.setPidCalibrationItem(SelectedCalibrationItem.Get(), _CalibrationDescriptionSelectedIndex);
            }
            catch (Exception ex)
            {
                Utilities.ExceptionHandler.HandleThemed(ex);
            }
        }


        // set calibration curve command
        public RelayCommand SetCalibrationCurveCommand
        {
            get
            {
                return _SetCalibrationCurveCommand ?? (_SetCalibrationCurveCommand = new RelayCommand(() => { SetCalibrationCurve(); }, () => CanSetCalibrationCurve()));
            }
        }

        bool CanSetCalibrationCurve()
        {
            return IsSetCalibrationCurveAble;
        }

        /// <summary>
        /// Like Set, but only the cached parameter block is written, to make the selected slot the
        /// active curve; the item is read, not written.
        /// </summary>
        void SetCalibrationCurve()
        {
            try
            {
                if (_CalibrationDescriptionSelectedIndex < 15)
                {
                    SelectedCalibrationItem.Set(_modbus.getPidCalibrationItem(_CalibrationDescriptionSelectedIndex));
                    CalibrationParameter.Data.SelectedGas = _CalibrationDescriptionSelectedIndex;
                    _modbus.setPidCalibrationParameter(CalibrationParameter.Data);


                    DevExpress.Xpf.Core.ThemedMessageBox.Show(
                            "Succesfull",
                            "The calibration curve [" + SelectedCalibrationDescription.Index.ToString() + " - " + SelectedCalibrationDescription.Date.ToString("dd.MM.yyyy") + "]" + SelectedCalibrationDescription.Name + "is selected in device",
                            MessageBoxButton.OK,
                            MessageBoxImage.Asterisk);

                }
            }
            catch (Exception ex)
            {
                Utilities.ExceptionHandler.HandleThemed(ex);
            }
        }

        // clear command
        public RelayCommand ClearCommand
        {
            get
            {
                return _ClearCommand ?? (_ClearCommand = new RelayCommand(() => { Clear(); }, () => CanClear()));
            }
        }

        bool CanClear()
        {
            return IsClearAble;
        }

        /// <summary>
        /// Clearing is allowed only when the selected description's FactoryLock is false, and only
        /// a Yes answer proceeds; No and Cancel do nothing.
        /// </summary>
        void Clear()
        {
            try
            {
                if (!SelectedCalibrationDescription.FactoryLock)
                {
                    if (DevExpress.Xpf.Core.ThemedMessageBox.Show(
                            "Calibration clearing",
                            "Do you really want to clear the calibration [" + _CalibrationDescriptionSelectedIndex.ToString() + " - " + _SelectedCalibrationDescription.Date.ToString("dd.MM.yyyy") + "] " + _SelectedCalibrationDescription.Name + "?",
                            System.Windows.MessageBoxButton.YesNoCancel,
                            System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
                    {
                        _modbus.clearPidCalibrationItem(_CalibrationDescriptionSelectedIndex);
                        // Waits half a second after clearing before Get reads the slot back.
                        Thread.Sleep(500);
                        Get();
                    }
                }
                else
                {
                    // Thrown so that the catch below shows it through the same themed handler as
                    // device errors.
                    throw new Exception("The calibration [" + _CalibrationDescriptionSelectedIndex.ToString() + " - " + _SelectedCalibrationDescription.Date.ToString("dd.MM.yyyy") + "] " + _SelectedCalibrationDescription.Name + " is locked and can not be cleared");
                }
            }
            catch (Exception ex)
            {
                Utilities.ExceptionHandler.HandleThemed(ex);
            }
        }

        // copy command
        public RelayCommand CopyCommand
        {
            get
            {
                return _CopyCommand ?? (_CopyCommand = new RelayCommand(() => { Copy(); }, () => CanCopy()));
            }
        }

        bool CanCopy()
        {
            return IsCopyAble;
        }

        void Copy()
        {
            try
            {
                // The lock checked is the destination's, since that is the slot that would be
                // overwritten.
                if (!_SelectedCalibrationDescriptionCopied.FactoryLock)
                {
                    if (DevExpress.Xpf.Core.ThemedMessageBox.Show(
                            "Calibration copying",
                            "Do you really want to copy the calibration [" + _CalibrationDescriptionSelectedIndex.ToString() + " - " + _SelectedCalibrationDescription.Date.ToString("dd.MM.yyyy") + "] " + _SelectedCalibrationDescription.Name +
                                    " to [" + _CalibrationDescriptionCopiedSelectedIndex.ToString() + " - " + _SelectedCalibrationDescriptionCopied.Date.ToString("dd.MM.yyyy") + "] " + _SelectedCalibrationDescriptionCopied.Name + "? ",
                            System.Windows.MessageBoxButton.YesNoCancel,
                            System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
                    {
                        // Copies the selected slot into the destination, then makes the
                        // destination the selected and active slot. Example: copying 2 to 5 leaves
                        // SelectedGas 5 on the device before the reload.
                        _modbus.copyPidCalibrationItem(_CalibrationDescriptionSelectedIndex, _CalibrationDescriptionCopiedSelectedIndex);
                        CalibrationDescriptionSelectedIndex = _CalibrationDescriptionCopiedSelectedIndex;
                        CalibrationParameter.Data.SelectedGas = _CalibrationDescriptionSelectedIndex;
                        _modbus.setPidCalibrationParameter(CalibrationParameter.Data);
                        Thread.Sleep(500);
                        Get();
                    }
                }
                else
                {
                    throw new Exception("The calibration [" + _CalibrationDescriptionCopiedSelectedIndex.ToString() + " - " + _SelectedCalibrationDescriptionCopied.Date.ToString("dd.MM.yyyy") + "] " + _SelectedCalibrationDescriptionCopied.Name + " is locked and can not be replaced");
                }
            }
            catch (Exception ex)
            {
                Utilities.ExceptionHandler.HandleThemed(ex);
            }
        }

        // factory checbox checked command
        public RelayCommand FactoryLockCheckboxCheckedCommand
        {
            get
            {
                return _FactoryLockCheckboxCheckedCommand ?? (_FactoryLockCheckboxCheckedCommand = new RelayCommand(() => { FactoryLockCheckboxChecked(); }, () => CanFactoryLockCheckboxChecked()));
            }
        }

        bool CanFactoryLockCheckboxChecked()
        {
            return IsFactoryLockCheckboxCheckedAble;
        }

        void FactoryLockCheckboxChecked()
        {
            try
            {
                // Sends lock or unlock depending on the flag now in the description, then waits
                // 100 ms and reloads, so the shown flag matches the device.
                if (_SelectedCalibrationDescription != null)
                {
                    if (_SelectedCalibrationDescription.FactoryLock)
                    {
                        _modbus.lockPidCalibrationItem(_CalibrationDescriptionSelectedIndex);
                    }
                    else
                    {
                        _modbus.unlockPidCalibrationItem(_CalibrationDescriptionSelectedIndex);
                    }
                    Thread.Sleep(100);
                    Get();
                }
            }
            catch (Exception ex)
            {
                Utilities.ExceptionHandler.HandleThemed(ex);
            }
        }

    }
}
