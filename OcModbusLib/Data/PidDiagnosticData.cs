/*
 * Flat snapshot of diagnostic readings as auto-properties: UInt32 counters and state words
 * alongside float measurements, all zero on construction. No member computes anything, so paired
 * values such as the filtered, clipped and raw variants are only as consistent as the code that
 * fills them.
 */
using System;

namespace OcModbusLib.Data
{
    public class PidDiagnosticData
    {
        public UInt32 TimeStamp { get; set; }
        public UInt32 CommandReference { get; set; }
        public UInt32 ValveAndPumpState { get; set; }
        public float JumoPressureP0 { get; set; }
        public float PidVoltage { get; set; }
        public float PidIllumination { get; set; }
        public float PidCurrent { get; set; }
        public float JumoPressureP1 { get; set; }
        public float JumoTemperatureP1 { get; set; }
        public float VolumePollution { get; set; }
        public float VolumePollutionOffset { get; set; }
        public float OilVaporFast { get; set; }       
        public float OilVapor { get; set; }       
        public float FaGasTemperature { get; set; }     
        public float FaGasHumidity { get; set; }        
        public float FaGasDewpoint { get; set; }        
        /// <summary>
        /// StepNumber and MaximalStep are independent; nothing here keeps StepNumber within
        /// MaximalStep.
        /// </summary>
        public UInt32 StepNumber { get; set; }      
        public UInt32 MaximalStep { get; set; }     
        public float PidVoltageFiltered { get; set; }   
        /// <summary>
        /// Held as a raw UInt32 separate from TimeStamp; no conversion to DateTime happens here.
        /// </summary>
        public UInt32 UTC { get; set; }
        public float OilVaporInternal { get; set; }     
        public float OilVaporNFH { get; set; }      
        public float OilVaporFastClipped { get; set; }      
        public float OilVaporInternalClipped { get; set; }      
        public float OilVaporClipped { get; set; }      
        public float PidVoltageRaw     { get; set; }
        public float PidIlluminationRaw { get; set; }


    }
}
