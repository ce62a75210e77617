/*
 * One calibration pair; PidCalibrationItem prints Raw with one decimal and Reference with three.
 */
namespace OcModbusLib.Data
{
    public class PidCalibrationPoint
    {
        public float Raw;
        public float Reference;
    }
}
