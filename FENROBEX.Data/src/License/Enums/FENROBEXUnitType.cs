using System.ComponentModel;

namespace FENROBEX.Data.License.Enums
{
    /// <summary>
    /// No values are assigned, so G3 is 0 and Jalrino is 14 in declaration order. Add new unit types
    /// only at the end.
    /// </summary>
    public enum FENROBEXUnitType : int
    {
        [Description("G3")]
        G3,
        [Description("G4 Fix")]
        G4_Fix,
        [Description("G4 Portable")]
        G4_Portable,
        [Description("G5")]
        G5,
		[Description("Kalkitech")]
        Kalkitech,
        [Description("Pure")]
        Pure,
        [Description("SEL")]
        SEL,
        [Description("Kron")]
        Kron,
        [Description("Belnorel")]
        Belnorel,
        [Description("COMTRADE")]
        COMTRADE,
        /// <summary>
        /// The member name PQDIF_Component differs from its description, "PQDIF".
        /// </summary>
        [Description("PQDIF")]
        PQDIF_Component,
        [Description("BMR")]
        BMR,
        [Description("PMU")]
        PMU,
        [Description("Modbus")]
        Modbus,
        [Description("Jalrino")]
        Jalrino
    }
}
