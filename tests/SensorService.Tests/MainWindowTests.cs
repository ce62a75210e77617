/*
 * Drives the main window view model end to end against a SensorStandIn reached over real TCP or a
 * serial port. Connecting identifies the sensor family from its code signature, and polling fills
 * the display values. Display units, settings and firmware updates are then sent back to the
 * sensor. Settings are saved to a temporary file, so a second view model built in the same test
 * loads them as a restart would.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Network.ViewModel;
using Sensor_Service_Software.ViewModel;
using SensorData;
using Xunit;

namespace SensorService.Tests
{
    public class MainWindowTests : IDisposable
    {
        private readonly SensorStandIn.SensorStandIn _sensor = new SensorStandIn.SensorStandIn();
        /// <summary>
        /// One settings file per test instance; Dispose removes its folder.
        /// </summary>
        private readonly string _settingsPath = Path.Combine(Directory.CreateTempSubdirectory("settings").FullName, "Settings.xml");

        public void Dispose()
        {
            _sensor.Dispose();
            Directory.Delete(Path.GetDirectoryName(_settingsPath), true);
        }

        /// <summary>The main view model as the program starts it, with the Branding file that ships.</summary>
        private MainWindowVM Start() => new MainWindowVM(Path.Combine(AppContext.BaseDirectory, "Branding.json"), _settingsPath);

        private MainWindowVM ConnectOverTcp(eType family)
        {
            // The code signature is preset at 60016 with the zero word first, so connecting
            // identifies the requested family.
            _sensor.Preset(60016, 0, (ushort)SensorType.GetCodeSignature(family));
            var vm = Start();
            vm.Settings.IsModbusTcpChecked = true;
            vm.Settings.IpAddress = new IpAddressVM(new byte[] { 127, 0, 0, 1 });
            // StartTcp returns the port it listens on, so no fixed port is needed.
            vm.Settings.Port = (ushort)_sensor.StartTcp();
            vm.ConnectCommand.Execute(null);
            return vm;
        }

        [Fact]
        public void ConnectsOverTcpIdentifiesTheSensorPollsItsValuesAndRemembersItsUnits()
        {
            _sensor.Preset(1000, 0x41AC, 0);   // 21.5 °C
            _sensor.Preset(1002, 0x42E2, 0x6666);   // 113.2 °F
            _sensor.Preset(1300, 0, 1);   // display unit °F
            _sensor.Preset(1400, 0x41AC, 0, 0x4190, 0, 0x41CA, 0);   // 21.5, min 18, max 25.25
            var vm = ConnectOverTcp(eType.FA);

            Assert.True(vm.Model.IsConnected);
            Assert.Equal(eType.FA, vm.SensorFamily);
            Assert.Equal("Sensor Service Software - FA", vm.Model.Title);
            Assert.Equal("1281", vm.FactoryData.First(x => x.Caption == "CodeSignature").Value);
            // Poll reads the preset registers into the display and extended values.
            vm.Poll();
            Assert.Equal("21.50", vm.DisplayValues.First(x => x.Name == "Temperature").Value);
            var extended = Assert.Single(vm.ExtendedValues);
            Assert.Equal(("21.50", "18.00", "25.25"), (extended.Value, extended.Min, extended.Max));

            var temperature = vm.DisplayValues.First(x => x.Name == "Temperature");
            // °F comes from the display-unit value preset at 1300.
            Assert.Equal("°F", temperature.DisplayUnit);
            temperature.DisplayUnit = "°C";
            vm.SetDisplayUnitsCommand.Execute(null);
            // Choosing °C and setting the display units writes 0 to both display-unit registers.
            Assert.Equal(new ushort[] { 0, 0 }, _sensor.Read(1300, 2));
            // Selecting the second register unit before saving makes the restarted view model show
            // 113.20 from 1002 instead of 21.50 from 1000.
            temperature.SelectedRegisterUnit = temperature.RegisterUnitList[1];
            vm.DisconnectCommand.Execute(null);
            vm.SaveSettings();
            Assert.False(vm.Model.IsConnected);
            // Disconnecting clears the connected flag and also releases the Modbus connection.
            Assert.Null(vm.Modbus);

            var restarted = ConnectOverTcp(eType.FA);
            restarted.Poll();
            Assert.Equal("113.20", restarted.DisplayValues.First(x => x.Name == "Temperature").Value);
            restarted.DisconnectCommand.Execute(null);
        }

        [Fact]
        public void ConnectsOverRtuToAnOcSensorWithItsPidRows()
        {
            _sensor.Preset(60016, 0, (ushort)SensorType.GetCodeSignature(eType.OC));
            _sensor.Preset(30000, 0, 4711);
            _sensor.Preset(1030, 0x3F80, 0);
            var vm = Start();
            vm.Settings.IsModbusRtuChecked = true;
            vm.Settings.SerialPortSettings.PortName = _sensor.StartRtu();
            vm.ConnectCommand.Execute(null);

            Assert.Equal(eType.OC, vm.SensorFamily);
            // The PID serial number 4711 is shown zero-padded to eight digits.
            Assert.Equal("00004711", vm.FactoryData.First(x => x.Caption == "PID SerialNumber").Value);
            Assert.Contains(vm.FactoryData, x => x.Caption == "PID Heating Cartridge" && x.IsBool);
            vm.Poll();
            Assert.Equal("1.000", vm.DisplayValues.First(x => x.Name == "Volume pollution").Value);
            vm.DisconnectCommand.Execute(null);
            Assert.Equal(eConnectionStatus.Disconnected, vm.Model.ConnectionState);
        }

        [Fact]
        public async Task UpdatesTheFirmwareOfTheConnectedSensor()
        {
            // FirmwareTests only supplies the flash file; disposing it removes its folder.
            using var files = new FirmwareTests();
            var vm = ConnectOverTcp(eType.FA);
            vm.Settings.SelectedUpdateFileName = files.FlashFile("FA_App.bin", 600, 0x100, SensorType.GetCodeSignature(eType.FA));

            Assert.True(vm.UpdateFirmwareCommand.CanExecute(null));
            await vm.UpdateFirmware();

            Assert.Equal("Firmware update done", vm.FirmwareState);
            // The 600-byte file is expected to take three external-flash writes, as in the
            // Ethernet upload test.
            Assert.Equal(3, _sensor.Writes.Count(w => w.Address == ModbusLib.CsModbus.MOD_ADR_EXT_FLASH));
            // The view model is left disconnected after the update.
            Assert.False(vm.Model.IsConnected);
        }
    }
}
