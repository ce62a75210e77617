/*
 * Plain data for one offset: label, float value, register address and unit.
 */
using System;

namespace Sensor_Service_Software.KM.ViewModel
{
	public class ValueOffset
	{
		public string Name { get; set; }
		public float Value { get; set; }
		public UInt16 Register { get; set; }
    public string Unit { get; set; }
  }
}
