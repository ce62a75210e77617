/*
 * Replacement for the ModbusLib library (not served here), written from its callers: one sensor
 * reached over Modbus RTU or Modbus TCP, with the register helpers the parts call. Registers that
 * no part names are given one named constant each below; the identity block is laid out as
 * OcModbus lays out the PID's.
 */
using System;
using System.IO.Ports;
using SensorData;

namespace ModbusLib
{
    public partial class CsModbus : IDisposable
    {
        public const ushort MOD_ADR_SERIAL_NUMBER = 60000;
        public const ushort MOD_ADR_SW_VERSION = 60002;
        public const ushort MOD_ADR_HW_VERSION = 60004;
        public const ushort MOD_ADR_PROD_CODE = 60006;
        public const ushort MOD_ADR_PROD_DATE = 60008;
        public const ushort MOD_ADR_CAL_DATE = 60010;
        public const ushort MOD_ADR_PART_NUMBER = 60012;
        public const ushort MOD_ADR_CODE_SIGNATURE = 60014;
        public const ushort MOD_ADR_CODE_SIGNATURE_APP = 60016;
        public const ushort MOD_ADR_OPTION = 60018;
        public const ushort MOD_ADR_LOCATION = 60050;
        public const ushort MOD_ADR_LOCATION_SIZE = 16;
        public const ushort MOD_ADR_NEXT_CAL_DATE = 60036;
        public const ushort MOD_ADR_FACTORY_MODE = 60040;
        public const ushort MOD_ADR_RESET = 60042;
        public const ushort MOD_ADR_FLASH = 63000;
        public const ushort MOD_ADR_EXT_FLASH = 63200;
        public const ushort MOD_ADR_EXT_FLASH_ERASE = 63400;

        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1);

        public CsModbus(SerialPort serialPort, byte id, eMbWordOrder wordOrder)
        {
            Interface = new ModbusRtuInterface(serialPort, id);
            WordOrder = wordOrder;
        }

        public CsModbus(string host, int port, byte id, eMbWordOrder wordOrder = eMbWordOrder.HiByte_LoByte_HiWord_HiByte_LoByte_LoWord)
        {
            Interface = new ModbusTcpInterface(host, port, id);
            WordOrder = wordOrder;
        }

        public ModbusInterface Interface { get; }

        public eMbWordOrder WordOrder { get; set; }

        public static long ToUnixtime(DateTime time) => (long)(time - UnixEpoch).TotalSeconds;

        public static DateTime ToCSharpTime(uint unixTime) => UnixEpoch.AddSeconds(unixTime);

        #region registers
        public ushort getU16(ushort address) => Interface.ReadHoldingRegisters(address, 1)[0];

        public uint getU32(ushort address) => new ModbusStreamReader(Interface.ReadHoldingRegisters(address, 2), WordOrder).ReadU32();

        public void setU32(ushort address, uint value)
        {
            var writer = new ModbusStreamWriter(WordOrder);
            writer.Write(value);
            Interface.WriteMultipleRegisters(address, writer.GetBuffer());
        }

        public float getFloat(ushort address) => BitConverter.UInt32BitsToSingle(getU32(address));

        public void setFloat(ushort address, float value) => setU32(address, BitConverter.SingleToUInt32Bits(value));

        public void writeSecureRegister(ushort address, ulong value) => setU32(address, (uint)value);
        #endregion

        #region identity
        public string getSerial() => getU32(MOD_ADR_SERIAL_NUMBER).ToString("D8");

        public void setSerial(string value) => setU32(MOD_ADR_SERIAL_NUMBER, Convert.ToUInt32(value));

        public string getSwVersion() => ToVersionString(Interface.ReadHoldingRegisters(MOD_ADR_SW_VERSION, 2));

        public string getHwVersion() => ToVersionString(Interface.ReadHoldingRegisters(MOD_ADR_HW_VERSION, 2));

