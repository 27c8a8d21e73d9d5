/*
 * Ushort codes selecting a group ratio pattern; the ratio itself appears only in each member's
 * label.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.G3.Enums
{
    public enum GroupArrangementEnum : ushort
    {
        /// <summary>
        /// Names only spell the numeric value (Zero is 0 up to Five is 5); read the ratio from the
        /// description, e.g. Four is 1:2:2:6:12.
        /// </summary>
        [LocalizedDescription("Common_G3_GroupArrangement_1:1:1:1", "1:1:1:1")]
        Zero = 0,
        [LocalizedDescription("Common_G3_GroupArrangement_1:2:2:2", "1:2:2:2")]
        One = 1,
        [LocalizedDescription("Common_G3_GroupArrangement_1:2:4:4", "1:2:4:4")]
        Two = 2,
        [LocalizedDescription("Common_G3_GroupArrangement_1:2:2:4:4", "1:2:2:4:4")]
        Three = 3,
        [LocalizedDescription("Common_G3_GroupArrangement_1:2:2:6:12", "1:2:2:6:12")]
        Four = 4,
        [LocalizedDescription("Common_G3_GroupArrangement_1:2:4:8", "1:2:4:8")]
        Five = 5
    }
}
