/*
 * Models calibration points for the FA screens. SensorCalibrationPoint holds one point:
 * temperature, three counter values, frost point and relative humidity, each behind a property
 * whose setter stores the value and raises PropertyChanged under a hard-coded name.
 * CalPointSettings holds a list of such points plus one separate point, and derives from the
 * generic Settings base with itself as the type argument.
 */
using MvvmFoundation.Wpf;
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows;
using Utilities;

namespace Sensor_Service_Software.FA5xx.Model
{
    public class SensorCalibrationPoint : ObservableObject
    {
        float _temp;
        UInt32 _cntM;
        UInt32 _cntR;
        UInt32 _cntS;
        float _frostP;
        double _relHum;

        public SensorCalibrationPoint() { }
        /// <summary>
        /// Copies all six fields straight into the new object without raising notifications; since
        /// they are value types, editing the copy leaves cp unchanged.
        /// </summary>
        public SensorCalibrationPoint(SensorCalibrationPoint cp)
        {
            _temp = cp._temp;
            _cntR = cp._cntR;
            _cntS = cp._cntS;
            _cntM = cp._cntM;
            _frostP = cp._frostP;
            _relHum = cp._relHum;
        }


        /// <summary>
        /// Arguments come in the order R, S, M, unlike the field order M, R, S; relHum arrives as
        /// float and widens to double.
        /// </summary>
        public SensorCalibrationPoint(float temp, UInt32 cntr, UInt32 cnts, UInt32 cntm, float fp, float relHum)
        {
            this._temp = temp;
            this._cntR = cntr;
            this._cntS = cnts;
            this._cntM = cntm;
            _frostP = fp;
            _relHum = relHum;
        }


        public float Temp
        {
            get { return _temp; }
            set
            {
                _temp = value;
                // The name string must match the property name or bound views will not refresh;
                // setters notify even when the value is unchanged.
                RaisePropertyChanged("Temp");
            }
        }

        public UInt32 CntM
        {
            get { return _cntM; }
            set
            {
                _cntM = value;
                RaisePropertyChanged("CntM");
            }
        }


        public UInt32 CntR
        {
            get { return _cntR; }
            set
            {
                _cntR = value;
                RaisePropertyChanged("CntR");
            }
        }

        public UInt32 CntS
        {
            get { return _cntS; }
            set
            {
                _cntS = value;
                RaisePropertyChanged("CntS");
            }
        }

        public float FrostP
        {
            get { return _frostP; }
            set
            {
                _frostP = value;
                RaisePropertyChanged("FrostP");
            }
        }


        public double RelHum
        {
            get { return _relHum; }
            set
            {
                _relHum = value;
                RaisePropertyChanged("RelHum");
            }
        }

    }


    public class CalPointSettings : Settings<CalPointSettings>
    {
        /// <summary>
        /// Public fields, left null by the constructor.
        /// </summary>
        public ObservableCollection<SensorCalibrationPoint> CalPointList;
        public SensorCalibrationPoint TempCalPoint;

        public CalPointSettings()
        {
        }

    }
}
