/*
 * Saves the details of one PQZIP file through the Dat_PQZipFiles_INSERT procedure on SQL Server.
 * Only fields that have a value become parameters, and LastModifyDate is stamped with the current
 * UTC time on each call.
 */
using System;
using FENROBEX.Node.Common.Data;
using FENROBEX.Node.Common.Data.FromStorage;
using System.Data.SqlClient;
using FENROBEX.DBFramework.StoredProcedures;
using FENROBEX.DBFramework;
using FENROBEX.Server.Common.Node;
using FENROBEX.Server.Common.Node.PQZIP;

namespace FENROBEX.Node.DAL.Database.Sql
{
    public class SqlPQZipFiles : PQZipFiles
    {
        protected internal SqlPQZipFiles(DbNodeDAL Parent) : base(Parent) {}

        internal override void UpdateFileInfo(PQZIPFileInfo FileInfo, DataAgent DataAgent)
        {
            // Both arguments are checked before any parameter is built.
            if (FileInfo == null)
                throw new ArgumentNullException("FileInfo");

            if (DataAgent == null)
                throw new ArgumentNullException("DataAgent");

            StoredProcedure InsertSP = new StoredProcedure("Dat_PQZipFiles_INSERT");

            SPParameters prms = InsertSP.Parameters;

            // FileName is always sent, with a declared size of 255.
            prms.AddInputParam("FileName", 255, FileInfo.FileName);
            // Each optional field that is null is left out of the call, so the procedure sees no
            // parameter for it.
            if (FileInfo.Status != null)
                prms.AddInputParam("Status", (int)FileInfo.Status);
            if (FileInfo.FileDirectory != null)
                prms.AddInputParam("FileDirectory", 255, FileInfo.FileDirectory);
            // The declared size is the message's own length, so a message of any length fits.
            if (FileInfo.Message != null)
                prms.AddInputParam("Message", FileInfo.Message.Length, FileInfo.Message);
            if (FileInfo.FileSequence != null)
                prms.AddInputParam("FileSequence", FileInfo.FileSequence);
            if (FileInfo.SessionSequence != null)
                prms.AddInputParam("SessionSequence", FileInfo.SessionSequence);
            // DateTime.MinValue also counts as unset and is not sent.
            if (FileInfo.CreationDate != null && FileInfo.CreationDate != DateTime.MinValue)
                prms.AddInputParam("CreationDate", FileInfo.CreationDate);
            if (FileInfo.CloseReason != null)
                prms.AddInputParam("CloseReason", (int)FileInfo.CloseReason);
            // Binary times go as Ticks, while the other dates go as DateTime values.
            if (FileInfo.StartBinaryTime != null)
                prms.AddInputParam("StartBinaryTime", FileInfo.StartBinaryTime.Value.Ticks);
            if (FileInfo.EndBinaryTime != null)
                prms.AddInputParam("EndBinaryTime", FileInfo.EndBinaryTime.Value.Ticks);
            if (FileInfo.InsertDate != null)
                prms.AddInputParam("InsertDate", FileInfo.InsertDate);
            if (FileInfo.DownloadDate != null)
                prms.AddInputParam("DownloadDate", FileInfo.DownloadDate);

            // Stamped on every call, even when nothing else changed.
            prms.AddInputParam("LastModifyDate", DateTime.UtcNow);

            try
            {
                DataAgent.ExecuteNonQuery(InsertSP);
            }
            catch (DataAgent.CouldNotRunStoredProcedureException Ex)
            {
                // A failed run is wrapped with the file info attached.
                throw new UpdateFileInfoException(FileInfo, Ex);
            }
        }
    }
}
