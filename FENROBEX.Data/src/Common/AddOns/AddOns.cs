/*
 * Enumerations for add-on kinds and, visible only inside this assembly, numbered XML attribute
 * identifiers.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.Common.AddOns
{
    public enum AddOnTypeEnum : byte
    {
        Converter,
        Gateway,
        Task
    }
    internal enum XMLAttributes
    {
        AddOn = 0,
        AddOnType = 1,
        AddOnName = 2,
        AddOnVersion = 3,
        CopyIntelDlls = 4,
        CompliancePath = 5
    }
}
