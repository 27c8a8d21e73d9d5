/*
 * Ushort flag: 0 means not in test and 1 means in test.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.G3.Enums
{
    public enum TestStatusEnum : ushort
    {
        [LocalizedDescription("Common_G3_TestStatus_NoTest", "No in test")]
        NoTest = 0,
        [LocalizedDescription("Common_G3_TestStatus_InTest", "In test")]
        InTest = 1
    }
}
