/*
 * Drives analog output calibration of an FA5xx sensor over Modbus and also handles its 4–20
 * scaling settings. The constructor builds one AnalogCalibrationChannel per eAnalogChannel value,
 * asks the sensor whether it uses the new or old calibration scheme, and loads values for the
 * selected channel. Every calibration command branches on that version. Old sensors use separate
 * low/high register calls and AnalogCalSet states; new sensors exchange an Analog4_20Calibration
 * per channel. Get4_20 and Set4_20 handle channel 1 and, when AnalogCh2Enabled is set, channel 2.
 */
using MvvmFoundation.Wpf;
using Sensor_Service_Software.FA5xx.Model;
using SensorData;
using System;
using System.Collections.Generic;
using System.Windows;
using Utilities;
using System.Linq;
using CsControlsLib;
using HumCalibration;
using FaModbusLib;
using FA5xx_Common;

namespace Sensor_Service_Software.FA5xx.ViewModel
{
    public class FaAnalogOutputCalibrationVM : FaBaseVM
    {
        #region enum
        /// <summary>
        /// The value is cast to and from the int ErrorIndex of AnaSetDat, so member order fixes the
        /// numbers: ErrorLimits is 0, ErrorHighLimit 1, ErrorLowLimit 2.
        /// </summary>
        public enum eAnalogError {
            ErrorLimits,
            ErrorHighLimit,
            ErrorLowLimit
        };
        #endregion

        #region private vars
        /// <summary>
        /// Set in the constructor from IsAnalogCalibrationNew. Every calibration command reads it
        /// to pick the Modbus calls. Changing it later does not reload values.
        /// </summary>
        private eAnalogCalibrationVersion _AnalogCalibrationVersion = eAnalogCalibrationVersion.Old;
        eAnalogChannel _SelectedChannel = eAnalogChannel.Channel1;

        /// <summary>
        /// Channel indexes this list with (int)_SelectedChannel. That works only while
        /// eAnalogChannel values run 0, 1, … matching the order in which the constructor adds
        /// entries.
        /// </summary>
        List<AnalogCalibrationChannel> _channels = new List<AnalogCalibrationChannel>();

        /// <summary>
        /// Scaling values for the 4–20 settings, filled by get4_20 and sent by set4_20. They are
        /// separate from the per-channel calibration currents.
        /// </summary>
        float _Analog4mA, _Analog4mACh2, _Analog20mA, _Analog20mACh2;

        private bool _AnalogCh2Enabled = false;
        /// <summary>
        /// Sent as the UInt16 Index of AnaSetDat by set4_20 and replaced by the sensor's value in
        /// get4_20.
        /// </summary>
        private int _Analog_20ValSetIndex = 4;
        private int _Analog_20ValCh2SetIndex = 4;
        /// <summary>
        /// Both channels share one error setting. When channel 2 is enabled, get4_20 overwrites
        /// this with channel 2's value, and set4_20 sends the same value to both channels.
        /// </summary>
        private eAnalogError _ErrorIdx = eAnalogError.ErrorLimits;

        #region commands
        RelayCommand _SetAnalogOutputCalibrationValuesCommand;
        private bool IsSetAnalogOutputCalibrationValuesAble = true;

        RelayCommand _GetAnalogOutputCalibrationValuesCommand;
        private bool IsGetAnalogOutputCalibrationValuesAble = true;

        RelayCommand _SetAnalogOuputCurrentLowCommand;
        private bool IsSetAnalogOuputCurrentLowAble = true;
        RelayCommand _SetAnalogOutputCurrentHighCommand;
        private bool IsSetAnalogOutputCurrentHighAble = true;
        RelayCommand _SetAnalogOutputTestCurrentCommand;
        private bool IsSetAnalogOutputTestCurrentAble = true;

       

        RelayCommand _Get4_20CommandCommand;
        RelayCommand _Set4_20CommandCommand;


        #endregion
        #endregion

        #region constructor
        public FaAnalogOutputCalibrationVM(FaModbus sensor) : base(sensor)
        {
            // The selector ignores the enum value. It only makes the list hold one fresh
            // AnalogCalibrationChannel per channel.
            _channels.AddRange(Enum.GetValues(typeof(eAnalogChannel)).Cast<eAnalogChannel>().Select(channel => new AnalogCalibrationChannel()));

            // The version has to be known before GetAnalogOutputCalibrationValues runs, because
            // that read branches on it.
            if (_sensor.Modbus.IsAnalogCalibrationNew())
            {
                AnalogCalibrationVersion = eAnalogCalibrationVersion.New;
            }
            else
            {
                AnalogCalibrationVersion = eAnalogCalibrationVersion.Old;
            }
            GetAnalogOutputCalibrationValues();
        }
        #endregion

