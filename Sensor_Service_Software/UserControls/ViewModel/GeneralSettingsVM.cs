/*
 * View model for a sensor's location text and its next calibration date. The constructor reads
 * both from the device. The Get command reloads them, and the Set command writes both back. The
 * default command sets NextCalDate to two years after the device's calibration date but does not
 * write it. Every exception goes to ExceptionHandler.HandleThemed, so a failed command can leave
 * the properties or the device partly updated.
 */
using MvvmFoundation.Wpf;
using ModbusLib;
using System;
using Utilities;

namespace Sensor_Service_Software.UserControls.ViewModel
{
    public class GeneralSettingsVM : ObservableObject
    {
        private CsModbus _sensor;

        public GeneralSettingsVM(CsModbus modbus)
        {
            _sensor = modbus;
            // If this read fails, the properties keep their defaults: Location is null and
            // NextCalDate is DateTime.MinValue.
            GetGeneralSettings();
        }

        private string _Location;

        public string Location
        {
            get { return _Location; }
            set
            {
                _Location = value;
                RaisePropertyChanged("Location");
            }
        }

        private DateTime _NextCalDate;

        public DateTime NextCalDate
        {
            get { return _NextCalDate; }
            set
            {
                _NextCalDate = value;
                RaisePropertyChanged("NextCalDate");
            }
        }

        /// <summary>
        /// Nothing here changes these flags, so all three commands are always enabled.
        /// </summary>
        bool IsSetGeneralSettingsAble = true;

        private RelayCommand _SetGeneralSettingsCommand;

        public RelayCommand SetGeneralSettingsCommand
        {
            get => _SetGeneralSettingsCommand ?? (_SetGeneralSettingsCommand = new RelayCommand(() => SetGeneralSettings(), () => CanSetGeneralSettings()));
        }

        private bool CanSetGeneralSettings()
        {
            return IsSetGeneralSettingsAble;
        }

        private void SetGeneralSettings()
        {
            try
            {
                // Location is written first. If that write throws, the date is not sent; if the
                // date write throws, the new location stays on the device.
                _sensor.SetLocation(Location);
                _sensor.setNextCalDate(NextCalDate);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleThemed(e);
            }
        }

        bool IsGetGeneralSettingsAble = true;

        private RelayCommand _GetGeneralSettingsCommand;

        public RelayCommand GetGeneralSettingsCommand
        {
            get => _GetGeneralSettingsCommand ?? (_GetGeneralSettingsCommand = new RelayCommand(() => GetGeneralSettings(), () => CanGetGeneralSettings()));
        }

        private bool CanGetGeneralSettings()
        {
            return IsGetGeneralSettingsAble;
        }

        private void GetGeneralSettings()
        {
            try
            {
                // The date is read before the location, so a failed location read still leaves the
                // new date in place.
                NextCalDate = _sensor.getNextCalDate();
                Location = _sensor.GetLocation();
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleThemed(e);
            }
        }

        bool IsNextCalDateDefaultAble = true;

        private RelayCommand _NextCalDateDefaultCommand;

        public RelayCommand NextCalDateDefaultCommand
        {
            get => _NextCalDateDefaultCommand ?? (_NextCalDateDefaultCommand = new RelayCommand(() => NextCalDateDefault(), () => CanNextCalDateDefault()));
        }

        private bool CanNextCalDateDefault()
        {
            return IsNextCalDateDefaultAble;
        }

        private void NextCalDateDefault()
        {
            try
            {
                DateTime calDate = _sensor.getCalDate();
                // AddYears moves a leap-day date to the last day of February when the target year
                // is not a leap year. Only the property changes; the Set command has to run to
                // send the date to the device.
                NextCalDate = calDate.AddYears(2);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleThemed(e);
            }
        }
    }
}
