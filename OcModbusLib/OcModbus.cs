/*
 * Wraps a ModbusLib.CsModbus connection to one PID sensor device and exposes typed reads and
 * writes of its holding registers: identity data, calibration slots, diagnostic readings,
 * heating-cartridge and lamp settings. Single values go through CsModbus helpers such as getU32
 * and setFloat. Records with several fields are read as one register block and decoded in field
 * order by a ModbusStreamReader. To write them, a ModbusStreamWriter encodes the fields and sends
 * them in one WriteMultipleRegisters call. Reader and writer both use the CsModbus WordOrder, so
 * each get method's field order must match its set counterpart. Calibration-slot methods reject
 * indexes of 15 or more before touching the bus.
 */
using OcModbusLib.Data;
using SensorData;
using System;
using System.IO.Ports;

namespace OcModbusLib
{
    public class OcModbus : IDisposable
    {

        #region  Modbus Address ranges
        /// <summary>
        /// Device register addresses; within most groups consecutive 32-bit items are spaced two
        /// registers apart.
        /// </summary>
        const UInt16 MOD_ADR_PID_ACTUAL_DATA = 1026;
        /// <summary>
        /// This is the third float of the six-register block at MOD_ADR_PID_ACTUAL_DATA (1026 + 2 ×
        /// 2 = 1030), so GetVolumePollution and GetPidActualData().VolumePollution read the same
        /// register.
        /// </summary>
        const UInt16 MOD_ADR_PID_VOLUME_POLLUTION = 1030;

        const ushort MOD_ADR_SERIAL_NUMBER = 30000;
        const ushort MOD_ADR_SW_VERSION = 30002;
        const ushort MOD_ADR_HW_VERSION = 30004;
        const ushort MOD_ADR_PROD_CODE = 30006;
        const ushort MOD_ADR_PROD_DATE = 30008;
        const ushort MOD_ADR_CAL_DATE = 30010;
        const ushort MOD_ADR_PART_NUMBER = 30012;
        /// <summary>
        /// Bit 0 of this word is the heating-cartridge flag read and written by
        /// GetHeatingCartridgeMounted and SetHeatingCartridgeMounted.
        /// </summary>
        const ushort MOD_ADR_HW_OPTION = 60100;

        /// <summary>
        /// Number of calibration slots, so valid indexes are 0 to 14. The same constant also sets
        /// how many raw/reference point pairs the calibration-item get and set methods transfer, so
        /// changing it alters that block layout too.
        /// </summary>
        const UInt16 MAX_CALIB_ITEMS = 15;
        const ushort MOD_ADR_CALIB_DESCR = 31000;
        const ushort MOD_ADR_CALIB_PARAM = 30500;
        const ushort MOD_ADR_FORCED_PRESSURE = 30600;
        const ushort MOD_ADR_CALIB_ITEM = 32000;
        const ushort MOD_ADR_CLEAR_CALIB = 33000;
        const ushort MOD_ADR_COPY_CALIB = 33002;
        const ushort MOD_ADR_LOCK_CALIB = 33004;
        const ushort MOD_ADR_UNLOCK_CALIB = 33006;
        const ushort MOD_ADR_CALIB_ADJUST = 33500;

        const ushort MOD_ADR_PID_DIAGNOSTIC_DATA = 20000;
        const ushort MOD_ADR_PID_ILLUMINATION_RAW = 20110;
        const ushort MOD_ADR_PID_VOLTAGE = 20008;
        const ushort MOD_ADR_PID_VOLTAGE_FILTERED = 20036;
        const ushort MOD_ADR_LOCAL_TIME = 3002;

        public const ushort MOD_ADR_TC_CONNETCED = 2400;
        public const ushort MOD_ADR_TC_OPERATION_MODE = 2402;
        public const ushort MOD_ADR_TC_NOMINAL_TEMP = 2404;

        public const UInt16 MOD_ADR_FA_SERIAL_NO = 4000;
        public const UInt16 MOD_ADR_FA_SW_VER = 4002;
        public const UInt16 MOD_ADR_FA_HW_VER = 4004;
        public const UInt16 MOD_ADR_FA_PROD_DATE = 4006;
        public const UInt16 MOD_ADR_FA_CALIB_DATE = 4008;
        public const UInt16 MOD_ADR_FA_PART_NO = 4010;
        public const UInt16 MOD_ADR_FA_CODE_SIG = 4012;
        public const UInt16 MOD_ADR_FA_ATEX_NO = 4014;

