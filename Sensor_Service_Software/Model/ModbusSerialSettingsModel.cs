/*
 * Bindable form of an RS-485 Modbus setting. Set converts a SensorData.Rs485Setting into the
 * Modbus ID, enable flag, serial port values and word order, and Get converts them back. Baud
 * rate, parity and stop bits are stored in the setting as indices into the lists of
 * SerialPortSettingsViewModel. Both directions therefore depend on those lists keeping the same
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SensorData;

namespace Sensor_Service_Software.Model
{
  public class ModbusSerialSettingsModel : MvvmFoundation.Wpf.ObservableObject
  {
    private byte _Id = 1;
    private bool _IsEnabled;
    private CsControlsLib.ViewModel.SerialPortSettingsViewModel _SerialPortSettings = new CsControlsLib.ViewModel.SerialPortSettingsViewModel();
    private SensorData.eMbWordOrder _WordOrder = eMbWordOrder.CsNetWordOrder;

    public byte Id
    {
      get
      {
        return _Id;
      }
      set
      {
        _Id = value;
        RaisePropertyChanged("Id");
      }
    }
    public bool IsEnabled
    {
      get
      {
        return _IsEnabled;
      }
      set
      {
        _IsEnabled = value;
        RaisePropertyChanged("IsEnabled");
      }
    }
    public CsControlsLib.ViewModel.SerialPortSettingsViewModel SerialPortSettings
    {
      get
      {
        return _SerialPortSettings;
      }
      set
      {
        _SerialPortSettings = value;
        RaisePropertyChanged("SerialPortSettings");
      }
    }
    public SensorData.eMbWordOrder WordOrder
    {
      get
      {
        return _WordOrder;
      }
      set
      {
        _WordOrder = value;
        RaisePropertyChanged("WordOrder");
      }
    }

    public List<string> WordOrderList
    {
      get { return Enum.GetNames(typeof(SensorData.eMbWordOrder)).ToList(); }
    }

    public void Set(SensorData.Rs485Setting set)
    {
      Id = set.ID;
      IsEnabled = set.Enable;
      // set.Baud is used directly as a list index, with no range check before the lookup.
      SerialPortSettings.Baudrate = _SerialPortSettings.BaudrateList[set.Baud];
      // Looks up the list entry at index set.Par and parses its text into the Parity enum, so each
      // entry must be a valid Parity name; stop bits are handled the same way on the next line.
      SerialPortSettings.Parity = (System.IO.Ports.Parity)Enum.Parse(typeof(System.IO.Ports.Parity), _SerialPortSettings.ParityList[set.Par]);
      SerialPortSettings.Stopbits = (System.IO.Ports.StopBits)Enum.Parse(typeof(System.IO.Ports.StopBits), _SerialPortSettings.StopbitList[set.Stop]);

      // Only the two known word orders are taken as they are; any other value, for example 0,
      // falls back to CsNetWordOrder.
      if ((set.WordOrder == 0xabcd) || (set.WordOrder == 0xcdab))
      {
        WordOrder = (SensorData.eMbWordOrder)set.WordOrder;
      }
      else
      {
        WordOrder = SensorData.eMbWordOrder.CsNetWordOrder;
      }
    }

    public SensorData.Rs485Setting Get()
    {
      SensorData.Rs485Setting set = new SensorData.Rs485Setting();
      set.ID = Id;
      // IndexOf returns -1 when the current value is missing from the list, and the byte cast
      // turns that into 255.
      set.Baud = (byte)_SerialPortSettings.BaudrateList.IndexOf(_SerialPortSettings.Baudrate);
      set.Par = (byte)_SerialPortSettings.ParityList.IndexOf(_SerialPortSettings.Parity.ToString());
      set.Stop = (byte)_SerialPortSettings.StopbitList.IndexOf(_SerialPortSettings.Stopbits.ToString());
      set.Enable = _IsEnabled;
      set.WordOrder = (ushort)_WordOrder;
      return set;
    }
  }
}
