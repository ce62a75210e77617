/*
 * Shows and edits four float thresholds stored in device registers, each paired with a built-in
 * default. The constructor fixes the list, taking register addresses from the OcModbus instance,
 * and then calls Get to read the current values. Get reads each register into Value, Set writes
 * each Value back, and SetDefault writes each Default and then reads everything again. All three
 * walk the list in order and stop at the first failed register, which goes to the themed exception
 * handler.
 */
using MvvmFoundation.Wpf;
using MvvM_Helpers.ViewModel;
using OcModbusLib;
using System;
using System.Collections.ObjectModel;
using System.Threading;

namespace Sensor_Service_Software.Oc.ViewModel
{
    /// <summary>
    /// One threshold row: the register address, a display name and unit, the last value read or
    /// edited, and the value that SetDefault writes.
    /// </summary>
    public class OcThresholdParameter : ObservableObject
    {
        private UInt16 _Register;
        private String _Name;
        private String _Unit;
        private Single _Value;
        private Single _Default;

        public UInt16 Register
        {
            get { return _Register; }
            set
            {
                _Register = value;
                RaisePropertyChanged("Register");
            }
        }

        public String Name
        {
            get { return _Name; }
            set
            {
                _Name = value;
                RaisePropertyChanged("Name");
            }
        }

        public String Unit
        {
            get { return _Unit; }
            set
            {
                _Unit = value;
                RaisePropertyChanged("Unit");
            }
        }

        public Single Value
        {
            get { return _Value; }
            set
            {
                _Value = value;
                RaisePropertyChanged("Value");
            }
        }

        public Single Default
        {
            get { return _Default; }
            set
            {
                _Default = value;
                RaisePropertyChanged("Default");
            }
        }
    }

    public class OcThresholdParametersVM : OcBaseVM
    {
        private RelayCommand _GetCommand;
        private RelayCommand _SetCommand;
        private RelayCommand _SetDefaultCommand;

        public ObservableCollection<OcThresholdParameter> ThresholdParameters { get; set; } = new ObservableCollection<OcThresholdParameter>();

        // control variables
        private bool IsGetAble = true;
        private bool IsSetAble = true;
        private bool IsSetDefaultAble = true;

        // constructor
        public OcThresholdParametersVM(OcModbus modbus) : base(modbus)
        {
            // The list is built only here; commands iterate it but never change its entries.
            ThresholdParameters.Clear();
            ThresholdParameters.Add(new OcThresholdParameter { Register = modbus.MOD_ADR_LAMP_INTENSITY_LOW, Name = "Lamp Intensity Low", Unit = "%", Default = 94.7F });
            ThresholdParameters.Add(new OcThresholdParameter { Register = modbus.MOD_ADR_LAMP_INTENSITY_TO_LOW, Name = "Lamp Intensity To Low", Unit = "%", Default = 89.3F });
            ThresholdParameters.Add(new OcThresholdParameter { Register = modbus.MOD_ADR_LAMP_OIL_VAPOR_RES_HIGH, Name = "Oil Vapor Resolution High", Unit = "g/m", Default = 2.0F });
            ThresholdParameters.Add(new OcThresholdParameter { Register = modbus.MOD_ADR_LAMP_PROCESS_PRESS_TO_LOW, Name = "Process Pressure To Low", Unit = "mBar", Default = 2000.0F });
            Get();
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

        void Get()
        {
            try
            {
                foreach (OcThresholdParameter para in ThresholdParameters)
                {
                    // Reads happen one register at a time; if one fails, earlier rows hold new
                    // values and later rows keep old ones.
                    para.Value = _modbus.getFloat(para.Register);
                }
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

        void Set()
        {
            try
            {
                foreach (OcThresholdParameter para in ThresholdParameters)
                {
                    // Each register gets its own write, so a failure partway leaves the earlier
                    // registers already changed.
                    _modbus.setFloat(para.Register, para.Value);
                }
            }
            catch (Exception ex)
            {
                Utilities.ExceptionHandler.HandleThemed(ex);
            }
        }

        // setDefault command
        public RelayCommand SetDefaultCommand
        {
            get
            {
                return _SetDefaultCommand ?? (_SetDefaultCommand = new RelayCommand(() => { SetDefault(); }, () => CanSetDefault()));
            }
        }

        bool CanSetDefault()
        {
            return IsSetDefaultAble;
        }

        void SetDefault()
        {
           try
            {
                foreach (OcThresholdParameter para in ThresholdParameters)
                {
                    _modbus.setFloat(para.Register, para.Default);
                }
                // Waits half a second after writing the defaults, then reads them back so the rows
                // show what the device accepted.
                Thread.Sleep(500);
                Get();
            }
            catch (Exception ex)
            {
                Utilities.ExceptionHandler.HandleThemed(ex);
            }
        }
    }
}
