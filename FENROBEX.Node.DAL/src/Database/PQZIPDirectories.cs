/*
 * Stores and reads directory records (name, status, creation time, device identifier) through
 * stored procedures on a DataAgent, and wraps each failed procedure call in a nested DataException
 * subtype. Each public method creates its own DataAgent in a using block and passes it to an
 * internal overload, so internal callers can reuse one agent across several calls. Writing is
 * abstract: both the status-only update and the full-record update end in the abstract
 * UpdateDirectoryInfo, which a database-specific subclass implements. Reads go through
 * ReadAllDictionaryInfoRecords and ReadDirectoryInfo, which map reader columns by name onto
 * PQZIPDirectoryInfo objects.
 */
using System.Data.Common;
using System;
using System.Collections.Generic;
using System.Text;
using FENROBEX.Node.Common.Data;
using FENROBEX.DAL.Database;
using FENROBEX.DBFramework.StoredProcedures;
using FENROBEX.DBFramework;

namespace FENROBEX.Node.DAL.Database
{
    public abstract class PQZipDirectories : DbNodeDALComponent, IPQZipDirectories
    {
        /// <summary>
        /// Raised when a directory record cannot be written; it keeps the record that failed so a
        /// handler can inspect it, and its message uses DirectoryName.
        /// </summary>
        public class UpdateDirectoryInfoException : DataException
        {
            public readonly PQZIPDirectoryInfo DirectoryInfo;

            public UpdateDirectoryInfoException(PQZIPDirectoryInfo DirectoryInfo, Exception InnerException)
                : base(String.Format(
                        "Could not insert or update DirectoryInfo for directory '{0}'",
                        DirectoryInfo.DirectoryName),
                       InnerException)
            {
                this.DirectoryInfo = DirectoryInfo;
            }
        }

        /// <summary>
        /// Wraps a failed read procedure in GetDirectoryInfo.
        /// </summary>
        public class GetDirectoryInfoException : DataException
        {
            public GetDirectoryInfoException(Exception InnerException)
                : base("Could not reader Directory information", InnerException)
            { }
        }

        /// <summary>
        /// Wraps a failed delete-all procedure in RemoveAllDirectories.
        /// </summary>
        public class DeletedirectoryInfoException : DataException
        {
            public DeletedirectoryInfoException(Exception InnerException)
                : base("Could not delete directory information", InnerException)
            { }
        }

        /// <summary>
        /// Raised by GetUnfinishedDirectories as soon as one batch's procedure fails.
        /// </summary>
        public class GetNextUnfinishedDirectoryException : DataException
        {
            public GetNextUnfinishedDirectoryException(Exception InnerException)
                : base("Could not get the next unfinished directory", InnerException)
            { }
        }

        #region Constructors

        /// <summary>
        /// Only subclasses and code in this assembly create instances; the parent DAL is handed to
        /// the base component.
        /// </summary>
        protected internal PQZipDirectories(DbNodeDAL Parent)
            : base(Parent)
        {
        }
#endregion

        #region Database Operations (add, remove, update records)

        /// <summary>
        /// A null record is rejected before any agent is created; the agent lives only for this one
        /// call and is disposed afterwards.
        /// </summary>
        public void UpdateDirectoryInfo(PQZIPDirectoryInfo DirectoryInfo)
        {
            if (DirectoryInfo == null)
                throw new ArgumentNullException("DirectoryInfo");

            using (DataAgent myDataAgent = NewDataAgent())
            {
                UpdateDirectoryInfo(DirectoryInfo, myDataAgent);
            }
        }

        /// <summary>
        /// Status-only update: the record that gets written carries just the name and the given
        /// status.
        /// </summary>
        public void UpdateDirectoryInfo(string DirectoryName, PQZIPDirectoryStatus Status)
        {
            if (String.IsNullOrEmpty(DirectoryName))
                throw new ArgumentNullException("DirectoryName");

            using (DataAgent myDataAgent = NewDataAgent())
            {
                UpdateDirectoryInfo(DirectoryName, Status, myDataAgent);
            }
        }

