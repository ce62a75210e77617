/*
 * Edits and reads factory identification data on a connected sensor over Modbus. The UI binds one
 * field through Caption, Value and ValueBool, and issues SetCommand or GetCommand with a key
 * string. Set switches the device into factory mode, writes Value (or ValueBool) to the register
 * for that key, and leaves factory mode even if the write fails. Get reads without entering
 * factory mode. Base, KM and PID fields all go through the same CsModbus instance, and every
 * exception ends at ExceptionHandler.HandleThemed instead of reaching the caller.
 */
using ModbusLib;
using MvvmFoundation.Wpf;
using OcModbusLib;
using SensorData;
using Sensor_Service_Software.KM;
using System;
using Utilities;

namespace Sensor_Service_Software.Model
{
    /// <summary>
    /// Holds one displayable field, with a caption and either a text or a boolean value, and raises
    /// change notifications so bindings refresh. IsBool starts false, so a field shows as text
    /// unless a caller sets it.
    /// </summary>
    public class DeviceInfoModel : ObservableObject
    {
        private string _Caption;
        public string Caption
        {
            get { return _Caption; }
            set
            {
                _Caption = value;
                RaisePropertyChanged(nameof(Caption));
            }
        }

        /// <summary>
        /// Holds the text that Set writes to the device and that Get fills in. Date keys expect
        /// text that DateTime.Parse accepts.
        /// </summary>
        private string _Value;
        public string Value
        { 
            get { return _Value; }
            set
            {
                _Value = value;
                RaisePropertyChanged(nameof(Value));
            }
        }

        /// <summary>
        /// Used only by the "PID Heating Cartridge" key in both directions, in place of Value.
        /// </summary>
        private bool _ValueBool;
        public bool ValueBool
        {
            get { return _ValueBool; }
            set
            {
                _ValueBool = value;
                RaisePropertyChanged(nameof(ValueBool));
            }
        }

        private bool _IsBool = false;
        public bool IsBool
        {
            get { return _IsBool; }
            set
            {
                _IsBool = value;
                RaisePropertyChanged(nameof(IsBool));
            }
        }
    }
    /// <summary>
    /// Adds to DeviceInfoModel the commands that move that field's value between the UI and the
    /// device.
    /// </summary>
    public class FactoryDataModel : DeviceInfoModel
    {
        private CsModbus _modbus;
        private KmModbus _kmModbus;
        private OcModbus _ocModbus;

        /// <summary>
        /// KmModbus and OcModbus are built from the same CsModbus passed here, so base, KM and PID
        /// keys all use that one connection.
        /// </summary>
        public FactoryDataModel(CsModbus modbus)
        {
            _modbus = modbus;
            _kmModbus = new KmModbus(modbus);
            _ocModbus = new OcModbus(modbus);
        }

        private FactoryData _data = new FactoryData();

        private Sensor.CustomerSpecificData _evratoData = new Sensor.CustomerSpecificData();

        private bool _AllowEdit = true;
        public bool AllowEdit
        {
            get { return _AllowEdit; }
            set
            {
                _AllowEdit = value;
                RaisePropertyChanged(nameof(AllowEdit));
            }
        }