        /// <summary>
        /// Unlike the constants above, these lamp addresses are public instance fields, so a caller
        /// can change them per instance before calling the lamp setters.
        /// </summary>
        public UInt16 MOD_ADR_LAMP_INTENSITY_LOW = 2500;
        public UInt16 MOD_ADR_LAMP_INTENSITY_TO_LOW = 2502;
        public UInt16 MOD_ADR_LAMP_OIL_VAPOR_RES_HIGH = 2504;
        public UInt16 MOD_ADR_LAMP_PROCESS_PRESS_TO_LOW = 2506;
        #endregion

        /// <summary>
        /// _modbus supplies the transport, the word order and the value conversions used
        /// throughout; _serialPort is assigned only by the COM-port constructor.
        /// </summary>
        private ModbusLib.CsModbus _modbus;
        private SerialPort _serialPort;

        /// <summary>
        /// Uses a CsModbus built by the caller; Dispose will dispose that object as well.
        /// </summary>
        public OcModbus(ModbusLib.CsModbus modbus)
        {
            _modbus = modbus;
        }


        /// <summary>
        /// Builds CsModbus on the given port with slave id 1 by default and a high-word-first order
        /// for 32-bit values.
        /// </summary>
        public OcModbus( SerialPort serialPort, byte id = 0x01)
        {
            _modbus = new ModbusLib.CsModbus(serialPort, id, eMbWordOrder.HiByte_LoByte_HiWord_HiByte_LoByte_LoWord);
        }

        public OcModbus(string comPort, byte id = 0x01)
        {
            // Configures 19200 baud, even parity and 8 data bits; stop bits keep the SerialPort
            // default of one.
            _serialPort = new SerialPort(comPort, 19200, Parity.Even, 8);
            _modbus = new ModbusLib.CsModbus(_serialPort, id, eMbWordOrder.HiByte_LoByte_HiWord_HiByte_LoByte_LoWord);
        }

        public void Connect()
        {
            // InitModbusMaster runs on the same interface only after Connect has succeeded; if
            // Connect throws, initialization is skipped.
            _modbus.Interface.Connect();
            _modbus.Interface.InitModbusMaster(1000, 1000, 2);
        }

        /// <summary>
        /// Probes the link by reading the serial number. The catch rethrows, so the method either
        /// returns true or lets the read's exception reach the caller; it never returns false.
        /// </summary>
        public bool TestConnection()
        {
            bool result = false;
            try
            {
                getPidSerial(); // test connection by attempting to read SERIALNO
                result = true;
            }
            catch (Exception)
            {
                throw;
            }

            return result;
        }

        #region Support
        /// <summary>
        /// Pass-throughs to CsModbus for addresses without a dedicated method; factory mode is
        /// switched inside CsModbus and no state for it is kept here.
        /// </summary>
        public float getFloat(ushort address)
        {
            return _modbus.getFloat(address);
        }
        public void setFloat(ushort address, float value)
        {
            _modbus.setFloat(address, value);
        }
        public void setFactoryMode()
        {
            _modbus.setFactoryMode();
        }

        public void quitFactoryMode()
        {
            _modbus.quitFactoryMode();
        }
        #endregion


        #region PID related

        /// <summary>
        /// The string setters parse decimal text with Convert.ToUInt32: non-numeric text throws
        /// FormatException and negative or too-large values throw OverflowException before anything
        /// is written, while a null string becomes 0.
        /// </summary>
        public void setPidProductionCode(string value)
        {
            _modbus.setU32(MOD_ADR_PROD_CODE, Convert.ToUInt32(value));
        }

        public void setPidSerial(string value)
        {
            _modbus.setU32(MOD_ADR_SERIAL_NUMBER, Convert.ToUInt32(value));
        }

        public void setPidPartNum(string value)
        {
            _modbus.setU32(MOD_ADR_PART_NUMBER, Convert.ToUInt32(value));
        }