        /// <summary>
        /// Builds a fresh PQZIPDirectoryInfo from the name, so every field except Status keeps its
        /// default; the SQL subclass leaves null fields and a MinValue creation date out of the
        /// insert call.
        /// </summary>
        internal void UpdateDirectoryInfo(string DirectoryName, PQZIPDirectoryStatus Status, DataAgent DataAgent)
        {
            if (String.IsNullOrEmpty(DirectoryName))
                throw new ArgumentNullException("DirectoryName");

            if (DataAgent == null)
                throw new ArgumentNullException("prmDataAgent");

            PQZIPDirectoryInfo myDI = new PQZIPDirectoryInfo(DirectoryName);
            myDI.Status = Status;

            UpdateDirectoryInfo(myDI, DataAgent);
        }

        /// <summary>
        /// The SQL implementation writes the record with the caller's agent and wraps failures in
        /// UpdateDirectoryInfoException.
        /// </summary>
        internal abstract void UpdateDirectoryInfo(PQZIPDirectoryInfo DirectoryInfo, DataAgent DataAgent);

        #endregion //-------------------------------------------------------------

        #region Database Operations (reading records)

        //--------------------------------------------------------------------------
        public PQZIPDirectoryInfo GetDirectoryInfo(string DirectoryName)
        {
            if (String.IsNullOrEmpty(DirectoryName))
                throw new ArgumentNullException("DirectoryName");

            using (DataAgent myDataAgent = NewDataAgent())
            {
                List<PQZIPDirectoryInfo> myInfo = GetDirectoryInfo(DirectoryName, myDataAgent);
                // A wildcard name can match several rows, but only the first is returned; no match
                // yields a placeholder with status NotExists instead of null, so callers test the
                // status rather than check for null.
                if (myInfo == null || myInfo.Count == 0)
                    return new PQZIPDirectoryInfo(DirectoryName) { Status = PQZIPDirectoryStatus.NotExists };
                else
                    return myInfo[0];
            }
        }

