/*
 * Reads and writes settings, calibration data and live measurements of a device over Modbus
 * holding registers, at the fixed addresses declared at the top. Most methods pack fields in a set
 * order with a ModbusStreamWriter and send them in one WriteMultipleRegisters call, or fetch a
 * register block with ReadHoldingRegisters and unpack it with a ModbusStreamReader in the same
 * order. Both the writer and the reader take the word order from the current CsModbus, so 32-bit
 * values are split and joined the way that connection expects. Single values use the CsModbus
 * getU32, getFloat, setU32 and setFloat helpers instead. The only state is the CsModbus reference,
 * and the two calibration-table methods raise its read timeout for the duration of one transfer.
 */
using ModbusLib;
using System;
using System.Collections.Generic;
using System.Linq;
using FA5xx_Common;
using HumCalibration;

namespace FaModbusLib
{
    /// <summary>
    /// Wraps a CsModbus connection. Each field order and register count below must match the
    /// device's layout exactly, because the reader and writer carry no field markers and a mismatch
    /// shifts every value that follows.
    /// </summary>
    public class FaModbus
    {
        /// <summary>
        /// A 32-bit counter that getRTCount and getRTCountRaw read here. ResetRTCount writes to
        /// MOD_ADR_RTCOUNT_PROD instead.
        /// </summary>
        public const UInt16 MOD_ADR_RTCOUNT         = 14;

        /// <summary>
        /// Offsets in this block step by 2 because each value is a 32-bit float and a Modbus
        /// register holds 16 bits.
        /// </summary>
        public const UInt16 MOD_ADR_ACTUAL_DATA     = 1000;
        public const UInt16 MOD_ADR_TEMP_C          = (MOD_ADR_ACTUAL_DATA + 0);
        public const UInt16 MOD_ADR_TEMP_F          = (MOD_ADR_ACTUAL_DATA + 2);
        public const UInt16 MOD_ADR_RELHUM          = (MOD_ADR_ACTUAL_DATA + 4);
        public const UInt16 MOD_ADR_FP              = (MOD_ADR_ACTUAL_DATA + 6);
        public const UInt16 MOD_ADR_DP              = (MOD_ADR_ACTUAL_DATA + 6);

        public const UInt16 MOD_ADR_DEVSTAT         = 1100;

        public const UInt16 MOD_ADR_SYS_PRES_SET    = 2012;
        public const UInt16 MOD_ADR_ONEPC_VAL       = 2018;
        public const UInt16 MOD_ADR_ONEPC_DAT       = 2020;
        public const UInt16 MOD_ADR_INTERNAL_PRES   = 2036;
        public const UInt16 MOD_ADR_ONEPC_DATE      = 2450;

        public const UInt16 MOD_ADR_RTCOUNT_PROD    = 60028;

        /// <summary>
        /// Raw measurement block. The entries at +0 to +8 are 32-bit values, two registers apart.
        /// getCntRS reads +0 to +5 in a single request.
        /// </summary>
        public const UInt16 MOD_ADR_RAW_ACTUAL_DATA = 61000;
        public const UInt16 MOD_ADR_CNTR            = (MOD_ADR_RAW_ACTUAL_DATA + 0);
        public const UInt16 MOD_ADR_FREQR           = (MOD_ADR_RAW_ACTUAL_DATA + 2);
        public const UInt16 MOD_ADR_CNTS            = (MOD_ADR_RAW_ACTUAL_DATA + 4);
        public const UInt16 MOD_ADR_FREQS           = (MOD_ADR_RAW_ACTUAL_DATA + 6);
        public const UInt16 MOD_ADR_CNTM            = (MOD_ADR_RAW_ACTUAL_DATA + 8);
        /// <summary>
        /// Equals MOD_ADR_RAW_ACTUAL_DATA + 22. getActAutoCalOffset reads it together with the
        /// temperature at +30.
        /// </summary>
        public const UInt16 MOD_ADR_ACTAUTOCALOFFSET = 61022;
        public const UInt16 MOD_ADR_CAPRAT          = (MOD_ADR_RAW_ACTUAL_DATA + 24);
        public const UInt16 MOD_ADR_TEMP_RAW        = (MOD_ADR_RAW_ACTUAL_DATA + 26);
        public const UInt16 MOD_ADR_ACTAUTOCALTEMERATURE = 61030;
        public const UInt16 MOD_ADR_PRESSURE_RAW    = (MOD_ADR_RAW_ACTUAL_DATA + 36);

        /// <summary>
        /// Start of the calibration point table: a count register followed by the packed points, as
        /// laid out in setCalVal.
        /// </summary>
        public const UInt16 MOD_ADR_CALVAL          = 62000;
        public const UInt16 MOD_ADR_CALTEMPVAL      = 62004;
        public const UInt16 MOD_ADR_BOUNDARY        = 62006;
        public const UInt16 MOD_ADR_STDOFFSET       = 62008;
        public const UInt16 MOD_ADR_AMBTEMPOFFSET   = 62010;
        public const UInt16 MOD_ADR_LINEAR_COEF     = 62012;
        public const UInt16 MOD_ADR_ONEPOINTCALIB   = 62014;
        public const UInt16 MOD_ADR_BOUNDARY_EXT    = 62016;
        public const UInt16 MOD_ADR_AUTOCALOFFSET   = 62018;
        public const UInt16 MOD_ADR_AUTOTEMPCOMP    = 62020;
        public const UInt16 MOD_ADR_AUTOTEMPCOMPSTABILITY = 62022;

