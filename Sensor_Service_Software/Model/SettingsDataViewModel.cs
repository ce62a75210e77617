/*
 * Bindable view of the application's SettingsModel. Each property reads and writes the wrapped
 * model and raises a change under its own name, so the model holds the values and this class adds
 * only the notifications.
 */
using System;
using System.Collections.Generic;

using MvvM_Helpers.ViewModel;

using Network.ViewModel;
using CsControlsLib.ViewModel;
using Sensor_Service_Software.Sensor;

namespace Sensor_Service_Software.Model
{
  public class SettingsDataViewModel : DataViewModel<SettingsModel>
  {
    public SettingsDataViewModel()
    {
      // Sets the backing field directly, so the model's defaults apply from the start.
      _Data = new SettingsModel();
    }

    public bool IsModbusRtuChecked
    {
      get { return Data.IsModbusRtuChecked; }
      set
      {
        Data.IsModbusRtuChecked = value;
        RaisePropertyChanged("IsModbusRtuChecked");
      }
    }

    public bool IsModbusTcpChecked
    {
      get { return Data.IsModbusTcpChecked; }
      set
      {
        Data.IsModbusTcpChecked = value;
        RaisePropertyChanged("IsModbusTcpChecked");
      }
    }

    public bool UseDefaultSettings
    {
      get { return Data.UseDefaultSettings; }
      set
      {
        Data.UseDefaultSettings = value;
        RaisePropertyChanged("UseDefaultSettings");
      }
    }

    public IpAddressVM IpAddress
    {
      // Builds a new IpAddressVM from the model's bytes on each read; the setter stores
      // value.Bytes back into the model.
      get { return new IpAddressVM(Data.IpAddressBytes); }
      set
      {
        Data.IpAddressBytes = value.Bytes;
        RaisePropertyChanged("IpAddress");
      }
    }
    public UInt16 Port
    {
      get { return Data.Port; }
      set
      {
        Data.Port = value;
        RaisePropertyChanged("Port");
      }
    }
    public int ModbusId
    {
      get { return Data.ModbusId; }
      set
      {
        Data.ModbusId = value;
        RaisePropertyChanged("ModbusId");
      }
    }

    public SerialPortSettingsViewModel SerialPortSettings
    {
      get { return Data.SerialPortSettings; }
      set
      {
        Data.SerialPortSettings = value;
        RaisePropertyChanged("SerialPortSettings");
      }
    }

    public string SelectedUpdateFileName
    {
      get { return Data.SelectedUpdateFileName; }
      set
      {
        Data.SelectedUpdateFileName = value;
        RaisePropertyChanged("SelectedUpdateFileName");
      }
    }

    public List<ValueUnitSetting> ValueUnitSettings
    {
      // Returns the model's own list, so adding or removing items changes the model but raises no
      // notification here.
      get { return Data.ValueUnitSettings; }
      set
      {
        Data.ValueUnitSettings = value;
        RaisePropertyChanged("ValueUnitSettings");
      }
    }

    public eTheme SelectedTheme
    {
      get { return Data.SelectedTheme; }
      set
      {
        Data.SelectedTheme = value;
        RaisePropertyChanged("SelectedTheme");
      }
    }

    public string ApplicationId
    {
      get { return Data.ApplicationId; }
      // Unlike the other properties, this setter raises no change notification.
      set { Data.ApplicationId = value; }
    }

  }
}
