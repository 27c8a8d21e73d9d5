namespace FENROBEX.Mobile.PQZ_XML.Enums
{
    /// <summary>
    /// Statuses a device answers with in the PQZ language that the settings screens tell apart by number:
    /// Unauthorized is PQZStatus.PERMISSION_DENIED (0x21).
    /// </summary>
    public enum DeviceResponsePQZLanguageEnum
    {
        Unauthorized = 0x21
    }
}