        public const UInt16 MOD_ADR_INPUTFILTERGRADE = 62500;

        /// <summary>
        /// Each string block starts where the one before it ends: 59004 + 32 = 59036, 59036 + 32 =
        /// 59068, and so on up to 59164 + 50 = 59214, which is MOD_ADR_IOL_DEFAULTS. A SIZE
        /// constant is both the register count of a read and the length passed to ReadString or
        /// Write.
        /// </summary>
        public const UInt16 MOD_ADR_IOL_VENDORID = 59000;
        public const UInt16 MOD_ADR_IOL_DEVICEID = 59002;
        public const UInt16 MOD_ADR_IOL_VENDORNAME = 59004;
        public const UInt16 MOD_ADR_IOL_VENDORNAMESIZE = 32;
        public const UInt16 MOD_ADR_IOL_VENDORTEXT = 59036;
        public const UInt16 MOD_ADR_IOL_VENDORTEXTSIZE = 32;
        public const UInt16 MOD_ADR_IOL_PRODUCTNAME = 59068;
        public const UInt16 MOD_ADR_IOL_PRODUCTNAMESIZE = 32;
        public const UInt16 MOD_ADR_IOL_PRODUCTID = 59100;
        public const UInt16 MOD_ADR_IOL_PRODUCTIDSIZE = 32;
        public const UInt16 MOD_ADR_IOL_PRODUCTTEXT = 59132;
        public const UInt16 MOD_ADR_IOL_PRODUCTTEXTSIZE = 32;
        public const UInt16 MOD_ADR_IOL_PRODUCTURI = 59164;
        public const UInt16 MOD_ADR_IOL_PRODUCTURISIZE = 50;
        public const UInt16 MOD_ADR_IOL_DEFAULTS = 59214;

        /// <summary>
        /// The connection used by every call. The constructor and setter do not check it for null,
        /// so a null value only fails when a method is first used.
        /// </summary>
        private CsModbus _Modbus = null;

