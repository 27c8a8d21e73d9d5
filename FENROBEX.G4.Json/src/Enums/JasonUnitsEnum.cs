/*
 * Numbers the measurement units that G4 parameters can carry, with values assigned implicitly in
 * declaration order from zero. The first forty values form eight blocks of five, one quantity per
 * block, in milli, base, kilo, mega and giga order. After them come standalone units, then a count
 * member and a separate marker outside the sequence.
 */
using System.Xml.Schema;

namespace FENROBEX.G4.Json.Enums
{
    /// <summary>
    /// Lists all the supported measurement units for the G4 parameters.
    /// </summary>
    public enum JasonUnitsEnum : int
    {
        /// <summary>
        /// Within the blocks, value / 5 gives the quantity and value % 5 gives the scale. For
        /// PRM_UNIT_KILO_W, 12 / 5 = 2 (the third block, watts) and 12 % 5 = 2 (kilo).
        /// </summary>
        PRM_UNIT_MILI_VOLT,      // 0
        PRM_UNIT_VOLT,           // 1
        PRM_UNIT_KILO_VOLT,      // 2
        PRM_UNIT_MEGA_VOLT,      // 3
        PRM_UNIT_GIGA_VOLT,      // 4

        PRM_UNIT_MILI_AMPER,     // 5
        PRM_UNIT_AMPER,          // 6
        PRM_UNIT_KILO_AMPER,     // 7
        PRM_UNIT_MEGA_AMPER,     // 8
        PRM_UNIT_GIGA_AMPER,     // 9

        PRM_UNIT_MILI_W,         // 10
        PRM_UNIT_W,              // 11
        PRM_UNIT_KILO_W,         // 12
        PRM_UNIT_MEGA_W,         // 13
        PRM_UNIT_GIGA_W,         // 14

        PRM_UNIT_MILI_WH,        // 15
        PRM_UNIT_WH,             // 16
        PRM_UNIT_KILO_WH,        // 17
        PRM_UNIT_MEGA_WH,        // 18
        PRM_UNIT_GIGA_WH,        // 19

        PRM_UNIT_MILI_VAr,       // 20
        PRM_UNIT_VAr,            // 21
        PRM_UNIT_KILO_VAr,       // 22
        PRM_UNIT_MEGA_VAr,       // 23
        PRM_UNIT_GIGA_VAr,       // 24

        PRM_UNIT_MILI_VArH,      // 25
        PRM_UNIT_VArH,           // 26
        PRM_UNIT_KILO_VArH,      // 27
        PRM_UNIT_MEGA_VArH,      // 28
        PRM_UNIT_GIGA_VArH,      // 29

        PRM_UNIT_MILI_VA,        // 30
        PRM_UNIT_VA,             // 31
        PRM_UNIT_KILO_VA,        // 32
        PRM_UNIT_MEGA_VA,        // 33
        PRM_UNIT_GIGA_VA,        // 34

        PRM_UNIT_MILI_VAH,       // 35
        PRM_UNIT_VAH,            // 36
        PRM_UNIT_KILO_VAH,       // 37
        PRM_UNIT_MEGA_VAH,       // 38
        PRM_UNIT_GIGA_VAH,       // 39

        /// <summary>
        /// From here on each unit stands alone, so the divide-by-five pattern no longer holds.
        /// </summary>
        PRM_UNIT_AUTO,           // 40
        PRM_UNIT_PRECENT,        // 41
        PRM_UNIT_PU_PRECENT,     // 42
        PRM_UNIT_HZ,             // 43
        PRM_UNIT_IND,            // 44
        PRM_UNIT_CAP,            // 45
        PRM_UNIT_BYTE,           // 46
        PRM_UNIT_KILO_BYTE,      // 47
        PRM_UNIT_MEGA_BYTE,      // 48
        PRM_UNIT_GIGA_BYTE,      // 49
        PRM_UNIT_DHMS,           // 50
        PRM_UNIT_UTC,            // 51
        PRM_UNIT_MINUTES,        // 52
        PRM_UNIT_SECONDS,        // 53
        PRM_UNIT_MBITS,          // 54
        PRM_UNIT_TEMPERATURE,    // 55
        PRM_UNIT_KNOTS,          // 56
        PRM_UNIT_DEGREE,         // 57
        PRM_UNIT_METER,          // 58
        PRM_UNIT_DB,             // 59
        PRM_UNIT_LG,             // 60
        PRM_UNIT_LD,             // 61
        PRM_UNIT_TEMPERATURE_F,  // 62
        PRM_UNIT_NO_PT100,       // 63
        PRM_UNIT_NOT_AVAIL,      // 64
        PRM_UNIT_DBM,            // 65
        PRM_UNIT_OVERFLOW,       // 66
        PRM_UNIT_NAN,            // 67
        /// <summary>
        /// Equals the number of members declared before it: 68, for values 0 to 67. Inserting or
        /// removing a member above shifts this count and every later value.
        /// </summary>
        AMOUNT_OF_UNITS_STRINGS, //68

        /// <summary>
        /// Set explicitly to 255, so it stays outside the counted sequence and fits in one byte.
        /// </summary>
        NO_UNIT = 255,
    }
}
