/*
 * Edits the sensor's calibration table. Reading loads the date and a list of raw and calibration
 * pairs, each wrapped in a row view model. Writing collects the wrapped models back, stamps the
 * current time as Unix time and sends them. Add and delete take a row index and keep the table at
 * no more than ten rows. CalibrationCnt is derived from the collection's count, so it is raised by
 * hand after each change. Exceptions from the sensor calls are not caught in this class.
 */
using CS.FO.Modbus.Model;
using ModbusLib;
using MvvmFoundation.Wpf;
using Sensor_Service_Software.FO5xx.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;

namespace Sensor_Service_Software.OI5xx.ViewModel
{
  public class FoCalibrationVM : FoBaseVM
  {
    const int _calibrationCntMax = 10;
    DateTime _Date;
    private RelayCommand<int?> _AddCalibrationItemCmd;
    private RelayCommand<int?> _DeleteCalibrationItemCmd;
    private RelayCommand _GetCalibrationCmd;
    private RelayCommand _SetCalibrationCmd;
    private ObservableCollection<FoCalibrationDataVM> _calibration = new ObservableCollection<FoCalibrationDataVM>();

    public FoCalibrationVM(CS.FO.Modbus.FoModbus sensor) : base(sensor)
    {
      GetCalibration();
    }

    public int CalibrationCnt
    {
      get { return _calibration.Count; }
    }

    public int CalibrationCntMax
    {
      get { return _calibrationCntMax; }
    }

    public DateTime Date
    {
      get { return _Date; }
      set
      {
        _Date = value;
        RaisePropertyChanged("Date");
      }
    }
    public ObservableCollection<FoCalibrationDataVM> Calibration
    {
      get => _calibration;
      set
      {
        // ObservableCollection compares by reference here, so assigning the same instance again
        // raises nothing.
        if (Equals(value, _calibration)) return;
        _calibration = value;
        RaisePropertyChanged("Calibration");
      }
    }

    private void SetCalibrationData(List<CalibrationValueModel> values)
    {
      // Refills the existing collection instead of replacing it, so bound views see the change
      // through collection notifications.
      _calibration.Clear();
      foreach (var val in values)
      {
        _calibration.Add(new FoCalibrationDataVM(val));
      }
      RaisePropertyChanged("Calibration");
    }

    private List<CalibrationValueModel> GetCalibrationData()
    {
      var values = new List<CalibrationValueModel>();
      foreach (var cal in _calibration)
      {
        // Collects the wrapped models themselves, so the values sent are the ones the rows were
        // edited to.
        values.Add(cal.Data);
      }
      return values;
    }

    public RelayCommand<int?> AddCalibrationItemCmd
    {
      get
      {
        if (_AddCalibrationItemCmd == null) _AddCalibrationItemCmd = new RelayCommand<int?>(AddCalibrationItem);
        return _AddCalibrationItemCmd;
      }
    }
    private void AddCalibrationItem(int? rowIndex)
    {
      // An empty table gets its first zeroed row whatever rowIndex is.
      if (_calibration.Count == 0)
      {
        Calibration.Add(new FoCalibrationDataVM(new CalibrationValueModel(0, 0)));
      }
      else if (_calibration.Count < _calibrationCntMax)
      {
        // Inserts below the given row. Example: with 3 rows and rowIndex 1, the new zeroed row
        // becomes index 2. A null or out-of-range index, or a full table of 10, adds nothing.
        if (rowIndex.HasValue && rowIndex < _calibration.Count && rowIndex >= 0)
        {
          Calibration.Insert(rowIndex.Value + 1, new FoCalibrationDataVM(new CalibrationValueModel(0, 0)));
        }
      }
      RaisePropertyChanged("CalibrationCnt");
    }

    public RelayCommand<int?> DeleteCalibrationItemCmd
    {
      get
      {
        if (_DeleteCalibrationItemCmd == null) _DeleteCalibrationItemCmd = new RelayCommand<int?>(DeleteCalibrationItem);
        return _DeleteCalibrationItemCmd;
      }
    }
    private void DeleteCalibrationItem(int? rowIndex)
    {
      // Checks the index against the maximum first and against the current count second. Example:
      // with 4 rows, rowIndex 5 passes the first check, but 6 <= 4 fails, so nothing is removed.
      if (rowIndex.HasValue && rowIndex < _calibrationCntMax && rowIndex >= 0)
      {
        if (rowIndex + 1 <= _calibration.Count)
        {
          Calibration.RemoveAt(rowIndex.Value);
        }
        RaisePropertyChanged("CalibrationCnt");
      }
    }

    public RelayCommand GetCalibrationCmd
    {
      get
      {
        if (_GetCalibrationCmd == null) _GetCalibrationCmd = new RelayCommand(() => GetCalibration());
        return _GetCalibrationCmd;
      }
    }
    private void GetCalibration()
    {
      var cal = _sensor.GetCalibration();
      // The sensor's date is converted with ToCSharpTime, the counterpart of the ToUnixtime call
      // in SetCalibration.
      Date = CsModbus.ToCSharpTime(cal.Date);
      SetCalibrationData(cal.CalibrationValues);
    }

    public RelayCommand SetCalibrationCmd
    {
      get
      {
        if (_SetCalibrationCmd == null) _SetCalibrationCmd = new RelayCommand(() => SetCalibration());
        return _SetCalibrationCmd;
      }
    }

    private void SetCalibration()
    {
      var data = GetCalibrationData();

      var calibration = new CalibrationModel();
      // Stamps the time of sending, not the Date property shown in the view.
      calibration.Date = (UInt32)CsModbus.ToUnixtime(DateTime.Now);
      calibration.CalibrationValues = data;

      _sensor.SetCalibration(calibration);
    }
  }
}
