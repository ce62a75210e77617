/*
 * The main window: shows the main view model, opens the device pages of the connected sensor's
 * family, and keeps its own position and size between runs (XML in the user's application data
 * folder).
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Data;
using System.Xml.Serialization;
using Microsoft.Win32;
using Network.ViewModel;
using Sensor_Service_Software.DeviceSpecific.UserControls;
using Sensor_Service_Software.Model;
using Sensor_Service_Software.ViewModel;
using SensorData;

namespace Sensor_Service_Software
{
    public partial class MainWindow : Window
    {
        private readonly MainWindowVM _viewModel;
        private readonly string _windowSettingsPath;
        /// <summary>
        /// Holds the placement restored in the constructor and saved on close; it is used as
        /// created when no settings file exists.
        /// </summary>
        private readonly WindowSettingsDataViewModel _windowSettings = new WindowSettingsDataViewModel();

        public MainWindow(MainWindowVM viewModel, string windowSettingsPath)
        {
            InitializeComponent();
            DataContext = _viewModel = viewModel;
            _windowSettingsPath = windowSettingsPath;
            // Without the file the window takes the values of a fresh settings view model; a file
            // that does not deserialize throws out of the constructor.
            if (File.Exists(windowSettingsPath))
                using (var stream = File.OpenRead(windowSettingsPath))
                    _windowSettings.Data = (WindowSettingsModel)new XmlSerializer(typeof(WindowSettingsModel)).Deserialize(stream);
            Top = _windowSettings.Top;
            Left = _windowSettings.Left;
            Height = _windowSettings.Height;
            Width = _windowSettings.Width;
            WindowState = _windowSettings.State;

            viewModel.SensorConnected += OpenPages;
            // Clearing the pages goes through Dispatcher.Invoke so it runs on the window's thread
            // whatever thread raises the event; OpenPages has no such wrapper and runs on the
            // thread that raises SensorConnected.
            viewModel.SensorDisconnected += () => Dispatcher.Invoke(() =>
            {
                viewModel.Model.ServiceUC = null;
                viewModel.Model.SettingsUC = null;
            });
            // Saving on Closing also disconnects an open connection first.
            Closing += (sender, e) => SaveWindowSettings();
        }

        private void OpenPages()
        {
            var model = _viewModel.Model;
            var modbus = _viewModel.Modbus;
            // Only the KM pages use the signature, but it is read for every family.
            uint signature = _viewModel.Sensor.FactoryData.CodeSignature;
            switch (_viewModel.SensorFamily)
            {
                case eType.FA:
                    model.ServiceUC = new FaServiceUC(modbus, model.SelectedTheme);
                    model.SettingsUC = new FaSettingsUC(modbus);
                    break;
                case eType.FO:
                    model.ServiceUC = new FoServiceUC(modbus);
                    model.SettingsUC = new FoSettingsUC(modbus);
                    break;
                case eType.OC:
                    model.ServiceUC = new OcServiceUC(modbus);
                    model.SettingsUC = new OcSettingsUC(modbus);
                    break;
                // Every family other than FA, FO and OC gets the KM pages.
                default:
                    model.ServiceUC = new KmServiceUC(modbus, signature, model.SelectedTheme);
                    model.SettingsUC = new KmSettingsUC(modbus, signature);
                    break;
            }
        }

        private void ChooseFirmwareFile(object sender, RoutedEventArgs e)
        {
            // Preselects the last chosen file; the setting changes only when the user confirms the
            // dialog.
            var dialog = new OpenFileDialog { FileName = _viewModel.Settings.SelectedUpdateFileName ?? string.Empty };
            if (dialog.ShowDialog(this) == true)
                _viewModel.Settings.SelectedUpdateFileName = dialog.FileName;
        }

        private void SaveWindowSettings()
        {
            // Disconnecting here also stores the sensor's unit settings in the settings data
            // before the window goes away.
            if (_viewModel.Model.IsConnected)
                _viewModel.DisconnectCommand.Execute(null);
            _windowSettings.State = WindowState;
            // Bounds are taken only in the normal state, so a maximized or minimized window keeps
            // its earlier normal bounds and restores to them next run.
            if (WindowState == WindowState.Normal)
            {
                _windowSettings.Top = Top;
                _windowSettings.Left = Left;
                _windowSettings.Height = Height;
                _windowSettings.Width = Width;
            }
            // Creates the folder on the first save; File.Create overwrites an existing file.
            Directory.CreateDirectory(Path.GetDirectoryName(_windowSettingsPath));
            using (var stream = File.Create(_windowSettingsPath))
                new XmlSerializer(typeof(WindowSettingsModel)).Serialize(stream, _windowSettings.Data);
        }
    }

    /// <summary>Shows an IpAddressVM as dotted text and takes it back from such text.</summary>
    public class IpAddressConverter : IValueConverter
    {
        /// <summary>
        /// Four address bytes give IPv4 dotted text, sixteen give IPv6 text.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            new IPAddress(((IpAddressVM)value).Bytes).ToString();

        /// <summary>
        /// Text that does not parse returns Binding.DoNothing, so the source keeps its last valid
        /// address while the user is still typing.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            IPAddress.TryParse((string)value, out IPAddress address) ? new IpAddressVM(address.GetAddressBytes()) : Binding.DoNothing;
    }
}
