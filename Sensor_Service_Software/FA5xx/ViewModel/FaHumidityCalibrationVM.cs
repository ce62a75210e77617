/*
 * View-models for editing a humidity sensor's calibration table and temperature-compensation
 * point, and for measuring one table point by hand. FaHumidityCalibrationVM reads the table and
 * the temperature point from the sensor through _sensor, lets the user edit, compute, save and
 * load them, and writes them back. The calibrate command opens a dialog that hands
 * FaManualHumidityCalibrationVM the selected point. That view-model runs a background task in
 * which CalibrationSensor polls the sensor and averages its counts and temperature. On Apply, the
 * averages are copied into the table point, and a "RetCalib" message makes the table view-model
 * recompute relative humidity for every point.
 */
using System;
using System.Collections.Generic;
using DevExpress.Xpf;
using DevExpress.Xpf.Core;
using FA5xx_Common;
using FaModbusLib;
using HumCalibration;
using Microsoft.Win32;
using MvvM_Helpers;
using MvvmFoundation.Wpf;
using Sensor_Service_Software.FA5xx.Model;
using Sensor_Service_Software.Fa5xx.View;
using Sensor_Service_Software.Misc;
using Sensor_Service_Software.Settings;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using System.Windows.Threading;
using Utilities;
using Timer = System.Timers.Timer;

namespace Sensor_Service_Software.FA5xx.ViewModel
{
    /// <summary>
    /// Main calibration page view-model. CalibrationPoints is the editable table, and ValuesCount
    /// mirrors its size for the CanExecute checks. TempCalPoint with TempCompEnabled holds the
    /// separate temperature-compensation point. Each command has an Is...Able flag and a Can...
    /// method, and every handler sends its exceptions to ExceptionHandler.HandleThemed instead of
    /// letting them reach WPF.
    /// </summary>
    public class FaHumidityCalibrationVM : FaBaseVM
    {
        #region Private Members

        /// <summary>
        /// Table rows as shown in the grid; it is converted to and from the library's
        /// CalibrationPoint when talking to the sensor.
        /// </summary>
        private ObservableCollection<SensorCalibrationPoint> _CalibrationPoints = new ObservableCollection<SensorCalibrationPoint>();
        /// <summary>
        /// Starts as a fresh point that is not in the table, so delete, insert-under and calibrate
        /// act on it as described at those methods until the user selects a row.
        /// </summary>
        private SensorCalibrationPoint _SelectedCalibrationPoint = new SensorCalibrationPoint();
        /// <summary>
        /// Not derived from the collection automatically; every method that changes
        /// CalibrationPoints must call UpdateValuesCount or set it, or the Can... checks below use
        /// a stale count.
        /// </summary>
        private int _ValuesCount;
        /// <summary>
        /// Only exposed for binding; the add commands compare against a literal 10 instead, so
        /// changing this value does not change the limit they enforce.
        /// </summary>
        private int _ValuesMaximumCount = 10;
        private RelayCommand _SetCalibrationValuesCommand;
        private RelayCommand _GetCalibrationValuesCommand;
        private RelayCommand _CalculateValuesCommand;
        private RelayCommand _DeleteValueCommand;
        private RelayCommand _AddValueUnderSelectedCommand;
        private RelayCommand _AddNewValueCommand;
        private RelayCommand _CalibrateValueCommand;
        private RelayCommand _ClearTableCommand;
        private RelayCommand _SaveSettingsCommand;
        private RelayCommand _LoadSettingsCommand;
        private RelayCommand _CalculateTemperatureCommand;
        private RelayCommand _GetTemperatureCalibrationValuesCommand;
        private RelayCommand _SetTemperatureCalibrationValuesCommand;
        private RelayCommand _SetAllValuesCommand;
        private RelayCommand _GetAllValuesCommand;

        /// <summary>
        /// Temperature-compensation point, read and written separately from the table and saved in
        /// the same settings file.
        /// </summary>
        private SensorCalibrationPoint _TempCalPoint = new SensorCalibrationPoint();
        private bool _TempCompEnabled = false;
	    #endregion

	    #region Ctor

	    /// <summary>
	    /// Reads the table and temperature point from the sensor right away, so construction talks
	    /// to the device and any read error is shown through the themed handler.
	    /// </summary>
	    public FaHumidityCalibrationVM(FaModbus sensor, Theme selectedTheme)
            : base(sensor, selectedTheme)
	    {
            GetAllValues();
			// Lets the manual calibration dialog ask this page to recompute relative humidity
			// after it has written new counts into a point.
			App.Messenger.Register("RetCalib", new Action(RetCalib));
        }

        #endregion

        #region Properties

