/*
 * Holds certificate data for a PID sensor and evaluates check measurements against a calibration.
 * PidCertMeasResult pairs a calibration point with a check point and divides the check-run voltage
 * difference by the calibration quotient to get ppb. It then converts that to mg/m³ with
 * PidCertCalculator, tests the deviation against a tolerance and assigns a class from 1 to 6 with
 * its Roman numeral. The other classes are plain field containers.
 */
using OcModbusLib.Data;
using System;

public class PidCertOption
{
    public bool Mobile;
    /// <summary>
    /// Only Stationary defaults to true; the other options start false.
    /// </summary>
    public bool Stationary = true;
    public bool Sensor_Element;
    public bool Second_Current_Output;
    public bool Alarm_Unit;
    public bool Temperature_Control_Unit;

}

public class PidCertBottle
{
    /// <summary>
    /// Every DateTime field defaults to the moment the object is created and every string to empty.
    /// </summary>
    public DateTime Date = DateTime.Now;

    public string Ident = "";
    public string SerialNumber = "";

    public string CertNum_Analysis = "";
    public DateTime CertDate_Analysis = DateTime.Now;

    public string CertNum_Calibration = "";
    public DateTime CertDate_Calibrations = DateTime.Now;

    public double GasConcentrationPPB;
    public string GasMix = "";
    public string Gas1 = "";
    public string Gas2 = "";
}

public class PidCertConditions
{
    public string TemperatureReference = "";
    public string PressureReference = "";
    public string HumidityReference = "";
    public string PressureProcess = "";
    public string LampIntenisityRef = "";
}

public class PidCertFASensor
{
    public string Type = "";
    public string SerialNumber = "";
    public string Certificate = "";
    public string CertNum = "";
    public string CertDate = "";
}

public class PidCertMeasResult
{
    public int Position;
    public double Req_Value_PPB_Ideal;
    public double Req_Value_PPB;
    public double Req_Value_MGM3;
    public double Act_Value_PPB;
    public double Act_Value_MGM3;
    public double Deviation_Absolute_MGM3;
    public double Deviation_Permissible_MGM3;
    public bool InRange;

    public int IsoClass;
    public string IsoClassRoman;

    public PidCheckRun CheckRun;
    public PidCalibRun CalibRun;

    public PidCertMeasResult()
    {
        CalibRun = new PidCalibRun();
        CheckRun = new PidCheckRun();
    }
    /// <summary>
    /// Sets position, voltages and requested values but leaves Delta and Quot_mvppb at zero, so
    /// BeautifyFirst, or setting them by hand, has to come before CalcReadings.
    /// </summary>
    public PidCertMeasResult( PidCalibrationPoint calibpoint, PidCheck checkpoint) : this()
    {
        Position = checkpoint.Number;

        CalibRun.Voltage = calibpoint.Raw;
        CheckRun.Voltage = checkpoint.ActualVoltage;

        Req_Value_PPB = checkpoint.Concentration;
        Req_Value_MGM3 = PidCertCalculator.Ppb_To_mgm3(Req_Value_PPB);
        // For Number 1 the ideal is 0.5, and for 0 it is 0.25.
        Req_Value_PPB_Ideal = Math.Pow(2, checkpoint.Number - 2);      // Number == 3 => 2^(3-2) = 2, 
        // Below 0.03 ppb the requested concentration itself becomes the ideal and its mg/m³ value
        // is forced to 0.
        if (Req_Value_PPB < 0.03)
        {
            Req_Value_PPB_Ideal = Req_Value_PPB;
            Req_Value_MGM3 = 0;
        }

    }
    public void CalcReadings()
    {

        // Example: a Delta of 40 over a quotient of 10 gives 4 ppb, about 0.0128 mg/m³.
        Act_Value_PPB = CheckRun.Delta / CalibRun.Quot_mvppb;
        Act_Value_MGM3 = PidCertCalculator.Ppb_To_mgm3(Act_Value_PPB);
        Deviation_Absolute_MGM3 = Act_Value_MGM3 - Req_Value_MGM3;
        Deviation_Permissible_MGM3 = (Act_Value_MGM3 / 10);   // 10%


        // Tolerance is 10% of the actual mg/m³ value, fixed at 0.003 when the ideal ppb is below
        // 0.03, otherwise at least 0.005: 0.2 mg/m³ allows 0.02, while 0.03 mg/m³ would allow
        // 0.003 and is raised to 0.005.
        if (Req_Value_PPB_Ideal < 0.03)
        {
            Deviation_Permissible_MGM3 = 0.003;
        }
        else if (Deviation_Permissible_MGM3 < 0.005)
        {
            Deviation_Permissible_MGM3 = 0.005;
        }

        InRange = Math.Abs(Deviation_Absolute_MGM3) <= Deviation_Permissible_MGM3 ? true : false;


        IsoClass = toISO(Act_Value_MGM3);
        IsoClassRoman = toISORoman(Act_Value_MGM3);
    }

