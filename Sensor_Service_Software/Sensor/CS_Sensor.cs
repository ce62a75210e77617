/*
 * Wraps a CsModbus connection with the lists of values that a sensor view shows, built from a
 * SensorConfiguration and an optional saved ValueUnitSetting. The constructors store the
 * connection first and then build every list; display and actual values are filtered against the
 * device's option bits, which needs Modbus to be set already. The Update methods poll the
 * registers for each list and choose float or 32-bit reads from the Format string.
 * GetValueUnitSettings turns the chosen units back into indexes that can be passed to a later
 * construction. Other methods read factory and customer data, move display-unit indexes to and
 * from the device, and wrap float access in factory mode.
 */
using FA5xx_Common;
using ModbusLib;
using Sensor_Service_Software.KM;
using Sensor_Service_Software.Model;
using SensorData;
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities;

namespace Sensor_Service_Software.Sensor
{
    public class CS_Sensor
    {        

        private CsModbus _modbus;

        public FactoryData FactoryData { get; set; } = new FactoryData();

        public CustomerSpecificData CustomerSpecificData { get; set; } = new CustomerSpecificData();

        public List<SensorValueModel> DisplayValues { get; set; } = new List<SensorValueModel>();
        public List<SensorValueModel> ActualValues { get; set; } = new List<SensorValueModel>();
        public List<SensorValueModel> ExtendedValues { get; set; } = new List<SensorValueModel>();
        public List<SensorValueModel> RawValues { get; set; } = new List<SensorValueModel>();

        public List<string> AnalogOutputValues { get; set; } = new List<string>();
        public List<string> AlarmValues { get; set; } = new List<string>();
      
        public List<ValUnit> MBusValues { get; set; } = new List<ValUnit>();

        public CS_Sensor()
        {

        }

        public CS_Sensor(CsModbus modbus, SensorConfiguration configuration, ValueUnitSetting valueUnitSetting, byte slaveId = 1, eMbWordOrder wordOrder = eMbWordOrder.WORD_ORDER_LE)
        {
            // This has to come before setConfiguration, because the option filter there calls
            // Modbus.getOption.
            Modbus = modbus;

            setConfiguration(configuration, valueUnitSetting);
        }

        public CS_Sensor(CsModbus modbus, string ipAddress, SensorConfiguration configuration, ValueUnitSetting valueUnitSetting, ushort port = 502, byte slaveId = 1, eMbWordOrder wordOrder = eMbWordOrder.WORD_ORDER_LE)
        {
            Modbus = modbus;            

            setConfiguration(configuration, valueUnitSetting);
        }

        public CsModbus Modbus
        {
            get => _modbus;
            set => _modbus = value;
        }

        /// <summary>
        /// Each set method clears its own list first, so calling this again replaces the lists
        /// instead of adding to them.
        /// </summary>
        private void setConfiguration(SensorConfiguration configuration, ValueUnitSetting valueUnitSetting)
        {
            setDisplaylValues(configuration, valueUnitSetting);
            setActualValues(configuration, valueUnitSetting);
            setExtenededActualValues(configuration, valueUnitSetting);
            setRawValues(configuration, valueUnitSetting);
            setAnalogOutputValues(configuration);
            setAlarmValues(configuration);
            setMbusValues(configuration);        
        }

        private void setDisplaylValues(SensorConfiguration configuration, ValueUnitSetting valueUnitSetting)
        {
            DisplayValues.Clear();

            foreach (var value in configuration.DisplayValues)
            {
                // The index falls back to the first unit when there is no saved setting, no entry
                // with this name, or a negative index. For example, a saved -1 gives 0. An index
                // past the end of RegisterUnitList throws when the item is built below.
                int index = 0;

                if (valueUnitSetting != null)
                {
                    // List.Find returns the first entry with a matching name, so any later
                    // duplicates are ignored.
                    var setting = valueUnitSetting.DisplayValuesSettings.Find(x => x.Name == value.Name);
                    if (setting != null)
                    {
                        if (setting.UnitIndex < 0)
                            index = 0;
                        else
                            index = setting.UnitIndex;
                    }
                }

                // Values with no option are always added; for every other value the device option
                // is read again from the device.
                if (value.Option == OptionSelection.None || containsOption(Modbus.getOption(), value.Option))
                {
                    DisplayValues.Add(new SensorValueModel()
                    {
                        Name = value.Name,
                        Format = value.Format,
                        Option = value.Option,                        
                        SelectedRegisterUnit = value.RegisterUnitList[index],
                        DisplayUnitIndexRegister = value.DisplayUnitIndexRegister.GetValueOrDefault(),
                        RegisterUnitList = value.RegisterUnitList,
                        UnitList = value.UnitList
                    });
                }
            }
        }