        public ObservableCollection<SensorCalibrationPoint> CalibrationPoints
        {
            get { return _CalibrationPoints; }
            set
            {
                _CalibrationPoints = value;
                RaisePropertyChanged("CalibrationPoints");
            }
        }
        public SensorCalibrationPoint SelectedCalibrationPoint
        {
            get { return _SelectedCalibrationPoint; }
            set
            {
                _SelectedCalibrationPoint = value;
                RaisePropertyChanged("SelectedCalibrationPoint");
            }
        }
        public int ValuesMaximumCount
        {
            get { return _ValuesMaximumCount; }
            set
            {
                _ValuesMaximumCount = value;
                RaisePropertyChanged("ValuesMaximumCount");
            }
        }
        /// <summary>
        /// Count used by the delete, clear, save, calibrate and add commands to decide whether they
        /// are enabled.
        /// </summary>
        public int ValuesCount
        {
            get { return _ValuesCount; }
            set
            {
                _ValuesCount = value;
                RaisePropertyChanged("ValuesCount");
            }
        }

        public SensorCalibrationPoint TempCalPoint
        {
            get { return _TempCalPoint; }
            set 
            {
                _TempCalPoint = value;
                RaisePropertyChanged("TempCalPoint");
            }
        }
        
        public bool TempCompEnabled
        {
            get { return _TempCompEnabled; }
            set
            {
                _TempCompEnabled = value;
                RaisePropertyChanged("TempCompEnabled");
            }
        }

        #endregion

        #region Helper Funcs

        /// <summary>
        /// Resynchronises ValuesCount with the collection; call after any add, remove, clear or
        /// collection replacement.
        /// </summary>
        public void UpdateValuesCount()
        {
            ValuesCount = _CalibrationPoints.Count;
        }
        #endregion

        /// <summary>
        /// Handler for the "RetCalib" message sent by the manual dialog's Apply; the applied point
        /// has new Temp but no new RelHum until this recomputes it.
        /// </summary>
        private void RetCalib()
        {
            CalculateValues();
        }
        #region Commands

        #region SetCalibrationValues

        public RelayCommand SetCalibrationValuesCommand => _SetCalibrationValuesCommand ?? (_SetCalibrationValuesCommand = new RelayCommand(SetCalibrationValues, CanSetCalibrationValues));

	    private bool IsSetCalibrationValuesAble = true;
	    private bool CanSetCalibrationValues() { return IsSetCalibrationValuesAble; }

	    /// <summary>
	    /// Converts every table row into a CalibrationPoint and sends the whole list in one
	    /// setCalVal call, so the sensor receives the table in its current row order.
	    /// </summary>
	    private void SetCalibrationValues()
        {
            try
            {
                // Arguments go to the library constructor as Temp, FrostP, CntM, CntR, CntS,
                // RelHum; the reverse conversion in GetCalibrationValues uses a different order
                // for the other constructor, so match each call to its own constructor when
                // editing.
                List<CalibrationPoint> points = new List<CalibrationPoint>(); ;
                foreach (var calP in CalibrationPoints)
                {
                    points.Add(new CalibrationPoint(calP.Temp, calP.FrostP, calP.CntM, calP.CntR, calP.CntS, (float)calP.RelHum));
                }
                _sensor.setCalVal(points);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleThemed(ex);
            }

        }
        #endregion

        #region GetCalibrationValues

        public RelayCommand GetCalibrationValuesCommand => _GetCalibrationValuesCommand ?? (_GetCalibrationValuesCommand = new RelayCommand(GetCalibrationValues, CanGetCalibrationValues));

	    private bool IsGetCalibrationValuesAble = true;
	    private bool CanGetCalibrationValues() { return IsGetCalibrationValuesAble; }