        public void setPidHwVersion(string value)
        {
            // The unchecked cast keeps only the low 32 bits of VersionStringToUlong's result;
            // getPidHwVersion reads the same two registers back and formats them with
            // ToVersionString.
            _modbus.setU32(MOD_ADR_HW_VERSION, (UInt32)_modbus.VersionStringToUlong(value));
        }

        public void setPidProductionDate(DateTime value)
        {
            // Dates are stored as the 32-bit value from CsModbus.ToUnixtime; getPidProductionDate
            // and getPidCalDate convert back with ToCSharpTime.
            _modbus.setU32(MOD_ADR_PROD_DATE, (UInt32)ModbusLib.CsModbus.ToUnixtime(value));
        }
        public void setPidCalibrationDate(DateTime value)
        {
            _modbus.setU32(MOD_ADR_CAL_DATE, (UInt32)ModbusLib.CsModbus.ToUnixtime(value));
        }

        public string getPidProductionCode()
        {
            UInt32 val = _modbus.getU32(MOD_ADR_PROD_CODE);
            // D8 zero-pads to at least eight digits, e.g. 1234 becomes "00001234"; values above
            // 99999999 print with all their digits.
            return val.ToString("D8");
        }

        public string getPidSerial()
        {
            UInt32 val = _modbus.getU32(MOD_ADR_SERIAL_NUMBER);
            return val.ToString("D8");
        }

        public string getPidPartNum()
        {
            UInt32 val = _modbus.getU32(MOD_ADR_PART_NUMBER);
            return val.ToString("D8");
        }

        public string getPidSwVersion()
        {
            // Reads the two registers raw and lets ToVersionString turn them into text instead of
            // going through getU32.
            ushort[] val = _modbus.Interface.ReadHoldingRegisters(MOD_ADR_SW_VERSION, 2);
            return _modbus.ToVersionString(val);
        }

        public string getPidHwVersion()
        {
            ushort[] val = _modbus.Interface.ReadHoldingRegisters(MOD_ADR_HW_VERSION, 2);
            return _modbus.ToVersionString(val);
        }

        public DateTime getPidProductionDate()
        {
            UInt32 val = _modbus.getU32(MOD_ADR_PROD_DATE);
            return ModbusLib.CsModbus.ToCSharpTime(val);
        }

        public DateTime getPidCalDate()
        {
            UInt32 val = _modbus.getU32(MOD_ADR_CAL_DATE);
            return ModbusLib.CsModbus.ToCSharpTime(val);
        }


        /// <summary>
        /// Reads one slot's descriptor as an 18-register block starting at MOD_ADR_CALIB_DESCR +
        /// index (index 3 starts at 31003) and decodes date, name, lock flag and type in that
        /// order.
        /// </summary>
        public PidCalibrationDescription getPidCalibrationDescription(UInt16 index)
        {
            if (index >= MAX_CALIB_ITEMS)
            {
                throw new IndexOutOfRangeException("The index (" + index + ") excceds the maximum value (" + MAX_CALIB_ITEMS + ")");
            }

            var chunk = _modbus.Interface.ReadHoldingRegisters((UInt16)(MOD_ADR_CALIB_DESCR + index), 18);
            ModbusLib.ModbusStreamReader reader = new ModbusLib.ModbusStreamReader(chunk, _modbus.WordOrder);

            PidCalibrationDescription pid_cal_desc = new PidCalibrationDescription();
            pid_cal_desc.Index = index;
            pid_cal_desc.Date = reader.ReadDateTime();
            pid_cal_desc.Name = reader.ReadString(12);
            // Any nonzero lock word counts as locked.
            pid_cal_desc.FactoryLock = reader.ReadU32() != 0;
            pid_cal_desc.CalibrationType = reader.ReadU32();


            // An empty name is reported as "unused", so a descriptor read and written back
            // unchanged stores "unused" as its name.
            if (pid_cal_desc.Name == "")
                pid_cal_desc.Name = "unused";

            return pid_cal_desc;
        }

