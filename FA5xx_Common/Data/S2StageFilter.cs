/*
 * Value type holding a filter grade with float boundary and hysteresis.
 */
namespace FA5xx_Common.Data
{
    public struct S2StageFilter
    {
        public ushort FilterGrade;
        public float Boundary;
        public float Hysteresis;
    }
}
