/*
 * Base view model for the FO pages that stores the FoModbus sensor passed in, so derived view
 * models can read and write through it.
 */
using Utilities;
using MvvmFoundation.Wpf;
using System.IO.Ports;
using Sensor_Service_Software.Sensor;
using Sensor_Service_Software.Model;
using CsControlsLib.ViewModel;
using CS.FO.Modbus.Model;

namespace Sensor_Service_Software.FO5xx.ViewModel
{
	public class FoBaseVM : ObservableObject
	{
		protected CS.FO.Modbus.FoModbus _sensor;

		public FoBaseVM(CS.FO.Modbus.FoModbus sensor)
		{
			_sensor = sensor;
		}
	}
}
