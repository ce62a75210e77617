/*
 * Bindable view of the saved window geometry. Position, size and WindowState read and write the
 * wrapped WindowSettingsModel and raise a change under each property's name. The constructor
 * starts from the model's defaults.
 */
using MvvM_Helpers.ViewModel;
using System.Windows;

namespace Sensor_Service_Software.Model
{
  public class WindowSettingsDataViewModel : DataViewModel<WindowSettingsModel>
  {
    public WindowSettingsDataViewModel()
    {
      // Assigns the backing field without notification, because nothing can be bound to the
      // instance during construction.
      _Data = new WindowSettingsModel();
    }

    public double Top
    {
      get { return Data.Top; }
      set
      {
        Data.Top = value;
        RaisePropertyChanged("Top");
      }
    }
    public double Left
    {
      get { return Data.Left; }
      set
      {
        Data.Left = value;
        RaisePropertyChanged("Left");
      }
    }
    public double Height
    {
      get { return Data.Height; }
      set
      {
        Data.Height = value;
        RaisePropertyChanged("Height");
      }
    }
    public double Width
    {
      get { return Data.Width; }
      set
      {
        Data.Width = value;
        RaisePropertyChanged("Width");
      }
    }

    public WindowState State
    {
      get { return Data.State; }
      set
      {
        Data.State = value;
        RaisePropertyChanged("State");
      }
    }
  }
}
