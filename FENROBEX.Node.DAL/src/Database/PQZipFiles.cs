/*
 * Keeps database records that track PQZIP files, including status, directory, sequence numbers and
 * binary time range, through stored procedures. Each public method creates its own DataAgent and
 * hands it to an internal overload that takes one, so DAL code can reuse a single agent across
 * several calls. How a record is written is left to subclasses through the abstract
 * UpdateFileInfo. All reads share ReadAllFileInfoRecords and ReadFileInfo to turn rows into
 * PQZIPFileInfo objects. Stored-procedure failures are rethrown as the nested exception types.
 */
using System;
using System.Collections.Generic;
using System.Text;


using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Node.PQZIP;

using FENROBEX.DAL.Database;
using FENROBEX.DBFramework;

using System.Data;
using System.Data.Common;

using FENROBEX.DBFramework.StoredProcedures;

namespace FENROBEX.Node.DAL.Database
{
    public abstract class PQZipFiles : DbNodeDALComponent, IPQZipFiles
    {

        protected internal PQZipFiles(DbNodeDAL Parent) : base(Parent)
        {
        }

        #region UpdateFileInfo

        /// <summary>
        /// Updates the information of a file
        /// </summary>
        /// <param name="FileInfo">File Information</param>
        /// <remarks>
        /// <para>
        /// Updates a file information or inserts a new file  information if it does not exist
        /// </para>
        /// </remarks>
        public void UpdateFileInfo(PQZIPFileInfo FileInfo)
        {
            
            if (FileInfo == null)
            {
                throw new ArgumentNullException("FileInfo");
            }
            
            // The agent is disposed when the using block ends, so it lives only for this one
            // update.
            using (DataAgent _DataAgent = base.NewDataAgent())
            {
                this.UpdateFileInfo(FileInfo, _DataAgent);
            }

        }
        
        
        /// <summary>
        /// Updates the information of a file
        /// </summary>
        /// <param name="FileName">File name</param>
        /// <param name="Status">File status</param>
        /// <remarks>
        /// <para>
        /// Updates a file information or inserts a new file  information if it does not exist
        /// </para>
        /// </remarks>
        public void UpdateFileInfo(string FileName, PQZIPFileStatus Status)
        {

            // An empty name is rejected the same way as null.
            if (string.IsNullOrEmpty (FileName))
            {
                throw new ArgumentNullException("prmFileName");
            }

            using (DataAgent _DataAgent = base.NewDataAgent())
            {
                this.UpdateFileInfo(FileName, Status, _DataAgent);
            }

        }



        /// <summary>
        /// Updates the information of a file
        /// </summary>
        /// <param name="FileName">File name</param>
        /// <param name="Status">File status</param>
        /// <param name="DataAgent">DataAgent to use</param>
        /// <remarks>
        /// <para>
        /// Updates a file information or inserts a new file  information if it does not exist
        /// </para>
        /// </remarks>
        internal void UpdateFileInfo(string FileName, PQZIPFileStatus Status, DataAgent DataAgent)
        {

            if (string.IsNullOrEmpty (FileName))
            {
                throw new ArgumentNullException("FileName");
            }

            if (DataAgent == null)
            {
                throw new ArgumentNullException("DataAgent");
            }

            // Only the name and the new status are set here before the record is passed to the
            // subclass writer.
            PQZIPFileInfo _FileInfo = new PQZIPFileInfo(FileName);
            _FileInfo.Status = Status;

            UpdateFileInfo(_FileInfo, DataAgent);

        }

        /// <summary>
        /// Writes the record with the given agent. The public overloads supply a fresh agent and,
        /// for the name-and-status form, a record built from those two values.
        /// </summary>
        internal abstract void UpdateFileInfo(PQZIPFileInfo FileInfo, DataAgent DataAgent);



        #endregion
        
        #region DeleteFile


        public void RemoveFile(string FileName)
        {

            if (string.IsNullOrEmpty (FileName))
            {
                throw new ArgumentNullException("FileName");
            }

            using (DataAgent _DataAgent = base.NewDataAgent())
            {
                this.RemoveFile(FileName, _DataAgent);
            }

        }



        internal void RemoveFile(string FileName, DataAgent DataAgent)
        {

            if (string.IsNullOrEmpty (FileName))
            {
                throw new ArgumentNullException("prmFileName");
            }

            if (DataAgent == null)
            {
                throw new ArgumentNullException("prmDataAgent");
            }
            
            StoredProcedure _SP = new StoredProcedure("Dat_PQZipFiles_DELETE");
            _SP.Parameters.AddInputParam("FileName", 255, FileName);
             
            try
            {
                // Only a stored-procedure failure is wrapped together with the file name; any
                // other exception passes through unchanged.
                DataAgent.ExecuteNonQuery(_SP);
            }
            catch (DataAgent.CouldNotRunStoredProcedureException e)
            {
                throw new DeleteFileInfoException(FileName, e);
            }
        }


