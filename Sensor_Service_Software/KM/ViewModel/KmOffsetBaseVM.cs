/*
 * Shared logic for the KM offset pages. Derived classes fill Offsets with a name, register and
 * unit for each entry. The get command then reads a float from each register into Value, and the
 * set command writes each Value back to its register. The list must be filled before GetOffsets
 * runs; an empty list makes both commands do nothing.
 */
using System;
using Utilities;
using MvvmFoundation.Wpf;
using System.Collections.ObjectModel;
using System.IO.Ports;
using Sensor_Service_Software.Sensor;
using Sensor_Service_Software.Model;
using CsControlsLib.ViewModel;
using Sensor_Service_Software.KM;

namespace Sensor_Service_Software.KM.ViewModel
{
  public class KmOffsetBaseVM : KmBaseVM
  {
    private RelayCommand _GetOffsetsCommand;
    private RelayCommand _SetOffsetsCommand;

    private ObservableCollection<ValueOffsetDataVM> _Offsets = new ObservableCollection<ValueOffsetDataVM>();

    /// <summary>
    /// Both flags start true and nothing in this class changes them, so the commands can always
    /// execute.
    /// </summary>
    private bool IsGetOffsetsAble = true;
    private bool IsSetOffsetsAble = true;

    public KmOffsetBaseVM(KmModbus modbus) : base(modbus)
    {
    }

    /// <summary>
    /// Collection of value offsets
    /// </summary>
    public ObservableCollection<ValueOffsetDataVM> Offsets
    {
      get { return _Offsets; }
      set
      {
        _Offsets = value;
        RaisePropertyChanged("Offsets");
      }
    }

    public RelayCommand GetOffsetsCommand
    {
      get { return _GetOffsetsCommand ?? (_GetOffsetsCommand = new RelayCommand(() => GetOffsets(), () => CanGetOffsets())); }
    }
    private bool CanGetOffsets()
    {
      return IsGetOffsetsAble;
    }
    protected void GetOffsets()
    {
      try
      {
        // A failure on one register stops the loop: earlier entries keep their new values and
        // later ones keep their old values.
        foreach (var offset in Offsets)
        {
          offset.Value = _sensor.getFloat(offset.Register);
        }
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleThemed(ex, "");
      }
    }
    public RelayCommand SetOffsetsCommand
    {
      get { return _SetOffsetsCommand ?? (_SetOffsetsCommand = new RelayCommand(() => SetOffsets(), () => CanSetOffsets())); }
    }
    private bool CanSetOffsets()
    {
      return IsSetOffsetsAble;
    }
    private void SetOffsets()
    {
      try
      {
        // As when reading, a failure stops the remaining writes, and registers written before it
        // keep their new values.
        foreach (var offset in Offsets)
        {
          _sensor.setFloat(offset.Register, offset.Value);
        }
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleThemed(ex, "");
      }
    }
  }
}
