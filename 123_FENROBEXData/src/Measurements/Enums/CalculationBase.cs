using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.Measurements.Enums;

/// <summary>
/// Base time interval for calculating quantity.
/// </summary>
public enum CalculationBase : byte
{
    /// <summary>
    /// BU is value 0, so it is also default(CalculationBase). Values come from position and are
    /// backed by a byte, so reordering or inserting members changes the stored numbers.
    /// </summary>
    [LocalizedDescription("Common_Measurements_CalculationBase_BU", "Default")] BU,
    [LocalizedDescription("Common_Measurements_CalculationBase_B1024SPC", "Cycle/1024")] B1024SPC,
    [LocalizedDescription("Common_Measurements_CalculationBase_B512SPC", "Cycle/512")] B512SPC,
    [LocalizedDescription("Common_Measurements_CalculationBase_B128SPC", "Cycle/128")] B128SPC,
    [LocalizedDescription("Common_Measurements_CalculationBase_B64SPC", "Cycle/64")] B64SPC,
    [LocalizedDescription("Common_Measurements_CalculationBase_B32SPC", "Cycle/32")] B32SPC,
    [LocalizedDescription("Common_Measurements_CalculationBase_B16SPC", "Cycle/16")] B16SPC,
    [LocalizedDescription("Common_Measurements_CalculationBase_BHCYC", "Half Cycle")] BHCYC,
    [LocalizedDescription("Common_Measurements_CalculationBase_BCYC", "Cycle")] BCYC,
    /// <summary>
    /// The name gives the duration and the label the cycle count: 10 cycles at 50 Hz and 12 cycles
    /// at 60 Hz are both 200 ms.
    /// </summary>
    [LocalizedDescription("Common_Measurements_CalculationBase_B200MS", "10/12 Cycles")] B200MS,
    /// <summary>
    /// 150 cycles at 50 Hz and 180 cycles at 60 Hz are both 3 seconds.
    /// </summary>
    [LocalizedDescription("Common_Measurements_CalculationBase_B3SEC", "150/180 Cycles")] B3SEC,
    [LocalizedDescription("Common_Measurements_CalculationBase_B10SEC", "10 Seconds")] B10SEC,
    [LocalizedDescription("Common_Measurements_CalculationBase_B10MIN", "10 Minutes")] B10MIN,
    [LocalizedDescription("Common_Measurements_CalculationBase_B2HOUR", "2 Hours")] B2HOUR,
    /// <summary>
    /// Members are not ordered by duration. Do not sort them, because that would renumber them.
    /// </summary>
    [LocalizedDescription("Common_Measurements_CalculationBase_B1MIN", "1 Min")] B1MIN,
    [LocalizedDescription("Common_Measurements_CalculationBase_B5MIN", "5 Min")] B5MIN,
    [LocalizedDescription("Common_Measurements_CalculationBase_B15MIN", "15 Min")] B15MIN,
    [LocalizedDescription("Common_Measurements_CalculationBase_B30MIN", "30 Min")] B30MIN,
    [LocalizedDescription("Common_Measurements_CalculationBase_B1HOUR", "1 Hour")] B1HOUR,
    [LocalizedDescription("Common_Measurements_CalculationBase_B1DAY", "1 Day")] B1DAY,
    [LocalizedDescription("Common_Measurements_CalculationBase_BAUTO", "Auto")] BAUTO,
    /// <summary>
    /// New members go after the last one so existing values keep their numbers.
    /// </summary>
    [LocalizedDescription("Common_Measurements_CalculationBase_B1SEC", "1 Second")] B1SEC,
    [LocalizedDescription("Common_Measurements_CalculationBase_B256SPC", "Cycle/256")] B256SPC,
    SLIDESEC10,
    /// <summary>
    /// The base the source (the device) calculates with; the default of a Modbus map item.
    /// </summary>
    [LocalizedDescription("Common_Measurements_CalculationBase_SOURCE", "Source")] SOURCE,
    /// <summary>
    /// The base of G4 device values (FENROBEX.G4.Json).
    /// </summary>
    [LocalizedDescription("Common_Measurements_CalculationBase_G4", "G4")] G4,
    CALC_60HZ_WINDOW,
    Average,
    EnergyClassical10Sec,
    EnergyClassical1Min,
    EnergyClassical1hr_d,
    EnergyClassical2hr_d,
    EnergyClassical2hr_nd,
    EnergyClassical2hr_t,
    EnergyClassicalE10Min_d,
    EnergyIEC,
    Nominal,
    None,
    OriginalStoredValues,
    SyncVolCYC,
    TenCycle,
    ThirtyCycle
}