        public void setPidCalibrationDescription(PidCalibrationDescription item, UInt16 index)
        {
            if (index >= MAX_CALIB_ITEMS)
            {
                throw new IndexOutOfRangeException("The index (" + index + ") excceds the maximum value (" + MAX_CALIB_ITEMS + ")");
            }

            // Encodes the fields in the order getPidCalibrationDescription decodes them; the
            // conditional has type UInt32, so the lock flag goes out as a 32-bit 1 or 0.
            ModbusLib.ModbusStreamWriter writer = new ModbusLib.ModbusStreamWriter(_modbus.WordOrder);
            writer.Write(item.Date);
            writer.Write(item.Name, 12);
            writer.Write(item.FactoryLock == true ? 1 : (UInt32)0);
            writer.Write(item.CalibrationType);

            _modbus.Interface.WriteMultipleRegisters((UInt16)(MOD_ADR_CALIB_DESCR + index), writer.GetBuffer());
        }

        public PidCalibrationParameter getPidCalibrationParameter()
        {
            // The parameter record sits at one fixed address, so unlike the slot methods there is
            // no index to check.
            var chunk = _modbus.Interface.ReadHoldingRegisters(MOD_ADR_CALIB_PARAM, 18);
            ModbusLib.ModbusStreamReader reader = new ModbusLib.ModbusStreamReader(chunk, _modbus.WordOrder);

            PidCalibrationParameter pidCalibrationParameter = new PidCalibrationParameter();
            pidCalibrationParameter.PidIdentifier = reader.ReadString(12);
            pidCalibrationParameter.SelectedGas = reader.ReadU32();
            pidCalibrationParameter.PidZero_mV = reader.ReadFloat();
            pidCalibrationParameter.PidTk_mV = reader.ReadFloat();

            return pidCalibrationParameter;
        }

        /// <summary>
        /// Mirrors getPidCalibrationParameter: same field order and string length 12, sent in one
        /// WriteMultipleRegisters call.
        /// </summary>
        public void setPidCalibrationParameter(PidCalibrationParameter item)
        {
            ModbusLib.ModbusStreamWriter writer = new ModbusLib.ModbusStreamWriter(_modbus.WordOrder);
            writer.Write(item.PidIdentifier, 12);
            writer.Write(item.SelectedGas);
            writer.Write(item.PidZero_mV);
            writer.Write(item.PidTk_mV);

            _modbus.Interface.WriteMultipleRegisters(MOD_ADR_CALIB_PARAM, writer.GetBuffer());
        }

        public PidCalibrationItem getPidCalibrationItem(UInt16 index)
        {
            if (index >= MAX_CALIB_ITEMS)
            {
                throw new IndexOutOfRangeException("The index (" + index + ") exceeds the maximum value (" + MAX_CALIB_ITEMS + ")");
            }

            // The 90 registers are exactly the point count (2), 15 raw/reference float pairs (60),
            // four condition floats (8) and ten parameters (20). The start is MOD_ADR_CALIB_ITEM
            // plus the index, e.g. index 2 starts at 32002.
            var chunk = _modbus.Interface.ReadHoldingRegisters((UInt16)(MOD_ADR_CALIB_ITEM + index), 18 * 5);
            ModbusLib.ModbusStreamReader reader = new ModbusLib.ModbusStreamReader(chunk, _modbus.WordOrder);

            PidCalibrationItem pidCalibrationItem = new PidCalibrationItem();
            pidCalibrationItem.PointNumber = reader.ReadU32();

            // All 15 point slots are read whatever PointNumber says; the count is only stored
            // alongside them.
            for (int i = 0; i < MAX_CALIB_ITEMS; i++)
            {
                pidCalibrationItem.Points[i].Raw = reader.ReadFloat();
                pidCalibrationItem.Points[i].Reference = reader.ReadFloat();
            }

            pidCalibrationItem.CalibrationCondition.Tref = reader.ReadFloat();
            pidCalibrationItem.CalibrationCondition.PressureReference = reader.ReadFloat();
            pidCalibrationItem.CalibrationCondition.PressureProcess = reader.ReadFloat();
            pidCalibrationItem.CalibrationCondition.LampIntenisityRef = reader.ReadFloat();

            for (int i = 0; i < 10; i++)
            {
                pidCalibrationItem.Parameters[i] = reader.ReadFloat();
            }

            return pidCalibrationItem;
        }

