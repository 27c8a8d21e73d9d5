namespace FENROBEX.Data.Configurations.Enums
{
    /// <summary>
    /// Backed by byte with implicit values: Binary = 0, XML = 1 and BinaryAsXML = 2.
    /// </summary>
    public enum GatewayConnectionTypeEnum : byte
    {
        Binary,
        XML,
        BinaryAsXML
    }
}
