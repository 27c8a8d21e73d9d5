/*
 * Writes directory records for SQL by mapping a PQZIPDirectoryInfo onto the parameters of the
 * Dat_PQZipDirectories_INSERT procedure and running it on the caller's DataAgent; every
 * UpdateDirectoryInfo overload of the base class ends here.
 */
using FENROBEX.DAL.Database;
using FENROBEX.DBFramework;
using FENROBEX.DBFramework.StoredProcedures;
using FENROBEX.Node.Common.Data;

namespace FENROBEX.Node.DAL.Database.Sql
{
    public class SqlPQZipDirectories : PQZipDirectories
    {
        protected internal SqlPQZipDirectories(DbNodeDAL prmParent)
            : base(prmParent)
        {
        }

        internal override void UpdateDirectoryInfo(PQZIPDirectoryInfo DirectoryInfo, DataAgent DataAgent)
        {
            if (DirectoryInfo == null)
                throw new System.ArgumentNullException("prmDirectoryInfo");
            if (DataAgent == null)
                throw new System.ArgumentNullException("prmDataAgent");

            StoredProcedure myDIInsert = new StoredProcedure("Dat_PQZipDirectories_INSERT");

            SPParameters prmParameters = myDIInsert.Parameters;

            // The name comes from FullName and is sent with a size of 255, the same as the name
            // parameter on the read path.
            prmParameters.AddInputParam("DirectoryName", 255, DirectoryInfo.FullName);
            if (DirectoryInfo.Status != null)
                prmParameters.AddInputParam("Status", (int)DirectoryInfo.Status);
            // A creation date left at DateTime.MinValue counts as unset and is not sent, so
            // status-only updates from the base class leave it out.
            if (DirectoryInfo.CreationDate != null && DirectoryInfo.CreationDate != System.DateTime.MinValue)
                prmParameters.AddInputParam("CreationDate", DirectoryInfo.CreationDate);
            // The device identifier is sent only when set, with a size of 12.
            if (DirectoryInfo.DeviceIdentifier != null)
                prmParameters.AddInputParam("DeviceIdentifier", 12, DirectoryInfo.DeviceIdentifier);
            
            try
            {
                DataAgent.ExecuteNonQuery(myDIInsert);
            }
            catch (DataAgent.CouldNotRunStoredProcedureException exc)
            {
                // The failing record travels with the exception so callers can see which directory
                // was not written.
                throw new UpdateDirectoryInfoException(DirectoryInfo, exc);
            }
        }
    }
}