	    /// <summary>
	    /// Reads the table from the sensor and replaces the rows in place, keeping the same
	    /// collection instance bound to the grid.
	    /// </summary>
	    private void GetCalibrationValues()
	    {
            try
            {
                var points = _sensor.getCalVal();
                CalibrationPoints.Clear();
                // Set before the rows are added; if a conversion throws part way, ValuesCount
                // still holds the full count read from the sensor.
                ValuesCount = points.Count;
                foreach (var p in points)
                {
                    CalibrationPoints.Add(new SensorCalibrationPoint(p.Temp, p.CntR, p.CntS, p.CntM, p.FrostP, (float)p.RelHum));
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleThemed(ex);
            }
        }

        #endregion

        #region CalculateValues

        public RelayCommand CalculateValuesCommand => _CalculateValuesCommand ?? (_CalculateValuesCommand = new RelayCommand(CalculateValues, CanCalculateValues));

	    private bool IsCalculateValuesAble = true;
	    private bool CanCalculateValues() { return IsCalculateValuesAble; }

	    /// <summary>
	    /// Recomputes RelHum for every row from its Temp and FrostP through HumCalib.CalcRelHum; an
	    /// exception on one row stops the loop, leaving later rows with their old values.
	    /// </summary>
	    private void CalculateValues()
	    {
            try
            {
                foreach (SensorCalibrationPoint point in CalibrationPoints)
                {
                    point.RelHum = HumCalib.CalcRelHum(point.Temp, point.FrostP);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleThemed(ex);
            }
        }

        #endregion

        #region DeleteValue

        public RelayCommand DeleteValueCommand => _DeleteValueCommand ?? (_DeleteValueCommand = new RelayCommand(DeleteValue, CanDeleteValue));

	    private bool IsDeleteValueAble = true;
	    /// <summary>
	    /// Enabled only while the table has rows, based on ValuesCount rather than the collection
	    /// itself.
	    /// </summary>
	    private bool CanDeleteValue()
        {
            IsDeleteValueAble = ValuesCount > 0;
            return IsDeleteValueAble;
        }

	    /// <summary>
	    /// Removes the selected row, or the last row when nothing is selected.
	    /// </summary>
	    private void DeleteValue()
	    {
            try
            {
                // Remove on an object that is not in the collection does nothing, so the initial
                // unselected point leaves the table unchanged.
                if (_SelectedCalibrationPoint != null)
                {
                    CalibrationPoints.Remove(_SelectedCalibrationPoint);
                }
                else
                {
                    // With 3 rows and no selection, RemoveAt(2) drops the last row; the guard
                    // avoids RemoveAt(-1) on an empty table.
                    if (ValuesCount > 0 )CalibrationPoints.RemoveAt(ValuesCount - 1);
                }
                UpdateValuesCount();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleThemed(ex);
            }
        }

        #endregion

        #region AddValueUnderSelected

        public RelayCommand AddValueUnderSelectedCommand => _AddValueUnderSelectedCommand ?? (_AddValueUnderSelectedCommand= new RelayCommand(AddValueUnderSelected, CanAddValueUnderSelected));

	    private bool IsAddValueUnderSelectedAble = true;
	    /// <summary>
	    /// Allows inserting while there are fewer than 10 rows; the same limit is repeated in
	    /// CanAddNewValue.
	    /// </summary>
	    private bool CanAddValueUnderSelected()
	    {
            IsAddValueUnderSelectedAble = ValuesCount < 10;
            return IsAddValueUnderSelectedAble;
        }

	    /// <summary>
	    /// Inserts an empty row just below the selected one.
	    /// </summary>
	    private void AddValueUnderSelected()
        {
            try
            {
                // IndexOf returns -1 when the selection is not in the table, so the new row then
                // goes to index 0; with row 1 of 3 selected it goes to index 2.
                int iSelected = _CalibrationPoints.IndexOf(SelectedCalibrationPoint);
                CalibrationPoints.Insert(iSelected+1, new SensorCalibrationPoint());
                UpdateValuesCount();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleThemed(ex);
            }
        }

        #endregion

        #region AddNewValue

        public RelayCommand AddNewValueCommand => _AddNewValueCommand ?? (_AddNewValueCommand= new RelayCommand(AddNewValue, CanAddNewValue));

	    private bool IsAddNewValueAble = true;
	    private bool CanAddNewValue()
        {
            IsAddNewValueAble = ValuesCount < 10;
            return IsAddNewValueAble;
        }

	    /// <summary>
	    /// Appends an empty row at the end; its values are filled by editing or by the calibrate
	    /// dialog.
	    /// </summary>
	    private void AddNewValue()
        {
            try
            {
                CalibrationPoints.Add(new SensorCalibrationPoint());
                UpdateValuesCount();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleThemed(ex);
            }
        }

        #endregion

        #region CalibrateValue

        public RelayCommand CalibrateValueCommand => _CalibrateValueCommand ?? (_CalibrateValueCommand= new RelayCommand(CalibrateValue, CanCalibrateValue));

	    private bool IsCalibrateValueAble = true;
	    private bool CanCalibrateValue()
    {
        IsCalibrateValueAble = ValuesCount > 0;
        return IsCalibrateValueAble;
    }

	    /// <summary>
	    /// Opens the manual calibration dialog modally for the selected row; the dialog works on a
	    /// copy and changes this row only through Apply.
	    /// </summary>
	    private void CalibrateValue()
	    {
            try
            {

                // No dialog opens for a null selection; the initial point not in the table still
                // opens one.
                if (_SelectedCalibrationPoint != null)
                {
                    new FaManualHumidityCalibrationView(_sensor, _SelectedCalibrationPoint, _selectedTheme).ShowDialog();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleThemed(ex);
            }
        }

        #endregion

        #region ClearTable

        public RelayCommand ClearTableCommand => _ClearTableCommand ?? (_ClearTableCommand= new RelayCommand(ClearTable, CanClearTable));

	    private bool IsClearTableAble = true;
	    private bool CanClearTable()
        {
            IsClearTableAble = ValuesCount > 0;
            return IsClearTableAble;
        }

	    /// <summary>
	    /// Empties the table; the collection instance stays the same, only its rows are removed.
	    /// </summary>
	    private void ClearTable()
        {
            try
            {
                CalibrationPoints.Clear();
                UpdateValuesCount();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleThemed(ex);
            }
        }

        #endregion

        #region SaveSettingFile

        public RelayCommand SaveSettingsCommand => _SaveSettingsCommand ?? (_SaveSettingsCommand= new RelayCommand(SaveSettings, CanSaveSettings));

	    private bool IsSaveSettingsAble = true;
	    private bool CanSaveSettings()
        {
            IsSaveSettingsAble = ValuesCount > 0;
            return IsSaveSettingsAble;
        }

	    /// <summary>
	    /// Saves the table and temperature point to an XML file chosen by the user; nothing happens
	    /// if the dialog is cancelled.
	    /// </summary>
	    private void SaveSettings() 
	    {
            try
            {
                // dialog and file
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.DefaultExt = ".xml";
                saveFileDialog.Filter = "XML documents |*.xml";
                var result = saveFileDialog.ShowDialog();

                if (result == true)
                {
                    CalPointSettings calPs = new CalPointSettings();
                    // Passes the live collection and point, not copies, to the settings object
                    // that writes the file.
                    calPs.CalPointList = this._CalibrationPoints;
                    calPs.TempCalPoint = this._TempCalPoint;
                    calPs.Save(saveFileDialog.FileName);
                    // Remembers the folder so LoadSettings can open its dialog there next time.
                    ProgramSettings.Instance.CalibrationPath = Path.GetDirectoryName(saveFileDialog.FileName);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleThemed(ex);
            }
        }

        #endregion

        #region LoadSettingFile

        public RelayCommand LoadSettingsCommand => _LoadSettingsCommand ?? (_LoadSettingsCommand= new RelayCommand(LoadSettings, CanLoadSettings));

	    private bool IsLoadSettingsAble = true;
	    private bool CanLoadSettings() { return IsLoadSettingsAble; }

	    /// <summary>
	    /// Replaces the table and temperature point with the contents of a chosen settings file.
	    /// </summary>
	    private void LoadSettings()
        {
            try
            {
                // dialog and file
                OpenFileDialog openFileDialog = new OpenFileDialog();
                // Only used if the remembered folder still exists, otherwise the dialog picks its
                // own start folder.
                if (Directory.Exists(ProgramSettings.Instance.CalibrationPath)) openFileDialog.InitialDirectory = ProgramSettings.Instance.CalibrationPath;
                var result = openFileDialog.ShowDialog();

                if (result == true)
                {
                    using (new WaitCursor())
                    {
                        CalPointSettings calPs = CalPointSettings.Load(openFileDialog.FileName, FileAccess.ReadWrite);
                        // Swaps in a new collection instance; the setter raises the change so the
                        // grid rebinds, then the count is resynchronised.
                        CalibrationPoints = calPs.CalPointList;
                        UpdateValuesCount();
                        TempCalPoint = calPs.TempCalPoint;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleThemed(ex);
            }
        }

        #endregion

        #region CalculateTemperature

        public RelayCommand CalculateTemperatureCommand => _CalculateTemperatureCommand ?? (_CalculateTemperatureCommand= new RelayCommand(CalculateTemperature, CanCalculateTemperature));

	    private bool IsCalculateTemperatureAble = true;
	    private bool CanCalculateTemperature() { return IsCalculateTemperatureAble; }

	    /// <summary>
	    /// Same relative humidity calculation as CalculateValues, applied only to the
	    /// temperature-compensation point.
	    /// </summary>
	    private void CalculateTemperature()
        {
            try
            {
                _TempCalPoint.RelHum = HumCalib.CalcRelHum(_TempCalPoint.Temp, _TempCalPoint.FrostP);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleThemed(ex);
            }
        }

        #endregion

        #region GetTemperatureCalibrationValues

        public RelayCommand GetTemperatureCalibrationValuesCommand => _GetTemperatureCalibrationValuesCommand ?? (_GetTemperatureCalibrationValuesCommand= new RelayCommand(GetTemperatureCalibrationValues, CanGetTemperatureCalibrationValues));

	    private bool IsGetTemperatureCalibrationValuesAble = true;
	    private bool CanGetTemperatureCalibrationValues() { return IsGetTemperatureCalibrationValuesAble; }

	    /// <summary>
	    /// Reads the temperature point from the sensor through a ref argument; the call's return
	    /// value is the enable flag.
	    /// </summary>
	    private void GetTemperatureCalibrationValues()
	    {
            try
            {
                var p = new CalibrationPoint();
                // p is filled by the call, and its fields are copied into a new
                // SensorCalibrationPoint on the next line.
                TempCompEnabled = _sensor.getTempCompVal(ref p);
                TempCalPoint = new SensorCalibrationPoint(p.Temp, p.CntR, p.CntS, p.CntM, p.FrostP, (float)p.RelHum);

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleThemed(ex);
            }
        }

        #endregion

        #region SetTemperatureCalibrationValues

        public RelayCommand SetTemperatureCalibrationValuesCommand => _SetTemperatureCalibrationValuesCommand ?? (_SetTemperatureCalibrationValuesCommand= new RelayCommand(SetTemperatureCalibrationValues, CanSetTemperatureCalibrationValues));

	    private bool IsSetTemperatureCalibrationValuesAble = true;
	    private bool CanSetTemperatureCalibrationValues() { return IsSetTemperatureCalibrationValuesAble; }

	    /// <summary>
	    /// Sends the temperature point and the enable flag to the sensor in one call.
	    /// </summary>
	    private void SetTemperatureCalibrationValues()
        {
            try
            {
                var p = new CalibrationPoint(_TempCalPoint.Temp, _TempCalPoint.FrostP, _TempCalPoint.CntM, _TempCalPoint.CntR, _TempCalPoint.CntS, (float)TempCalPoint.RelHum);
                _sensor.setTempCompVal(p, _TempCompEnabled);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleThemed(ex);
            }
        }

        #endregion

        #region SetAllValues
        
        public RelayCommand SetAllValuesCommand => _SetAllValuesCommand ?? (_SetAllValuesCommand = new RelayCommand(SetAllValues, CanSetAllValues));

	    private bool IsSetAllValuesAble = true;
	    private bool CanSetAllValues() { return IsSetAllValuesAble; }

	    /// <summary>
	    /// Writes the table, then the temperature point; each inner method catches its own errors,
	    /// so a failed table write is reported and the temperature write is still tried.
	    /// </summary>
	    private void SetAllValues()
	    {
            try
            {
                SetCalibrationValues();
                SetTemperatureCalibrationValues();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleThemed(ex);
            }
        }

        #endregion

        #region GetAllValues

        public RelayCommand GetAllValuesCommand => _GetAllValuesCommand ?? (_GetAllValuesCommand= new RelayCommand(GetAllValues, CanGetAllValues));

	    private bool IsGetAllValuesAble = true;
	    private bool CanGetAllValues() { return IsGetAllValuesAble; }

	    /// <summary>
	    /// Same order and error behaviour as SetAllValues, for reading; also run from the
	    /// constructor.
	    /// </summary>
	    private void GetAllValues()
        {
            try
            {
                GetCalibrationValues();
                GetTemperatureCalibrationValues();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleThemed(ex);
            }
        }

        #endregion

        #endregion

    }

    /// <summary>
    /// View-model of the manual calibration dialog for one table point. Start runs Calibration on a
    /// worker task that polls the sensor for a wait phase and then a sample phase, and status
    /// changes are marshalled back to the UI thread to enable or disable Start, Stop and Apply.
    /// Measured averages go into a copy of the point, and Apply copies them into the original.
    /// </summary>
    public class FaManualHumidityCalibrationVM : ObservableObject
    {
        #region calibration

        /// <summary>
        /// Status values passed from the worker to ReportCalPStat; RUN has no case there and falls
        /// to the default branch.
        /// </summary>
        private enum CalStat { OK, NOK, RUNNING, SAMPLING, RUN }
        private delegate void delReportCalStat(CalibrationSet set, CalStat stat);

        /// <summary>
        /// Captured in the constructor so the worker task can post status updates to the thread
        /// that created this view-model.
        /// </summary>
        private readonly Dispatcher _dispatcher;
        private int _WaitTime;
        private int _SampleTime;
        private CalibrationSensor _CalSens;
        private CalibrationSet _CalSet;
        private SensorCalibrationPoint _CalPointO;
        private SensorCalibrationPoint _CalPoint;

        private bool IsCloseAble = true;
        private RelayCommand _CloseCommand;

        private bool IsStartAble = true;
        private RelayCommand _StartCommand;

        private bool IsStopAble = true;
        private RelayCommand _StopCommand;

        private bool IsApplyAble = true;
        private RelayCommand _ApplyCommand;

        /// <summary>
        /// Read by the worker on each loop pass; StopCalibTask swaps in an already-cancelled token
        /// to make the loop throw, then restores a non-cancelled one.
        /// </summary>
        private CancellationToken CalibCT = new CancellationTokenSource().Token;
        private Task CalibT;

        #endregion

        #region Ctor
        /// <summary>
        /// Must be built on the UI thread, because CurrentDispatcher gives the dispatcher of the
        /// calling thread and all status updates are posted to it.
        /// </summary>
        public FaManualHumidityCalibrationVM(FaModbus sensor, SensorCalibrationPoint calibrationPoint)
        {
            _dispatcher = Dispatcher.CurrentDispatcher;

            _CalPointO = calibrationPoint;
            // Measurement results are written to this copy, so closing or stopping leaves the
            // table point untouched.
            _CalPoint = new SensorCalibrationPoint(_CalPointO);
            _WaitTime = ProgramSettings.Instance.CalibWaitTime;
            _SampleTime = ProgramSettings.Instance.CalibSampleTime;
            _CalSet = new CalibrationSet();
            _CalSens = new CalibrationSensor(sensor);
        }

        #endregion

        #region Properties

        public int WaitTime
        {
            get { return _WaitTime; }
            set
            {
                _WaitTime = value;
                RaisePropertyChanged("WaitTime");
            }
        }

        public int SampleTime
        {
            get { return _SampleTime; }
            set
            {
                _SampleTime = value;
                RaisePropertyChanged("SampleTime");
            }
        }

        public CalibrationSensor CalSens
        {
            get { return _CalSens; }
            set { _CalSens = value; }
        }

        public CalibrationSet CalSet
        {
            get { return _CalSet; }
            set { _CalSet = value; }
        }

        public SensorCalibrationPoint CalPoint
        {
            get { return _CalPoint; }
            set { _CalPoint = value; }
        }

        #endregion

        #region internal functions

        /// <summary>
        /// Called from the worker; BeginInvoke queues the update and returns without waiting, so
        /// the worker never blocks on the UI thread, which may itself be blocked in StopCalibTask's
        /// Wait.
        /// </summary>
        private void ShowCalPRes(CalibrationSet set, CalStat stat)
        {
            // let execute ui thread
            _dispatcher.BeginInvoke(new delReportCalStat(ReportCalPStat), set, stat);
        }

        /// <summary>
        /// Runs on the UI thread and maps each status to the Start, Stop and Apply enable flags and
        /// to the CalibrationSet state; Apply is enabled only after an OK result.
        /// </summary>
        private void ReportCalPStat(CalibrationSet set, CalStat stat)
        {
            switch (stat)
            {
                case CalStat.RUNNING:
                    IsStartAble = false;
                    IsStopAble = true;
                    IsApplyAble = false;
                    set.State = CalibrationSet.eState.RUNNING;
                    break;
                case CalStat.SAMPLING:
                    IsStartAble = false;
                    IsStopAble = true;
                    IsApplyAble = false;
                    set.State = CalibrationSet.eState.SAMPLING;
                    break;
                case CalStat.OK:
                    IsStartAble = true;
                    IsStopAble = false;
                    IsApplyAble = true;
                    set.State = CalibrationSet.eState.OK;
                    break;
                case CalStat.NOK:
                    IsStartAble = true;
                    IsStopAble = false;
                    IsApplyAble = false;
                    set.State = CalibrationSet.eState.NOK;
                    break;
                // Covers RUN; the flags are reset but CalibrationSet.State is left as it was.
                default:
                    IsStartAble = true;
                    IsStopAble = false;
                    IsApplyAble = false;
                    break;
            }
            // Makes WPF re-run every CanExecute so the buttons pick up the new flags, since the
            // flags do not notify on their own.
            CommandManager.InvalidateRequerySuggested();
        }
        #endregion

        #region Commands

        #region Close

        public RelayCommand CloseCommand => _CloseCommand ?? (_CloseCommand = new RelayCommand(Close, CanClose));

        private bool CanClose() { return IsCloseAble; }

        /// <summary>
        /// Stores the edited wait and sample times back into program settings and stops a running
        /// measurement; the point itself is not changed.
        /// </summary>
        private void Close()
        {
            try
            {

                ProgramSettings.Instance.CalibWaitTime = _WaitTime;
                ProgramSettings.Instance.CalibSampleTime = _SampleTime;
                StopCalibTask();

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleThemed(ex);
            }
        }

        #endregion

        #region Start

        public RelayCommand StartCommand => _StartCommand ?? (_StartCommand= new RelayCommand(Start, CanStart));

        private bool CanStart() { return IsStartAble; }

        /// <summary>
        /// Starts the measurement task; CanStart turns false once the worker reports RUNNING, which
        /// is posted asynchronously.
        /// </summary>
        private void Start()
        {
            try
            {
                StartCalibTask();

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleThemed(ex);
            }
        }

        #endregion

        #region Stop

        public RelayCommand StopCommand => _StopCommand ?? (_StopCommand = new RelayCommand(Stop, CanStop));

        private bool CanStop() { return IsStopAble; }

        /// <summary>
        /// Cancels and waits for the worker on the UI thread, then marks the result NOK immediately
        /// instead of waiting for the worker's queued NOK.
        /// </summary>
        private void Stop()
        {
            try
            {
                StopCalibTask();
                // The worker's own NOK report arrives later through the dispatcher and sets the
                // same flags again.
                ReportCalPStat(CalSet, CalStat.NOK);
                IsStartAble = true;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleThemed(ex);
            }
        }

        #endregion

        #region Apply

        public RelayCommand ApplyCommand => _ApplyCommand ?? (_ApplyCommand = new RelayCommand(Apply, CanApply));

        private bool CanApply() { return IsApplyAble; }

        /// <summary>
        /// Copies the measured counts, temperature and frost point from the working copy into the
        /// table point, saves the time settings and stops the worker.
        /// </summary>
        private void Apply()
        {
            try
            {
                try
                {
                    // RelHum is not copied; the table page recomputes it when it receives the
                    // "RetCalib" message sent below.
                    _CalPointO.CntM = _CalPoint.CntM;
                    _CalPointO.CntR = _CalPoint.CntR;
                    _CalPointO.CntS = _CalPoint.CntS;
                    _CalPointO.FrostP = _CalPoint.FrostP;
                    _CalPointO.Temp = _CalPoint.Temp;

                    ProgramSettings.Instance.CalibWaitTime = _WaitTime;
                    ProgramSettings.Instance.CalibSampleTime = _SampleTime;

                    StopCalibTask();
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleThemed(ex);
                }
            }
            finally
            {
                // In finally, so the table is told to recompute and the dialog to close even when
                // copying or stopping threw.
                App.Messenger.NotifyColleagues("RetCalib");
                App.Messenger.NotifyColleagues("CalibrationClose");
            }
        }
        #endregion
        #endregion


        #region calibration

        /// <summary>
        /// Worker body; the result is NOK if the sensor reported repeated read errors or the run
        /// was cancelled, otherwise OK.
        /// </summary>
        private void CalibTask()
        {
            try
            {
                Calibration();
                ShowCalPRes(CalSet, CalSens.CalibrationError ? CalStat.NOK : CalStat.OK);
            }
            catch (OperationCanceledException)
            {
                // Other exception types are not caught here, so the task then ends faulted and no
                // status is sent to the UI.
                ShowCalPRes(CalSet, CalStat.NOK);
            }
        }

        /// <summary>
        /// Each call creates a new task and overwrites CalibT, and Stop and Close only wait for the
        /// latest one.
        /// </summary>
        private void StartCalibTask()
        {

            CalibT = Task.Factory.StartNew(CalibTask);
        }

        /// <summary>
        /// Does nothing if no task was started or the last one has already finished.
        /// </summary>
        private void StopCalibTask()
        {
            if (CalibT != null)
            {
                if (!CalibT.IsCompleted && !CalibT.IsCanceled)
                {
                    // The running loop sees this token at its next ThrowIfCancellationRequested,
                    // so Wait returns after at most one sensor read and one 500 ms sleep.
                    CalibCT = new CancellationToken(true);
                    CalibT.Wait();
                    // Restored after the wait so a later Start does not cancel at once.
                    CalibCT = new CancellationToken(false);
                }
            }
        }

        /// <summary>
        /// Runs the timed measurement: CalibrationSet tracks the wait and sample phases while
        /// CalibrationSensor reads the sensor about every 500 ms until the set reaches END, then
        /// the averages are stored in the working point.
        /// </summary>
        private void Calibration()
        {
            // Starts the phase timer with the dialog's current wait and sample times.
            CalSet.Start(_WaitTime, _SampleTime);
            var oTimingState = CalSet.TimingState;


            ShowCalPRes(CalSet, CalStat.RUNNING);
            do
            {
                // Checked before each read; the exception ends Calibration and is turned into a
                // NOK report in CalibTask.
                CalibCT.ThrowIfCancellationRequested();

                CalSens.GetCalibValues();

                // Detects the single pass where the phase changes from WAIT to SAMPLE by comparing
                // with the state saved on the previous pass.
                if (oTimingState == CalibrationSet.TimState.WAIT && CalSet.TimingState == CalibrationSet.TimState.SAMPLE)
                {
                    ShowCalPRes(CalSet, CalStat.SAMPLING);
                    // Clears the buffers and the error flag so the averages use only readings from
                    // the sample phase; readings taken while waiting are discarded.
                    CalSens.ResetCalibValues();
                }

                oTimingState = CalSet.TimingState;
                CalSet.UpdateTime();
                // Sets the polling rate and the worst-case delay before a stop request is noticed.
                Thread.Sleep(500);

            } while (CalSet.TimingState != CalibrationSet.TimState.END);
            // Reached only when the loop ends normally, never on cancellation.
            SetHumCalibData();
        }

        /// <summary>
        /// Copies the sample-phase averages into the working copy; FrostP and RelHum keep the
        /// values the copy had before.
        /// </summary>
        private void SetHumCalibData()
        {
            _CalPoint.CntM = _CalSens.AverageCntM;
            _CalPoint.CntR = _CalSens.AverageCntR;
            _CalPoint.CntS = _CalSens.AverageCntS;
            _CalPoint.Temp = _CalSens.TempAverage;
        }

        #endregion

    }

    /// <summary>
    /// Polls the sensor for its three counts and temperature, publishes each reading for binding,
    /// and keeps a sample buffer per value whose average is the calibration result. Read failures
    /// are counted, and CalibrationError is raised after several failures in a row.
    /// </summary>
    public class CalibrationSensor : ObservableObject
{
    #region Private Members
    private FaModbus _fa450Sens;
    private CalibrationPoint _CalPoint;
    #endregion

    #region ctor

    public CalibrationSensor(FaModbus modbus)
    {
        _fa450Sens = modbus;
        CalPoint = new CalibrationPoint();
    }

    #endregion

    #region Properties

    private bool _CalibrationError = false;
    private uint _CntS;
    private uint _CntR;
    private uint _CntM;
    private float _temp;
    private float _Dp;

    public bool CalibrationError
    {
        get { return _CalibrationError; }
        set
        {
            _CalibrationError = value;
            RaisePropertyChanged("CalibrationError");
        }
    }

    /// <summary>
    /// Number of failed reads since the last successful one; ResetCalibValues does not clear it.
    /// </summary>
    private int ErrorCnt = 0;

    public CalibrationPoint CalPoint
    {
        get { return _CalPoint; }
        set { _CalPoint = value; }
    }

    /// <summary>
    /// The four buffers are built with the same arguments and filled together on each successful
    /// read, then averaged by the properties below.
    /// </summary>
    private SampleBuffer BufCntM = new SampleBuffer(60, 10);
    private SampleBuffer BufCntR = new SampleBuffer(60, 10);
    private SampleBuffer BufCntS = new SampleBuffer(60, 10);
    private SampleBuffer BufTemp = new SampleBuffer(60, 10);

    /// <summary>
    /// Buffer averages are cast to the property types, so any fractional part of a count average is
    /// dropped.
    /// </summary>
    public UInt32 AverageCntM { get { return (uint)BufCntM.Average; } }
    public UInt32 AverageCntR { get { return (uint)BufCntR.Average; } }
    public UInt32 AverageCntS { get { return (uint)BufCntS.Average; } }
    public float TempAverage { get { return (float)BufTemp.Average; } }

        public uint CntS
    {
        get { return _CntS; }
        set
        {
            _CntS = value;
            RaisePropertyChanged("CntS");
        }
    }

    public uint CntR
    {
        get { return _CntR; }
        set
        {
            _CntR = value;
            RaisePropertyChanged("CntR");
        }
    }

    public uint CntM
    {
        get { return _CntM; }
        set
        {
            _CntM = value;
            RaisePropertyChanged("CntM");
        }
    }
    public float Temp
    {
        get { return _temp; }
        set
        {
            _temp = value;
            RaisePropertyChanged("Temp");
        }
    }

    public float Dp
    {
        get { return _Dp; }
        set
        {
            _Dp = value;
            RaisePropertyChanged("Dp");
        }
    }

    #endregion

    #region Helper Funcs


        /// <summary>
        /// Reads CntM, then CntR and CntS together, then temperature, setting the bound properties
        /// and adding each value to its buffer.
        /// </summary>
        public void GetCalibValues()
    {
        try
        {
            CntRs cnt = new CntRs();

            // The assignment both raises the property change for the UI and passes the read value
            // to the buffer.
            BufCntM.Add(CntM = _fa450Sens.getCntM());
           cnt = _fa450Sens.getCntRS();

            BufCntR.Add(CntR = cnt.CntR);
            BufCntS.Add(CntS = cnt.CntS);
            BufTemp.Add(Temp = _fa450Sens.getTemp());
            ErrorCnt = 0;
        }
        catch
        {
            // Post-increment compares the old count, so the first four failures in a row pass and
            // the fifth (old count 4) sets the error; any success resets the count to 0.
            if (ErrorCnt++ > 3) CalibrationError = true;
        }

    }

    /// <summary>
    /// Called at the start of the sample phase; empties all buffers and clears the error so only
    /// failures during sampling decide the result.
    /// </summary>
    public void ResetCalibValues()
    {
        BufCntR.Init();
        BufCntS.Init();
        BufCntM.Init();
        BufTemp.Init();
        CalibrationError = false;
    }
    #endregion
    }
}