        public void setPidCalibrationItem(PidCalibrationItem item, ushort index)
        {
            if (index >= MAX_CALIB_ITEMS)
            {
                throw new IndexOutOfRangeException("The index (" + index + ") exceeds the maximum value (" + MAX_CALIB_ITEMS + ")");
            }

            // Writes exactly the layout getPidCalibrationItem reads, so both loops and the field
            // order must change together.
            var chunk = new ModbusLib.ModbusStreamWriter(_modbus.WordOrder);
            chunk.Write(item.PointNumber);
            for (int i = 0; i < MAX_CALIB_ITEMS; i++)
            {
                chunk.Write(item.Points[i].Raw);
                chunk.Write(item.Points[i].Reference);
            }

            chunk.Write(item.CalibrationCondition.Tref);
            chunk.Write(item.CalibrationCondition.PressureReference);
            chunk.Write(item.CalibrationCondition.PressureProcess);
            chunk.Write(item.CalibrationCondition.LampIntenisityRef);

            for (int i = 0; i < 10; i++)
            {
                chunk.Write(item.Parameters[i]);
            }

            _modbus.Interface.WriteMultipleRegisters((UInt16)(MOD_ADR_CALIB_ITEM + index), chunk.GetBuffer());
        }

        /// <summary>
        /// Clear, lock and unlock are commands: each writes one 32-bit word holding the slot index,
        /// e.g. 4 for slot 4, to its own command register instead of editing the slot's data.
        /// </summary>
        public void clearPidCalibrationItem(UInt16 index)
        {
            if (index >= MAX_CALIB_ITEMS)
            {
                throw new IndexOutOfRangeException("The index (" + index + ") exceeds the maximum value (" + MAX_CALIB_ITEMS + ")");
            }

            ModbusLib.ModbusStreamWriter writer = new ModbusLib.ModbusStreamWriter(_modbus.WordOrder);
            writer.Write((UInt32)index);

            _modbus.Interface.WriteMultipleRegisters(MOD_ADR_CLEAR_CALIB, writer.GetBuffer());
        }

        public void copyPidCalibrationItem(UInt16 from_index, UInt16 to_index)
        {
            if (from_index >= MAX_CALIB_ITEMS)
            {
                throw new IndexOutOfRangeException("The from_index (" + from_index + ") exceeds the maximum value (" + MAX_CALIB_ITEMS + ")");
            }

            if (to_index >= MAX_CALIB_ITEMS)
            {
                throw new IndexOutOfRangeException("The to_index (" + to_index + ") exceeds the maximum value (" + MAX_CALIB_ITEMS + ")");
            }

            ModbusLib.ModbusStreamWriter writer = new ModbusLib.ModbusStreamWriter(_modbus.WordOrder);
            // Packs the source into the low 16 bits and the target into the high 16 bits: copying
            // slot 2 to slot 5 sends 2 | (5 << 16) = 0x00050002. Both indexes are below 15, so the
            // shift cannot overflow.
            writer.Write((UInt32)(from_index | (to_index << 16)));

            _modbus.Interface.WriteMultipleRegisters(MOD_ADR_COPY_CALIB, writer.GetBuffer());
        }

        public void lockPidCalibrationItem(UInt16 index)
        {
            if (index >= MAX_CALIB_ITEMS)
            {
                throw new IndexOutOfRangeException("The from_index (" + index + ") exceeds the maximum value (" + MAX_CALIB_ITEMS + ")");
            }

            ModbusLib.ModbusStreamWriter writer = new ModbusLib.ModbusStreamWriter(_modbus.WordOrder);
            writer.Write((UInt32)index);

            _modbus.Interface.WriteMultipleRegisters(MOD_ADR_LOCK_CALIB, writer.GetBuffer());
        }

        public void unlockPidCalibrationItem(UInt16 index)
        {
            if (index >= MAX_CALIB_ITEMS)
            {
                throw new IndexOutOfRangeException("The from_index (" + index  + ") exceeds the maximum value (" + MAX_CALIB_ITEMS + ")");
            }

            ModbusLib.ModbusStreamWriter writer = new ModbusLib.ModbusStreamWriter(_modbus.WordOrder);
            writer.Write((UInt32)index);

            _modbus.Interface.WriteMultipleRegisters(MOD_ADR_UNLOCK_CALIB, writer.GetBuffer());
        }