        /// <summary>
        /// Each enum member's value is ANDed with the device option, and the result is true if any
        /// of these results equals the value's option. For example, with a device option of 0x6 and
        /// a member worth 0x4, 0x6 &amp; 0x4 = 0x4 matches a value option of 0x4.
        /// </summary>
        private bool containsOption(uint deviceOption, OptionSelection valueOption)
        {            
            foreach (OptionSelection supportedOption in Enum.GetValues(typeof(OptionSelection)))
            {
                if ((deviceOption & (uint)supportedOption) == (uint)valueOption)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Same unit lookup as for display values, but these entries carry no Option and no
        /// DisplayUnitIndexRegister.
        /// </summary>
        private void setActualValues(SensorConfiguration configuration, ValueUnitSetting valueUnitSetting)
        {
            ActualValues.Clear();

            foreach (var value in configuration.ActualValues)
            {
                int index = 0;

                if (valueUnitSetting != null)
                {
                    var setting = valueUnitSetting.ActualValuesSettings.Find(x => x.Name == value.Name);
                    if (setting != null)
                    {
                        if (setting.UnitIndex < 0)
                            index = 0;
                        else
                            index = setting.UnitIndex;
                    }
                }

                if (value.Option == OptionSelection.None || containsOption(Modbus.getOption(), value.Option))
                {                    
                    ActualValues.Add(new SensorValueModel()
                    {
                        Name = value.Name,
                        Format = value.Format,
                        SelectedRegisterUnit = value.RegisterUnitList[index],
                        RegisterUnitList = value.RegisterUnitList,
                        UnitList = value.UnitList
                    });
                }
            }
        }
        /// <summary>
        /// Extended values are not filtered by device option; every configured entry is added.
        /// </summary>
        private void setExtenededActualValues(SensorConfiguration configuration, ValueUnitSetting valueUnitSetting)
        {
            ExtendedValues.Clear();

            foreach (var value in configuration.ExtendedValues)
            {
                int index = 0;

                if (valueUnitSetting != null)
                {
                    var setting = valueUnitSetting.ExtendedValuesSettings.Find(x => x.Name == value.Name);
                    if (setting != null)
                    {
                        if (setting.UnitIndex < 0)
                            index = 0;
                        else
                            index = setting.UnitIndex;
                    }
                }

                ExtendedValues.Add(new SensorValueModel()
                {
                    Name = value.Name,
                    Format = value.Format,                    
                    SelectedRegisterUnit = value.RegisterUnitList[index],
                    RegisterUnitList = value.RegisterUnitList,
                    UnitList = value.UnitList
                });
            }
        }

        /// <summary>
        /// Raw values are neither filtered by option nor given a UnitList.
        /// </summary>
        private void setRawValues(SensorConfiguration configuration, ValueUnitSetting valueUnitSetting)
        {
            RawValues.Clear();

            foreach (var value in configuration.RawValues)
            {
                int index = 0;

                if (valueUnitSetting != null)
                {
                    var setting = valueUnitSetting.RawValuesSettings.Find(x => x.Name == value.Name);
                    if (setting != null)
                    {
                        if (setting.UnitIndex < 0)
                            index = 0;
                        else
                            index = setting.UnitIndex;
                    }
                }

                RawValues.Add(new SensorValueModel()
                {
                    Name = value.Name,
                    Format = value.Format,                    
                    SelectedRegisterUnit = value.RegisterUnitList[index],
                    RegisterUnitList = value.RegisterUnitList                    
                });
            }
        }

        private void setAnalogOutputValues(SensorConfiguration configuration)
        {
            AnalogOutputValues.Clear();

            // The "Disabled" entry goes ahead of the configured outputs, so each configured output
            // sits one position later than in the configuration.
            AnalogOutputValues.Add("Disabled");

            foreach (var value in configuration.AnalogOutputValues)
            {
                AnalogOutputValues.Add(value);
            }
        }

        private void setAlarmValues(SensorConfiguration configuration)
        {
            AlarmValues.Clear();

            // The alarm choices are the configured analog output names, without the leading
            // "Disabled" entry that setAnalogOutputValues adds.
            foreach (var value in configuration.AnalogOutputValues)
            {
                AlarmValues.Add(value);
            }
        }

        private void setMbusValues(SensorConfiguration configuration)
        {
            MBusValues.Clear();

            foreach (var value in configuration.MBusValues)
            {
                // A new ValUnit is made for each entry, but its UnitList still refers to the
                // configuration's list.
                MBusValues.Add(new ValUnit()
                {
                    Value = value.Value,
                    UnitList = value.UnitList
                });
            }
        }

        /// <summary>
        /// Returns the position of the first entry whose Value matches. With no match it returns
        /// MBusValues.Count; for example, with A, B and C, "B" gives 1 and "X" gives 3.
        /// </summary>
        public int getMbusValueIndex(string val)
        {
            int res = 0;

            foreach (ValUnit valUnit in MBusValues)
            {   
                if (valUnit.Value == val)
                {
                    break;
                }
                res++;
            }
            return res;
        }    

        public MinMaxValue GetValueMinMax(ushort address, string format)
        {                        
            // Object initializers run in order, so Value, Min and Max are read one after another
            // from the start of this block.
            ushort[] data = _modbus.Interface.ReadHoldingRegisters(address, 12);
            ModbusStreamReader reader = new ModbusStreamReader(data, _modbus.WordOrder);
            
            // "F" is checked before "D", so a format that contains both is read as floats; a
            // format with neither returns an empty MinMaxValue.
            if (format.Contains("F"))
            {
                return new MinMaxValue()
                {
                    Value = reader.ReadFloat(),
                    Min = reader.ReadFloat(),
                    Max = reader.ReadFloat()
                };
            }
            else if (format.Contains("D"))
            {
                return new MinMaxValue()
                {
                    Value = reader.ReadU32(),
                    Min = reader.ReadU32(),
                    Max = reader.ReadU32()
                };
            }
            else
                return new MinMaxValue();
        }

        /// <summary>
        /// Each getter is a separate device read. If one of them throws, the exception reaches the
        /// caller and FactoryData keeps the fields already updated.
        /// </summary>
        public Dictionary<string, object> GetFactoryData()
        {
            // GetValueUnitSettings copies this signature, so this method must run first or the
            // saved signature keeps its default.
            FactoryData.CodeSignature = _modbus.GetCodeSignatureApp();
            FactoryData.ProductionCode = _modbus.getProductionCode();
            FactoryData.SerialNumber = _modbus.getSerial();
            FactoryData.SoftwareVersion = _modbus.getSwVersion();
            FactoryData.HardwareVersion = _modbus.getHwVersion();
            FactoryData.ProductionDate = _modbus.getProductionDate();
            FactoryData.CalibrationDate = _modbus.getCalDate();
            FactoryData.PartNumber = _modbus.getPartNum();
            return FactoryData.DictionaryFromType();
        }

        public Dictionary<string, object> GetCustomerSpecificData()
        {
            // A new KmModbus is built around the same connection on every call.
            KmModbus km = new KmModbus(_modbus);
            CustomerSpecificData.CustomerSerial = km.GetSerialEvrato();
            CustomerSpecificData.MaterialNumber = km.GetMaterialNumber();
            CustomerSpecificData.MaxPressure = km.GetMaxPressure().ToString();
            return CustomerSpecificData.DictionaryFromType();

        }

        /// <summary>
        /// Entries whose format has neither "F" nor "D" are not read and keep their previous value.
        /// </summary>
        public void UpdateDisplayValues()
        {            
            foreach (var value in DisplayValues)
            {                
                if (value.Format.Contains("F"))
                {                    
                    value.Update(_modbus.getFloat(value.SelectedRegisterUnit.Register));
                }
                else if (value.Format.Contains("D"))
                {                    
                    value.Update(_modbus.getU32(value.SelectedRegisterUnit.Register));
                }
            }
        }

        public void UpdateActualValues()
        {
            foreach (var value in ActualValues)
            {
                
                if (value.Format.Contains("F"))
                {                    
                    value.Update(_modbus.getFloat(value.SelectedRegisterUnit.Register));
                }
                else if (value.Format.Contains("D"))
                {                    
                    value.Update(_modbus.getU32(value.SelectedRegisterUnit.Register));
                }
                else if (value.Format.Equals("d.hh:mm:ss"))
                {
                    var seconds = _modbus.getU32(value.SelectedRegisterUnit.Register);

                    TimeSpan t = TimeSpan.FromSeconds(seconds);

                    value.Update(t.Days + "d " + t.Hours.ToString("D2") + "h " + t.Minutes.ToString("D2") + "m " + t.Seconds.ToString("D2") + "s");
                }           
            }
        }

        public void UpdateExtendedValues()
        {
            foreach (var value in ExtendedValues)
            {                
                // Each extended value costs one read of a 12-register block.
                value.Update(GetValueMinMax(value.SelectedRegisterUnit.Register, value.Format));
            }
        }

        public void UpdateRawValues()
        {
            foreach (var value in RawValues)
            {                
                if (value.Format.Contains("F"))
                {
                    value.Update(_modbus.getFloat(value.SelectedRegisterUnit.Register));
                }
                else if (value.Format.Contains("D"))
                {
                    value.Update(_modbus.getU32(value.SelectedRegisterUnit.Register));
                }
            }
        }

        public void GetDisplayUnits()
        {            
            foreach (var value in DisplayValues)
            {
                // A register of 0 means none is configured, because a null
                // DisplayUnitIndexRegister became 0 when the list was built.
                if (value.DisplayUnitIndexRegister != 0)
                    value.SetDisplayUnit(_modbus.getU32(value.DisplayUnitIndexRegister));
            }
        }

        public void SetDisplayUnits()
        {
            foreach (var value in DisplayValues)
            {
                // The unit string is written to the device as the index that SSUnits.getUnitIndex
                // returns for it.
                if (value.DisplayUnitIndexRegister != 0)
                    _modbus.setU32(value.DisplayUnitIndexRegister, SSUnits.getUnitIndex(value.DisplayUnit));
            }
        }     

        /// <summary>
        /// Reverses the unit lookup done when the lists are built. Raw values are not saved, so
        /// they fall back to their first unit on the next load.
        /// </summary>
        public ValueUnitSetting GetValueUnitSettings()
        {
            ValueUnitSetting valueUnitSetting = new ValueUnitSetting();     

            valueUnitSetting.Signature = FactoryData.CodeSignature;

            foreach (var value in DisplayValues)
            {
                valueUnitSetting.DisplayValuesSettings.Add(new ValueSetting()
                {
                    Name = value.Name,
                    UnitIndex = value.RegisterUnitList.IndexOf(value.RegisterUnitList.Find(x=>x.Unit == value.SelectedRegisterUnit.Unit))
                });
            }          

            foreach (var value in ActualValues)
            {
                valueUnitSetting.ActualValuesSettings.Add(new ValueSetting()
                {
                    Name = value.Name,
                    UnitIndex = value.RegisterUnitList.IndexOf(value.RegisterUnitList.Find(x => x.Unit == value.SelectedRegisterUnit.Unit))
                });
            }

            foreach (var value in ExtendedValues)
            {
                valueUnitSetting.ExtendedValuesSettings.Add(new ValueSetting()
                {
                    Name = value.Name,
                    UnitIndex = value.RegisterUnitList.IndexOf(value.RegisterUnitList.Find(x => x.Unit == value.SelectedRegisterUnit.Unit))
                });
            }

            return valueUnitSetting;
        }


        public float GetFloat(ushort address)
        {            
            return _modbus.getFloat(address);   
        }

        public uint GetUint32(ushort address)
        {
            return _modbus.getU32(address);
        }

        /// <summary>
        /// The finally block leaves factory mode even when entering it or reading throws. The
        /// exception still reaches the caller, so NaN is never returned in that case.
        /// </summary>
        public float GetFloatInFactoryMode(ushort address)
        {
            Single ret = Single.NaN;
            try
            {
                _modbus.setFactoryMode();
                ret = GetFloat(address);
            }
            finally
            {
                _modbus.quitFactoryMode();
            }
            return ret;
        }

        public void SetFloat(ushort address, Single value)
        {
            _modbus.setFloat(address, value);
        }

        /// <summary>
        /// As with the read, factory mode is left whether or not the write succeeds.
        /// </summary>
        public void SetFloatInFactoryMode(ushort address, Single value)
        {
            try
            {
                _modbus.setFactoryMode();
                SetFloat(address, value);
            }
            finally
            {
                _modbus.quitFactoryMode();
            }
        }
    }
}
