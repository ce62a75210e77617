/*
 * Holds the three customer-specific text fields that CS_Sensor.GetCustomerSpecificData fills in.
 * CustomerSpecificDataVM exposes them for binding: each setter writes straight into Data and
 * raises a change notification under the property's name.
 */
using MvvM_Helpers.ViewModel;

namespace Sensor_Service_Software.Sensor
{
    public class CustomerSpecificData
    {
        public string CustomerSerial { get; set; }
        public string MaterialNumber { get; set; }
        /// <summary>
        /// CS_Sensor fills this text with ToString of the pressure value read from the device.
        /// </summary>
        public string MaxPressure { get; set; }
    }

    public class CustomerSpecificDataVM : DataViewModel<CustomerSpecificData>
    {
        public CustomerSpecificDataVM()
        {
            Data = new CustomerSpecificData();
        }

        public string CustomerSerial
        {
            get { return Data.CustomerSerial; }
            set
            {
                Data.CustomerSerial = value;
                RaisePropertyChanged("CustomerSerial");
            }
        }

        public string MaterialNumber
        {
            get { return Data.MaterialNumber; }
            set
            {
                Data.MaterialNumber = value;
                RaisePropertyChanged("MaterialNumber");
            }
        }


        public string MaxPressure
        {
            get { return Data.MaxPressure; }
            set
            {
                Data.MaxPressure = value;
                RaisePropertyChanged("MaxPressure");
            }
        }
    }
}
