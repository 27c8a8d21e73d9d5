/*
 * Numbered implicitly from zero in declaration order, so reordering members changes their stored
 * values.
 */
namespace FENROBEX.Server.DataBase.DBFramework
{
    public enum DatabaseVersionStatus
    {
        DatabaseVersionOK,
        DatabaseVerisonOlder,
        DatabaseVersionNewer,
        CannotRetriveDatabaseVersion,
        DatabaseVersionNotDefined,
    }
}