        public void setHwVersion(string value) => setU32(MOD_ADR_HW_VERSION, (uint)VersionStringToUlong(value));

        public uint getProductionCode() => getU32(MOD_ADR_PROD_CODE);

        public void setProductionCode(string value) => setU32(MOD_ADR_PROD_CODE, Convert.ToUInt32(value));

        public DateTime getProductionDate() => ToCSharpTime(getU32(MOD_ADR_PROD_DATE));

        public void setProductionDate(DateTime value) => setU32(MOD_ADR_PROD_DATE, (uint)ToUnixtime(value));

        public DateTime getCalDate() => ToCSharpTime(getU32(MOD_ADR_CAL_DATE));

        public void setCalDate(DateTime value) => setU32(MOD_ADR_CAL_DATE, (uint)ToUnixtime(value));

        public string getPartNum() => getU32(MOD_ADR_PART_NUMBER).ToString("D8");

        public void setPartNum(string value) => setU32(MOD_ADR_PART_NUMBER, Convert.ToUInt32(value));

        public uint GetCodeSignature() => getU32(MOD_ADR_CODE_SIGNATURE);

        public uint GetCodeSignatureApp() => getU32(MOD_ADR_CODE_SIGNATURE_APP);

        public uint getOption() => getU32(MOD_ADR_OPTION);

        public string GetLocation() => new ModbusStreamReader(Interface.ReadHoldingRegisters(MOD_ADR_LOCATION, MOD_ADR_LOCATION_SIZE), WordOrder).ReadString(MOD_ADR_LOCATION_SIZE);

        public void SetLocation(string location)
        {
            var writer = new ModbusStreamWriter(WordOrder);
            writer.Write(location, MOD_ADR_LOCATION_SIZE);
            Interface.WriteMultipleRegisters(MOD_ADR_LOCATION, writer.GetBuffer());
        }

        public DateTime getNextCalDate() => ToCSharpTime(getU32(MOD_ADR_NEXT_CAL_DATE));

        public void setNextCalDate(DateTime value) => setU32(MOD_ADR_NEXT_CAL_DATE, (uint)ToUnixtime(value));

        /// <summary>Version as major in the high and minor in the low 16 bits, shown as "1.05".</summary>
        public string ToVersionString(ushort[] registers)
        {
            uint version = new ModbusStreamReader(registers, WordOrder).ReadU32();
            return (version >> 16) + "." + (version & 0xFFFF).ToString("D2");
        }

        public ulong VersionStringToUlong(string version)
        {
            string[] parts = version.Split('.');
            return ulong.Parse(parts[0]) << 16 | (parts.Length > 1 ? ulong.Parse(parts[1]) : 0);
        }
        #endregion

        #region device control
        public void setFactoryMode() => setU32(MOD_ADR_FACTORY_MODE, 1);

        public void quitFactoryMode() => setU32(MOD_ADR_FACTORY_MODE, 0);

        public void resetDevice() => setU32(MOD_ADR_RESET, 1);

        /// <summary>One flash write: the address (U32), then at most 120 registers of data.</summary>
        public void WriteFlash(uint address, ushort[] data) => WriteAddressed(MOD_ADR_FLASH, address, data);

        public void WriteExtFlash(uint address, ushort[] data) => WriteAddressed(MOD_ADR_EXT_FLASH, address, data);

        public void EraseExtFlash(uint address, uint blocks) => WriteAddressed(MOD_ADR_EXT_FLASH_ERASE, address, new[] { (ushort)blocks });

        private void WriteAddressed(ushort register, uint address, ushort[] data)
        {
            var writer = new ModbusStreamWriter(WordOrder);
            writer.Write(address);
            foreach (ushort value in data)
                writer.Write(value);
            Interface.WriteMultipleRegisters(register, writer.GetBuffer());
        }
        #endregion

        public void Dispose() => Interface.Dispose();
    }
}
