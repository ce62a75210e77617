/*
 * Holds the calibration values of one analog output channel: low and high currents, each paired
 * with an "Is" value, plus a test current. Every setter raises a change notification so bound
 * controls refresh.
 */
using MvvmFoundation.Wpf;
using SensorData;
using System.Windows;
using Utilities;

namespace Sensor_Service_Software.FA5xx.ViewModel
{
    public class AnalogCalibrationChannel : ObservableObject
    {
        #region private vars
        /// <summary>
        /// Defaults are 4 and 20, the ends of a 4–20 mA loop, and 5 for the test current. They last
        /// until an Update call or a binding overwrites them.
        /// </summary>
        private float _CurrentLow = 4f;
        private float _CurrentLowIs;
        private float _CurrentHigh = 20f;
        private float _CurrentHighIs;
        private float _TestCurrent = 5f;
        #endregion

        #region constructor
        public AnalogCalibrationChannel()
        {

        }
        #endregion

        #region public 
        public float CurrentLow
        {
            get { return _CurrentLow; }
            set
            {
                _CurrentLow = value;
                RaisePropertyChanged("CurrentLow");
            }
        }

        public float CurrentLowIs
        {
            get { return _CurrentLowIs; }
            set
            {
                _CurrentLowIs = value;
                RaisePropertyChanged("CurrentLowIs");
            }
        }
        public float CurrentHigh
        {
            get { return _CurrentHigh; }
            set
            {
                _CurrentHigh = value;
                RaisePropertyChanged("CurrentHigh");
            }
        }
        public float CurrentHighIs
        {
            get { return _CurrentHighIs; }
            set
            {
                _CurrentHighIs = value;
                RaisePropertyChanged("CurrentHighIs");
            }
        }
        public float TestCurrent
        {
            get { return _TestCurrent; }
            set
            {
                _TestCurrent = value;
                RaisePropertyChanged("TestCurrent");
            }
        }
        /// <summary>
        /// The old calibration scheme reads only the two "Is" values, so CurrentLow and CurrentHigh
        /// keep their previous or default values.
        /// </summary>
        public void Update(float currentLowIs, float currentHighIs)
        {
            this.CurrentLowIs = currentLowIs;
            this.CurrentHighIs = currentHighIs;
        }

        /// <summary>
        /// The new scheme returns all four values. Each setter raises its own notification, so four
        /// change events fire in this order.
        /// </summary>
        public void Update(float currentLow, float currentLowIs, float currentHigh, float currentHighIs)
        {

            this.CurrentLow = currentLow;
            this.CurrentLowIs = currentLowIs;
            this.CurrentHigh = currentHigh;
            this.CurrentHighIs = currentHighIs;
        }
        #endregion
    }
}
