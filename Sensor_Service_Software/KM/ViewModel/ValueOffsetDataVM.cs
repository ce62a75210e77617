/*
 * Bindable wrapper over a ValueOffset; each property reads and writes the wrapped object and
 * raises a change notification under its own name.
 */
using System;

using MvvM_Helpers.ViewModel;

namespace Sensor_Service_Software.KM.ViewModel
{
	public class ValueOffsetDataVM : DataViewModel<ValueOffset>
	{
		public ValueOffsetDataVM()
		{
			// Creates the wrapped object up front, so every getter and setter has data from the
			// first use.
			base.Data = new ValueOffset();
		}
		public string Name
		{
			get { return Data.Name; }
			set
			{
				Data.Name = value;
				RaisePropertyChanged("Name");
			}
		}
		public float Value
		{
			get { return Data.Value; }
			set
			{
				Data.Value = value;
				RaisePropertyChanged("Value");
			}
		}
		public UInt16 Register
		{
			get { return Data.Register; }
			set
			{
				Data.Register = value;
				RaisePropertyChanged("Register");
			}
		}
		public string Unit
		{
			get { return Data.Unit; }
			set
			{
				Data.Unit = value;
				RaisePropertyChanged("Unit");
			}
		}
	}
}
