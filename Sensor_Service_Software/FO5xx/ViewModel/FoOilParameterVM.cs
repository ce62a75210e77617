/*
 * Shows and edits the sensor's oil parameters: A, B and Temperature, held in an OilParameterModel.
 * The constructor reads them from the sensor once, and the get command reads them again. The set
 * command builds a Modbus OilParameter from the model's three values and writes it. Exceptions
 * from either call go to ExceptionHandler.HandleThemed instead of propagating.
 */
using System;
using Utilities;
using MvvmFoundation.Wpf;
using System.IO.Ports;
using Sensor_Service_Software.Sensor;
using Sensor_Service_Software.Model;
using CsControlsLib.ViewModel;
using CS.FO.Modbus.Model;

namespace Sensor_Service_Software.FO5xx.ViewModel
{
  public class FoOilParameterVM : FoBaseVM
  {
    private RelayCommand _SetOilParameterCommand;
    private RelayCommand _GetOilParameterCommand;

    private OilParameterModel _OilParameter = new OilParameterModel();

    /// <summary>
    /// Both flags start true and nothing in this class changes them, so both commands can always
    /// execute.
    /// </summary>
    private bool IsSetOilParameterAble = true;
    private bool IsGetOilParameterAble = true;

    public FoOilParameterVM(CS.FO.Modbus.FoModbus sensor) : base(sensor)
    {
      // Construction already talks to the sensor; a failed read is handled inside GetOilParameter,
      // so the instance is still created.
      GetOilParameter();
    }

    /// <summary>
    /// Sensor oil parameter property
    /// </summary>
    public OilParameterModel OilParameter
    {
      get { return _OilParameter; }
      set
      {
        // Raises no change notification; GetOilParameter hands the sensor's reading to the
        // existing model's Set rather than assigning a new model here.
        _OilParameter = value;
      }
    }

    public RelayCommand SetOilParameterCommand
    {
      get { return _SetOilParameterCommand ?? (_SetOilParameterCommand = new RelayCommand(() => SetOilParameter(), () => CanSetOilParameter())); }
    }
    private bool CanSetOilParameter()
    {
      return IsSetOilParameterAble;
    }
    private void SetOilParameter()
    {
      try
      {
        _sensor.setOilParameter(new CS.FO.Modbus.Model.OilParameter(OilParameter.A, OilParameter.B, OilParameter.Temperature));
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleThemed(ex, "");
      }
    }
    public RelayCommand GetOilParameterCommand
    {
      get { return _GetOilParameterCommand ?? (_GetOilParameterCommand = new RelayCommand(() => GetOilParameter(), () => CanGetOilParameter())); }
    }

    private bool CanGetOilParameter()
    {
      return IsGetOilParameterAble;
    }
    private void GetOilParameter()
    {
      try
      {
        OilParameter.Set(_sensor.getOilParameter());
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleThemed(ex, "");
      }
    }
  }
}
