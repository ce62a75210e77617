/*
 * Maps the KM sensor's register layout onto a CsModbus connection. Floats can be read and written
 * at any given address. The class also has typed access to the material number, a serial number
 * stored as an unsigned 32-bit register value, and a max pressure code. String fields go through
 * ModbusStreamReader and ModbusStreamWriter using the connection's word order.
 */
using System;
using ModbusLib;
using System.ComponentModel;

namespace Sensor_Service_Software.KM
{
  public class KmModbus
  {
    private const UInt16 ADR_SERIAL_EVRATO = 0x2FB4;              // 12212
    private const UInt16 ADR_MATERIAL_NUMBER = 0x2fac;            // 12204
    private const UInt16 ADR_MAX_PRESSURE_AND_DP_RANGE = 0x2fa9;  // 12201

    private CsModbus _modbus;

    /// <summary>
    /// Codes stored in the low four bits of the register at ADR_MAX_PRESSURE_AND_DP_RANGE; each
    /// Description holds the display text.
    /// </summary>
    public enum eMaxPressure
    {
      [Description("-1,0 bar")]
      pressure_minus_1bar = 1,
      [Description("1,6 bar")]
      pressure_1_6bar = 2,
      [Description("10,0 bar")]
      pressure_10bar = 3,
      [Description("16,0 bar")]
      pressure_16bar = 4,
      [Description("50,0 bar")]
      pressure_50bar = 5
    }
    public KmModbus(CsModbus modbus)
    {
      _modbus = modbus;
    }

    public float getFloat(UInt16 address)
    {
      return _modbus.getFloat(address);
    }

    public void setFloat(UInt16 address, float value)
    {
      _modbus.setFloat(address, value);
    }

    public string GetMaterialNumber()
    {
      // Reads 8 registers starting at ADR_MATERIAL_NUMBER and decodes them with the connection's
      // word order.
      var response = _modbus.Interface.ReadHoldingRegisters(ADR_MATERIAL_NUMBER, 8);
      ModbusStreamReader reader = new ModbusStreamReader(response, _modbus.WordOrder);
      return reader.ReadString(8);
    }
    public void SetMaterialNumber(string number)
    {
      ModbusStreamWriter writer = new ModbusStreamWriter(_modbus.WordOrder);
      // Uses the same length of 8 that GetMaterialNumber reads, so both directions cover the same
      // registers.
      writer.Write(number, 8);
      _modbus.Interface.WriteMultipleRegisters(ADR_MATERIAL_NUMBER, writer.GetBuffer());
    }

    public string GetSerialEvrato()
    {
      return _modbus.getU32(ADR_SERIAL_EVRATO).ToString();
    }
    public void SetSerialEvrato(string serial)
    {
      // Convert.ToUInt32 throws FormatException for non-numeric text and OverflowException for
      // negative values or values above 4294967295; nothing here catches either.
      _modbus.setU32(ADR_SERIAL_EVRATO, Convert.ToUInt32(serial));
    }

    public float GetMaxPressure()
    {
      float ret = Single.NaN;
      UInt16 maxPressureAndDpRange = _modbus.getU16(ADR_MAX_PRESSURE_AND_DP_RANGE);
      // Keeps bits 0 to 3 only; the upper bits of the same register are ignored here. Example: a
      // register value of 0x0023 gives 3, which maps to 10 bar.
      UInt16 res = (UInt16)((maxPressureAndDpRange >> 0) & 0x0f);
      eMaxPressure max = (eMaxPressure)res;
      switch (max)
      {
        case eMaxPressure.pressure_minus_1bar:
          ret = -1;           // bar
          break;
        case eMaxPressure.pressure_1_6bar:
          ret = 1.6f;         // bar
          break;
        case eMaxPressure.pressure_10bar:
          ret = 10.0f;
          break;
        case eMaxPressure.pressure_16bar:
          ret = 16.0f;
          break;
        case eMaxPressure.pressure_50bar:
          ret = 50.0f;
          break;
        // Codes 0 and 6 to 15 land here and leave the NaN the method started with.
        default:
          break;
      }

      return ret;
    }

  }
}