        /// <summary>
        /// Created on first access and then reused, so bindings always get the same command
        /// instance.
        /// </summary>
        private RelayCommand<object> _SetCommand;
        public RelayCommand<object> SetCommand
        {
            get
            {
                if (_SetCommand == null)
                {
                    _SetCommand = new RelayCommand<object>(Set, CanSet);
                }
                return _SetCommand;
            }
        }
        private bool IsSetAble = true;
        /// <summary>
        /// IsSetAble starts true and is not changed here, so the command is enabled as long as it
        /// stays true.
        /// </summary>
        private bool CanSet(object parameter)
        {
            return IsSetAble;
        }
        /// <summary>
        /// Writes the current value for the key given by parameter, for example "SerialNumber" or
        /// "PID CalibrationDate". An unknown key, or a read-only key such as "SoftwareVersion",
        /// writes nothing, yet still enters and leaves factory mode.
        /// </summary>
        private void Set(object parameter)
        {
            try
            {
                // Factory mode is entered before the inner try. If this call throws,
                // quitFactoryMode is not called and the catch below handles the error.
                _modbus.setFactoryMode();
                try
                {
                    // A null parameter throws here, inside the inner try, so factory mode is still
                    // left before the outer catch handles the error.
                    switch (parameter.ToString())
                    {
                        case "ProductionCode":
                            _modbus.setProductionCode(Value);
                            break;
                        case "SerialNumber":
                            _modbus.setSerial(Value);
                            break;
                        case "PartNumber":
                            _modbus.setPartNum(Value);
                            break;
                        case "HardwareVersion":
                            _modbus.setHwVersion(Value);
                            break;
                        case "ProductionDate":
                            // A date text that cannot be parsed throws FormatException before
                            // anything is written. The finally block still leaves factory mode.
                            _modbus.setProductionDate(DateTime.Parse(Value));
                            break;
                        case "CalibrationDate":
                            _modbus.setCalDate(DateTime.Parse(Value));
                            break;
                        case "CustomerSerial":
                            _kmModbus.SetSerialEvrato(Value);
                            break;
                        case "MaterialNumber":
                            _kmModbus.SetMaterialNumber(Value);
                            break;
                        case "PID ProductionCode":
                            _ocModbus.setPidProductionCode(Value);
                            break;
                        case "PID SerialNumber":
                            _ocModbus.setPidSerial(Value);
                            break;
                        case "PID PartNumber":
                            _ocModbus.setPidPartNum(Value);
                            break;
                        case "PID HardwareVersion":
                            _ocModbus.setPidHwVersion(Value);
                            break;
                        case "PID ProductionDate":
                            _ocModbus.setPidProductionDate(DateTime.Parse(Value));
                            break;
                        case "PID CalibrationDate":
                            _ocModbus.setPidCalibrationDate(DateTime.Parse(Value));
                            break;
                        case "PID Heating Cartridge":
                            _ocModbus.SetHeatingCartridgeMounted(this.ValueBool);
                            break;
                    }
                }
                finally
                {
                    // Runs on success and on failure alike, so the device never stays in factory
                    // mode after a write attempt.
                    _modbus.quitFactoryMode();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleThemed(ex);
            }
        }

        private RelayCommand<object> _GetCommand;
        private bool IsGetAble = true;

        public RelayCommand<object> GetCommand
        {
            get
            {
                if (_GetCommand == null)
                {
                    _GetCommand = new RelayCommand<object>(Get, CanGet);
                }
                return _GetCommand;
            }
        }

        private bool CanGet(object parameter)
        {
            return IsGetAble;
        }

        /// <summary>
        /// Reads the value for the key given by parameter into Value, or into ValueBool for the
        /// heating cartridge. No factory mode is needed. Unknown keys leave the field unchanged.
        /// </summary>
        private void Get(object parameter)
        {
            try
            {
                switch (parameter.ToString())
                {
                    case "ProductionCode":
                        // "D8" pads the number with zeros to at least eight digits, for example
                        // 1234 becomes "00001234". This format only works on integral types.
                        Value = _modbus.getProductionCode().ToString("D8");
                        break;
                    case "SerialNumber":
                        Value = _modbus.getSerial();
                        break;
                    case "PartNumber":
                        Value = _modbus.getPartNum();
                        break;
                    case "SoftwareVersion":
                        Value = _modbus.getSwVersion();
                        break;
                    case "HardwareVersion":
                        Value = _modbus.getHwVersion();
                        break;
                    case "ProductionDate":
                        // The date is turned to text in the current culture's default format. Set
                        // reads it back with DateTime.Parse.
                        Value = _modbus.getProductionDate().ToString();
                        break;
                    case "CalibrationDate":
                        Value = _modbus.getCalDate().ToString();
                        break;
                    case "CustomerSerial":
                        Value = _kmModbus.GetSerialEvrato();
                        break;
                    case "MaterialNumber":
                        Value = _kmModbus.GetMaterialNumber();
                        break;
                    case "MaxPressure":
                        // There is no Set counterpart for this key, so the value can only be read.
                        Value = _kmModbus.GetMaxPressure().ToString();
                        break;
                    case "PID ProductionCode":
                        Value = _ocModbus.getPidProductionCode();
                        break;
                    case "PID SerialNumber":
                        Value = _ocModbus.getPidSerial();
                        break;
                    case "PID PartNumber":
                        Value = _ocModbus.getPidPartNum();
                        break;
                    case "PID SoftwareVersion":
                        Value = _ocModbus.getPidSwVersion();
                        break;
                    case "PID HardwareVersion":
                        Value = _ocModbus.getPidHwVersion();
                        break;
                    case "PID ProductionDate":
                        Value = _ocModbus.getPidProductionDate().ToString();
                        break;
                    case "PID CalibrationDate":
                        Value = _ocModbus.getPidCalDate().ToString();
                        break;
                    case "PID Heating Cartridge":
                        this.ValueBool = _ocModbus.GetHeatingCartridgeMounted();
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleThemed(ex);
            }
        }
    }
}