        #region public 
        public eAnalogCalibrationVersion AnalogCalibrationVersion
        {
            get { return _AnalogCalibrationVersion; }
            set
            {
                _AnalogCalibrationVersion = value;
                RaisePropertyChanged("AnalogCalibrationVersion");
            }
        }

        public eAnalogChannel SelectedChannel
        {
            get { return _SelectedChannel; }
            set
            {
                _SelectedChannel = value;
                RaisePropertyChanged("SelectedChannel");
                // Raising Channel makes bindings switch to the other channel's object. The reload
                // that follows then fills it from the sensor.
                RaisePropertyChanged("Channel");
                GetAnalogOutputCalibrationValues();
            }
        }

        public AnalogCalibrationChannel Channel
        {
            get { return _channels[(int)_SelectedChannel]; }
            set
            {

                // Replaces the list entry of the currently selected channel only. Other channels
                // keep their objects.
                _channels[(int)_SelectedChannel] = value;
                RaisePropertyChanged("Channel");
            }
        }

        public bool AnalogCh2Enabled
        {
            get { return _AnalogCh2Enabled; }
            set
            {
                _AnalogCh2Enabled = value;
                RaisePropertyChanged("AnalogCh2Enabled");
            }
        }
        public int Analog_20ValSetIndex
        {
            get { return _Analog_20ValSetIndex; }
            set
            {
                _Analog_20ValSetIndex = value;
                RaisePropertyChanged("Analog_20ValSetIndex");
            }
        }
        public int Analog_20ValCh2SetIndex
        {
            get { return _Analog_20ValCh2SetIndex; }
            set
            {
                _Analog_20ValCh2SetIndex = value;
                RaisePropertyChanged("Analog_20ValCh2SetIndex");
            }
        }
        public float Analog4mA
        {
            get { return _Analog4mA; }
            set
            {
                _Analog4mA = value;
                RaisePropertyChanged("Analog4mA");
            }
        }
        public float Analog4mACh2
        {
            get { return _Analog4mACh2; }
            set
            {
                _Analog4mACh2 = value;
                RaisePropertyChanged("Analog4mACh2");
            }
        }
        public float Analog20mA
        {
            get { return _Analog20mA; }
            set
            {
                _Analog20mA = value;
                RaisePropertyChanged("Analog20mA");
            }
        }
        public float Analog20mACh2
        {
            get { return _Analog20mACh2; }
            set
            {
                _Analog20mACh2 = value;
                RaisePropertyChanged("Analog20mACh2");
            }
        }
        public eAnalogError ErrorIdx
        {
            get { return _ErrorIdx; }
            set
            {
                _ErrorIdx = value;
                RaisePropertyChanged("ErrorIdx");
            }
        }

        public RelayCommand SetAnalogOutputCalibrationValuesCommand
        {
            get { return _SetAnalogOutputCalibrationValuesCommand ?? (_SetAnalogOutputCalibrationValuesCommand = new RelayCommand(SetAnalogOutputCalibrationValues, CanSetAnalogOutputCalibrationValues)); }
        }
        private bool CanSetAnalogOutputCalibrationValues()
        {
            return IsSetAnalogOutputCalibrationValuesAble;
        }

        private void SetAnalogOutputCalibrationValues()
        {
            try
            {
                // With the old scheme, only the two "Is" values go to the low and high registers
                // of the channel, followed by the Save state; CurrentLow and CurrentHigh are not
                // sent. With the new scheme, all four values go in one object, followed by
                // QuitAnalog for the same channel.
                switch (AnalogCalibrationVersion)
                {
                    case eAnalogCalibrationVersion.Old:
                        _sensor.Modbus.AnalogCalValLowSet(_SelectedChannel, Channel.CurrentLowIs);
                        _sensor.Modbus.AnalogCalValHighSet(_SelectedChannel, Channel.CurrentHighIs);
                        _sensor.Modbus.AnalogCalSet(AnalogCalState.Save);
                        break;
                    case eAnalogCalibrationVersion.New:
                        _sensor.Modbus.SetAnalogCalVal(_SelectedChannel, new Analog4_20Calibration(Channel.CurrentLow, Channel.CurrentLowIs, Channel.CurrentHigh, Channel.CurrentHighIs));
                        _sensor.Modbus.QuitAnalog(_SelectedChannel);
                        break;
                }
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleThemed(exception);
            }
        }

