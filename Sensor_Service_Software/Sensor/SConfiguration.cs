/*
 * Data types that describe which sensor values an application shows and how the user's unit
 * choices are saved. In a SensorConfiguration, each category lists SensorValueConfiguration
 * entries that pair each unit with the register giving the value in that unit; CS_Sensor builds
 * its value lists from these. ValueUnitSetting stores each value's chosen unit as an index into
 * RegisterUnitList, together with a signature, and is passed back into CS_Sensor on the next
 * construction. SUnits holds the selectable temperature, pressure and absolute humidity units,
 * each starting at the first entry of its SSUnits list.
 */
using FA5xx_Common;
using SensorData;
using System.Collections.Generic;
using Utilities;

namespace Sensor_Service_Software.Sensor
{
    /// <summary>
    /// Each unit has its own register, and CS_Sensor reads whichever register belongs to the
    /// selected unit.
    /// </summary>
    public class RegisterUnit
    {
        public ushort Register { get; set; }
        public string Unit { get; set; }
    }

    public class SensorValueConfiguration
    {
        public string Name { get; set; }
        public List<string> UnitList { get; set; }
        public List<RegisterUnit> RegisterUnitList { get; set; }
        public string Format { get; set; }
        /// <summary>
        /// With the default None, a display or actual value is shown no matter what option bits the
        /// device reports.
        /// </summary>
        public OptionSelection Option { get; set; } = OptionSelection.None;
        /// <summary>
        /// CS_Sensor turns null into 0, and 0 skips both reading and writing the display unit.
        /// </summary>
        public ushort? DisplayUnitIndexRegister { get; set; }
    }

    public class SensorConfiguration
    {
        public uint Signature { get; set; }
        public string Name { get; set; }
        public List<SensorValueConfiguration> DisplayValues { get; set; } = new List<SensorValueConfiguration>();        
        public List<SensorValueConfiguration> ActualValues { get; set; } = new List<SensorValueConfiguration>();
        public List<SensorValueConfiguration> ExtendedValues { get; set; } = new List<SensorValueConfiguration>();
        public List<SensorValueConfiguration> RawValues { get; set; } = new List<SensorValueConfiguration>();
        public List<string> AnalogOutputValues { get; set; } = new List<string>();
        public List<ValUnit> MBusValues { get; set; } = new List<ValUnit>();
    }

    public class Branding
    {
        public string Name { get; set; }
        public string AppHeader { get; set; }
        public string GUID { get; set; }        
        public string GroupName { get; set; }
        public string AppLocation { get; set; }
        public string Company { get; set; }
        public string Developer { get; set; }
        public string Website { get; set; }
        public string Copyright { get; set; }
        public bool AboutMenuEnable { get; set; }
        public string DarkThemeName { get; set; }
        public string LightThemeName { get; set; }
        public List<SensorConfiguration> SupportedSensors{ get; set; }
    }  

    public class SUnits : MvvmFoundation.Wpf.ObservableObject
    {

        /// <summary>
        /// The shared SSUnits list is copied, so changes to this instance's list do not reach
        /// SSUnits.
        /// </summary>
        private List<string> _UnitTempList = new List<string>(SensorData.SSUnits.UnitTempList);

        public List<string> UnitTempList
        {
            get { return _UnitTempList; }
        }

        /// <summary>
        /// SSUnits.UnitTempList must not be empty, or creating the object throws; the same holds
        /// for the other two lists below.
        /// </summary>
        private string _SelectedUnitTemp = SensorData.SSUnits.UnitTempList[0];

        public string SelectedUnitTemp
        {
            get { return _SelectedUnitTemp; }
            set
            {
                _SelectedUnitTemp = value;
                RaisePropertyChanged("SelectedUnitTemp");
            }
        }

        private List<string> _UnitPresList = new List<string>(SensorData.SSUnits.UnitPresList);

        public List<string> UnitPresList
        {
            get { return _UnitPresList; }
        }

        private string _SelectedUnitPres = SensorData.SSUnits.UnitPresList[0];

        public string SelectedUnitPres
        {
            get { return _SelectedUnitPres; }
            set
            {
                _SelectedUnitPres = value;
                RaisePropertyChanged("SelectedUnitPres");
            }
        }

        private List<string> _UnitAbshumList = new List<string>(SensorData.SSUnits.UnitAbsHumList);

        public List<string> UnitAbshumList
        {
            get { return _UnitAbshumList; }
        }

        private string _SelectedUnitAbsHum = SensorData.SSUnits.UnitAbsHumList[0];

        public string SelectedUnitAbsHum
        {
            get { return _SelectedUnitAbsHum; }
            set
            {
                _SelectedUnitAbsHum = value;
                RaisePropertyChanged("SelectedUnitAbsHum");
            }
        }
    }

    public class ValueSetting
    {
        public string Name { get; set; }
        /// <summary>
        /// On load, a negative index means the first unit, and an index past the end of the list
        /// throws.
        /// </summary>
        public int UnitIndex { get; set; }
    }

    public class ValueUnitSetting
    {
        /// <summary>
        /// CS_Sensor fills this from FactoryData.CodeSignature.
        /// </summary>
        public uint Signature { get; set; }        
        public List<ValueSetting> DisplayValuesSettings { get; set; } = new List<ValueSetting>();                
        public List<ValueSetting> ActualValuesSettings { get; set; } = new List<ValueSetting>();
        public List<ValueSetting> ExtendedValuesSettings { get; set; } = new List<ValueSetting>();
        public List<ValueSetting> RawValuesSettings { get; set; } = new List<ValueSetting>();
    }
}
