using FaModbusLib;
using FA5xx_Common;

namespace Sensor_Service_Software.FA5xx.ViewModel
{
    // Base of the view models of one offset record (standard offset, one-point calibration): its
    // counts, temperature, sensor and reference dew point and relative humidity offset.
    public class FaOffsetBaseVM : FaBaseVM
    {
        protected Offset _Offset = new Offset();

        public FaOffsetBaseVM(FaModbus sensor) : base(sensor)
        {
        }

        public ushort Cnt
        {
            get { return _Offset.Cnt; }
            set { _Offset.Cnt = value; RaisePropertyChanged("Cnt"); }
        }
        public float Temp
        {
            get { return _Offset.Temp; }
            set { _Offset.Temp = value; RaisePropertyChanged("Temp"); }
        }
        public float SensorDp
        {
            get { return _Offset.SensorDp; }
            set { _Offset.SensorDp = value; RaisePropertyChanged("SensorDp"); }
        }
        public float RefDp
        {
            get { return _Offset.RefDp; }
            set { _Offset.RefDp = value; RaisePropertyChanged("RefDp"); }
        }
        public float RelHumOffset
        {
            get { return _Offset.RelHumOffset; }
            set { _Offset.RelHumOffset = value; RaisePropertyChanged("RelHumOffset"); }
        }
    }
}
