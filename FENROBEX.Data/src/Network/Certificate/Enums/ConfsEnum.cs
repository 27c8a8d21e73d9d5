/*
 * Keys for four configuration entries, numbered 0 to 3 from IsHttpsEnable.
 */
namespace FENROBEX.Data.Network.Certificate.Enums
{
    public enum ConfsEnum
    {
        IsHttpsEnable = 0,
        Thumbprint,
        ServerVersion,
        UpdateNumber
    };
}
