/*
 * Covers jobs shared by the device pages. FactoryDataModel writes and reads identity fields by
 * name. CS_Sensor builds its value lists from a SensorConfiguration and saved unit settings, then
 * fills them from registers. The settings view models read and write the general settings, and
 * ModbusSerialSettingsModel converts to and from Rs485Setting. Each test presets registers on the
 * StandIn, builds the object under test on its CsModbus, and checks both the object's properties
 * and what reached the registers, including the order of the writes.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using FA5xx_Common;
using ModbusLib;
using Sensor_Service_Software.DeviceSpecific.ViewModel;
using Sensor_Service_Software.Model;
using Sensor_Service_Software.Sensor;
using SensorData;
using Xunit;

namespace SensorService.Tests
{
    /// <summary>The program's shared jobs: factory data (P2), values and units (P3), general settings (P4), serial settings (L9).</summary>
    public class ProgramJobTests
    {
        [Fact]
        public void FactoryDataFieldsAreWrittenInFactoryModeAndReadByName()
        {
            using var standIn = StandIn.Tcp();
            var row = new FactoryDataModel(standIn.Modbus);
            // Set fills Value and runs SetCommand with the field name as its parameter, the same
            // pair a page row supplies.
            void Set(string field, string value)
            {
                row.Value = value;
                row.SetCommand.Execute(field);
            }
            Set("SerialNumber", "12345678");
            Set("HardwareVersion", "2.7");
            Set("ProductionDate", new DateTime(2024, 1, 15, 8, 30, 0).ToString());
            Set("CustomerSerial", "4711");
            Set("PID SerialNumber", "00000042");
            row.ValueBool = true;
            row.SetCommand.Execute("PID Heating Cartridge");
            // Each of the six successful sets switches factory mode on and then off again, so the
            // low words written to that register are 1, 0 six times over.
            Assert.Equal(Enumerable.Repeat(new uint[] { 1, 0 }, 6).SelectMany(x => x),
                standIn.Sensor.Writes.Where(w => w.Address == CsModbus.MOD_ADR_FACTORY_MODE).Select(w => (uint)w.Data[1]));
            row.Value = "not a date";
            Record.Exception(() => row.SetCommand.Execute("CalibrationDate"));   // its error message box needs WPF, which the tests run without
            // A date that does not parse must still leave factory mode off.
            Assert.Equal(0u, Words.U32(standIn, CsModbus.MOD_ADR_FACTORY_MODE));

            var read = new FactoryDataModel(standIn.Modbus);
            string Get(string field)
            {
                read.GetCommand.Execute(field);
                return read.Value;
            }
            Assert.Equal("12345678", Get("SerialNumber"));
            // Written as "2.7", the hardware version reads back as "2.07".
            Assert.Equal("2.07", Get("HardwareVersion"));
            Assert.Equal(new DateTime(2024, 1, 15, 8, 30, 0).ToString(), Get("ProductionDate"));
            Assert.Equal("4711", Get("CustomerSerial"));
            Assert.Equal("00000042", Get("PID SerialNumber"));
            read.GetCommand.Execute("PID Heating Cartridge");
            Assert.True(read.ValueBool);
        }

        private static SensorValueConfiguration Value(string name, string format, params (ushort Register, string Unit)[] units) => new SensorValueConfiguration
        {
            Name = name,
            Format = format,
            RegisterUnitList = units.Select(u => new RegisterUnit { Register = u.Register, Unit = u.Unit }).ToList(),
            UnitList = units.Select(u => u.Unit).ToList()
        };

        [Fact]
        public void SensorValuesUnitsAndIdentityComeFromTheConfigurationAndTheSensor()
        {
            using var standIn = StandIn.Tcp();
            standIn.Sensor.Preset(1002, Words.Of(70.25f));
            // 93784 seconds is 86400 + 7200 + 180 + 4, that is 1 day, 2 hours, 3 minutes and 4
            // seconds, which matches the "d.hh:mm:ss" text checked below.
            standIn.Sensor.Preset(14, Words.Of(93784u));
            // Value, minimum and maximum are three consecutive floats from 1100. Under F1 they
            // show as "21.5", "18.0" and "30.1".
            standIn.Sensor.Preset(1100, new[] { 21.5f, 18f, 30.125f }.SelectMany(Words.Of).ToArray());
            // Register 5000 holds unit index 1, which GetDisplayUnits turns into °F.
            standIn.Sensor.Preset(5000, Words.Of(1u));
            standIn.Sensor.Preset(CsModbus.MOD_ADR_SERIAL_NUMBER, Words.Of(815u));
            standIn.Sensor.Preset(CsModbus.MOD_ADR_CODE_SIGNATURE_APP, Words.Of(SensorType.GetCodeSignature(eType.FA)));
            var temperature = Value("Temperature", "F2", (1000, "°C"), (1002, "°F"));
            temperature.DisplayUnitIndexRegister = 5000;
            var configuration = new SensorConfiguration
            {
                DisplayValues = { temperature },
                ActualValues = { Value("Runtime", "d.hh:mm:ss", (14, "")), Value("Temperature", "F2", (1000, "°C"), (1002, "°F")) },
                ExtendedValues = { Value("Temperature", "F1", (1100, "°C")) },
                RawValues = { Value("CntM", "D", (61008, "")) }
            };
            var saved = new ValueUnitSetting
            {
                DisplayValuesSettings = { new ValueSetting { Name = "Temperature", UnitIndex = 1 } },
                ActualValuesSettings = { new ValueSetting { Name = "Temperature", UnitIndex = 1 } }
            };

            var sensor = new CS_Sensor(standIn.Modbus, configuration, saved);
            sensor.UpdateDisplayValues();
            sensor.UpdateActualValues();
            sensor.UpdateExtendedValues();
            Assert.Equal("70.25", sensor.DisplayValues[0].Value);
            Assert.Equal(new[] { "1d 02h 03m 04s", "70.25" }, sensor.ActualValues.Select(v => v.Value));
            Assert.Equal(("21.5", "18.0", "30.1"), (sensor.ExtendedValues[0].Value, sensor.ExtendedValues[0].Min, sensor.ExtendedValues[0].Max));

            sensor.GetDisplayUnits();
            Assert.Equal("°F", sensor.DisplayValues[0].DisplayUnit);
            sensor.DisplayValues[0].DisplayUnit = "K";
            sensor.SetDisplayUnits();
            // The value written is the position of the unit's name in SSUnits.units, not its
            // position in the value's own unit list.
            Assert.Equal((uint)Array.IndexOf(SSUnits.units, "K"), Words.U32(standIn, 5000));

            Dictionary<string, object> identity = sensor.GetFactoryData();
            Assert.Equal("00000815", identity["SerialNumber"]);
            ValueUnitSetting remembered = sensor.GetValueUnitSettings();
            Assert.Equal(SensorType.GetCodeSignature(eType.FA), remembered.Signature);
            Assert.Equal(1, remembered.DisplayValuesSettings.Single().UnitIndex);
            // Runtime has a single unit and stays at 0, while Temperature takes 1 from the saved
            // setting.
            Assert.Equal(new[] { 0, 1 }, remembered.ActualValuesSettings.Select(s => s.UnitIndex));
        }

        [Fact]
        public void ValuesAreFilteredByTheSensorsOptionsAndANegativeUnitIndexTakesTheFirstUnit()
        {
            using var standIn = StandIn.Tcp();
            // Only AnalogActive and Ethernet are enabled, so values that need MBus or Profinet are
            // left out, and values with None always stay.
            standIn.Sensor.Preset(CsModbus.MOD_ADR_OPTION, Words.Of((uint)(OptionSelection.AnalogActive | OptionSelection.Ethernet)));
            SensorValueConfiguration Optional(string name, OptionSelection option)
            {
                var value = Value(name, "F1", (1000, "°C"), (1002, "°F"));
                value.Option = option;
                return value;
            }
            var configuration = new SensorConfiguration
            {
                DisplayValues = { Optional("Always", OptionSelection.None), Optional("Ethernet", OptionSelection.Ethernet), Optional("MBus", OptionSelection.MBus) },
                ActualValues = { Optional("Analog", OptionSelection.AnalogActive), Optional("Profinet", OptionSelection.Profinet) }
            };
            var saved = new ValueUnitSetting { DisplayValuesSettings = { new ValueSetting { Name = "Ethernet", UnitIndex = -1 } } };

            var sensor = new CS_Sensor(standIn.Modbus, configuration, saved);
            Assert.Equal(new[] { "Always", "Ethernet" }, sensor.DisplayValues.Select(v => v.Name));
            Assert.Equal(new[] { "Analog" }, sensor.ActualValues.Select(v => v.Name));
            // The saved index −1 falls back to the first unit.
            Assert.Equal("°C", sensor.DisplayValues[1].SelectedRegisterUnit.Unit);
            sensor.SetDisplayUnits();
            // No DisplayUnitIndexRegister is configured here, and nothing is written.
            Assert.Empty(standIn.Sensor.Writes);
        }

        [Fact]
        public void GeneralSettingsLocationAndNextCalibrationDateAreReadAndWritten()
        {
            using var standIn = StandIn.Tcp();
            standIn.Modbus.SetLocation("Hall 3");
            var general = new FoSettingsVM(standIn.Modbus).GeneralSettingsData;
            Assert.Equal("Hall 3", general.Location);

            general.Location = "Compressor 2";
            general.NextCalDate = new DateTime(2027, 3, 1);
            general.SetGeneralSettingsCommand.Execute(null);
            // A different view model reads back what FoSettingsVM wrote, so both use the same
            // location and next calibration date registers.
            var read = new FaSettingsVM(standIn.Modbus).GeneralSettingsData;
            Assert.Equal(("Compressor 2", new DateTime(2027, 3, 1)), (read.Location, read.NextCalDate));
        }

        [Fact]
        public void NextCalibrationDateDefaultsToTwoYearsAfterTheCalibrationDate()
        {
            using var standIn = StandIn.Tcp();
            standIn.Modbus.setCalDate(new DateTime(2024, 2, 29, 10, 0, 0));
            var general = new KmSettingsVM(standIn.Modbus, SensorType.GetCodeSignature(eType.KM)).GeneralSettingsData;
            general.NextCalDateDefaultCommand.Execute(null);
            // Two years after a leap day lands on the last day of February, with the time of day
            // kept.
            Assert.Equal(new DateTime(2026, 2, 28, 10, 0, 0), general.NextCalDate);
        }

        [Fact]
        public void SerialSettingsTakeAndGiveTheSensorsRs485Setting()
        {
            var settings = new ModbusSerialSettingsModel();
            settings.Set(new Rs485Setting());
            // A default Rs485Setting maps to id 1, 19200 baud, even parity, one stop bit and the
            // high-word-first order.
            Assert.Equal((1, 19200, Parity.Even, StopBits.One, eMbWordOrder.HiByte_LoByte_HiWord_HiByte_LoByte_LoWord),
                (settings.Id, settings.SerialPortSettings.Baudrate, settings.SerialPortSettings.Parity, settings.SerialPortSettings.Stopbits, settings.WordOrder));

            settings.Set(new Rs485Setting { ID = 7, Baud = 7, Par = 2, Stop = 1, WordOrder = 0xCDAB, Enable = false });
            Rs485Setting back = settings.Get();
            // Raw codes such as Baud 7 and WordOrder 0xCDAB come back unchanged from Get.
            Assert.Equal((7, 7, 2, 1, 0xCDAB, false), (back.ID, back.Baud, back.Par, back.Stop, back.WordOrder, back.Enable));

            settings.Set(new Rs485Setting { WordOrder = 0x1234 });
            // A word-order code it does not know falls back to CsNetWordOrder.
            Assert.Equal(eMbWordOrder.CsNetWordOrder, settings.WordOrder);
        }
    }
}