        public PidCalibrationAdjustment getCalibrationAdjustment()
        {
            // Four registers hold two floats, offset then response factor;
            // setCalibrationAdjustment writes them back in the same order.
            var chunk = _modbus.Interface.ReadHoldingRegisters(MOD_ADR_CALIB_ADJUST, 4);
            ModbusLib.ModbusStreamReader reader = new ModbusLib.ModbusStreamReader(chunk, _modbus.WordOrder);

            PidCalibrationAdjustment adjustment = new PidCalibrationAdjustment();
            adjustment.Offset = reader.ReadFloat();
            adjustment.ResponseFactor = reader.ReadFloat();

            return adjustment;
        }

        public void setCalibrationAdjustment(PidCalibrationAdjustment adjustment)
        {
            ModbusLib.ModbusStreamWriter writer = new ModbusLib.ModbusStreamWriter(_modbus.WordOrder);
            writer.Write(adjustment.Offset);
            writer.Write(adjustment.ResponseFactor);
            _modbus.Interface.WriteMultipleRegisters(MOD_ADR_CALIB_ADJUST, writer.GetBuffer());
        }

        public float getForcedPressureRefSlope()
        {
            return _modbus.getFloat(MOD_ADR_FORCED_PRESSURE);
        }

        public void setForcedPressureRefSlope(float slope)
        {
            _modbus.setFloat(MOD_ADR_FORCED_PRESSURE, slope);
        }


        public float getPidVoltageFiltered()
        {
            return _modbus.getFloat(MOD_ADR_PID_VOLTAGE_FILTERED);
        }

        public float getPidVoltage()
        {
            return _modbus.getFloat(MOD_ADR_PID_VOLTAGE);
        }

        /// <summary>
        /// Disposes the wrapped CsModbus, including one that was passed to the first constructor.
        /// </summary>
        public void Dispose()
        {
            _modbus.Dispose();
        }

        /// <summary>
        /// Sends the computer's local time (DateTime.Now, not UTC), encoded by ModbusStreamWriter,
        /// to the device clock register at 3002.
        /// </summary>
        public void synchronizeLocalTime()
        {
            ModbusLib.ModbusStreamWriter writer = new ModbusLib.ModbusStreamWriter(_modbus.WordOrder);
            writer.Write(DateTime.Now);
            _modbus.Interface.WriteMultipleRegisters(MOD_ADR_LOCAL_TIME, writer.GetBuffer());
        }


        public PidDiagnosticData GetPidDiagnosticData()
        {
            // Reads 54 registers from 20000 and decodes 26 32-bit values strictly in sequence, so
            // reordering or inserting a read shifts every later field.
            var chunk = _modbus.Interface.ReadHoldingRegisters(MOD_ADR_PID_DIAGNOSTIC_DATA, 54);
            ModbusLib.ModbusStreamReader reader = new ModbusLib.ModbusStreamReader(chunk, _modbus.WordOrder);
            PidDiagnosticData pidDiagnosticData = new PidDiagnosticData();
            pidDiagnosticData.TimeStamp = reader.ReadU32();
            pidDiagnosticData.CommandReference = reader.ReadU32();
            pidDiagnosticData.ValveAndPumpState = reader.ReadU32();
            pidDiagnosticData.JumoPressureP0 = reader.ReadFloat();
            pidDiagnosticData.PidVoltage = reader.ReadFloat();
            pidDiagnosticData.PidIllumination = reader.ReadFloat();
            pidDiagnosticData.PidCurrent = reader.ReadFloat();
            pidDiagnosticData.JumoPressureP1 = reader.ReadFloat();
            pidDiagnosticData.JumoTemperatureP1 = reader.ReadFloat();
            pidDiagnosticData.VolumePollution = reader.ReadFloat();
            pidDiagnosticData.VolumePollutionOffset = reader.ReadFloat();
            pidDiagnosticData.OilVaporFast = reader.ReadFloat();
            pidDiagnosticData.OilVapor = reader.ReadFloat();
            pidDiagnosticData.FaGasTemperature = reader.ReadFloat();
            pidDiagnosticData.FaGasHumidity = reader.ReadFloat();
            pidDiagnosticData.FaGasDewpoint = reader.ReadFloat();
            pidDiagnosticData.StepNumber = reader.ReadU32();
            pidDiagnosticData.MaximalStep = reader.ReadU32();
            pidDiagnosticData.PidVoltageFiltered = reader.ReadFloat();
            pidDiagnosticData.UTC = reader.ReadU32();
            pidDiagnosticData.OilVaporInternal = reader.ReadFloat();
            pidDiagnosticData.OilVaporNFH = reader.ReadFloat();
            pidDiagnosticData.OilVaporFastClipped = reader.ReadFloat();
            pidDiagnosticData.OilVaporInternalClipped = reader.ReadFloat();
            pidDiagnosticData.OilVaporClipped = reader.ReadFloat();
            pidDiagnosticData.PidVoltageRaw = reader.ReadFloat();
            // Raw illumination sits at 20110, outside the block 20000 to 20053, so it needs its
            // own getFloat round trip.
            pidDiagnosticData.PidIlluminationRaw = _modbus.getFloat(MOD_ADR_PID_ILLUMINATION_RAW);

            return pidDiagnosticData;
        }

