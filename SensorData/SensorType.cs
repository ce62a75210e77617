/*
 * The sensor families the program tells apart, and the code signature each reports in its
 * identity block (CsModbus.GetCodeSignature / GetCodeSignatureApp).
 */
using System;

namespace SensorData
{
    public enum eType
    {
        FA,
        FO,
        KM,
        KM422,
        Km50H,
        OC
    }

    public static class SensorType
    {
        public static uint GetCodeSignature(eType type)
        {
            switch (type)
            {
                case eType.FA: return 0x0501;
                case eType.FO: return 0x0502;
                case eType.KM: return 0x0503;
                case eType.KM422: return 0x0504;
                case eType.Km50H: return 0x0505;
                case eType.OC: return 0x0506;
                default: throw new ArgumentOutOfRangeException(nameof(type));
            }
        }
    }
}
