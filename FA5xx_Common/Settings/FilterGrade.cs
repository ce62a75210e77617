namespace FA5xx_Common
{
    /// <summary>
    /// Input filter grade and the two-stage filter, as FaModbus reads and writes them at register 62500.
    /// </summary>
    public class FilterGrade
    {
        public ushort InputFilterGrade;
        public ushort Filter2StageGrade;
        public S2StageFilter[] Filter2Stage = new S2StageFilter[2];
    }
}