        #endregion

        #region GetFileInfo

        public PQZIPFileInfo GetFileInfo(string FileName)
        {

            if (string.IsNullOrEmpty (FileName))
            {
                throw new ArgumentNullException("FileName");
            }
            
            using (DataAgent _DataAgent = base.NewDataAgent())
            {
                List<PQZIPFileInfo> _List = this.GetFileInfo(FileName, false, _DataAgent);
                // With no match, a new record with status FileNotExists is returned instead of
                // null, so callers always get an object to test. With several matches, only the
                // first row returned is used.
                if (_List == null || _List.Count == 0)
                {
                    return new PQZIPFileInfo(FileName) { Status = PQZIPFileStatus.FileNotExists };
                }
                else
                {
                    return _List[0];
                }
             }


        }


        /// <summary>
        /// Returns every row the procedure yields for the name or pattern as a list, which may be
        /// empty. The connection is opened and closed here around the read.
        /// </summary>
        internal List<PQZIPFileInfo> GetFileInfo (string FileName, bool UseWildcard, DataAgent DataAgent)
        {

            // Any '*' is turned into the SQL LIKE wildcard '%' before the call, so 'A*.zip'
            // becomes 'A%.zip'. This replacement happens whatever UseWildcard is; the flag is
            // passed to the procedure separately.
            if (string.IsNullOrEmpty(FileName))
            {
                throw new ArgumentNullException("FileName");
            }
            else
            {
               // support for PowerBuilder wildcard converts * wildcard to %
               FileName = FileName.Replace('*', '%');
            }

            if (DataAgent == null)
            {
                throw new ArgumentNullException("DataAgent");
            }
            
            StoredProcedure _SP = new StoredProcedure("Dat_PQZipFiles_GET");
            _SP.Parameters.AddInputParam("FileName", 255, FileName);
            _SP.Parameters.AddInputParam("UseWildcard", UseWildcard);

            // The connection is opened explicitly so it stays open while the reader is consumed.
            // The finally block closes it whether reading succeeds or throws.
            DataAgent.OpenConnection();
            try
            {
                using (DbDataReader _Reader = DataAgent.ExecuteReader(_SP))
                {
                    // The reader is fully drained into a list before it is disposed and the
                    // connection closed, so the returned list no longer needs the connection.
                    return ReadAllFileInfoRecords(_Reader);
                }
            }
            catch (DataAgent.CouldNotRunStoredProcedureException e)
            {
                // A stored-procedure failure becomes GetFileInfoException; other exceptions pass
                // through. The connection is closed in either case.
                throw new GetFileInfoException(e);
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// No row limit is passed, so no Top parameter is sent to the procedure.
        /// </summary>
        public List<PQZIPFileInfo> GetFileInfo(PQZIPFileStatus Status)
        {

            using (DataAgent _DataAgent = base.NewDataAgent())
            {
                return this.GetFileInfo(Status, null, _DataAgent);
            }

        }


        public List<PQZIPFileInfo> GetFileInfo(bool InsertedSuccessfully, bool NotInsertedSuccessfully, int? TotalResults)
        {
            using (DataAgent _DataAgent = base.NewDataAgent())
            {
                // Exactly one flag set selects one status: inserted-only maps to
                // FileInsertedSuccessfully and not-inserted-only maps to FileNotExists. Both true
                // or both false sends no status filter at all.
                if (InsertedSuccessfully && !NotInsertedSuccessfully)
                {
                    return this.GetFileInfo(PQZIPFileStatus.FileInsertedSuccessfully, TotalResults, _DataAgent);
                }
                else if (NotInsertedSuccessfully && !InsertedSuccessfully)
                {
                    return this.GetFileInfo(PQZIPFileStatus.FileNotExists, TotalResults, _DataAgent);
                }
                else
                {
                    return this.GetFileInfo(null, TotalResults, _DataAgent);
                }
            }

        }



        internal List<PQZIPFileInfo> GetFileInfo(PQZIPFileStatus? Status, int? TotalResults, DataAgent DataAgent)
        {

            if (DataAgent == null)
            {
                throw new ArgumentNullException("prmDataAgent");
            }

            StoredProcedure _SP = new StoredProcedure("Dat_PQZipFiles_GET");

            // Each filter is added only when given, so a null status and a null limit call the
            // procedure with neither parameter.
            if (Status != null)
            {
                // The status is sent as its underlying int value.
                _SP.Parameters.AddInputParam("Status", (int)Status);
            }

            if (TotalResults != null)
            {
                _SP.Parameters.AddInputParam("Top", TotalResults.Value);
            }

            DataAgent.OpenConnection();
            try
            {
                using (DbDataReader _Reader = DataAgent.ExecuteReader(_SP))
                {
                    return ReadAllFileInfoRecords(_Reader);
                }
            }
            catch (DataAgent.CouldNotRunStoredProcedureException e)
            {
                throw new GetFileInfoException(e);
            }
            finally
            {
                DataAgent.CloseConnection();
            }

        }

        #endregion
        
        /// <summary>
        /// Asks the database which of the given names come back as needed. The names are sent in
        /// comma-separated batches over one open connection, and every returned name is merged into
        /// one set. An empty input set is returned at once with no database call.
        /// </summary>
        public HashSet<string> GetNeededFiles(HashSet<string> FileNames)
        {

            if (FileNames == null)
            {
                throw new ArgumentNullException("FileNames");
            }
            else if (FileNames.Count == 0)
            {
                // This is the caller's own set object, not a copy, so changes to the result also
                // change the input.
                return FileNames;
            }

            HashSet<string> _ReturnHash = new HashSet<string>();

            List<string> _StrList = CreateFileNameStrings(FileNames);

            using (DataAgent _DataAgent = base.NewDataAgent())
            {
                // Opened once for all batches, so every batch reuses the same connection.
                _DataAgent.OpenConnection();

                try
                {

                    // Makes one stored-procedure call per batch. A failure on any batch stops the
                    // loop and is rethrown as GetNeededFilesException, and the finally block below
                    // still closes the connection.
                    foreach (string _Str in _StrList)
                    {

                        StoredProcedure _SP = new StoredProcedure("Dat_PQZipFiles_GetNeededFiles");
                        _SP.Parameters.AddInputParam("FileNames", _Str);

                        try
                        {
                            using (DbDataReader _DataReader = _DataAgent.ExecuteReader(_SP))
                            {
                                while (_DataReader.Read())
                                {
                                    string _FileName = _DataReader.GetString(0);
                                    // Null or empty names in the first column are skipped. The
                                    // HashSet drops names already returned by an earlier batch.
                                    if (!string.IsNullOrEmpty(_FileName))
                                    {
                                        _ReturnHash.Add(_FileName);
                                    }
                                }
                            }
                        }
                        catch (DataAgent.CouldNotRunStoredProcedureException e)
                        {
                            throw new GetNeededFilesException(e);
                        }

                    }


                }
                finally
                {
                    _DataAgent.CloseConnection();
                }

            }

            return _ReturnHash;

        }


        /// <summary>
        /// Joins the names with commas into batch strings. A batch is flushed only when its length
        /// already exceeds 3500 before the next name is added, so a batch can run past 3500 by up
        /// to one name and its comma. HashSet order is not specified, so which names share a batch
        /// is not fixed.
        /// </summary>
        private List<string> CreateFileNameStrings(HashSet<string> FileNames)
        {

            List<string> _FileNameStrList = new List<string>();
            StringBuilder _SB = new StringBuilder();
            foreach (string _FileName in FileNames)
            {
                if (_SB.Length > 3500)
                {

                    // Every name is preceded by a comma, so a flushed batch starts with one, which
                    // is removed here: ",a.zip,b.zip" becomes "a.zip,b.zip".
                    _SB.Remove(0, 1);
                    _FileNameStrList.Add(_SB.ToString());

                    // A fresh builder starts the next batch, and the current name is then appended
                    // to it.
                    _SB = new StringBuilder();
                }

                _SB.Append(",");
                _SB.Append(_FileName);

            }

            if (_SB.Length > 0)
            {
                _FileNameStrList.Add(_SB.ToString());
            }

            return _FileNameStrList;

        }




        private List<PQZIPFileInfo> ReadAllFileInfoRecords(DbDataReader Reader)
        {

            if (Reader == null)
            {
                throw new ArgumentNullException("Reader");
            }

            // An empty result gives an empty list, never null.
            if (!Reader.HasRows)
            {
                return new List<PQZIPFileInfo>(0);
            }

            List<PQZIPFileInfo> _ReturnList = new List<PQZIPFileInfo>();
            while (Reader.Read())
            {
                _ReturnList.Add(this.ReadFileInfo(Reader));
            }

            return _ReturnList;

        }



        /// <summary>
        /// Maps the current row to a PQZIPFileInfo by column name, so the caller must already have
        /// called Read. Status and CloseReason come from int columns cast to their enums.
        /// StartBinaryTime and EndBinaryTime are stored as tick counts and turned back into
        /// DateTime values.
        /// </summary>
        private PQZIPFileInfo ReadFileInfo(DbDataReader Reader)
        {

            if (Reader == null)
            {
                throw new ArgumentNullException("Reader");
            }

            // Status
            PQZIPFileStatus? _Status = (PQZIPFileStatus)DataAgent.GetDataReaderValue<int>(Reader, "Status");

            string _FileName = DataAgent.GetDataReaderValue<string>(Reader, "FileName");
            PQZIPFileInfo _FileInfo = new PQZIPFileInfo (_FileName);

            _FileInfo.Status = _Status;

            _FileInfo.FileDirectory = DataAgent.GetDataReaderValue<string>(Reader, "FileDirectory");
            _FileInfo.Message = DataAgent.GetDataReaderValue<string>(Reader, "Message");
            _FileInfo.FileSequence = DataAgent.GetDataReaderValue<int>(Reader, "FileSequence");
            _FileInfo.SessionSequence = DataAgent.GetDataReaderValue<int>(Reader, "SessionSequence");
            _FileInfo.CreationDate = DataAgent.GetDataReaderValue<DateTime>(Reader, "CreationDate");
            _FileInfo.CloseReason = (PQZIPFileCloseReason)DataAgent.GetDataReaderValue<int>(Reader, "CloseReason");
            _FileInfo.StartBinaryTime = new DateTime(DataAgent.GetDataReaderValue<long>(Reader, "StartBinaryTime"));
            _FileInfo.EndBinaryTime = new DateTime(DataAgent.GetDataReaderValue<long>(Reader, "EndBinaryTime"));
            _FileInfo.LastModifyDate = DataAgent.GetDataReaderValue<DateTime>(Reader, "LastModifyDate");
            _FileInfo.InsertDate = DataAgent.GetDataReaderValue<DateTime>(Reader, "InsertDate");
            _FileInfo.DownloadDate = DataAgent.GetDataReaderValue<DateTime>(Reader, "DownloadDate");

            return _FileInfo;

        }


        #region Exceptions

        /// <summary>
        /// Exception for error inserting files
        /// </summary>
        public class UpdateFileInfoException : FENROBEX.DAL.Database.DataException
        {

            /// <summary>
            /// Describes the file that caused the error
            /// </summary>
            public readonly PQZIPFileInfo FileInfo;

            /// <summary>
            /// Creates a new exception
            /// </summary>
            /// <param name="FileInfo">File Information</param>
            /// <param name="InnerException">Inner Exception</param>
            public UpdateFileInfoException(PQZIPFileInfo FileInfo, Exception InnerException)
                : base(string.Format("Could not insert or update FileInfo for file '{0}'", FileInfo.FileName), InnerException)
            {
                // Keeps the whole record, not just its name, so handlers can inspect the fields of
                // the failed file.
                this.FileInfo = FileInfo;
            }


        }

        
        /// <summary>
        /// Exception for errors reading file information from the database
        /// </summary>
        public class GetFileInfoException : FENROBEX.DAL.Database.DataException
        {


            /// <summary>
            /// Creates a new exception
            /// </summary>
            /// <param name="InnerException">Inner Exception</param>
            public GetFileInfoException(Exception InnerException)
                : base("Could not reader File information", InnerException)
            {
            }

        }
        
        
        /// <summary>
        /// Exception for errors checking for needed files
        /// </summary>
        public class GetNeededFilesException : FENROBEX.DAL.Database.DataException
        {


            /// <summary>
            /// Creates a new exception
            /// </summary>
            /// <param name="InnerException">Inner Exception</param>
            public GetNeededFilesException(Exception InnerException)
                : base("Could not check needed files in database", InnerException)
            {
            }

        }
        
        
        /// <summary>
        /// Exception for errors deleting file information
        /// </summary>
        public class DeleteFileInfoException : FENROBEX.DAL.Database.DataException
        {

            /// <summary>
            /// The name of the file whose record could not be deleted; the same name also appears
            /// in the message.
            /// </summary>
            public readonly string FileName;

            /// <summary>
            /// Creates a new exception
            /// </summary>
            /// <param name="FileName">File name</param>
            /// <param name="InnerException">Inner Exception</param>
            public DeleteFileInfoException(string FileName, Exception InnerException)
                : base (string.Format ("Could not delete the file information of the file '{0}'", FileName), InnerException)
            {
                this.FileName = FileName;
            }

        }
       


        #endregion
        

    }
}
