/*
 * Offset page for the KM factory offsets. It fills the inherited Offsets list with the temperature
 * and pressure registers, adds humidity when the code signature matches Km50H, and then reads the
 * current values from the sensor.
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
  public class KmFactoryOffsetsVM : KmOffsetBaseVM
  {
    private const UInt16 ADR_TEMPERTURE_FACTORY_OFFSET = 0xf248;	// 62024
    private const UInt16 ADR_PRESSURE_FACTORY_OFFSET = 0xf24a; // 62026
    private const UInt16 ADR_HUMIDITY_FACTORY_OFFSET = 0xf24c; // 62028

    public KmFactoryOffsetsVM(KmModbus modbus, UInt32 codeSignature) : base(modbus)
    {
      // Clearing first means the base get and set commands act only on this page's registers.
      Offsets.Clear();
      Offsets.Add(new ValueOffsetDataVM { Name = "Temperature", Register = ADR_TEMPERTURE_FACTORY_OFFSET, Unit = "K" });
      Offsets.Add(new ValueOffsetDataVM { Name = "Pressure", Register = ADR_PRESSURE_FACTORY_OFFSET, Unit = "hPa"});
      if (codeSignature == SensorData.SensorType.GetCodeSignature(SensorData.eType.Km50H))
      {
        Offsets.Add(new ValueOffsetDataVM { Name = "Humidity", Register = ADR_HUMIDITY_FACTORY_OFFSET, Unit = "%" });
      }
      GetOffsets();
    }
  }
}
