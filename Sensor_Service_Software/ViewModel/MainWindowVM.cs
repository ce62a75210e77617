/*
 * View model of the main window: connects to one sensor over Modbus RTU or Modbus TCP as the
 * settings say, identifies it by its code signature against the supported sensors of the Branding
 * file, creates its CS_Sensor and factory data rows, polls its values while connected, and uploads
 * firmware to it. The device pages are WPF controls: the window creates them on SensorConnected.
 * The settings are loaded from and saved to an XML file.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using DevExpress.Xpf.Core;
using Firmware;
using ModbusLib;
using MvvmFoundation.Wpf;
using Sensor_Service_Software.Model;
using Sensor_Service_Software.Sensor;
using SensorData;
using Utilities;

namespace Sensor_Service_Software.ViewModel
{
    /// <summary>
    /// Holds one connection at a time: Connect fills Modbus, Sensor, Configuration and the value
    /// rows, and Close clears the link and sensor again, so these are meaningful only while
    /// Model.IsConnected is true.
    /// </summary>
    public class MainWindowVM : ObservableObject
    {
        /// <summary>
        /// Milliseconds between polls; the timer's first poll starts at once on connect.
        /// </summary>
        private const int PollInterval = 1000;

        private readonly string _settingsPath;
        /// <summary>
        /// Kept for the firmware upload over serial, which needs the port itself besides the Modbus
        /// link.
        /// </summary>
        private SerialPort _serialPort;
        /// <summary>
        /// Runs Poll on thread-pool threads; null while not polling.
        /// </summary>
        private Timer _pollTimer;
        private RelayCommand _ConnectCommand;
        private RelayCommand _DisconnectCommand;
        private RelayCommand _UpdateFirmwareCommand;
        private RelayCommand _GetDisplayUnitsCommand;
        private RelayCommand _SetDisplayUnitsCommand;
        private int _FirmwareProgress;
        private string _FirmwareState;

        public MainWindowVM(string brandingPath, string settingsPath)
        {
            _settingsPath = settingsPath;
            // A missing or invalid branding file throws out of the constructor; the settings file
            // is optional.
            Branding = JsonExport.FromString<Branding>(File.ReadAllText(brandingPath));
            if (File.Exists(settingsPath))
                using (var stream = File.OpenRead(settingsPath))
                    Settings.Data = (SettingsModel)new XmlSerializer(typeof(SettingsModel)).Deserialize(stream);
            Model.Title = Branding.AppHeader;
            Model.IsAboutMenuEnabled = Branding.AboutMenuEnable;
            // Any theme other than Dark, including System, gets the branding's light theme.
            Model.SelectedTheme = new Theme(Settings.SelectedTheme == eTheme.Dark ? Branding.DarkThemeName : Branding.LightThemeName);
        }

        /// <summary>Raised when a sensor is connected and identified, for the window to open its pages.</summary>
        public event Action SensorConnected;

        /// <summary>Raised when the connection is closed.</summary>
        public event Action SensorDisconnected;

        public Branding Branding { get; }

        public MainWindowViewDataModel Model { get; } = new MainWindowViewDataModel();

        public SettingsDataViewModel Settings { get; } = new SettingsDataViewModel();

        public CsModbus Modbus { get; private set; }

        public CS_Sensor Sensor { get; private set; }

        public SensorConfiguration Configuration { get; private set; }

        public eType SensorFamily { get; private set; }

        public ObservableCollection<FactoryDataModel> FactoryData { get; } = new ObservableCollection<FactoryDataModel>();

        public ObservableCollection<SensorValueDataViewModel> DisplayValues { get; } = new ObservableCollection<SensorValueDataViewModel>();

        public ObservableCollection<SensorValueDataViewModel> ActualValues { get; } = new ObservableCollection<SensorValueDataViewModel>();

        public ObservableCollection<SensorValueDataViewModel> ExtendedValues { get; } = new ObservableCollection<SensorValueDataViewModel>();

        public ObservableCollection<SensorValueDataViewModel> RawValues { get; } = new ObservableCollection<SensorValueDataViewModel>();

        public int FirmwareProgress
        {
            get { return _FirmwareProgress; }
            set
            {
                _FirmwareProgress = value;
                RaisePropertyChanged("FirmwareProgress");
            }
        }

        public string FirmwareState
        {
            get { return _FirmwareState; }
            set
            {
                _FirmwareState = value;
                RaisePropertyChanged("FirmwareState");
            }
        }

        public RelayCommand ConnectCommand
        {
            // Connect and disconnect depend only on IsConnected, so exactly one of them is
            // enabled.
            get => _ConnectCommand ?? (_ConnectCommand = new RelayCommand(() => Connect(), () => !Model.IsConnected));
        }

        public RelayCommand DisconnectCommand
        {
            get => _DisconnectCommand ?? (_DisconnectCommand = new RelayCommand(() => Disconnect(), () => Model.IsConnected));
        }

        public RelayCommand UpdateFirmwareCommand
        {
            get => _UpdateFirmwareCommand ?? (_UpdateFirmwareCommand = new RelayCommand(() => UpdateFirmware(),
                () => Model.IsConnected && !string.IsNullOrEmpty(Settings.SelectedUpdateFileName)));
        }

        public RelayCommand GetDisplayUnitsCommand
        {
            // Sensor is read when the command runs, not when it is created, so the command uses
            // the sensor of the current connection.
            get => _GetDisplayUnitsCommand ?? (_GetDisplayUnitsCommand = new RelayCommand(() => DisplayUnits(Sensor.GetDisplayUnits), () => Model.IsConnected));
        }

        public RelayCommand SetDisplayUnitsCommand
        {
            get => _SetDisplayUnitsCommand ?? (_SetDisplayUnitsCommand = new RelayCommand(() => DisplayUnits(Sensor.SetDisplayUnits), () => Model.IsConnected));
        }

        /// <summary>
        /// Runs a unit read or write, then reassigns each display row's Data to itself so its
        /// setter runs again for the bound view.
        /// </summary>
        private void DisplayUnits(Action transfer)
        {
            try
            {
                transfer();
                foreach (var value in DisplayValues)
                    value.Data = value.Data;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleThemed(ex, "Display units");
            }
        }

        private void Connect()
        {
            try
            {
                // The ID is cast to a byte; a value above 255 keeps only its low eight bits.
                byte id = (byte)Settings.ModbusId;
                if (Settings.IsModbusTcpChecked)
                {
                    Modbus = new CsModbus(new IPAddress(Settings.IpAddress.Bytes).ToString(), Settings.Port, id);
                }
                else
                {
                    var port = Settings.SerialPortSettings;
                    // Data bits are fixed at eight; name, baud rate, parity and stop bits come
                    // from the settings.
                    _serialPort = new SerialPort(port.PortName, port.Baudrate, port.Parity, 8, port.Stopbits);
                    Modbus = new CsModbus(_serialPort, id, eMbWordOrder.HiByte_LoByte_HiWord_HiByte_LoByte_LoWord);
                }
                // The link is opened before anything is read; every later step can throw into the
                // catch, which closes it again.
                Modbus.Interface.Connect();

                uint signature = Modbus.GetCodeSignatureApp();
                // Find returns null when no supported sensor has this signature; X4 prints at
                // least four hex digits, e.g. 6699 gives 0x1A2B.
                Configuration = Branding.SupportedSensors.Find(x => x.Signature == signature);
                if (Configuration == null)
                    throw new NotSupportedException("Unknown sensor (code signature 0x" + signature.ToString("X4") + ")");
                // First throws if no family maps to the signature even though the branding listed
                // it; that also ends in the catch and closes the link.
                SensorFamily = Enum.GetValues(typeof(eType)).Cast<eType>().First(x => SensorType.GetCodeSignature(x) == signature);

                // Passes the unit settings stored for this signature on a previous disconnect;
                // Find gives null when none were stored.
                Sensor = new CS_Sensor(Modbus, Configuration, Settings.ValueUnitSettings.Find(x => x.Signature == signature));
                Sensor.GetDisplayUnits();
                ShowFactoryData();
                ShowValues();

                // Title and flags are set before SensorConnected so the pages the window builds
                // see a connected model.
                Model.Title = Branding.AppHeader + " - " + Configuration.Name;
                Model.ConnectionState = eConnectionStatus.Connected;
                Model.IsConnected = true;
                SensorConnected?.Invoke();
                // The timer starts last so no poll runs before the sensor and all value rows
                // exist.
                _pollTimer = new Timer(_ => Poll(), null, 0, PollInterval);
            }
            catch (Exception ex)
            {
                // Close disposes whatever link was made and raises SensorDisconnected, so a failed
                // connect ends in the same state as a disconnect.
                Close();
                ExceptionHandler.HandleThemed(ex, "Connect");
            }
        }

        private void ShowFactoryData()
        {
            // Rows are rebuilt on each connect: the factory fields first, then the family's extra
            // rows.
            FactoryData.Clear();
            foreach (var field in Sensor.GetFactoryData())
                FactoryData.Add(new FactoryDataModel(Modbus) { Caption = field.Key, Value = field.Value?.ToString() });

            if (SensorFamily == eType.KM || SensorFamily == eType.KM422 || SensorFamily == eType.Km50H)
            {
                foreach (var field in Sensor.GetCustomerSpecificData())
                    FactoryData.Add(new FactoryDataModel(Modbus) { Caption = field.Key, Value = field.Value?.ToString(), AllowEdit = field.Key != "MaxPressure" });
            }
            else if (SensorFamily == eType.OC)
            {
                foreach (string field in new[] { "PID ProductionCode", "PID SerialNumber", "PID PartNumber", "PID SoftwareVersion",
                    "PID HardwareVersion", "PID ProductionDate", "PID CalibrationDate", "PID Heating Cartridge" })
                {
                    // Each OC row reads its own value at once by running its get command with the
                    // field name; only the heating cartridge row is a yes/no field.
                    var row = new FactoryDataModel(Modbus) { Caption = field, IsBool = field == "PID Heating Cartridge" };
                    row.GetCommand.Execute(field);
                    FactoryData.Add(row);
                }
            }
        }

        private void ShowValues()
        {
            Fill(DisplayValues, Sensor.DisplayValues);
            Fill(ActualValues, Sensor.ActualValues);
            Fill(ExtendedValues, Sensor.ExtendedValues);
            Fill(RawValues, Sensor.RawValues);
            // Empty groups switch off their view sections; the display values have no such flag.
            Model.IsActualValuesAvailable = ActualValues.Count > 0;
            Model.IsExtendedValuesAvailable = ExtendedValues.Count > 0;
            Model.IsRawValuesAvailable = RawValues.Count > 0;
        }

        private static void Fill(ObservableCollection<SensorValueDataViewModel> target, System.Collections.Generic.List<SensorValueModel> values)
        {
            target.Clear();
            foreach (var value in values)
                target.Add(new SensorValueDataViewModel { Data = value });
        }

        /// <summary>Reads all values of the sensor once and shows them.</summary>
        public void Poll()
        {
            try
            {
                Sensor.UpdateDisplayValues();
                Sensor.UpdateActualValues();
                Sensor.UpdateExtendedValues();
                Sensor.UpdateRawValues();
                foreach (var value in DisplayValues.Concat(ActualValues).Concat(ExtendedValues).Concat(RawValues))
                    value.Data = value.Data;
                Model.IsSensorError = false;
            }
            catch (Exception)
            {
                Model.IsSensorError = true;
            }
        }

        private void Disconnect()
        {
            // Replaces any stored entry of this signature with the sensor's current unit settings,
            // leaving one entry for it that the next connect passes back.
            var unitSetting = Sensor.GetValueUnitSettings();
            Settings.ValueUnitSettings.RemoveAll(x => x.Signature == unitSetting.Signature);
            Settings.ValueUnitSettings.Add(unitSetting);
            Close();
        }

        private void Close()
        {
            // Polling stops before the link is disposed, so no poll is left working on a disposed
            // link.
            StopPolling();
            Modbus?.Dispose();
            Modbus = null;
            Sensor = null;
            Model.IsConnected = false;
            Model.ConnectionState = eConnectionStatus.Disconnected;
            Model.Title = Branding.AppHeader;
            SensorDisconnected?.Invoke();
        }

        /// <summary>Stops the poll timer and waits for a poll that is running, so none runs on a closed link.</summary>
        private void StopPolling()
        {
            if (_pollTimer == null)
                return;
            // Dispose returns false when the timer was already disposed, leaving nothing to wait
            // for; otherwise the event is set once the callbacks already queued have finished.
            using (var stopped = new ManualResetEvent(false))
                if (_pollTimer.Dispose(stopped))
                    stopped.WaitOne();
            _pollTimer = null;
        }

        /// <summary>Uploads the selected file to the connected sensor, then closes the connection (the sensor restarts).</summary>
        public async Task UpdateFirmware()
        {
            var settings = new FirmwareUploadSettings
            {
                HeaderOffset = 0x100,
                Baudrate = 115200,
                WordOrder = eMbWordOrder.HiByte_LoByte_HiWord_HiByte_LoByte_LoWord,
                Pagesize = 512,
                StartPage = 4,
                ExternalFlashBlocksize = 4096
            };
            // Polling stops first so no poll request mixes with the upload's traffic on the same
            // link.
            StopPolling();
            FirmwareUpload upload = Settings.IsModbusTcpChecked
                ? new FirmwareUploadEthernet(Modbus, settings)
                : new FirmwareUploadSerial(Modbus, _serialPort, settings);
            upload.ReportUploadProgress += progress => FirmwareProgress = progress;
            upload.ReportUpdateException += ex => FirmwareState = ex.Message;
            // A failure appends the last exception message, e.g. "Firmware update failed: " plus
            // that text; with no exception reported it appends "Firmware update running", the
            // state set below.
            upload.ReportUploadResult += ok => FirmwareState = ok ? "Firmware update done" : "Firmware update failed: " + FirmwareState;
            FirmwareState = "Firmware update running";
            // The file name is copied before the upload starts, so changing the setting during the
            // upload has no effect on it.
            string file = Settings.SelectedUpdateFileName;
            // The upload runs on a pool thread, so its progress and result handlers are also
            // called there.
            await Task.Run(() => upload.Upload(file));
            // The connection is closed after every completed upload, whatever its result.
            Close();
        }

        public void SaveSettings()
        {
            // Creates the folder on the first save; File.Create overwrites an existing file.
            Directory.CreateDirectory(Path.GetDirectoryName(_settingsPath));
            using (var stream = File.Create(_settingsPath))
                new XmlSerializer(typeof(SettingsModel)).Serialize(stream, Settings.Data);
        }
    }
}
