/*
 * Reads and writes a device's calibration table and oil coefficients as Modbus holding registers,
 * mapping fixed register blocks to model objects. Getters read a fixed-length block and decode it
 * field by field with a ModbusStreamReader. Setters encode the same fields in the same order with
 * a ModbusStreamWriter and write the buffer back at the same start address. Both directions use
 * the word order of the shared CsModbus connection passed to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CS.FO.Modbus.Model;
using ModbusLib;
using SensorData;

namespace CS.FO.Modbus
{
    public class FoModbus
    {
        private const ushort ADR_CALIBRATION = 62000;
        private const ushort DATA_LEN_CALIBRATION = 44;
        private const ushort ADR_OIL_PARAM = 5000;
        private const ushort DATA_LEN_OIL_PARAM = 6;
        private CsModbus _modbus;

        public FoModbus(CsModbus modbus)
        {
            _modbus = modbus;
        }

        public CalibrationModel GetCalibration()
        {
            CalibrationModel calibration = new CalibrationModel();
            List<CalibrationValueModel> values = new List<CalibrationValueModel>();

            ModbusStreamReader reader =
                new ModbusStreamReader(_modbus.Interface.ReadHoldingRegisters(ADR_CALIBRATION, DATA_LEN_CALIBRATION), _modbus.WordOrder);

            calibration.Date = reader.ReadU32();
            uint count = reader.ReadU32();

            // At most (44 - 4) / 4 = 10 raw/calibration pairs are read, so a device count of 25
            // still yields 10 entries and a count of 0 yields an empty list.
            for (int i = 0; i < count && i < (DATA_LEN_CALIBRATION - 4) / 4; i++)
            {
                CalibrationValueModel value = new CalibrationValueModel()
                {
                    Raw = reader.ReadFloat(),
                    Calibration = reader.ReadFloat()
                };

                values.Add(value);
            }

            calibration.CalibrationValues = values;

            return calibration;
        }

        public void SetCalibration(CalibrationModel calibration)
        {
            ModbusStreamWriter writer = new ModbusStreamWriter(_modbus.WordOrder);

            writer.Write(calibration.Date);
            // The count written is the list length, which GetCalibration reads back just before
            // the pairs.
            writer.Write((uint)calibration.CalibrationValues.Count);

            foreach (var value in calibration.CalibrationValues)
            {
                writer.Write(value.Raw);
                writer.Write(value.Calibration);
            }

            _modbus.Interface.WriteMultipleRegisters(ADR_CALIBRATION, writer.GetBuffer());
        }

        public void setOilParameter(OilParameter set)
        {
            ModbusStreamWriter writer = new ModbusStreamWriter(_modbus.WordOrder);
            
            writer.Write(set.A);
            writer.Write(set.B);
            writer.Write(set.Temperature);

            _modbus.Interface.WriteMultipleRegisters(ADR_OIL_PARAM, writer.GetBuffer());
        }

        public OilParameter getOilParameter()
        {
            ModbusStreamReader reader = new ModbusStreamReader(
                _modbus.Interface.ReadHoldingRegisters(ADR_OIL_PARAM, DATA_LEN_OIL_PARAM),
                _modbus.WordOrder);

            // Object initializers run in written order, so A, B and Temperature are read in the
            // same order that setOilParameter writes them.
            return new OilParameter()
            {
                A = reader.ReadFloat(),
                B = reader.ReadFloat(),
                Temperature = reader.ReadFloat()
            };
        }
    }
}
