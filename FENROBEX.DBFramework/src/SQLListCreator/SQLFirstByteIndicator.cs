namespace FENROBEX.DBFramework.SQLListCreator
{
    /// <summary>
    /// The first byte of a list, telling the SQL type of its values.
    /// </summary>
    public static class SQLFirstByteIndicator
    {
        public const byte Integer = 0x65;
        public const byte Money = 0x6B;
        public const byte Float = 0x6D;
    }
}
