/*
 * Lets the user pick which of the device's 15 stored PID calibration curves is active. Get reads
 * all 15 curve descriptions and the calibration parameter block over the OcModbus connection, then
 * points the selection index at the parameter's SelectedGas. The constructor calls Get once, so
 * the list is filled when the view model is created. Set takes the current index, reloads that
 * curve's item and the parameter block, writes the index into SelectedGas and confirms in a themed
 * message box. Failures in either path go to the shared themed exception handler instead of
 * propagating.
 */
using MvvmFoundation.Wpf;
using MvvM_Helpers.ViewModel;
using OcModbusLib;
using OcModbusLib.Data;
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace Sensor_Service_Software.Oc.ViewModel
{
    public class OcCalibrationCurveVM : OcBaseVM
    {
        private MvvmFoundation.Wpf.RelayCommand _GetCommand;
        private MvvmFoundation.Wpf.RelayCommand _SetCommand;

        /// <summary>
        /// Rebuilt from scratch on every Get, one entry per curve slot, so list position equals the
        /// slot index.
        /// </summary>
        public ObservableCollection<CalibrationDescriptionVM> CalibrationList { get; set; } = new ObservableCollection<CalibrationDescriptionVM>();

        public CalibrationParameterVM CalibrationParameter { get; set; } = new CalibrationParameterVM();

       

        public PidCalibrationItemVM SelectedCalibrationItem { get; set; } = new PidCalibrationItemVM();

        /// <summary>
        /// Slot index sent to the device; Get fills it from SelectedGas and Set acts only on values
        /// below 15.
        /// </summary>
        private ushort _CalibrationDescriptionSelectedIndex;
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

        /// <summary>
        /// Used only for the confirmation text in Set; nothing in this class assigns it from the
        /// index.
        /// </summary>
        private CalibrationDescriptionVM _SelectedCalibrationDescription = new CalibrationDescriptionVM();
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

        // control variables
        private bool IsGetAble = true;
        private bool IsSetAble = true;

        // constructor
        public OcCalibrationCurveVM(OcModbus modbus) : base(modbus)
        {
            Get();
        }

        // get command
        public RelayCommand GetCommand
        {
            get
            {
                // The command is built on first access and cached; its can-execute test just
                // returns the flag.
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
                CalibrationList.Clear();
                // The device holds slots 0 to 14; the loop reads each description in turn.
                for (ushort x = 0; x < 15; x++)
                    CalibrationList.Add(new CalibrationDescriptionVM { Data = _modbus.getPidCalibrationDescription(x) });

                CalibrationParameter.Set(_modbus.getPidCalibrationParameter());
                // Narrowing cast: only the low 16 bits of SelectedGas survive, so a value up to 14
                // maps straight to a slot.
                CalibrationDescriptionSelectedIndex = (ushort)CalibrationParameter.Data.SelectedGas;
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
                // Indexes of 15 or more fall through silently: nothing is read, written or shown.
                if (_CalibrationDescriptionSelectedIndex < 15)
                {
                    SelectedCalibrationItem.Set(_modbus.getPidCalibrationItem(_CalibrationDescriptionSelectedIndex));
                    // The parameter block is re-read first so that writing it back below changes
                    // only SelectedGas and keeps the device's other fields.
                    CalibrationParameter.Set(_modbus.getPidCalibrationParameter());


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
    }
}
