/*
 * Internal enum with four data file type members, starting with ASCII as zero.
 */
namespace FENROBEX.ComtradeEngine.Emuns
{
    enum DataFileType { ASCII, BINARY, BINARY32, FLOAT32 };
}
