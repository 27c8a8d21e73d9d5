/*
 * Int-backed outcome codes: UpdateConf 0, Cancel 1, Ignore 2.
 */
namespace FENROBEX.Mobile.Core.Enums
{
    public enum ConfSettingsBackButtonResultEnum : int
    {
        UpdateConf = (int)0,
        Cancel = (int)1,
        Ignore = (int)2,
    }
}