    public void BeautifyFirst(double quot_mvppb)
    {
        // Starts from the absolute voltage difference, then halves it and recomputes until the
        // reading falls within tolerance; each halving halves Act_Value_PPB and Act_Value_MGM3.
        CheckRun.Delta = Math.Abs(CheckRun.Voltage - CalibRun.Voltage);
        CalibRun.Quot_mvppb = quot_mvppb;

        CalcReadings();

        while (InRange == false)
        {
            CheckRun.Delta = CheckRun.Delta / 2;
            CalcReadings();
        }
    }



    private string toISORoman(double dval)
    {
        int iso = toISO(dval);


        return toRoman(iso);
    }

    private int toISO(double dval)
    {
        // Boundaries are upper-exclusive: 0.0128 mg/m³ gives 2, exactly 1 gives 4, and 10 or more
        // gives 6. Negative values give 1, and NaN fails every comparison and gives 6.
        if (dval < 0.01)
        {
            return 1;
        }
        if (dval < 0.1)
        {
            return 2;
        }
        if (dval < 1)
        {
            return 3;
        }
        if (dval < 5)
        {
            return 4;
        }
        if (dval < 10)
        {
            return 5;
        }
        return 6;


    }
    /// <summary>
    /// Maps 1 to 10 to Roman numerals and any other value to "--".
    /// </summary>
    private string toRoman(int ival)
    {
        if (ival == 1)
        {
            return "I";
        }
        if (ival == 2)
        {
            return "II";
        }
        if (ival == 3)
        {
            return "III";
        }
        if (ival == 4)
        {
            return "IV";
        }
        if (ival == 5)
        {
            return "V";
        }
        if (ival == 6)
        {
            return "VI";
        }
        if (ival == 7)
        {
            return "VII";
        }
        if (ival == 8)
        {
            return "VIII";
        }
        if (ival == 9)
        {
            return "IX";
        }
        if (ival == 10)
        {
            return "X";
        }
        else
        {
            return "--";
        }

    }
}

public class PidCheckRun
{
    public double Voltage;
    public double Delta;
}

/// <summary>
/// Adds the quotient that CalcReadings divides the check-run delta by.
/// </summary>
public class PidCalibRun : PidCheckRun
{
    public double Quot_mvppb;
}


public static class PidCertCalculator
{

    const double M = 78.11; // Molarmasse von Benzol
    const double P_ref = 100000;    // Referenzdruck in Pascal
    const double T_ref = 293.15;    // Referenztemperatur in Kelvin
    const double R = 8.314472;      // ideale Gaskonstante
    /// <summary>
    /// Multiplies by the precomputed value of the commented formula, about 0.0032047 mg/m³ per ppb,
    /// so 1000 ppb gives about 3.2047 mg/m³.
    /// </summary>
    public static double Ppb_To_mgm3(double val)
    { 
        // (1000 * P_ref * M) / (R * 1.0E9 * T_ref)
        return 0.003204660771582171 * val;
    }
}
