namespace FENROBEX.Data.Configurations.Enums
{
    /// <summary>
    /// Backed by byte with implicit values: Binary = 0, XML = 1 and BinaryAsXML = 2.
    /// </summary>
    public enum GatewayConnectionTypeEnum : byte
    {
        Binary,
        XML,
        BinaryAsXML,
        // Names the server and other parts use.
        XML_BINARY,
        Http,
        WebSocket,
        MainConnection,
        LongTerm,
        Default,
        XMLBase,
        TempConnection,
        Auto
    }
}
