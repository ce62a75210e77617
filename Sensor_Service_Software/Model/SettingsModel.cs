/*
 * Plain settings values with their defaults: Modbus RTU selected and TCP off, port 502, Modbus ID
 * 1, default settings on, an empty application ID and the system theme.
 */
using System;
using System.Collections.Generic;
using Sensor_Service_Software.Sensor;
using CsControlsLib.ViewModel;
using System.Xml.Serialization;

namespace Sensor_Service_Software.Model
{
  public class SettingsModel
  {
    public string SelectedUpdateFileName { get; set; }
    public bool IsModbusRtuChecked { get; set; } = true;
    public bool IsModbusTcpChecked { get; set; } = false;
    public bool UseDefaultSettings { get; set; } = true;

    /// <summary>
    /// XmlSerializer writes the byte array as one hex string element rather than a list of numbers.
    /// </summary>
    [XmlElement("IpAddressBytes", DataType = "hexBinary")]
    public byte[] IpAddressBytes { get; set; } = new byte[] { 192, 168, 0, 1 };
    public UInt16 Port { get; set; } = 502;
    public int ModbusId { get; set; } = 1;
    public SerialPortSettingsViewModel SerialPortSettings { get; set; } = new SerialPortSettingsViewModel();

    public List<ValueUnitSetting> ValueUnitSettings { get; set; } = new List<ValueUnitSetting>();

    public string ApplicationId { get; set; } = string.Empty;

    public eTheme SelectedTheme { get; set; } = eTheme.System;
  }
}