        public RelayCommand GetAnalogOutputCalibrationValuesCommand
        {
            get { return _GetAnalogOutputCalibrationValuesCommand ?? (_GetAnalogOutputCalibrationValuesCommand = new RelayCommand(GetAnalogOutputCalibrationValues, CanGetAnalogOutputCalibrationValues)); }
        }
        private bool CanGetAnalogOutputCalibrationValues()
        {
            return IsGetAnalogOutputCalibrationValuesAble;
        }

        private void GetAnalogOutputCalibrationValues()
        {
            try
            {
                // With the old scheme, only the two "Is" values are read, so the two-argument
                // Update leaves CurrentLow and CurrentHigh as they were.
                switch (AnalogCalibrationVersion)
                {
                    case eAnalogCalibrationVersion.Old:
                        var cll = _sensor.Modbus.AnalogCalValLowGet(_SelectedChannel);
                        var clh = _sensor.Modbus.AnalogCalValHighGet(_SelectedChannel);

                        // Both reads complete before Update, so a failing second read leaves the
                        // channel unchanged.
                        Channel.Update(cll, clh);                        
                        break;
                    case eAnalogCalibrationVersion.New:
                        Analog4_20Calibration tempCalibration = _sensor.Modbus.GetAnalogCalVal(_SelectedChannel);
                        Channel.Update(tempCalibration.CurrentLow, tempCalibration.CurrentLowIs, tempCalibration.CurrentHigh, tempCalibration.CurrentHighIs);
                        break;
                }
                // Raised even though the Channel reference is unchanged, so bindings on Channel
                // re-read the updated object.
                RaisePropertyChanged("Channel");
            }
            catch (Exception exception)
            {
                // On any Modbus failure, the error is shown and the channel keeps its earlier
                // values.
                ExceptionHandler.HandleThemed(exception);
            }
        }

        public RelayCommand SetAnalogOuputCurrentLowCommand
        {
            get { return _SetAnalogOuputCurrentLowCommand ?? (_SetAnalogOuputCurrentLowCommand = new RelayCommand(SetAnalogOuputCurrentLow, CanSetAnalogOuputCurrentLow)); }
        }
        private bool CanSetAnalogOuputCurrentLow()
        {
            return IsSetAnalogOuputCurrentLowAble;
        }

        private void SetAnalogOuputCurrentLow()
        {
            try
            {
                switch (AnalogCalibrationVersion)
                {
                    case eAnalogCalibrationVersion.Old:
                        // The old scheme sets the fixed Ch1Low state with no channel or value
                        // argument. The new scheme sends the selected channel and its CurrentLow.
                        _sensor.Modbus.AnalogCalSet(AnalogCalState.Ch1Low);
                        break;
                    case eAnalogCalibrationVersion.New:
                        _sensor.Modbus.SetAnalogCalCurrent(_SelectedChannel, Channel.CurrentLow);
                        break;
                }
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleThemed(exception);
            }
        }

        public RelayCommand SetAnalogOutputCurrentHighCommand
        {
            get { return _SetAnalogOutputCurrentHighCommand ?? (_SetAnalogOutputCurrentHighCommand = new RelayCommand(SetAnalogOutputCurrentHigh, CanSetAnalogOutputCurrentHigh)); }
        }
        private bool CanSetAnalogOutputCurrentHigh()
        {
            return IsSetAnalogOutputCurrentHighAble;
        }

        private void SetAnalogOutputCurrentHigh()
        {
            try
            {
                switch (AnalogCalibrationVersion)
                {
                    case eAnalogCalibrationVersion.Old:
                        // Same split as for the low point: the fixed Ch1High state for the old
                        // scheme, the selected channel's CurrentHigh for the new scheme.
                        _sensor.Modbus.AnalogCalSet(AnalogCalState.Ch1High);
                        break;
                    case eAnalogCalibrationVersion.New:
                        _sensor.Modbus.SetAnalogCalCurrent(_SelectedChannel, Channel.CurrentHigh);
                        break;
                }
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleThemed(exception);
            }
        }