        internal List<PQZIPDirectoryInfo> GetDirectoryInfo(string DirectoryName, DataAgent DataAgent)
        {
            if (String.IsNullOrEmpty(DirectoryName))
                throw new ArgumentNullException("DirectoryName");
            // A '*' in the name is turned into '%', the wildcard of SQL LIKE patterns, before the
            // name is sent to the procedure.
            DirectoryName = DirectoryName.Replace('*', '%');

            if (DataAgent == null)
                throw new ArgumentNullException("DataAgent");

            StoredProcedure myDirInfoSelect = new StoredProcedure("Dat_PQZipDirectories_Get");
            myDirInfoSelect.Parameters.AddInputParam("DirectoryName", 255, DirectoryName);
            // The connection is opened here and closed in finally, so it is released whether the
            // read succeeds or throws.
            DataAgent.OpenConnection();
            try
            {
                using (DbDataReader myReader = DataAgent.ExecuteReader(myDirInfoSelect))
                {
                    // The reader is fully read and disposed before the finally block closes the
                    // connection.
                    return ReadAllDictionaryInfoRecords(myReader);
                }
            }
            catch (DataAgent.CouldNotRunStoredProcedureException exc)
            {
                throw new GetDirectoryInfoException(exc);
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        #region Unfinichsed Directorys
        /// <summary>
        /// Sends the names in comma-separated batches and returns the names the database reports
        /// back; an empty input set is returned as the same instance, not as a copy.
        /// </summary>
        public HashSet<string> GetUnfinishedDirectories(HashSet<string> Names)
        {
            if (Names == null)
                throw new ArgumentNullException("DirNames");
            if (Names.Count == 0)
                return Names;
            
            HashSet<string> myDirNames = new HashSet<string>();

            List<string> myNames = CreateFileNameStrings(Names);
            // One connection stays open for all batches and is closed in finally even when a batch
            // fails.
            using (DataAgent myDataAgent = NewDataAgent())
            {
                myDataAgent.OpenConnection();
                try
                {
                    foreach (string name in myNames)
                    {
                        StoredProcedure myDirInfoSelect = new StoredProcedure("Dat_PQZipDirectories_GetUnfinishedDirectories");
                        myDirInfoSelect.Parameters.AddInputParam("@DirNames", name);
                        try
                        {
                            using (DbDataReader myDirs = myDataAgent.ExecuteReader(myDirInfoSelect))
                            {
                                // Only the first column is read, empty names are skipped, and the
                                // HashSet merges a name that more than one batch reports.
                                while (myDirs.Read())
                                {
                                    string myDirName = myDirs.GetString(0);
                                    if (!string.IsNullOrEmpty(myDirName))
                                        myDirNames.Add(myDirName);
                                }
                            }
                        }
                        catch (DataAgent.CouldNotRunStoredProcedureException exc)
                        {
                            // The first failing batch ends the loop; names already gathered from
                            // earlier batches are not returned.
                            throw new GetNextUnfinishedDirectoryException(exc);
                        }
                    }
                }
                finally
                {
                    myDataAgent.CloseConnection();
                }
            }

            return myDirNames;
        }

        /// <summary>
        /// Joins names into comma-separated strings and starts a new string once the current one is
        /// longer than 3500 characters. The length is checked before each append, so a batch can
        /// exceed 3500 by one name plus its comma: at 3498 characters a 10-character name still
        /// goes in, giving 3509, and the next name starts a new batch.
        /// </summary>
        private List<string> CreateFileNameStrings(HashSet<string> FileNames)
        {
            List<string> myNames = new List<string>();
            StringBuilder myNameList = new StringBuilder();
            foreach (string FileName in FileNames)
            {
                if (myNameList.Length > 3500)
                {
                    // Drops the comma that was written before the first name of this batch.
                    myNameList.Remove(0,1);
                    myNames.Add(myNameList.ToString());
                    myNameList = new StringBuilder();
                }
                myNameList.Append(",");
                myNameList.Append(FileName);
            }
            // Adds the last, partly filled batch; with no input names the list stays empty.
            if (myNameList.Length != 0)
                myNames.Add(myNameList.ToString());
            return myNames;
        }
        #endregion

        #region Directory information
        private List<PQZIPDirectoryInfo> ReadAllDictionaryInfoRecords(DbDataReader Reader)
        {
            // A result with no rows gives an empty list, never null.
            if (!Reader.HasRows)
                return new List<PQZIPDirectoryInfo>(0);

            List<PQZIPDirectoryInfo> myInfo = new List<PQZIPDirectoryInfo>();
            while (Reader.Read())
            {
                myInfo.Add(ReadDirectoryInfo(Reader));
            }
            return myInfo;
        }

        private PQZIPDirectoryInfo ReadDirectoryInfo(DbDataReader Reader)
        {
            if (Reader == null)
                throw new ArgumentNullException("Reader");

            // Columns are read by name, and Status is stored as an int that is cast to the enum.
            return new PQZIPDirectoryInfo(DataAgent.GetDataReaderValue<string>(Reader, "DirectoryName"))
            {
                Status = (PQZIPDirectoryStatus)DataAgent.GetDataReaderValue<int>(Reader, "Status"),
                CreationDate = DataAgent.GetDataReaderValue<DateTime>(Reader, "CreationDate"),
                DeviceIdentifier = DataAgent.GetDataReaderValue<string>(Reader, "DeviceIdentifier"),
            };
        }
        #region Removing files
        /// <summary>
        /// Deletes every directory record using an agent that lives only for this call.
        /// </summary>
        public void RemoveAllDirectories()
        {
            using (DataAgent myDataAgent = NewDataAgent())
            {
                RemoveAllDirectories(myDataAgent);
            }
        }

        internal void RemoveAllDirectories(DataAgent DataAgent)
        {
            // Runs the delete-all procedure on the given agent; this method itself neither opens
            // nor closes the connection.
            StoredProcedure myDirInfoSelect = new StoredProcedure("Dat_PQZipDirectories_DeleteAll");
            try
            {
                DataAgent.ExecuteNonQuery(myDirInfoSelect);
            }
            catch (DataAgent.CouldNotRunStoredProcedureException exc)
            {
                throw new DeletedirectoryInfoException(exc);
            }
        }
        #endregion
        #endregion

        #endregion

    }
}
