/*
 * Groups the FO settings sections: general settings bound to the raw connection, and oil selection
 * bound to an FoModbus wrapper over that connection.
 */
using CS.FO.Modbus;
using ModbusLib;

namespace Sensor_Service_Software.DeviceSpecific.ViewModel
{
    // View model of the device specific settings user control for FO sensors.
    public class FoSettingsVM
    {
        public FoSettingsVM(CsModbus modbus)
        {
            FoModbus foModbus = new FoModbus(modbus);

            GeneralSettingsData = new Sensor_Service_Software.UserControls.ViewModel.GeneralSettingsVM(modbus);
            OilSelectionData = new FO5xx.ViewModel.FoOilSelectionVM(foModbus);
        }

        /// <summary>
        /// The class does not derive from ObservableObject, so replacing these properties after
        /// construction would not notify the view.
        /// </summary>
        public Sensor_Service_Software.UserControls.ViewModel.GeneralSettingsVM GeneralSettingsData
        {
            get; set;
        }

        public FO5xx.ViewModel.FoOilSelectionVM OilSelectionData
        {
            get; set;
        }

    }
}
