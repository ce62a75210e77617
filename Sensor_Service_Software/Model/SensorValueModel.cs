/*
 * Holds one measured sensor value together with its formatting and unit choices, and wraps it in a
 * view model for binding. SensorValueModel is plain data: its Update overloads turn raw numbers
 * into text using Format, and they raise no notifications. SensorValueDataViewModel forwards each
 * property to its Data instance and raises PropertyChanged on set. Its SelectionChangedCommand
 * maps a chosen RegisterUnit back onto the matching entry of RegisterUnitList.
 */
using System;
using System.Collections.Generic;
using SensorData;
using Sensor_Service_Software.Sensor;
using Utilities;
using MvvmFoundation.Wpf;

namespace Sensor_Service_Software.Model
{
    public class SensorValueModel
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public FA5xx_Common.OptionSelection Option { get; set; } = FA5xx_Common.OptionSelection.None;
        public RegisterUnit SelectedRegisterUnit { get; set; }
        public string Min { get; set; }
        public string Max { get; set; }
        public string DisplayUnit { get; set; }
        public string Format { get; set; }
        public List<string> UnitList { get; set; }
        public List<RegisterUnit> RegisterUnitList { get; set; }
        public ushort DisplayUnitIndexRegister { get; set; }

        /// <summary>
        /// Format is a .NET numeric format string. For example, with "F2", 3.14159 becomes "3.14".
        /// </summary>
        public void Update(float value)
        {
            this.Value = value.ToString(Format);
        }

        public void Update(uint value)
        {
            this.Value = value.ToString();
        }

        public void Update(string value)
        {
            this.Value = value;
        }

        /// <summary>
        /// Value, Min and Max all use the same Format, so all three show with the same precision.
        /// </summary>
        public void Update(MinMaxValue minMaxValue)
        {
            this.Value = minMaxValue.Value.ToString(Format);
            this.Min = minMaxValue.Min.ToString(Format);
            this.Max = minMaxValue.Max.ToString(Format);
        }

        /// <summary>
        /// Looks up the unit text by position. An index past the end of SSUnits.units throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void SetDisplayUnit(uint index)
        {
            DisplayUnit = SSUnits.units[(int)index];
        }
    }

    /// <summary>
    /// Each setter writes through to Data and then notifies. Changes made directly on Data, for
    /// example through its Update methods, raise no notification.
    /// </summary>
    public class SensorValueDataViewModel : MvvM_Helpers.ViewModel.DataViewModel<SensorValueModel>
    {
        public string Name
        {
            get { return Data.Name; }
            set
            {
                Data.Name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }

        public string Value
        {
            get { return Data.Value; }
            set
            {
                Data.Value = value;
                RaisePropertyChanged(nameof(Value));
            }
        }

        public string Min
        {
            get { return Data.Min; }
            set
            {
                Data.Min = value;
                RaisePropertyChanged(nameof(Min));
            }
        }

        public string Max
        {
            get { return Data.Max; }
            set
            {
                Data.Max = value;
                RaisePropertyChanged(nameof(Max));
            }
        }

        public RegisterUnit SelectedRegisterUnit
        {
            get { return Data.SelectedRegisterUnit; }
            set
            {
                Data.SelectedRegisterUnit = value;
                RaisePropertyChanged(nameof(SelectedRegisterUnit));
            }
        }

        public List<RegisterUnit> RegisterUnitList
        {
            get { return Data.RegisterUnitList; }
            set
            {
                Data.RegisterUnitList = value;
                RaisePropertyChanged(nameof(RegisterUnitList));
            }
        }

        private bool IsSelectionChangedAble = true;

        /// <summary>
        /// True only when there is more than one unit to choose from. It throws if RegisterUnitList
        /// is null. The setter ignores its value and only raises the notification, so a caller can
        /// force the binding to re-read the getter.
        /// </summary>
        public bool IsRegisterUnitEnabled
        {
            get
            {
                return Data.RegisterUnitList.Count > 1;
            }
            set
            {
                RaisePropertyChanged(nameof(IsRegisterUnitEnabled));
            }
        }

        public List<string> UnitList
        {
            get { return Data.UnitList; }
            set
            {
                Data.UnitList = value;
                RaisePropertyChanged(nameof(UnitList));
            }
        }

        public string DisplayUnit
        {
            get { return Data.DisplayUnit; }
            set
            {
                Data.DisplayUnit = value;
                RaisePropertyChanged(nameof(DisplayUnit));
            }
        }

        public string Format
        {
            get { return Data.Format; }
            set
            {
                Data.Format = value;
                RaisePropertyChanged(nameof(Format));
            }
        }

        public ushort DisplayUnitIndexRegister
        {
            get { return Data.DisplayUnitIndexRegister; }
            set
            {
                Data.DisplayUnitIndexRegister = value;
                RaisePropertyChanged(nameof(DisplayUnitIndexRegister));
            }
        }

        /// <summary>
        /// Null or empty text, or a unit not found in RegisterUnitList, leaves the current
        /// selection unchanged. When several entries share a unit, Find picks the first.
        /// </summary>
        public void SetRegisterUnit(string unit)
        {
            if (!string.IsNullOrEmpty(unit))
            {
                var reg = RegisterUnitList.Find(x => x.Unit.Equals(unit));
                if (reg != null)
                {
                    SelectedRegisterUnit = reg;
                }
            }
        }

        private RelayCommand<object> _SelectionChangedCommand;
        public RelayCommand<object> SelectionChangedCommand
        {
            get
            {
                if (_SelectionChangedCommand == null)
                {
                    _SelectionChangedCommand = new RelayCommand<object>(SelectionChanged, CanSelectionChanged);
                }
                return _SelectionChangedCommand;
            }
        }

        private bool CanSelectionChanged(object parameter)
        {
            return IsSelectionChangedAble;
        }

        /// <summary>
        /// A null parameter is ignored. A parameter that is not a RegisterUnit throws
        /// InvalidCastException, which the handler below takes. The selection is set to the list
        /// entry whose Unit text matches, which need not be the passed instance.
        /// </summary>
        private void SelectionChanged(object parameter)
        {
            try
            {
                if (parameter == null)
                {
                    return;
                }

                SetRegisterUnit(((RegisterUnit)parameter).Unit);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleThemed(ex);
            }
        }

    }
}