        public FaModbus(CsModbus modbus)
        {
            this._Modbus = modbus;
        }
        /// <summary>
        /// Each method reads this field when it is called, so assigning a new CsModbus sends all
        /// later calls to that connection.
        /// </summary>
        public CsModbus Modbus
        {
            get
            {
                return this._Modbus;
            }
            set
            {
                this._Modbus = value;
            }
        }
        /// <summary>
        /// Sends the whole calibration table in one write: a 16-bit count, then each point in
        /// ascending FrostP order. Each point is Temp, CntR, CntS, CntM, FrostP and RelHum, with
        /// RelHum cast to float. getCalVal reads the same layout.
        /// </summary>
        public void setCalVal(List<CalibrationPoint> calPointList)
        {
            ModbusStreamWriter mStrWriter = new ModbusStreamWriter(this._Modbus.WordOrder);

            /* Sort ascending */
            calPointList = calPointList.OrderBy(x => x.FrostP).ToList();

            // The count goes first so the reader knows how many points follow. An empty list sends
            // just a zero count.
            mStrWriter.Write((UInt16)calPointList.Count);

            foreach (var calElement in calPointList)
            {
                mStrWriter.Write(calElement.Temp);
                mStrWriter.Write(calElement.CntR);
                mStrWriter.Write(calElement.CntS);
                mStrWriter.Write(calElement.CntM);
                mStrWriter.Write(calElement.FrostP);
                mStrWriter.Write((float)calElement.RelHum);
            }
            // Saved before the change so that the finally block can put the caller's timeout back.
            Int32 oldtimeout = this._Modbus.Interface.GetReadTimeout();

            /* Modify read timeout (needed for slower modbus connections e.g. RS485 */
            this._Modbus.Interface.SetReadTimeout(3000);
            try
            {
                this._Modbus.Interface.WriteMultipleRegisters(MOD_ADR_CALVAL, mStrWriter.GetBuffer());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs whether the write succeeds or throws, so a failed transfer does not leave
                // the connection on the longer timeout.
                this._Modbus.Interface.SetReadTimeout(oldtimeout);
            }
        }
        /// <summary>
        /// Reads the calibration table back into a list, using the layout that setCalVal writes.
        /// The read timeout is raised for this read and restored in finally, even if the read or
        /// the parse throws.
        /// </summary>
        public List<CalibrationPoint> getCalVal()
        {
            int numPts;

            /* Restore default timeout at the end of the function */
            Int32 oldtimeout = this._Modbus.Interface.GetReadTimeout();

            /* Modify read timeout (needed for slower modbus connections e.g. RS485 */
            this._Modbus.Interface.SetReadTimeout(3000);

            // Created before the try so that it can be returned after the finally block. It is
            // empty when the device reports zero points.
            List<CalibrationPoint> calPointList = new List<CalibrationPoint>();
            try
            {
                // Reads (20 * 6) + 1 = 121 registers: one count register plus 120 more. A point
                // takes 12 registers (two per float and per 32-bit count), so the block holds the
                // count and ten points.
                ModbusStreamReader mStrReader = new ModbusStreamReader(_Modbus.Interface.ReadHoldingRegisters(MOD_ADR_CALVAL, (20 * 6) + 1), this._Modbus.WordOrder);
                {
                    // The device's count decides how many points are parsed. Registers after the
                    // last counted point are ignored.
                    numPts = mStrReader.ReadU16();
                    for (int i = 0; i < numPts; i++)
                    {
                        float Temp = mStrReader.ReadFloat();
                        UInt32 CntR = mStrReader.ReadU32();
                        UInt32 CntS = mStrReader.ReadU32();
                        UInt32 CntM = mStrReader.ReadU32();
                        float FrostP = mStrReader.ReadFloat();
                        float RelHum = mStrReader.ReadFloat();

                        // The constructor takes its arguments in a different order from the wire
                        // order (Temp, FrostP, CntM, CntR, CntS, RelHum). Keep the read order
                        // above and this argument order independent when changing either one.
                        calPointList.Add(new CalibrationPoint
                        (
                            Temp,
                            FrostP,
                            CntM,
                            CntR,
                            CntS,
                            RelHum
                         ));
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this._Modbus.Interface.SetReadTimeout(oldtimeout);
            }
            return calPointList;
        }

        /// <summary>
        /// Write temperature compensation to device
        /// </summary>
        /// <param name="dat"></param>
        /// <param name="enabled"></param>
        public void setTempCompVal(CalibrationPoint dat, bool enabled)
        {
            // Layout is a 32-bit enable flag (1 or 0), then Temp, CntR, CntS, CntM, FrostP and
            // RelHum as float. That is 7 values of 2 registers each, which is the 14 registers
            // getTempCompVal reads back.
            ModbusStreamWriter mStrWriter = new ModbusStreamWriter(this._Modbus.WordOrder);

            mStrWriter.Write((UInt32)(enabled ? 1 : 0));
            mStrWriter.Write(dat.Temp);
            mStrWriter.Write(dat.CntR);
            mStrWriter.Write(dat.CntS);
            mStrWriter.Write(dat.CntM);
            mStrWriter.Write(dat.FrostP);
            mStrWriter.Write((float)dat.RelHum);

            this._Modbus.Interface.WriteMultipleRegisters(MOD_ADR_CALTEMPVAL, mStrWriter.GetBuffer());
        }
        /// <summary>
        /// Read temperature compensation from device
        /// </summary>
        /// <param name="dat"></param>
        public bool getTempCompVal(ref CalibrationPoint dat)
        {
            // Reads 7 * 2 = 14 registers, matching the seven 32-bit values that setTempCompVal
            // writes.
            ModbusStreamReader mStrReader = new ModbusStreamReader(_Modbus.Interface.ReadHoldingRegisters(MOD_ADR_CALTEMPVAL, 7 * 2), this._Modbus.WordOrder);

            // Any nonzero 32-bit value counts as enabled. The remaining fields overwrite the
            // caller's point in place.
            bool enabled = mStrReader.ReadU32() != 0;

            dat.Temp    = mStrReader.ReadFloat();
            dat.CntR    = mStrReader.ReadU32();
            dat.CntS    = mStrReader.ReadU32();
            dat.CntM    = mStrReader.ReadU32();
            dat.FrostP  = mStrReader.ReadFloat();
            dat.RelHum  = mStrReader.ReadFloat();

            return enabled;
        }
        /// <summary>
        /// Write temperature offset baseline to device (relevant for the automatic temperature compensation)
        /// </summary>
        /// <param name="val"></param>
        public void setAmbientTempOffset(float val) 
        {
            ModbusStreamWriter mStrWriter = new ModbusStreamWriter(this._Modbus.WordOrder);

            mStrWriter.Write(val);

            this._Modbus.Interface.WriteMultipleRegisters(MOD_ADR_AMBTEMPOFFSET, mStrWriter.GetBuffer());
        }
        /// <summary>
        /// Read temperature offset baseline from device (relevant for the automatic temperature compensation)
        /// </summary>
        public float getAmbientTempOffset()
        {
            // Reads 2 * 1 = 2 registers, which hold the single float.
            ModbusStreamReader mStrReader = new ModbusStreamReader(_Modbus.Interface.ReadHoldingRegisters(MOD_ADR_AMBTEMPOFFSET, 2 * 1), this._Modbus.WordOrder);

            return mStrReader.ReadFloat();
        }
        /// <summary>
        /// Sets various filter setting in thew device
        /// </summary>
        /// <param name="set"></param>
        public void SetInputFilterGrade(FilterGrade set)
        {
            // Layout is two 16-bit grades, then two stages of grade, Boundary and Hysteresis.
            // GetInputFilterGrade reads 2 + 2 * (1 + 2 + 2) = 12 registers in this layout.
            ModbusStreamWriter mStrWriter = new ModbusStreamWriter(this._Modbus.WordOrder);

            mStrWriter.Write(set.InputFilterGrade);
            mStrWriter.Write(set.Filter2StageGrade);

            // Exactly two stages are sent, so Filter2Stage must have at least two entries or the
            // indexer throws.
            for (int i = 0; i < 2; i++)
            {
                mStrWriter.Write(set.Filter2Stage[i].FilterGrade);
                mStrWriter.Write(set.Filter2Stage[i].Boundary);
                mStrWriter.Write(set.Filter2Stage[i].Hysteresis);
            }
            this._Modbus.Interface.WriteMultipleRegisters(MOD_ADR_INPUTFILTERGRADE, mStrWriter.GetBuffer());
        }
        /// <summary>
        /// Gets various filter setting from the device
        /// </summary>
        /// <returns></returns>
        public FilterGrade GetInputFilterGrade() 
        {
            FilterGrade tmp = new FilterGrade();
            // Reads 6 * 2 = 12 registers: two 16-bit grades, then per stage a 16-bit grade and two
            // floats.
            ModbusStreamReader mStrReader = new ModbusStreamReader(_Modbus.Interface.ReadHoldingRegisters(MOD_ADR_INPUTFILTERGRADE, 6 * 2), this._Modbus.WordOrder);

            tmp.InputFilterGrade = mStrReader.ReadU16();
            tmp.Filter2StageGrade = mStrReader.ReadU16();

            for (int i = 0; i < 2; i++)
            {
                tmp.Filter2Stage[i].FilterGrade = mStrReader.ReadU16();
                tmp.Filter2Stage[i].Boundary = mStrReader.ReadFloat();
                tmp.Filter2Stage[i].Hysteresis = mStrReader.ReadFloat();
            }
            return tmp;
        }
        /// <summary>
        /// Write AutoCal boundaries to the device
        /// </summary>
        /// <param name="set"></param>
        public void setBoundary(Boundary set)
        {
            // Two flags share one 16-bit word: AutoCalEnable sets the low byte (0x0001) and
            // BoundaryEnable sets the high byte (0x0100). With both set the word is 0x0101.
            ushort BoundaryState = 0;

            if (set.AutoCalEnable == true)
            {
                BoundaryState |= 0x0001;
            }
            if (set.BoundaryEnable == true)
            {
                BoundaryState |= 0x0100;
            }
            ModbusStreamWriter mStrWriter = new ModbusStreamWriter(this._Modbus.WordOrder);

            mStrWriter.Write(BoundaryState);
            // The reload flag has a separate 16-bit register. After the two words come seven
            // floats, 2 + 14 = 16 registers, the count that getBoundary reads.
            mStrWriter.Write((ushort)(set.AutoCalReloadEnable == true ? 0x0001 : 0x0000));
            mStrWriter.Write(set.UpperBoundary);
            mStrWriter.Write(set.LowerBoundary);
            mStrWriter.Write(set.AutoCalOffset);
            mStrWriter.Write(set.AutoCalResetVal);
            mStrWriter.Write(set.BoundaryRandomOffset);
            mStrWriter.Write(set.AutoCalBndLow);
            mStrWriter.Write(set.BoundaryRandomDeviation);

            this._Modbus.Interface.WriteMultipleRegisters(MOD_ADR_BOUNDARY, mStrWriter.GetBuffer());
        }
        /// <summary>
        /// Read AutoCal boundaries from the device
        /// </summary>
        public Boundary getBoundary()
        {
            Boundary boundary = new Boundary();
            // Reads 8 * 2 = 16 registers: two 16-bit words and seven floats, in setBoundary's
            // order.
            ModbusStreamReader mStrReader = new ModbusStreamReader(_Modbus.Interface.ReadHoldingRegisters(MOD_ADR_BOUNDARY, 8 * 2), this._Modbus.WordOrder);

            ushort BoundaryState = mStrReader.ReadU16();
            // Each flag checks its whole byte, so any nonzero bit in that byte counts. For
            // example, 0x0200 reads as AutoCalEnable false and BoundaryEnable true.
            boundary.AutoCalEnable = (BoundaryState & 0x00FF) == 0 ? false : true;
            boundary.BoundaryEnable = (BoundaryState & 0xFF00) == 0 ? false : true;
            boundary.AutoCalReloadEnable = mStrReader.ReadU16() == 0 ? false : true;
            boundary.UpperBoundary = mStrReader.ReadFloat();
            boundary.LowerBoundary = mStrReader.ReadFloat();
            boundary.AutoCalOffset = mStrReader.ReadFloat();
            boundary.AutoCalResetVal = mStrReader.ReadFloat();
            boundary.BoundaryRandomOffset = mStrReader.ReadFloat();
            boundary.AutoCalBndLow = mStrReader.ReadFloat();
            boundary.BoundaryRandomDeviation = mStrReader.ReadFloat();

            return boundary;
        }
        /// <summary>
        /// Write AutoCal extended boundary settings (like AutoCalibrationDelay) to device
        /// </summary>
        /// <param name="set"></param>
        public void setBoundaryExtended(BoundaryExtended set)
        {
            ModbusStreamWriter mStrWriter = new ModbusStreamWriter(this._Modbus.WordOrder);

            mStrWriter.Write(set.AutoCalDelay);

            this._Modbus.Interface.WriteMultipleRegisters(MOD_ADR_BOUNDARY_EXT, mStrWriter.GetBuffer());
        }
        /// <summary>
        /// Read AutoCal extended boundary settings (like AutoCalibrationDelay) from device
        /// </summary>
        /// <returns></returns>
        public BoundaryExtended getBoundaryExtended()
        {
            BoundaryExtended tmp = new BoundaryExtended();
            // Reads 2 * 1 = 2 registers, which hold AutoCalDelay as one 32-bit value.
            ModbusStreamReader mStrReader = new ModbusStreamReader(_Modbus.Interface.ReadHoldingRegisters(MOD_ADR_BOUNDARY_EXT, 2 * 1), this._Modbus.WordOrder);

            tmp.AutoCalDelay = mStrReader.ReadU32();
            
            return tmp;
        }

        /// <summary>
        /// Writes Cnt, Temp, SensorDp, RefDp and RelHumOffset to the one-point calibration block.
        /// getOnePointCalibration reads that order back as a 16-bit Cnt and four floats.
        /// </summary>
        public void setOnePointCalibration(Offset odat) 
        {

            ModbusStreamWriter mStrWriter = new ModbusStreamWriter(this._Modbus.WordOrder);

            mStrWriter.Write(odat.Cnt);
            mStrWriter.Write(odat.Temp);
            mStrWriter.Write(odat.SensorDp);
            mStrWriter.Write(odat.RefDp);
            mStrWriter.Write(odat.RelHumOffset);

            this._Modbus.Interface.WriteMultipleRegisters(MOD_ADR_ONEPOINTCALIB, mStrWriter.GetBuffer());
        }

        public Offset getOnePointCalibration() 
        {
            Offset tmp = new Offset();

            // Reads 1 + 2 + 2 + 2 + 2 = 9 registers: a 16-bit Cnt followed by four two-register
            // floats.
            ModbusStreamReader mStrReader = new ModbusStreamReader(_Modbus.Interface.ReadHoldingRegisters(MOD_ADR_ONEPOINTCALIB, 1 + 2 + 2 + 2 + 2), this._Modbus.WordOrder);

            tmp.Cnt = mStrReader.ReadU16();
            tmp.Temp = mStrReader.ReadFloat();
            tmp.SensorDp = mStrReader.ReadFloat();
            tmp.RefDp = mStrReader.ReadFloat();
            tmp.RelHumOffset = mStrReader.ReadFloat();

            return tmp;
        }

        public void setAutoCalTempComp(AutoCalibrationTemperatureCompensation set)
        {
            ModbusStreamWriter mStrWriter = new ModbusStreamWriter(this._Modbus.WordOrder);
            // The flag is sent as a 16-bit 1 or 0, followed by four floats. That is the 1 + 4 * 2
            // = 9 registers getAutoCalTempComp reads.
            mStrWriter.Write((ushort)((set.Enable == true) ? 1 : 0));
            mStrWriter.Write(set.TempLow);
            mStrWriter.Write(set.FactorLow);
            mStrWriter.Write(set.TempHigh);
            mStrWriter.Write(set.FactorHigh);
            this._Modbus.Interface.WriteMultipleRegisters(MOD_ADR_AUTOTEMPCOMP, mStrWriter.GetBuffer());
        }

        public AutoCalibrationTemperatureCompensation getAutoCalTempComp()
        {
            AutoCalibrationTemperatureCompensation tmp = new AutoCalibrationTemperatureCompensation();
            ModbusStreamReader mStrReader = new ModbusStreamReader(_Modbus.Interface.ReadHoldingRegisters(MOD_ADR_AUTOTEMPCOMP, 1 + 4 * 2), this._Modbus.WordOrder);
            // Any nonzero 16-bit value reads as enabled.
            tmp.Enable = mStrReader.ReadU16() != 0;
            tmp.TempLow = mStrReader.ReadFloat();
            tmp.FactorLow = mStrReader.ReadFloat();
            tmp.TempHigh = mStrReader.ReadFloat();
            tmp.FactorHigh = mStrReader.ReadFloat();
            return tmp;
        }

        public void setAutoCalStability(AutoCalibrationStability set)
        {
            ModbusStreamWriter mStrWriter = new ModbusStreamWriter(this._Modbus.WordOrder);
            // Layout is a 16-bit flag, Prescaler, then TemperatureDeviation. getAutoCalStability
            // reads this as two 16-bit words and a float, 2 * 2 = 4 registers.
            mStrWriter.Write((ushort)((set.Enable == true) ? 1 : 0));
            mStrWriter.Write(set.Prescaler);
            mStrWriter.Write(set.TemperatureDeviation);
            this._Modbus.Interface.WriteMultipleRegisters(MOD_ADR_AUTOTEMPCOMPSTABILITY, mStrWriter.GetBuffer());
        }

        public AutoCalibrationStability getAutoCalStability()
        {
            AutoCalibrationStability tmp = new AutoCalibrationStability();
            ModbusStreamReader mStrReader = new ModbusStreamReader(_Modbus.Interface.ReadHoldingRegisters(MOD_ADR_AUTOTEMPCOMPSTABILITY, 2 * 2), this._Modbus.WordOrder);
            tmp.Enable = mStrReader.ReadU16() != 0;
            tmp.Prescaler = mStrReader.ReadU16();
            tmp.TemperatureDeviation = mStrReader.ReadFloat();
            return tmp;
        }

        public void setOnePointCalibDate(DateTime date)
        {
            // Stores the date as Unix time, cast to an unsigned 32-bit value, through a single
            // setU32.
            _Modbus.setU32(MOD_ADR_ONEPC_DATE, (UInt32)CsModbus.ToUnixtime(date));
        }

        public DateTime getOnePointCalibDate()
        {
            // Reverses setOnePointCalibDate: reads the 32-bit Unix time and converts it back with
            // CsModbus.ToCSharpTime.
            return CsModbus.ToCSharpTime(_Modbus.getU32(MOD_ADR_ONEPC_DATE));
        }

        public void setOnePointCalib(float val)
        {
            // Writes one float to MOD_ADR_ONEPC_VAL. getOnePointCalib reads a different block at
            // MOD_ADR_ONEPC_DAT, so it does not simply echo this value.
            _Modbus.setFloat(MOD_ADR_ONEPC_VAL, val);
        }

        public OnePointCalibration getOnePointCalib() 
        {
            OnePointCalibration tmp = new OnePointCalibration();
            // Reads 2 + 2 = 4 registers: a float offset, then a 32-bit count that is cast to int.
            ModbusStreamReader mStrReader = new ModbusStreamReader(_Modbus.Interface.ReadHoldingRegisters(MOD_ADR_ONEPC_DAT, 2 + 2), this._Modbus.WordOrder);
            tmp.relHumOffset = mStrReader.ReadFloat();
            tmp.cnt = (int)mStrReader.ReadU32();
            return tmp;
        }

        public void resetOnePointCalib()
        {
            // Writes NaN to the same register that setOnePointCalib uses.
            _Modbus.setFloat(MOD_ADR_ONEPC_VAL, float.NaN);
        }

        /// <summary>
        /// Sets calibration data got at StandardOffsetState
        /// </summary>
        /// <param name="odat"></param>
        public void setStdOffset(Offset odat)
        {
            // Uses the same five-field layout as setOnePointCalibration, but at MOD_ADR_STDOFFSET.
            // getStdOffset reads the same 9 registers back.
            ModbusStreamWriter mStrWriter = new ModbusStreamWriter(this._Modbus.WordOrder);

            mStrWriter.Write(odat.Cnt);
            mStrWriter.Write(odat.Temp);
            mStrWriter.Write(odat.SensorDp);
            mStrWriter.Write(odat.RefDp);
            mStrWriter.Write(odat.RelHumOffset);

            this._Modbus.Interface.WriteMultipleRegisters(MOD_ADR_STDOFFSET, mStrWriter.GetBuffer());
        }
        /// <summary>
        /// Reads calibration data got at StandardOffsetState
        /// </summary>
        public Offset getStdOffset()
        {
            Offset tmp = new Offset();

            ModbusStreamReader mStrReader = new ModbusStreamReader(_Modbus.Interface.ReadHoldingRegisters(MOD_ADR_STDOFFSET, 1 + 2 + 2 + 2 + 2), this._Modbus.WordOrder);

            tmp.Cnt          = mStrReader.ReadU16();
            tmp.Temp         = mStrReader.ReadFloat();
            tmp.SensorDp       = mStrReader.ReadFloat();
            tmp.RefDp        = mStrReader.ReadFloat();
            tmp.RelHumOffset = mStrReader.ReadFloat();

            return tmp;
        }

        public AutoCalibration getActAutoCalOffset()
        {
            AutoCalibration tmp = new AutoCalibration();

            // The offset and the temperature come from two separate requests, so they are not
            // captured at the same instant.
            tmp.Offset = _Modbus.getFloat(MOD_ADR_ACTAUTOCALOFFSET);
            tmp.Temperature = _Modbus.getFloat(MOD_ADR_ACTAUTOCALTEMERATURE);

            return tmp;
        }

        public void setAutcalOffset(AutoCalibration dat)
        {
            ModbusStreamWriter mStrWriter = new ModbusStreamWriter(this._Modbus.WordOrder);

            // Temperature is written before Offset, so the block at MOD_ADR_AUTOCALOFFSET starts
            // with the temperature.
            mStrWriter.Write(dat.Temperature);
            mStrWriter.Write(dat.Offset);

            this._Modbus.Interface.WriteMultipleRegisters(MOD_ADR_AUTOCALOFFSET, mStrWriter.GetBuffer());
        }

        public void setSysPresSet(SystemPressure dat)
        {
            ModbusStreamWriter mStrWriter = new ModbusStreamWriter(this._Modbus.WordOrder);
            // Layout is a 32-bit enable flag (1 or 0), then SysPres and RefPres. That is 3 * 2 = 6
            // registers, which getSysPresSet reads back.
            mStrWriter.Write(dat.SysPresExtEnable == true ? (UInt32)1 : (UInt32)0);
            mStrWriter.Write(dat.SysPres);
            mStrWriter.Write(dat.RefPres);
            this._Modbus.Interface.WriteMultipleRegisters(MOD_ADR_SYS_PRES_SET, mStrWriter.GetBuffer());
        }

        public SystemPressure getSysPresSet() 
        {
            SystemPressure tmp = new SystemPressure();
            ModbusStreamReader mStrReader = new ModbusStreamReader(_Modbus.Interface.ReadHoldingRegisters(MOD_ADR_SYS_PRES_SET, 3 * 2), this._Modbus.WordOrder);
            // Any nonzero 32-bit value counts as enabled.
            tmp.SysPresExtEnable = mStrReader.ReadU32() != 0u;
            tmp.SysPres = mStrReader.ReadFloat();
            tmp.RefPres = mStrReader.ReadFloat();
            return tmp;
        }

        public InternalPressure getInternalPressureSettings()
        {
            InternalPressure tmp = new InternalPressure();
            ModbusStreamReader mStrReader = new ModbusStreamReader(_Modbus.Interface.ReadHoldingRegisters(MOD_ADR_INTERNAL_PRES, 2 * 2), this._Modbus.WordOrder);
            // Only 0 maps to barometric. Every other 32-bit value maps to gauge.
            tmp.Type = mStrReader.ReadU32() == 0u ? ePressureType.ePTYPE_barometric : ePressureType.ePTYPE_gauge ;
            tmp.Offset = mStrReader.ReadFloat();
            return tmp;
        }

        public void setInternalPressureSettings(InternalPressure dat)
        {
            ModbusStreamWriter mStrWriter = new ModbusStreamWriter(this._Modbus.WordOrder);
            // Sends the enum's numeric value as 32 bits, followed by the float Offset. That is the
            // 2 * 2 = 4 registers getInternalPressureSettings reads.
            mStrWriter.Write((uint)dat.Type);
            mStrWriter.Write(dat.Offset);
            this._Modbus.Interface.WriteMultipleRegisters(MOD_ADR_INTERNAL_PRES, mStrWriter.GetBuffer());
        }

        public float getTemp()
        {
            return _Modbus.getFloat(FaModbus.MOD_ADR_TEMP_C);
        }
        public float getCapRatio() 
        {
            return _Modbus.getFloat(FaModbus.MOD_ADR_CAPRAT);
        }
        public float getRelHum()
        {
            return _Modbus.getFloat(FaModbus.MOD_ADR_RELHUM);
        }
        public float getDewP()
        {
            return _Modbus.getFloat(FaModbus.MOD_ADR_FP);
        }
        public float getFrostP()
        {
            return _Modbus.getFloat(FaModbus.MOD_ADR_FP);
        }
        public string getRTCount()
        {
            string rtcText;

            // The 32-bit counter is widened to UInt64 and handled as seconds by the arithmetic
            // below.
            UInt64 rtc = _Modbus.getU32(MOD_ADR_RTCOUNT);

            // The value is split into days, hours, minutes and seconds. For example, rtc = 90061
            // gives 90061 / 86400 = 1 day, (90061 / 3600) % 24 = 1 hour, (90061 / 60) % 60 = 1
            // minute and 90061 % 60 = 1 second, which is "1d 1h 1m 1s".
            rtcText = (rtc / (60 * 60 * 24)).ToString();
            rtcText += "d ";   //days

            rtcText += ((rtc / (60 * 60)) % 24).ToString();
            rtcText += "h ";   //hours

            rtcText += ((rtc / (60)) % 60).ToString();
            rtcText += "m ";   //minutes

            rtcText += (rtc % 60).ToString();
            rtcText += "s";    //seconds

            return rtcText;
        }
        public UInt32 getRTCountRaw()
        {
            return _Modbus.getU32(MOD_ADR_RTCOUNT);
        }
        public void ResetRTCount()
        {
            // The reset writes zero through writeSecureRegister to MOD_ADR_RTCOUNT_PROD, not to
            // the MOD_ADR_RTCOUNT address that is read above.
            _Modbus.writeSecureRegister(MOD_ADR_RTCOUNT_PROD, 0);
        }
        public UInt32 getDeviceState()
        {
            return _Modbus.getU32(MOD_ADR_DEVSTAT);
        }
        public float getTempRaw()
        {
            return _Modbus.getFloat(FaModbus.MOD_ADR_TEMP_RAW);
        }
        public UInt32 getCntS()
        {
            return _Modbus.getU32(FaModbus.MOD_ADR_CNTS);
        }
        public UInt32 getCntR()
        {
            return _Modbus.getU32(FaModbus.MOD_ADR_CNTR);
        }
        public CntRs getCntRS()
        {
            CntRs res;
            // One request for (1 + 1 + 1) * 2 = 6 registers starting at MOD_ADR_CNTR, so CntR and
            // CntS come from the same read.
            ModbusStreamReader mStrReader = new ModbusStreamReader(_Modbus.Interface.ReadHoldingRegisters(FaModbus.MOD_ADR_CNTR, ((1 + 1 + 1) * 2)), this._Modbus.WordOrder);
            res.CntR = mStrReader.ReadU32();
            // Reads and drops the 32-bit value at MOD_ADR_FREQR, so that the next read lands on
            // MOD_ADR_CNTS.
            mStrReader.ReadU32();
            res.CntS = mStrReader.ReadU32();
            return res;
        }

        public UInt32 getCntM()
        {
            return _Modbus.getU32(FaModbus.MOD_ADR_CNTM);
        }

        public void SwitchToSdi() 
        {
            // Sends zero through writeSecureRegister, the same path ResetRTCount uses.
            _Modbus.writeSecureRegister(0xFBC8, 0);
        }

        public UInt32 GetIOLVendorID()
        {
            return _Modbus.getU32(MOD_ADR_IOL_VENDORID);
        }

        public void SetIOLVendorID(UInt32 value)
        {
            _Modbus.setU32(MOD_ADR_IOL_VENDORID, value);
        }

        public UInt32 GetIOLDeviceID()
        {
            return _Modbus.getU32(MOD_ADR_IOL_DEVICEID);
        }

        public void SetIOLDeviceID(UInt32 value)
        {
            _Modbus.setU32(MOD_ADR_IOL_DEVICEID, value);
        }

        public string GetIOLVendorName()
        {
            // The SIZE constant sets both the number of registers requested and the length passed
            // to ReadString.
            ModbusStreamReader mStrReader = new ModbusStreamReader(_Modbus.Interface.ReadHoldingRegisters(MOD_ADR_IOL_VENDORNAME, MOD_ADR_IOL_VENDORNAMESIZE), this._Modbus.WordOrder);
            return mStrReader.ReadString(MOD_ADR_IOL_VENDORNAMESIZE);
        }

        public void SetIOLVendorName(string value)
        {
            ModbusStreamWriter mStrWriter = new ModbusStreamWriter(this._Modbus.WordOrder);
            // The writer gets the same SIZE constant, so the block it produces lines up with the
            // fixed block that GetIOLVendorName reads.
            mStrWriter.Write(value, MOD_ADR_IOL_VENDORNAMESIZE);
            this._Modbus.Interface.WriteMultipleRegisters(MOD_ADR_IOL_VENDORNAME, mStrWriter.GetBuffer());
        }
        public string GetIOLVendorText()
        {
            ModbusStreamReader mStrReader = new ModbusStreamReader(_Modbus.Interface.ReadHoldingRegisters(MOD_ADR_IOL_VENDORTEXT, MOD_ADR_IOL_VENDORTEXTSIZE), this._Modbus.WordOrder);
            return mStrReader.ReadString(MOD_ADR_IOL_VENDORTEXTSIZE);
        }

        public void SetIOLVendorText(string value)
        {
            ModbusStreamWriter mStrWriter = new ModbusStreamWriter(this._Modbus.WordOrder);
            mStrWriter.Write(value, MOD_ADR_IOL_VENDORTEXTSIZE);
            this._Modbus.Interface.WriteMultipleRegisters(MOD_ADR_IOL_VENDORTEXT, mStrWriter.GetBuffer());
        }
        public string GetIOLProductName()
        {
            ModbusStreamReader mStrReader = new ModbusStreamReader(_Modbus.Interface.ReadHoldingRegisters(MOD_ADR_IOL_PRODUCTNAME, MOD_ADR_IOL_PRODUCTNAMESIZE), this._Modbus.WordOrder);
            return mStrReader.ReadString(MOD_ADR_IOL_PRODUCTNAMESIZE);
        }

        public void SetIOLProductName(string value)
        {
            ModbusStreamWriter mStrWriter = new ModbusStreamWriter(this._Modbus.WordOrder);
            mStrWriter.Write(value, MOD_ADR_IOL_PRODUCTNAMESIZE);
            this._Modbus.Interface.WriteMultipleRegisters(MOD_ADR_IOL_PRODUCTNAME, mStrWriter.GetBuffer());
        }

        public string GetIOLProductID()
        {
            ModbusStreamReader mStrReader = new ModbusStreamReader(_Modbus.Interface.ReadHoldingRegisters(MOD_ADR_IOL_PRODUCTID, MOD_ADR_IOL_PRODUCTIDSIZE), this._Modbus.WordOrder);
            return mStrReader.ReadString(MOD_ADR_IOL_PRODUCTIDSIZE);
        }

        public void SetIOLProductID(string value)
        {
            ModbusStreamWriter mStrWriter = new ModbusStreamWriter(this._Modbus.WordOrder);
            mStrWriter.Write(value, MOD_ADR_IOL_PRODUCTIDSIZE);
            this._Modbus.Interface.WriteMultipleRegisters(MOD_ADR_IOL_PRODUCTID, mStrWriter.GetBuffer());
        }

        public string GetIOLProductText()
        {
            ModbusStreamReader mStrReader = new ModbusStreamReader(_Modbus.Interface.ReadHoldingRegisters(MOD_ADR_IOL_PRODUCTTEXT, MOD_ADR_IOL_PRODUCTTEXTSIZE), this._Modbus.WordOrder);
            return mStrReader.ReadString(MOD_ADR_IOL_PRODUCTTEXTSIZE);
        }

        public void SetIOLProductText(string value)
        {
            ModbusStreamWriter mStrWriter = new ModbusStreamWriter(this._Modbus.WordOrder);
            mStrWriter.Write(value, MOD_ADR_IOL_PRODUCTTEXTSIZE);
            this._Modbus.Interface.WriteMultipleRegisters(MOD_ADR_IOL_PRODUCTTEXT, mStrWriter.GetBuffer());
        }

        public string GetIOLProductURI()
        {
            ModbusStreamReader mStrReader = new ModbusStreamReader(_Modbus.Interface.ReadHoldingRegisters(MOD_ADR_IOL_PRODUCTURI, MOD_ADR_IOL_PRODUCTURISIZE), this._Modbus.WordOrder);
            return mStrReader.ReadString(MOD_ADR_IOL_PRODUCTURISIZE);
        }

        public void SetIOLProductURI(string value)
        {
            ModbusStreamWriter mStrWriter = new ModbusStreamWriter(this._Modbus.WordOrder);
            mStrWriter.Write(value, MOD_ADR_IOL_PRODUCTURISIZE);
            this._Modbus.Interface.WriteMultipleRegisters(MOD_ADR_IOL_PRODUCTURI, mStrWriter.GetBuffer());
        }

        public void RestoreIOLDefaults()
        {
            // The constant goes out as one 32-bit write through setU32.
            _Modbus.setU32(MOD_ADR_IOL_DEFAULTS, 0xFF00FF00);
        }
    }

    /// <summary>
    /// Holds the pair that getCntRS reads in one request. getCntRS assigns both fields before
    /// returning the struct.
    /// </summary>
    public struct CntRs
    {
        public UInt32 CntR;
        public UInt32 CntS;
    }
}