        public float GetVolumePollution()
        {
            return _modbus.getFloat(MOD_ADR_PID_VOLUME_POLLUTION);
        }

        /// <summary>
        /// A single six-register read yields three consecutive floats, so all three readings come
        /// from the same poll.
        /// </summary>
        public PidActualData GetPidActualData()
        {
            var chunk = _modbus.Interface.ReadHoldingRegisters(MOD_ADR_PID_ACTUAL_DATA, 6);
            ModbusLib.ModbusStreamReader reader = new ModbusLib.ModbusStreamReader(chunk, _modbus.WordOrder);

            PidActualData pidActualData = new PidActualData();
            pidActualData.OilVapor = reader.ReadFloat();
            pidActualData.OilVaporFast = reader.ReadFloat();
            pidActualData.VolumePollution = reader.ReadFloat();

            return pidActualData;
        }
        #endregion 

        #region Heating Cartridge 

        /// <summary>
        /// Reads the hardware-option word first. If the cartridge flag is clear, the state goes to
        /// the register at 2400; if it is set, it goes to the operation-mode register at 2402. Each
        /// call costs one extra read.
        /// </summary>
        public void SetHeatingState(UInt32 state)
        {
            if (!GetHeatingCartridgeMounted())
            {
                _modbus.setU32(MOD_ADR_TC_CONNETCED, state);
            }
            else
            {
                _modbus.setU32(MOD_ADR_TC_OPERATION_MODE, state);
            }
        }

        public void SetHeatingTemperature(float temperature)
        {
            _modbus.setFloat(MOD_ADR_TC_NOMINAL_TEMP, temperature);
        }

        #endregion

        #region Lamp related
        /// <summary>
        /// These setters write to whatever the mutable lamp address fields currently hold.
        /// </summary>
        public void SetLampIntensityLow(float value)
        {
            _modbus.setFloat(MOD_ADR_LAMP_INTENSITY_LOW, value);
        }
        public void SetLampIntensityToLow(float value)
        {
            _modbus.setFloat(MOD_ADR_LAMP_INTENSITY_TO_LOW, value);
        }
        #endregion

        /// <summary>
        /// Tests only bit 0 of the hardware-option word, e.g. 0x6 gives false and 0x7 gives true.
        /// </summary>
        public bool GetHeatingCartridgeMounted()
        {
            return (_modbus.getU32(MOD_ADR_HW_OPTION) & 0x00000001) == 0x00000001 ? true : false;
        }

        public void SetHeatingCartridgeMounted(bool value)
        {
            // Read-modify-write: clears bit 0, sets it from value and keeps every other bit, e.g.
            // 0x6 with true becomes 0x7. The result goes out through writeSecureRegister rather
            // than a plain setU32.
            UInt32 hw_option = _modbus.getU32(MOD_ADR_HW_OPTION) & 0xFFFFFFFE;
            hw_option |= (value == true ? (UInt32)0x00000001 : (UInt32)0x00000000);
            _modbus.writeSecureRegister(MOD_ADR_HW_OPTION, hw_option);
        }
    }
}
