/*
 * Keeps serial link settings as plain properties, filled with defaults by Init, which the
 * constructor calls.
 */
namespace SensorData
{
    public class Rs485Setting
    {
        public byte ID { get; set; }
        public byte Baud { get; set; }
        public byte Stop { get; set; }
        public byte Par { get; set; }

        public bool Enable { get; set; }
        public ushort WordOrder { get; set; }
        public Rs485Setting()
        {
            Init();
        }
        /// <summary>
        /// Overwrites all six properties, discarding any values set earlier.
        /// </summary>
        public void Init()
        {
            this.ID = 1;
            this.Baud = 4;
            this.Stop = 0;
            this.Par = 1;
            this.Enable = true;
            this.WordOrder = (ushort)eMbWordOrder.CsNetWordOrder;
        }
    }
}
