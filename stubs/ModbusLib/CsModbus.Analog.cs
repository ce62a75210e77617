/*
 * Replacement for the ModbusLib library (not served here): the analog (4-20 mA) output members
 * that the program's analog output calibration calls. No part names their registers, so each has
 * one named constant here (two channels side by side where a member takes a channel). Old scheme:
 * the measured low and high currents of a channel and a calibration state command. New scheme: a
 * channel's calibration record, the current to set for calibrating or testing, and a quit command.
 */
using SensorData;

namespace ModbusLib
{
    public partial class CsModbus
    {
        public const ushort MOD_ADR_ANALOG_CAL_VERSION = 60200;    // U32: 0 old scheme, 1 new scheme
        public const ushort MOD_ADR_ANALOG_CAL_STATE = 60202;      // U32: AnalogCalState (old scheme)
        public const ushort MOD_ADR_ANALOG_CAL_LOW = 60204;        // float per channel (old scheme)
        public const ushort MOD_ADR_ANALOG_CAL_HIGH = 60208;       // float per channel (old scheme)
        public const ushort MOD_ADR_ANALOG_TEST = 60212;           // float: test current (old scheme)
        public const ushort MOD_ADR_ANALOG_CAL_VAL = 60220;        // 4 floats per channel (new scheme)
        public const ushort MOD_ADR_ANALOG_CAL_CURRENT = 60240;    // float per channel (new scheme)
        public const ushort MOD_ADR_ANALOG_TEST_CURRENT = 60244;   // float per channel (new scheme)
        public const ushort MOD_ADR_ANALOG_QUIT = 60248;           // U32 per channel: 1 quits calibration (new scheme)
        public const ushort MOD_ADR_ANALOG_SETTINGS = 60260;       // per channel: index, error index (U32), scale low, high (float)

        private static ushort ChannelAddress(ushort address, eAnalogChannel channel, int size) => (ushort)(address + (int)channel * size);

        public bool IsAnalogCalibrationNew() => getU32(MOD_ADR_ANALOG_CAL_VERSION) != 0;

        #region old scheme
        public void AnalogCalSet(AnalogCalState state) => setU32(MOD_ADR_ANALOG_CAL_STATE, (uint)state);

        public float AnalogCalValLowGet(eAnalogChannel channel) => getFloat(ChannelAddress(MOD_ADR_ANALOG_CAL_LOW, channel, 2));

        public void AnalogCalValLowSet(eAnalogChannel channel, float current) => setFloat(ChannelAddress(MOD_ADR_ANALOG_CAL_LOW, channel, 2), current);

        public float AnalogCalValHighGet(eAnalogChannel channel) => getFloat(ChannelAddress(MOD_ADR_ANALOG_CAL_HIGH, channel, 2));

        public void AnalogCalValHighSet(eAnalogChannel channel, float current) => setFloat(ChannelAddress(MOD_ADR_ANALOG_CAL_HIGH, channel, 2), current);

        public void AnalogTest(float current) => setFloat(MOD_ADR_ANALOG_TEST, current);
        #endregion

        #region new scheme
        public Analog4_20Calibration GetAnalogCalVal(eAnalogChannel channel)
        {
            var reader = new ModbusStreamReader(Interface.ReadHoldingRegisters(ChannelAddress(MOD_ADR_ANALOG_CAL_VAL, channel, 8), 8), WordOrder);
            return new Analog4_20Calibration(reader.ReadFloat(), reader.ReadFloat(), reader.ReadFloat(), reader.ReadFloat());
        }

        public void SetAnalogCalVal(eAnalogChannel channel, Analog4_20Calibration calibration)
        {
            var writer = new ModbusStreamWriter(WordOrder);
            writer.Write(calibration.CurrentLow);
            writer.Write(calibration.CurrentLowIs);
            writer.Write(calibration.CurrentHigh);
            writer.Write(calibration.CurrentHighIs);
            Interface.WriteMultipleRegisters(ChannelAddress(MOD_ADR_ANALOG_CAL_VAL, channel, 8), writer.GetBuffer());
        }

        public void SetAnalogCalCurrent(eAnalogChannel channel, float current) => setFloat(ChannelAddress(MOD_ADR_ANALOG_CAL_CURRENT, channel, 2), current);

        public void SetAnalogTestCurrent(eAnalogChannel channel, float current) => setFloat(ChannelAddress(MOD_ADR_ANALOG_TEST_CURRENT, channel, 2), current);

        public void QuitAnalog(eAnalogChannel channel) => setU32(ChannelAddress(MOD_ADR_ANALOG_QUIT, channel, 2), 1);
        #endregion

        #region 4-20 mA scaling
        public AnaSetDat getAnaSettings(eAnalogChannel channel)
        {
            var reader = new ModbusStreamReader(Interface.ReadHoldingRegisters(ChannelAddress(MOD_ADR_ANALOG_SETTINGS, channel, 8), 8), WordOrder);
            return new AnaSetDat { Index = (int)reader.ReadU32(), ErrorIndex = (int)reader.ReadU32(), ScaleLow = reader.ReadFloat(), ScaleHigh = reader.ReadFloat() };
        }

        public void setAnaSettings(eAnalogChannel channel, AnaSetDat settings)
        {
            var writer = new ModbusStreamWriter(WordOrder);
            writer.Write((uint)settings.Index);
            writer.Write((uint)settings.ErrorIndex);
            writer.Write(settings.ScaleLow);
            writer.Write(settings.ScaleHigh);
            Interface.WriteMultipleRegisters(ChannelAddress(MOD_ADR_ANALOG_SETTINGS, channel, 8), writer.GetBuffer());
        }
        #endregion
    }
}
