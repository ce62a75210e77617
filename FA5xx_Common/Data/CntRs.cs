/*
 * Value type holding two unsigned 32-bit fields, CntR and CntS, copied on assignment.
 */
using System;

namespace FA5xx_Common.Data
{
    public struct CntRs
    {
        public UInt32 CntR;
        public UInt32 CntS;
    }
}
