/*
 * Offset page for the KM user offsets, built the same way as the factory page but using the user
 * registers. It lists temperature and pressure, adds humidity only for a Km50H code signature, and
 * reads all values once at construction.
 */
using System;
using Utilities;
using MvvmFoundation.Wpf;
using System.IO.Ports;
using Sensor_Service_Software.Sensor;
using Sensor_Service_Software.Model;
using CsControlsLib.ViewModel;
using Sensor_Service_Software.KM;

namespace Sensor_Service_Software.KM.ViewModel
{
  public class KmUserOffsetsVM : KmOffsetBaseVM
  {
    private const UInt16 ADR_TEMPERTURE_USER_OFFSET	= 0x0842;		// 2114
    private const UInt16 ADR_PRESSURE_USER_OFFSET		= 0x0844;  // 2116
    /// <summary>
    /// Follows the others at a step of 2 because each offset is a float spanning two 16-bit
    /// registers.
    /// </summary>
    private const UInt16 ADR_HUMIDITY_USER_OFFSET     = 0x0846;

    public KmUserOffsetsVM(KmModbus modbus, UInt32 codeSignature) : base(modbus)
    {
      Offsets.Clear();
      Offsets.Add(new ValueOffsetDataVM { Name = "Temperature", Register = ADR_TEMPERTURE_USER_OFFSET, Unit = "K" });
      Offsets.Add(new ValueOffsetDataVM { Name = "Pressure", Register = ADR_PRESSURE_USER_OFFSET, Unit = "hPa" });
      if (codeSignature == SensorData.SensorType.GetCodeSignature(SensorData.eType.Km50H))
      {
        Offsets.Add(new ValueOffsetDataVM { Name = "Humidity", Register = ADR_HUMIDITY_USER_OFFSET, Unit = "%" });
      }
      GetOffsets();
    }
  }
}
