/*
 * Bindable row for one calibration point. Raw and Calibration read and write the
 * CalibrationValueModel passed to the constructor and raise a change for each. Edits in a row
 * therefore change the model that FoCalibrationVM later collects and sends.
 */
using CS.FO.Modbus.Model;
using MvvM_Helpers.ViewModel;
using System.Windows.Controls;

namespace Sensor_Service_Software.OI5xx.ViewModel
{
  public class FoCalibrationDataVM : DataViewModel<CalibrationValueModel>
  {
    public FoCalibrationDataVM(CalibrationValueModel item) : base(item)
    {
    }

    public float Raw
    {
      get { return _Data.Raw; }
      set
      {
        _Data.Raw = value;
        RaisePropertyChanged(nameof(Raw));
      }
    }

    public float Calibration
    {
      get { return _Data.Calibration; }
      set
      {
        _Data.Calibration = value;
        RaisePropertyChanged(nameof(Calibration));
      }
    }

  }
}
