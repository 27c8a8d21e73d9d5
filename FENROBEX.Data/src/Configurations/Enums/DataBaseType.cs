/*
 * Lists database and data source kinds; the first five carry fixed codes 0 to 4 with a resource
 * key and display text.
 */
using FENROBEX.Translator.Utils;
using FENROBEX.Translator;
namespace FENROBEX.Data.Configurations.Enums
{
    public enum DataBaseType
    {
        /// <summary>
        /// Being 0, Unknown is what an unassigned field of this type reads as.
        /// </summary>
        [LocalizedDescription("Common_DBCodes_Unknown", "Unknown")]
        Unknown = 0,
         [LocalizedDescription("Common_DBCodes_MSSQL", "MS SQL")]
        MSSQL = 1,
         [LocalizedDescription("Common_DBCodes_SQLight", "SQLight")]
        SQLite = 2,
        [LocalizedDescription("Common_DBCodes_PostgreSQL", "PostgreSQL")]
        PostgreSQL = 3,
        [LocalizedDescription("Common_DBCodes_Oracle", "Oracle")]
        Oracle = 4,
        /// <summary>
        /// MySQL takes the next implicit code, 5, and each later member adds one up to None at 28,
        /// so inserting a member shifts every code after it.
        /// </summary>
        MySQL,
        // Names the server and other parts use.
        SQL_SERVER,
        Postgres,
        MSSqlServer,
        SQLServer,
        SQLLite,
        SqlServer,
        FILE_SERVER,
        Site,
        Local,
        INTERNAL,
        EXTERNAL,
        InTouch,
        OSIsoft,
        OpenHistorian,
        FENROBEXOnline,
        EMBEDDED,
        SQLEXPRESS,
        TimeScaleDB,
        SQLServerExpress,
        Investigation,
        MySQLServer,
        MSSQLExpress,
        None
    }
}