        public RelayCommand SetAnalogOutputTestCurrentCommand
        {
            get { return _SetAnalogOutputTestCurrentCommand ?? (_SetAnalogOutputTestCurrentCommand = new RelayCommand(SetAnalogOutputTestCurrent, CanSetAnalogOutputTestCurrent)); }
        }
        private bool CanSetAnalogOutputTestCurrent()
        {
            return IsSetAnalogOutputTestCurrentAble;
        }

        private void SetAnalogOutputTestCurrent()
        {
            try
            {
                switch (AnalogCalibrationVersion)
                {
                    case eAnalogCalibrationVersion.Old:
                        // The old AnalogTest call takes no channel, so the selected channel only
                        // chooses which TestCurrent is sent. The new call also passes the channel.
                        _sensor.Modbus.AnalogTest(Channel.TestCurrent);
                        break;
                    case eAnalogCalibrationVersion.New:
                        _sensor.Modbus.SetAnalogTestCurrent(_SelectedChannel, Channel.TestCurrent);
                        break;
                }
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleThemed(exception);
            }
        }

        /// <summary>
        /// Always true, so Get4_20Command and Set4_20Command are always enabled.
        /// </summary>
        private bool CanBasic() { return true; }

        public RelayCommand Get4_20Command
        {
            get
            {
                if (_Get4_20CommandCommand == null) _Get4_20CommandCommand = new RelayCommand(() => Get4_20(), CanBasic);
                return _Get4_20CommandCommand;
            }
        }
        void Get4_20()
        {
            try
            {
                // Errors here go to a plain MessageBox showing only the exception message, not to
                // the themed handler used by the calibration commands.
                get4_20();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
        void get4_20()
        {
            // Channel 1 is always read, channel 2 only when AnalogCh2Enabled is set. If the
            // channel 2 read fails, the channel 1 values are already applied.
            var channel = eAnalogChannel.Channel1;
            AnaSetDat aSetting = _sensor.Modbus.getAnaSettings(channel);
            Analog_20ValSetIndex = aSetting.Index;
            // Any int casts without error. A value outside 0–2 gives an eAnalogError with no named
            // member.
            ErrorIdx = (eAnalogError)aSetting.ErrorIndex;
            Analog4mA = aSetting.ScaleLow;
            Analog20mA = aSetting.ScaleHigh;
            if (AnalogCh2Enabled)
            {
                channel = eAnalogChannel.Channel2;
                aSetting = _sensor.Modbus.getAnaSettings(channel);
                Analog_20ValCh2SetIndex = aSetting.Index;
                ErrorIdx = (eAnalogError)aSetting.ErrorIndex;
                Analog4mACh2 = aSetting.ScaleLow;
                Analog20mACh2 = aSetting.ScaleHigh;
            }
        }

        public RelayCommand Set4_20Command
        {
            get
            {
                if (_Set4_20CommandCommand == null) _Set4_20CommandCommand = new RelayCommand(() => Set4_20(), CanBasic);
                return _Set4_20CommandCommand;
            }
        }
        void Set4_20()
        {
            try
            {
                set4_20();
            }            
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
        void set4_20()
        {
            // One AnaSetDat is reused: after channel 1 is sent, its fields are overwritten for
            // channel 2.
            var aSetting = new AnaSetDat();
            // In the default unchecked context, a negative index or one above 65535 wraps when
            // cast to UInt16.
            aSetting.Index = (UInt16)_Analog_20ValSetIndex;
            aSetting.ErrorIndex = (int)_ErrorIdx;
            aSetting.ScaleLow = _Analog4mA;
            aSetting.ScaleHigh = _Analog20mA;
            // If this write throws, channel 2 is not written and Set4_20 shows the message.
            _sensor.Modbus.setAnaSettings(eAnalogChannel.Channel1,aSetting);
            if (AnalogCh2Enabled)
            {
                aSetting.Index = (UInt16)_Analog_20ValCh2SetIndex;
                aSetting.ErrorIndex = (int)_ErrorIdx;
                aSetting.ScaleLow = _Analog4mACh2;
                aSetting.ScaleHigh = _Analog20mACh2;
                _sensor.Modbus.setAnaSettings(eAnalogChannel.Channel2, aSetting);
            }
    }
        #endregion
    }
}
