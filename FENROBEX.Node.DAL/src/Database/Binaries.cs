/*
 * Stores, reads, updates and deletes time-stamped binary signal records and their per-channel
 * tolerance, factor, multiplier and nominal values, mostly through named stored procedures that
 * receive start and end times as ticks. Most public methods create a DataAgent in a using block
 * and hand it to an internal or protected overload that does the work. Those overloads either open
 * the connection, run the procedure and close the connection in a finally block, or run on a
 * connection the caller has already opened. Inserting runs an overlap check first, then writes
 * device information and the record inside one transaction, and a derived class performs the
 * record write. Reading goes through an abstract reader supplied by a derived class, resolves
 * columns by name with TryGetOrdinal, and reports missing optional columns as Info entries in a
 * DALErrors object handed back to the caller. Failures are rethrown as the nested DataException
 * subclasses, which keep the request, time span or arguments involved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.Common;

using FENROBEX.DAL;
using FENROBEX.DBFramework;
using FENROBEX.DBFramework.StoredProcedures;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Enums;

using FENROBEX.Node.Common.Data;
using FENROBEX.Node.Common.Data.FromStorage;
using FENROBEX.Node.DAL.Request;

namespace FENROBEX.Node.DAL.Database
{
     /// <summary>
     /// Derived classes supply the storage-specific parts: InsertBinaryDataRecord writes the record
     /// row, and the two GetBinaryData overloads return the reader that the GetBinary methods
     /// parse. Every other operation is implemented here against stored procedures, and several of
     /// them are virtual. Delete reports each successful deletion to Parent through
     /// InvalidateBinaryStatistics, so the parent passed to the constructor is the one whose
     /// statistics are marked out of date.
     /// </summary>
     public abstract class Binaries : DbNodeDALComponent, IBinaries
     {
          private const int ESTIMATE_NUMBER_OF_RECORDS = 64;

          /// <summary>
          /// Status codes written by SetStatus and SetStatusByRecord. Each value is sent to the
          /// stored procedure as its int, so the explicit numbers, Ok 0 through Reload 4, are what
          /// the database receives; renumbering them would change the stored meaning of every
          /// status already written.
          /// </summary>
          public enum BinaryStatus
          {
               Ok = 0,
               Insert = 1,
               Deleted = 2,
               Ignore = 3,
               Reload = 4
          }

          /// <summary>
          /// Result of the overlap check, produced by casting the integer that the overlap
          /// procedure returns. The values are implicit, so declaration order fixes them: 0 is
          /// NoOverlap, 1 RecordExists and 2 RecordOverlaps. Reordering the members would change
          /// how every returned code is read.
          /// </summary>
          public enum TimeOverlapResult
          {
               NoOverlap,
               RecordExists,
               RecordOverlaps
          }

          /// <summary>
          /// This exception is thrown when a binaries update fails.
          /// </summary>
          public class UpdateBinariesException : FENROBEX.DAL.Database.DataException
          {
               /// <summary>
               /// Constructor.
               /// </summary>
               /// <param name="InnerException">Inner exception.</param>
               public UpdateBinariesException(Exception InnerException)
                    : base("Could not update binary data", InnerException)
               {
               }
               /// <summary>
               /// Constructor.
               /// </summary>
               /// <param name="Message">Additional message</param>
               /// <param name="InnerException">Inner exception.</param>
               public UpdateBinariesException(string Message, Exception InnerException)
                    : base("Could not update binary data. " + Message, InnerException)
               {
               }
          }

          /// <summary>
          /// This exception is thrown when binaries load fails.
          /// </summary>
          public class GetBinaryIOException : FENROBEX.DAL.Database.DataException
          {
               /// The BinaryIORequest.
               public readonly BinaryIORequest Request;

               /// <summary>
               /// GetMessage runs as part of the base constructor call, before this body, so
               /// Request must not be null: reading its times would throw NullReferenceException in
               /// place of this exception. The request is kept in a public field so a handler can
               /// see which span failed.
               /// </summary>
               internal GetBinaryIOException(BinaryIORequest Request, Exception InnerException)
                    : base(GetMessage(Request), InnerException)
               {
                    this.Request = Request;
               }
               /// <summary>
               /// Produces a fixed prefix followed by the request's start and end times, each
               /// formatted with its own ToString, so the text follows the current culture.
               /// </summary>
               private static string GetMessage(BinaryIORequest Request)
               {
                    StringBuilder ExceptionMessage = new StringBuilder();
                    ExceptionMessage.Append("Could not fetch binary IO information ");
                    ExceptionMessage.AppendFormat(" for time span: {0} to {1}",
                         Request.StartTime.ToString(), Request.EndTime.ToString()
                         );
                    return ExceptionMessage.ToString();
               }
          }

          /// <summary>
          /// This exception is thrown when binaries load fails.
          /// </summary>
          public class GetBinaryException : FENROBEX.DAL.Database.DataException
          {
               /// The BinariesRequest.
               public readonly BinaryRequest Request;

               /// <summary>
               /// The message is built from the request, and AdditionalInfo is appended after one
               /// space. Request must not be null because GetMessage reads its parameters and times
               /// while the base constructor is being called.
               /// </summary>
               internal GetBinaryException(BinaryRequest Request, string AdditionalInfo, Exception InnerException)
                    : base(GetMessage(Request) + " " + AdditionalInfo, InnerException)
               {
                    this.Request = Request;
               }
               private static string GetMessage(BinaryRequest Request)
               {
                    StringBuilder ExceptionMessage = new StringBuilder();
                    ExceptionMessage.Append("Could not fetch binary information ");
                    // The requested parameters are joined with commas. Only a non-empty result is
                    // added to the message, wrapped in parentheses before the time span.
                    string Parameters = FENROBEX.Server.Common.StringUtils.CollectionToString(Request.Parameters, ",", "", "");
                    if (Parameters.Length > 0)
                    {
                         ExceptionMessage.AppendFormat("({0})", Parameters);
                    }
                    ExceptionMessage.AppendFormat(" for time span: {0} to {1}.",
                         Request.StartTime.ToString(), Request.EndTime.ToString()
                         );
                    return ExceptionMessage.ToString();
               }
          }

          /// <summary>
          /// This exception is thrown when tolerance load fails.
          /// </summary>
          public class GetToleranceException : FENROBEX.DAL.Database.DataException
          {
               /// The ToleranceRequest.
               public readonly ToleranceRequest Request;

               /// <summary>
               /// Same construction as GetBinaryException, applied to a ToleranceRequest.
               /// GetTolerance throws it when Sig_Binary_GET cannot be run and passes an empty
               /// AdditionalInfo.
               /// </summary>
               internal GetToleranceException(ToleranceRequest Request, string AdditionalInfo, Exception InnerException)
                    : base(GetMessage(Request) + " " + AdditionalInfo, InnerException)
               {
                    this.Request = Request;
               }
               /// <summary>
               /// Joins the requested parameters the same way as the binary variant and ends with
               /// the request's start and end times.
               /// </summary>
               private static string GetMessage(ToleranceRequest Request)
               {
                    StringBuilder ExceptionMessage = new StringBuilder();
                    ExceptionMessage.Append("Could not fetch tolerance information ");
                    string Parameters = FENROBEX.Server.Common.StringUtils.CollectionToString(Request.Parameters, ",", "", "");
                    if (Parameters.Length > 0)
                    {
                         ExceptionMessage.AppendFormat("({0})", Parameters);
                    }
                    ExceptionMessage.AppendFormat(" for time span: {0} to {1}.",
                         Request.StartTime.ToString(), Request.EndTime.ToString()
                         );
                    return ExceptionMessage.ToString();
               }
          }

          /// <summary>
          /// This exception is thrown when binaries deletion fails.
          /// </summary>
          public class DeleteBinaryException : FENROBEX.DAL.Database.DataException
          {
               /// The StartTime.
               public readonly DateTime StartTime;

               /// The EndTime.
               public readonly DateTime EndTime;

               /// <summary>
               /// Keeps the requested range in public fields. Delete throws it in two cases: with
               /// the inner exception when the procedure fails, and with a null inner exception
               /// when the procedure returns no value.
               /// </summary>
               internal DeleteBinaryException(DateTime Start, DateTime End, Exception InnerException)
                    : base(string.Format("Could not delete binaries for time span {0} to {1}",
                         Start.ToString(), End.ToString()), InnerException)
               {
                    this.StartTime = Start;
                    this.EndTime = End;
               }
          }

          /// <summary>
          /// Thrown by SwitchPhase when Sig_SwitchPhases cannot be run. It keeps both phases so a
          /// handler can tell which switch failed.
          /// </summary>
          public class SwitchPhaseException : FENROBEX.DAL.Database.DataException
          {
               public readonly BinaryParameter FromPhase;
               public readonly BinaryParameter ToPhase;

               /// <summary>
               /// The message lists the two phases by their enum names, separated by a comma.
               /// </summary>
               internal SwitchPhaseException(BinaryParameter FromPhase , BinaryParameter ToPhase , Exception InnerException)
                   : base(String.Format("Could not switch between phases: {0} , {1} " , FromPhase.ToString() , ToPhase.ToString()) , InnerException)
               {
                   this.FromPhase = FromPhase;
                   this.ToPhase = ToPhase;
               }
          }

          /// <summary>
          /// This exception is thrown when clearing binary parameters fails. 
          /// The exception provides information on start, end time and parameters that were passed to the method call.
          /// </summary>
          public class ClearParameterException : FENROBEX.DAL.Database.DataException
          {
               /// The StartTime.
               public readonly DateTime StartTime;

               /// The EndTime.
               public readonly DateTime EndTime;

               /// The parameters.
               public readonly BinaryArgs Args;

               /// <summary>
               /// Keeps the range and the BinaryArgs flags that were sent to the clear procedure.
               /// GetMessage reads the Args flags while the base constructor is being called, so
               /// the message shows which parameters were meant to be cleared.
               /// </summary>
               internal ClearParameterException(DateTime Start, DateTime End, BinaryArgs Args, Exception InnerException)
                    : base(GetMessage(Start, End, Args), InnerException)
               {
                    this.StartTime = Start;
                    this.EndTime = End;
                    this.Args = Args;
               }

               /// <summary>
               /// Builds the list of set flags in a fixed order, from V1 to Freq, and puts it in
               /// parentheses between the fixed prefix and the time span.
               /// </summary>
               private static string GetMessage(DateTime Start, DateTime End , BinaryArgs Args)
               {
                    StringBuilder ExceptionMessage = new StringBuilder();
                    ExceptionMessage.Append("Could not clear binary parameters");

                    StringBuilder Parameters = new StringBuilder();
                    if (Args.V1)
                    {
                        Parameters.Append(",v1,");
                    }
                    if (Args.V2)
                    {
                        Parameters.Append(",v2,");
                    }
                    if (Args.V3)
                    {
                        Parameters.Append(",V3,");
                    }
                    if (Args.Vn)
                    {
                        Parameters.Append(",Vn,");
                    }
                    if (Args.I1)
                    {
                        Parameters.Append(",I1,");
                    }
                    if (Args.I2)
                    {
                        Parameters.Append(",I2,");
                    }
                    if (Args.I3)
                    {
                        Parameters.Append(",I3,");
                    }
                    if (Args.In)
                    {
                        Parameters.Append(",In");
                    }
                    if (Args.Freq)
                    {
                        Parameters.Append(",Freq");
                    }

                    // Drops the first character, which is the comma written in front of the first
                    // flagged name.
                    if (Parameters.Length > 0)
                        Parameters.Remove(0, 1);

                    // When no flag is set, the parentheses are left out and the message goes
                    // straight from the prefix to the time span.
                    if (Parameters.Length > 0)
                    {
                        ExceptionMessage.AppendFormat("({0})", Parameters.ToString());
                    }

                    ExceptionMessage.AppendFormat(" for time span: {0} to {1}", Start.ToString(), End.ToString());
                    return ExceptionMessage.ToString();
               }
          }

          /// <summary>
          /// This exception is thrown when setting a status of binaries fails. 
          /// The exception provides information on start, end time and status that was passed to the method call.
          /// </summary>
          public class SetStatusException : FENROBEX.DAL.Database.DataException
          {
               /// The StartTime.
               public readonly DateTime StartTime;

               /// The EndTime.
               public readonly DateTime EndTime;

               /// The Status.
               public readonly BinaryStatus Status;

               /// <summary>
               /// Thrown by SetStatus and SetStatusByRecord, both when the procedure fails and when
               /// it returns no value. The status appears in the message by its enum name, and the
               /// range and status are kept in fields.
               /// </summary>
               internal SetStatusException(DateTime Start, DateTime End, BinaryStatus Status, Exception InnerException)
                    : base(string.Format("Could not set status ({0}) for binaries in time span {1} to {2}",
                          Status.ToString(), Start.ToString(), End.ToString()), InnerException)
               {
                    this.StartTime = Start;
                    this.EndTime = End;
                    this.Status = Status;
               }
          }

          /// <summary>
          /// This exception is thrown when get binary statistics operation fails, for some not specified reason.
          /// </summary>
          public class GetBinaryStatisticsException : FENROBEX.DAL.Database.DataException
          {
               /// <summary>
               /// Wraps a failure of Sig_Binary_GetStatistics raised inside GetStatistics; the
               /// message is fixed and the procedure error is kept as the inner exception.
               /// </summary>
               internal GetBinaryStatisticsException(Exception InnerException)
                    : base("Could not load Binaries statistics", InnerException)
               {
               }
          }

          /// <summary>
          /// This exception is thrown when an expected field is missing in the result set.
          /// </summary>
          public class FieldDoesNotExistException : FENROBEX.DAL.Database.DataException
          {
               /// <summary>
               /// The name of the field that was missing
               /// </summary>
               public readonly string FieldName;

               /// <summary>
               /// Thrown when a column the reading code cannot do without, such as StartTime or
               /// EndTime, is missing from the reader. It has no inner exception because
               /// TryGetOrdinal has already recorded the IndexOutOfRangeException from GetOrdinal
               /// in the caller's DALErrors.
               /// </summary>
               public FieldDoesNotExistException(string FieldName)
                    : base(string.Format("Expected field '{0}' does not exist in the result set", FieldName), null)
               {
                    this.FieldName = FieldName;
               }
          }

          /// <summary>
          /// This exception is thrown when device information insert fails.
          /// </summary>
          public class DeviceInfoInsertException : FENROBEX.DAL.Database.DataException
          {
               /// The Device Information.
               public readonly DeviceInfo DeviceInfo;

               /// <summary>
               /// Keeps the DeviceInfo that failed. AdditionalInfo is appended directly after the
               /// fixed sentence with no separator.
               /// </summary>
               public DeviceInfoInsertException(DeviceInfo DeviceInfo, string AdditionalInfo, Exception InnerException)
                    : base("Device information could not be inserted." + AdditionalInfo, InnerException)
               {
                    this.DeviceInfo = DeviceInfo;
               }
          }

          /// <summary>
          /// This exception is thrown when IO digital input descriptor insert fails.
          /// </summary>
          public class IODigitalInputDescriptorInsertException : FENROBEX.DAL.Database.DataException
          {
               /// The IO digital input descriptor.
               public readonly DescriptorIOChannel DescriptorIOChannel;

               /// <summary>
               /// Keeps the descriptor whose insert failed. AdditionalInfo is appended straight
               /// after the fixed sentence.
               /// </summary>
               public IODigitalInputDescriptorInsertException(DescriptorIOChannel DescriptorIOChannel, string AdditionalInfo, Exception InnerException)
                    : base("IO digital input descriptor could not be inserted." + AdditionalInfo, InnerException)
               {
                    this.DescriptorIOChannel = DescriptorIOChannel;
               }
          }

          /// <summary>
          /// This exception is thrown when IO digital input descriptor group insert fails.
          /// </summary>
          public class IODigitalInputDescriptorGroupInsertException : FENROBEX.DAL.Database.DataException
          {
               /// <summary>
               /// Unlike the descriptor variant, it keeps no descriptor object, only the message
               /// text and the inner exception.
               /// </summary>
               public IODigitalInputDescriptorGroupInsertException(string AdditionalInfo, Exception InnerException)
                    : base("IO digital input descriptor group could not be inserted." + AdditionalInfo, InnerException)
               {
               }
          }

          /// <summary>
          /// This exception is thrown when a binaries insert fails.
          /// </summary>
          public class InsertBinaryRecordException : FENROBEX.DAL.Database.DataException
          {
               /// The binaries bach.
               public readonly PQBinaryRecord Record;

               /// <summary>
               /// Passes a null AdditionalInfo, which GetMessage skips, so the message holds only
               /// the prefix and the record's time span.
               /// </summary>
               internal InsertBinaryRecordException(PQBinaryRecord Record, Exception InnerException) : this(Record, null, InnerException) { }

               /// <summary>
               /// Record must not be null: GetMessage reads its StartTime and EndTime while the
               /// base constructor is being called. The record is then kept for handlers.
               /// </summary>
               internal InsertBinaryRecordException(PQBinaryRecord Record, string AdditionalInfo, Exception InnerException)
                    : base(GetMessage(Record, AdditionalInfo), InnerException)
               {
                    this.Record = Record;
               }

               private static string GetMessage(PQBinaryRecord Record, string AdditionalInfo)
               {
                    StringBuilder ExceptionMessage = new StringBuilder();
                    ExceptionMessage.Append("Could not insert binaries. ");
                    // Optional detail goes between the fixed prefix and the time span. The two
                    // subclasses below use this slot for "Time overlap." and "Record exists.".
                    if (!String.IsNullOrEmpty(AdditionalInfo))
                         ExceptionMessage.Append(AdditionalInfo);
                    ExceptionMessage.AppendFormat("Time span: {0} to {1}", Record.StartTime.ToString(), Record.EndTime.ToString());
                    return ExceptionMessage.ToString();
               }
          }

          /// <summary>
          /// This exception is thrown when a binaries insert fails because a record overlaps the time-span.
          /// </summary>
          public class InsertBinaryTimeOverlapException : InsertBinaryRecordException
          {
               /// <summary>
               /// Thrown by InsertDataRecord when the overlap check reports RecordOverlaps. Because
               /// it derives from InsertBinaryRecordException, a handler for the base type also
               /// catches it.
               /// </summary>
               public InsertBinaryTimeOverlapException(PQBinaryRecord Record, Exception InnerException) : base(Record, "Time overlap.", InnerException) { }
          }

          /// <summary>
          /// This exception is thrown when a binaries insert fails because a record with same time-span already exists.
          /// </summary>
          public class InsertBinaryRecordExistsException : InsertBinaryRecordException
          {
               /// <summary>
               /// Thrown by InsertDataRecord when the overlap check reports RecordExists, before
               /// any transaction is opened, so nothing has been written.
               /// </summary>
               public InsertBinaryRecordExistsException(PQBinaryRecord Record, Exception InnerException) : base(Record, "Record exists.", InnerException) { }
          }

          /// <summary>
          /// Constructor.
          /// </summary>
          /// <param name="Parent">The parent data access layer.</param>
          protected internal Binaries(DbNodeDAL Parent)
               : base(Parent)
          {
          }

          /// <summary>
          /// Uploads a binary record to the database.
          /// </summary>
          /// <param name="Record">The binary data to upload</param>
          public void InsertDataRecord(PQBinaryRecord Record, bool LogException)
          {
               // Null is rejected here as well as in the overload, so the check happens before a
               // DataAgent is created.
               if (Record == null) throw new ArgumentNullException("Record");
               // The DataAgent lives only for this call and is disposed when the using block ends,
               // after the overload has closed its connection.
               using (DataAgent DataAgent = NewDataAgent())
               {
                    InsertDataRecord(Record, LogException, DataAgent);
               }
          }
          /// <summary>
          /// Uploads a binary record to the database.
          /// </summary>
          /// <param name="Record">The binary data to upload.</param>
          /// <paramref name="DataAgent">The data-agent to use.</paramref>
          internal virtual void InsertDataRecord(PQBinaryRecord Record, bool LogException, DataAgent DataAgent)
          {
               // The record must carry a Frequency signal; a record without one is refused with
               // ArgumentException before any database call.
               if (Record == null) throw new ArgumentNullException("Record");
               if (!Record.ContainsSignal(BinaryParameter.Frequency))
                    throw new ArgumentException("The Frequency signal is missing in the record", "Record");

               // The overlap check opens and closes the connection itself, so it has to run before
               // this method opens the connection for the transaction. Only NoOverlap lets the
               // insert continue; an exact match and a partial overlap each throw their own
               // exception before any write.
               TimeOverlapResult Overlap = CheckTimeOverlap(Record.StartTime, Record.EndTime, DataAgent);
               if (Overlap == TimeOverlapResult.RecordExists)
                    throw new InsertBinaryRecordExistsException(Record, null);
               else if (Overlap == TimeOverlapResult.RecordOverlaps)
                    throw new InsertBinaryTimeOverlapException(Record, null);

               // The connection is opened before the transaction begins. The transaction covers
               // both the device-information insert and the record insert, so a failure in the
               // second undoes the first.
               DataAgent.OpenConnection();
               DataAgent.BeginTransaction();
               try
               {
                    // The device row is written first because its generated ID is passed on with
                    // the record. A zero or negative ID stops the insert, and the catch below
                    // rolls the device row back.
                    int DeviceInfoID = InsertDeviceInfo(Record.Device, LogException, DataAgent);
                    if (DeviceInfoID <= 0)
                         throw new FENROBEX.DAL.Database.DataException("Invalid DeviceInfoID");
                    // The record is inserted with a descriptor group ID of zero.
                    int IODigitalInputDescGroupID = 0;
                    // The derived class writes the row on the same DataAgent and therefore inside
                    // the same transaction.
                    InsertBinaryDataRecord(Record, IODigitalInputDescGroupID, DeviceInfoID, LogException, DataAgent);

                    // Commit happens only after both inserts have returned without throwing.
                    DataAgent.CommitTransaction();
               }
               catch
               {
                    // Any exception, including one from the derived insert, rolls the transaction
                    // back and is rethrown unchanged, so callers see the original type and stack.
                    DataAgent.RollbackTransaction();
                    throw;
               }
               finally
               {
                    // Runs on success and failure alike, after the commit or the rollback.
                    DataAgent.CloseConnection();
               }

          }

          /// <summary>
          /// Implemented by derived classes to write the record's signal data. It is called inside
          /// the open transaction of InsertDataRecord, after the Frequency signal has been checked
          /// and a positive DeviceInfoID obtained.
          /// </summary>
          protected abstract void InsertBinaryDataRecord(PQBinaryRecord Record,
               int IODigitalInputDescGroupID, int DeviceInfoID,
               bool LogException, DataAgent DataAgent);

          /// <summary>
          /// Calls Dat_DeviceInfo_INSERT with every DeviceInfo field and returns the integer the
          /// procedure gives back as its return value, which InsertDataRecord uses as the device
          /// row ID. It runs on the caller's connection and transaction and neither opens nor
          /// closes anything itself.
          /// </summary>
          private static int InsertDeviceInfo(DeviceInfo InfoRecord, bool LogException, DataAgent DataAgent)
          {
               if (DataAgent == null) throw new ArgumentNullException("DataAgent");
               if (InfoRecord == null) throw new ArgumentNullException("InfoRecord");

               StoredProcedure StoredProcedure = new StoredProcedure("Dat_DeviceInfo_INSERT");
               StoredProcedure.Parameters.AddInputParam("Technology", InfoRecord.Technology);
               // The topology enum is sent as its underlying int; the text fields below are sent
               // with a declared size of 255.
               StoredProcedure.Parameters.AddInputParam("NetworkTopology", (int)InfoRecord.NetworkTopology);
               StoredProcedure.Parameters.AddInputParam("NetworkNominal", InfoRecord.NetworkNominal);
               StoredProcedure.Parameters.AddInputParam("SiteName", 255, InfoRecord.SiteName);
               StoredProcedure.Parameters.AddInputParam("ConnectionPoint", 255, InfoRecord.ConnectionPoint);
               StoredProcedure.Parameters.AddInputParam("AnalyzerProductName", 255, InfoRecord.AnalyzerProductName);
               StoredProcedure.Parameters.AddInputParam("AnalyzerHardwareVersion", 255, InfoRecord.AnalyzerHardwareVersion);
               StoredProcedure.Parameters.AddInputParam("AnalyzerSoftwareVersion", 255, InfoRecord.AnalyzerSoftwareVersion);
               StoredProcedure.Parameters.AddInputParam("AnalyzerDeviceSerialNumber", 255, InfoRecord.AnalyzerDeviceSerialNumber);
               StoredProcedure.Parameters.AddInputParam("UserName", 255, InfoRecord.UserName);
               StoredProcedure.Parameters.AddInputParam("CompanyName", 255, InfoRecord.CompanyName);
               StoredProcedure.Parameters.AddInputParam("DigitalInputChannels", InfoRecord.DigitalInputChannels);
               StoredProcedure.Parameters.AddInputParam("DigitalOutputChannels", InfoRecord.DigitalOutputChannels);
               StoredProcedure.Parameters.AddInputParam("AnalogInputChannels", InfoRecord.AnalogInputChannels);
               StoredProcedure.Parameters.AddInputParam("AnalogOutputChannels", InfoRecord.AnalogOutputChannels);
               StoredProcedure.Parameters.AddInputParam("RelayChannels", InfoRecord.RelayChannels);
               // The return parameter receives the procedure's return value, read after execution
               // as the new DeviceInfoID.
               StoredProcedure.Parameters.AddReturnParam();

               try
               {
                    DataAgent.ExecuteNonQuery(StoredProcedure, LogException);
               }
               catch (DataAgent.CouldNotRunStoredProcedureException ex)
               {
                    // A procedure failure becomes a plain DataException that keeps the original as
                    // its inner exception; other exceptions from ExecuteNonQuery pass through
                    // unchanged.
                    throw new FENROBEX.DAL.Database.DataException("Device information could not be inserted. Stored prcedure failed.", ex);
               }
               // A null return value is rejected. Otherwise the value is unboxed to int, which
               // needs the boxed value to be an Int32, or the cast throws InvalidCastException.
               object DeviceInfoID = StoredProcedure.Parameters.GetReturnParam().Value;
               if (DeviceInfoID == null)
                    throw new FENROBEX.DAL.Database.DataException("Device information could not be inserted. Stored procedure returned NULL DeviceInfoID.");
               return (int)DeviceInfoID;
          }

          /// <summary>
          /// Inserts each channel descriptor, collects the ID the database returns for it, then
          /// inserts one group row that ties channel numbers to those IDs, and returns the group
          /// ID. Unlike InsertDeviceInfo it opens its own connection and transaction, so all
          /// descriptors and the group are committed together or rolled back together.
          /// </summary>
          private int InsertIODigitalInputDescriptor(Dictionary<int, DescriptorIOChannel> IODescriptors, bool LogException, DataAgent DataAgent)
          {
               if (DataAgent == null) throw new ArgumentNullException("DataAgent");
               if (IODescriptors == null) throw new ArgumentNullException("IODescriptors");
               // A null or empty dictionary is refused before the connection is opened.
               if (IODescriptors.Count == 0) throw new ArgumentException("No channels in the IODescriptors parameter");
               // Maps each channel key from IODescriptors to the descriptor ID the insert
               // procedure returned for it; keys cannot repeat because they come from a
               // dictionary.
               Dictionary<int, int> TempIODescIDs = new Dictionary<int, int>();

               // The transaction spans all the descriptor inserts and the group insert.
               DataAgent.OpenConnection();
               DataAgent.BeginTransaction();
               try
               {
                    foreach (KeyValuePair<int, DescriptorIOChannel> pair in IODescriptors)
                    {

                         DescriptorIOChannel ioDescItem = pair.Value;
                         StoredProcedure StoredProcedure = new StoredProcedure("Sig_Binary_IODigitalInputDescriptors_INSERT");
                         SPParameters Parameters = StoredProcedure.Parameters;
                         // Enum-like descriptor fields are sent as ints; units and label are sent
                         // with a declared size of 1024.
                         Parameters.AddInputParam("type_polarity", (int)ioDescItem.TypeAndPolarity);
                         Parameters.AddInputParam("display_preference", (int)ioDescItem.DisplayPreference);
                         Parameters.AddInputParam("debounce_deuration_In_MS", (int)ioDescItem.DebounceDeurationInMS);
                         Parameters.AddInputParam("incase_of_counting", ioDescItem.IncaseOfCounting);
                         Parameters.AddInputParam("units", 1024, ioDescItem.Units);
                         Parameters.AddInputParam("label", 1024, ioDescItem.Label);
                         Parameters.AddReturnParam();

                         try
                         {
                              DataAgent.ExecuteNonQuery(StoredProcedure, LogException);
                         }
                         catch (DataAgent.CouldNotRunStoredProcedureException ex)
                         {
                              throw new FENROBEX.DAL.Database.DataException("IO Descriptor could not be inserted. Stored prcedure failed", ex);
                         }
                         // Each descriptor's ID comes back as the procedure's return value. A null
                         // value throws, and the catch below rolls back every descriptor inserted
                         // so far.
                         object ioDescDBID = Parameters.GetReturnParam().Value;
                         if (ioDescDBID == null)
                              throw new FENROBEX.DAL.Database.DataException("IO Descriptor could not be inserted. Stored procedure returned NULL DeviceInfoID.");
                         TempIODescIDs.Add(pair.Key, (int)ioDescDBID);
                    }

                    // Serialises the key and ID pairs as consecutive parenthesised tuples. For
                    // example, channels 3 and 5 mapped to IDs 17 and 18 give "(3,17)(5,18)"; the
                    // order follows the dictionary's enumeration.
                    StringBuilder ioDescGroupData = new StringBuilder();
                    foreach (KeyValuePair<int, int> pair in TempIODescIDs)
                    {
                         ioDescGroupData.AppendFormat("({0},{1})", pair.Key, pair.Value);
                    }

                    // The group procedure receives the whole serialised list in one Data
                    // parameter.
                    StoredProcedure ioDescGroupSP = new StoredProcedure("Sig_Binary_IODigitalInputDescriptorsGroups_INSERT");

                    //Since we have no estimation of the data size of the Data stored in the SP's parameter
                    //The length of this paramter is considered to be big enough
                    ioDescGroupSP.Parameters.AddInputParam("Data", 4000, ioDescGroupData.ToString());
                    // The return value of the group procedure is the new group ID.
                    ioDescGroupSP.Parameters.AddReturnParam();

                    try
                    {
                         DataAgent.ExecuteNonQuery(ioDescGroupSP, LogException);
                    }
                    catch (DataAgent.CouldNotRunStoredProcedureException ex)
                    {
                         throw new FENROBEX.DAL.Database.DataException("IO Descriptor Group could not be inserted. Stored procedure failed.", ex);
                    }
                    object ioDescGroupParam = ioDescGroupSP.Parameters.GetReturnParam().Value;
                    // Both null and zero count as failure and roll back. A returned 42 leads to a
                    // commit and a return value of 42.
                    if (ioDescGroupParam == null || (int)ioDescGroupParam == 0)
                         throw new FENROBEX.DAL.Database.DataException("IO Descriptor Group could not be inserted. Stored procedure did not return a valid IOGroupID.");

                    // Commit comes before the return, so the returned group ID refers to committed
                    // rows.
                    DataAgent.CommitTransaction();
                    return (int)ioDescGroupParam;

               }
               catch
               {
                    // Rolls back the descriptors and any group row written so far, then rethrows
                    // the original exception.
                    DataAgent.RollbackTransaction();
                    throw;
               }
               finally
               {
                    DataAgent.CloseConnection();
               }
          }

          /// <summary>
          /// Fetches binaries for a specific time period. The binaries are fetch for one or more parameters.
          /// </summary>
          /// <param name="Request">The request.</param>
          public List<PQBinaryRecord> GetBinary(BinaryIORequest Request, out DALErrors Errors)
          {
               // Null is checked before the DataAgent is created; the agent is disposed when the
               // using block ends.
               if (Request == null) throw new ArgumentNullException("Request");
               using (DataAgent DataAgent = NewDataAgent())
               {
                    return GetBinary(Request, out Errors, DataAgent);
               }
          }
          /// <summary>
          /// Fetches binaries for a specific time period. The binaries are fetch for one or more parameters.
          /// </summary>
          /// <param name="Request">The request.</param>
          /// <param name="DataAgent">The data-agent to use.</param>
          internal virtual List<PQBinaryRecord> GetBinary(BinaryIORequest Request, out DALErrors Errors, DataAgent DataAgent)
          {
               // Errors is created fresh on each call. TryGetOrdinal adds an Info entry to it for
               // each column it cannot find, and the caller receives it through the out parameter
               // even when no exception is thrown.
               if (DataAgent == null) throw new ArgumentNullException("DataAgent");
               if (Request == null) throw new ArgumentNullException("Request");
               Errors = new DALErrors();

               List<PQBinaryRecord> Records = new List<PQBinaryRecord>();

               bool FetchFrequency = Request.FetchFrequency;
               bool FetchTolerance = Request.FetchTolerance;
               // Digital input data is read when the request asks for all inputs or names at least
               // one channel, either by ID or by name.
               bool FetchIODigital = Request.FetchAllIODigitalInput || Request.IODigitalInput_ChanelIDs.Count > 0 || Request.IODigitalInput_ChanelNames.Count > 0;

               int Ordinal;

               // The connection is opened before the derived class builds the reader, and it is
               // closed in the finally block after the reader has been disposed.
               DataAgent.OpenConnection();

               try
               {
                    // The derived class runs the query for this request and returns an open
                    // reader. Disposing it here releases it before the connection is closed.
                    using (DbDataReader reader = GetBinaryData(Request, DataAgent))
                    {
                         // Start, end and sync times and the cycle count are required: a missing
                         // one throws FieldDoesNotExistException after TryGetOrdinal has logged
                         // it.
                         if (!TryGetOrdinal(reader, "StartTime", out Ordinal, Errors))  //DateTime/int64
                              throw new FieldDoesNotExistException("StartTime");
                         int StartTimeOrdinal = Ordinal;
                         if (!TryGetOrdinal(reader, "EndTime", out Ordinal, Errors))    //DateTime/int64
                              throw new FieldDoesNotExistException("EndTime");
                         int EndTimeOrdinal = Ordinal;

                         if (!TryGetOrdinal(reader, "SyncTime", out Ordinal, Errors))    //DateTime/int64
                              throw new FieldDoesNotExistException("SyncTime");
                         int SyncTimeOrdinal = Ordinal;

                         if (!TryGetOrdinal(reader, "bd_numberofcycles", out Ordinal, Errors))  //int
                              throw new FieldDoesNotExistException("bd_numberofcycles");
                         int NumberOfCyclesOrdinal = Ordinal;

                         // -1 marks a column that was not requested or not found. The row loop
                         // reads a signal only when its ordinal differs from -1.
                         int FrequencyBinaryOrdinal = -1;
                         int FrequencyToleranceOrdinal = -1;

                         int IODigitalInputOrdinal = -1;

                         if (FetchIODigital)
                         {
                              // A missing digital input column is not fatal here; the signal is
                              // simply left out of every record.
                              if (TryGetOrdinal(reader, "bd_IODigitalInput", out Ordinal, Errors))  //varbinary
                              {
                                   IODigitalInputOrdinal = Ordinal;
                                   TryGetOrdinal(reader, "IODigitalInputDescGroupID", out Ordinal, Errors);   //Not importatnt if doesnt exist
                              }
                         }

                         // The frequency blob column is optional in this reader, and its tolerance
                         // column is looked up only when the blob column exists and tolerance was
                         // requested.
                         if (FetchFrequency)
                         {
                              if (TryGetOrdinal(reader, "bd_freq", out Ordinal, Errors))   //varbinary
                              {
                                   FrequencyBinaryOrdinal = Ordinal;

                                   if (FetchTolerance)
                                   {
                                        if (TryGetOrdinal(reader, "tv_freq", out Ordinal, Errors))   //real
                                             FrequencyToleranceOrdinal = Ordinal;
                                   }
                              }
                         }

                         // Builds one record per row, in the order the reader returns rows.
                         while (reader.Read())
                         {
                              // Times are read with GetInt64 and the cycle count with GetInt32, so
                              // these columns must hold 64-bit and 32-bit integers in the result
                              // set.
                              long StartTime = reader.GetInt64(StartTimeOrdinal);
                              long EndTime = reader.GetInt64(EndTimeOrdinal);
                              long SyncTime = reader.GetInt64(SyncTimeOrdinal);
                              int noOfCycles = reader.GetInt32(NumberOfCyclesOrdinal);

                              PQBinaryRecord Record = new PQBinaryRecord(StartTime, EndTime, noOfCycles);
                              // SyncTime is stored on the record as TenMinutesSync.
                              Record.TenMinutesSync = SyncTime;
                              if (FetchFrequency && FrequencyBinaryOrdinal != -1)
                              {
                                   // The blob is taken with GetValue and cast to byte[]. A NULL
                                   // cell arrives as DBNull, and the cast then throws
                                   // InvalidCastException.
                                   byte[] CompressedData = (byte[])reader.GetValue(FrequencyBinaryOrdinal);
                                   BinaryFrequencySignal FrequencySignal = new BinaryFrequencySignal();
                                   FrequencySignal.CompressedData = CompressedData;
                                   Record.AddBinarySignal(BinaryParameter.Frequency, FrequencySignal);

                                   // The tolerance is attached to the same frequency signal
                                   // object, so it can only appear when the frequency blob was
                                   // read.
                                   if (FetchTolerance && FrequencyToleranceOrdinal != -1)
                                   {
                                        float Tolerance = GetFloatValue(reader, FrequencyToleranceOrdinal);

                                        FrequencySignal.Tolerance = Tolerance;
                                   }
                              }

                              if (FetchIODigital && IODigitalInputOrdinal != -1)
                              {
                                   // The digital input blob is passed to the signal's constructor,
                                   // while the frequency blob above is set through CompressedData.
                                   byte[] CompressedData = (byte[])reader.GetValue(IODigitalInputOrdinal);
                                   BinaryIODigitalSignal IODigitalInputSignal = new BinaryIODigitalSignal(CompressedData);
                                   Record.AddBinarySignal(BinaryParameter.IODigitalInput, IODigitalInputSignal);
                              }

                              Records.Add(Record);
                         }
                    }
               }
               finally
               {
                    // Closes the connection even when a column check throws or a cast fails.
                    DataAgent.CloseConnection();
               }
               return Records;
          }

          /// <summary>
          /// Fetches binaries for a specific time period. The binaries are fetch for one or more parameters.
          /// </summary>
          /// <param name="Request">The request.</param>
          public List<PQBinaryRecord> GetBinary(BinaryRequest Request, out DALErrors Errors)
          {
               // Same wrapper pattern: a null check, then a short-lived DataAgent that the using
               // block disposes.
               if (Request == null) throw new ArgumentNullException("Request");
               using (DataAgent DataAgent = NewDataAgent())
               {
                    return GetBinary(Request, out Errors, DataAgent);
               }
          }
          /// <summary>
          /// Fetches binaries for a specific time period. The binaries are fetch for one or more parameters.
          /// </summary>
          /// <param name="Request">The request.</param>
          /// <param name="DataAgent">The data-agent to use.</param>
          internal virtual List<PQBinaryRecord> GetBinary(BinaryRequest Request, out DALErrors Errors, DataAgent DataAgent)
          {
               // Reads records for the signals named in Request.Parameters, with optional
               // tolerance, multiplier, factor and nominal values and optional device information.
               // Each requested signal is mapped to a column name, and its ordinal is found once.
               // Every row then becomes a PQBinaryRecord that holds one signal object for each
               // signal whose column was found.
               if (Request == null) throw new ArgumentNullException("Request");
               if (DataAgent == null) throw new ArgumentNullException("DataAgent");
               Errors = new DALErrors();

               // Data gets one key for each requested signal whose blob column was found; the row
               // loop uses its keys to decide which signals to read. The row loop consults only
               // the keys.
               IDictionary<BinaryParameter, List<byte[]>> Data = null;
               // These dictionaries stay null unless their Fetch flag is set. Every later use is
               // guarded by the same flag before ContainsKey or Add, so a null dictionary is never
               // dereferenced.
               IDictionary<BinaryParameter, List<float>> ToleranceData = null, MultiplierData = null, FactorData = null, NominalData = null;

               bool FetchTolerance = Request.FetchTolerance;
               bool FetchMultiplier = Request.FetchMultiplier;
               bool FetchFactor = Request.FetchFactor;
               bool FetchNominal = Request.FetchNominal;

               bool FetchNetworkTopology = Request.FetchNetworkTopology;
               bool FetchNetworkNominal = Request.FetchNetworkNominal;
               bool FetchDeviceInfo = Request.FetchDeviceInfo;

               Data = new Dictionary<BinaryParameter, List<byte[]>>();
               if (FetchTolerance) ToleranceData = new Dictionary<BinaryParameter, List<float>>();
               if (FetchMultiplier) MultiplierData = new Dictionary<BinaryParameter, List<float>>();
               if (FetchFactor) FactorData = new Dictionary<BinaryParameter, List<float>>();
               if (FetchNominal)
               {
                    NominalData = new Dictionary<BinaryParameter, List<float>>();
               }

               List<PQBinaryRecord> Records = new List<PQBinaryRecord>();

               // Opened before the derived class produces the reader, and closed in the finally
               // block.
               DataAgent.OpenConnection();

               try
               {
                    using (DbDataReader reader = GetBinaryData(Request, DataAgent))
                    {
                         int Ordinal;

                         if (!TryGetOrdinal(reader, "StartTime", out Ordinal, Errors))  //DateTime/int64
                              throw new FieldDoesNotExistException("StartTime");
                         int StartTimeOrdinal = Ordinal;

                         if (!TryGetOrdinal(reader, "EndTime", out Ordinal, Errors))    //DateTime/int64
                              throw new FieldDoesNotExistException("EndTime");
                         int EndTimeOrdinal = Ordinal;

                         if (!TryGetOrdinal(reader, "SyncTime", out Ordinal, Errors))    //DateTime/int64
                              throw new FieldDoesNotExistException("SyncTime");
                         int SyncTimeOrdinal = Ordinal;

                         if (!TryGetOrdinal(reader, "bd_numberofcycles", out Ordinal, Errors))  //int
                              throw new FieldDoesNotExistException("bd_numberofcycles");
                         int NumberOfCyclesOrdinal = Ordinal;

                         // Unlike the per-signal columns, NetworkTopology and NetworkNominal are
                         // mandatory once requested: a missing one throws
                         // FieldDoesNotExistException.
                         int NetworkTopologyOrdinal = -1;
                         if (FetchNetworkTopology)
                         {
                              if (!TryGetOrdinal(reader, "NetworkTopology", out Ordinal, Errors))    //Int
                                   throw new FieldDoesNotExistException("NetworkTopology");
                              NetworkTopologyOrdinal = Ordinal;
                         }

                         int NetworkNominalOrdinal = -1;
                         if (FetchNetworkNominal)
                         {
                              if (!TryGetOrdinal(reader, "NetworkNominal", out Ordinal, Errors))    //Int
                                   throw new FieldDoesNotExistException("NetworkNominal");
                              NetworkNominalOrdinal = Ordinal;
                         }

                         // Ordinal maps for each signal, filled once before the first row so that
                         // each row reads its columns by index.
                         Dictionary<BinaryParameter, int> ParameterOrdinals = new Dictionary<BinaryParameter, int>();
                         Dictionary<BinaryParameter, int> ToleranceParameterOrdinals = new Dictionary<BinaryParameter, int>();
                         Dictionary<BinaryParameter, int> MultiplierParameterOrdinals = new Dictionary<BinaryParameter, int>();
                         Dictionary<BinaryParameter, int> FactorParameterOrdinals = new Dictionary<BinaryParameter, int>();
                         Dictionary<BinaryParameter, int> NominalParameterOrdinals = new Dictionary<BinaryParameter, int>();
                         // A signal listed twice in Request.Parameters makes Dictionary.Add throw
                         // ArgumentException on its second pass, so each signal must appear only
                         // once.
                         foreach (BinaryParameter Parameter in Request.Parameters)
                         {
                              // Frequency's blob column bd_freq is required, and a missing one
                              // throws. Its tolerance (tv_freq) and nominal (nv_freq) columns are
                              // optional, and no multiplier or factor column is looked up for it.
                              if (Parameter == BinaryParameter.Frequency)
                              {
                                   if (!TryGetOrdinal(reader, "bd_freq", out Ordinal, Errors))    //varbinary
                                        throw new FieldDoesNotExistException("bd_freq");
                                   ParameterOrdinals.Add(Parameter, Ordinal);

                                   if (FetchTolerance)
                                        if (TryGetOrdinal(reader, "tv_freq", out Ordinal, Errors))  //real
                                        {
                                             ToleranceParameterOrdinals.Add(Parameter, Ordinal);
                                             ToleranceData.Add(Parameter, new List<float>());
                                        }
                                   if (FetchNominal)
                                        if (TryGetOrdinal(reader, "nv_freq", out Ordinal, Errors))  //real
                                        {
                                             NominalParameterOrdinals.Add(Parameter, Ordinal);
                                             NominalData.Add(Parameter, new List<float>());
                                        }                         
                              }
                              else if (Parameter == BinaryParameter.IODigitalInput)
                              {
                                   // The IO, user-value and Vdc columns are optional: when one is
                                   // missing, continue skips the Data entry at the end of the
                                   // loop, so the row loop never reads that signal.
                                   if (!TryGetOrdinal(reader, "bd_IODigitalInput", out Ordinal, Errors))  //varbinary
                                        continue;    //If no such field: continue;
                                   ParameterOrdinals.Add(Parameter, Ordinal);
                              }
                              else if (Parameter == BinaryParameter.IODigitalOutput)
                              {
                                   if (!TryGetOrdinal(reader, "bd_IODigitalOutput", out Ordinal, Errors))
                                        continue;
                                   ParameterOrdinals.Add(Parameter, Ordinal);
                              }
                              else if (Parameter == BinaryParameter.IORelay)
                              {
                                   if (!TryGetOrdinal(reader, "bd_IORelay", out Ordinal, Errors))
                                        continue;
                                   ParameterOrdinals.Add(Parameter, Ordinal);
                              }
                              else if (Parameter == BinaryParameter.IOAnalogInput)
                              {
                                   if (!TryGetOrdinal(reader, "bd_IOAnalogInput", out Ordinal, Errors))
                                        continue;
                                   ParameterOrdinals.Add(Parameter, Ordinal);
                              }
                              else if (Parameter == BinaryParameter.IOAnalogOutput)
                              {
                                   if (!TryGetOrdinal(reader, "bd_IOAnalogOutput", out Ordinal, Errors))
                                        continue;
                                   ParameterOrdinals.Add(Parameter, Ordinal);
                              }
                              else if (Parameter == BinaryParameter.UserValues)
                              {
                                   if (!TryGetOrdinal(reader, "bd_UserValues", out Ordinal, Errors))
                                        continue;
                                   ParameterOrdinals.Add(Parameter, Ordinal);
                              }
                              else if (Parameter == BinaryParameter.Vdc)
                              {
                                   if (!TryGetOrdinal(reader, "bd_VDC", out Ordinal, Errors))
                                        continue;
                                   ParameterOrdinals.Add(Parameter, Ordinal);
                              }
                              else
                              {
                                   // The nine phase signals share one naming scheme: a suffix such
                                   // as "v1" or "i5" gives bd_v1 for the data and tv_, mv_, fv_
                                   // and nv_ columns for tolerance, multiplier, factor and
                                   // nominal. Any other parameter that reaches this switch throws
                                   // NotSupportedException.
                                   string suffix = string.Empty;
                                   switch (Parameter)
                                   {
                                        case BinaryParameter.V1:
                                             suffix = "v1";
                                             break;
                                        case BinaryParameter.V2:
                                             suffix = "v2";
                                             break;
                                        case BinaryParameter.V3:
                                             suffix = "v3";
                                             break;
                                        case BinaryParameter.VN:
                                             suffix = "vn";
                                             break;
                                        case BinaryParameter.I1:
                                             suffix = "i1";
                                             break;
                                        case BinaryParameter.I2:
                                             suffix = "i2";
                                             break;
                                        case BinaryParameter.I3:
                                             suffix = "i3";
                                             break;
                                        case BinaryParameter.IN:
                                             suffix = "in";
                                             break;
                                        case BinaryParameter.I5:
                                             suffix = "i5";
                                             break;
                                        default:
                                             throw new NotSupportedException("Unknown parameter " + Parameter);
                                   }

                                   // A missing phase blob column skips the signal entirely,
                                   // including all its value columns.
                                   if (!TryGetOrdinal(reader, "bd_" + suffix, out Ordinal, Errors))  //varbinary
                                        continue;    //If no such field: continue;
                                   ParameterOrdinals.Add(Parameter, Ordinal);

                                   // Each value column is optional and looked up only when its
                                   // Fetch flag is set. Finding it adds both the ordinal and a key
                                   // in the matching value dictionary, and the row loop checks for
                                   // that key.
                                   if (FetchTolerance)
                                        if (TryGetOrdinal(reader, "tv_" + suffix, out Ordinal, Errors))    //real
                                        {
                                             ToleranceParameterOrdinals.Add(Parameter, Ordinal);
                                             ToleranceData.Add(Parameter, new List<float>());
                                        }
                                   if (FetchMultiplier)
                                        if (TryGetOrdinal(reader, "mv_" + suffix, out Ordinal, Errors))   //real
                                        {
                                             MultiplierParameterOrdinals.Add(Parameter, Ordinal);
                                             MultiplierData.Add(Parameter, new List<float>());
                                        }
                                   if (FetchFactor)
                                        if (TryGetOrdinal(reader, "fv_" + suffix, out Ordinal, Errors))   //real
                                        {
                                             FactorParameterOrdinals.Add(Parameter, Ordinal);
                                             FactorData.Add(Parameter, new List<float>());
                                        }
                                   if (FetchNominal)
                                        if (TryGetOrdinal(reader, "nv_" + suffix, out Ordinal, Errors))   //real
                                        {
                                             NominalParameterOrdinals.Add(Parameter, Ordinal);
                                             NominalData.Add(Parameter, new List<float>());
                                        }
                              }

                              // Reached only after the signal's blob column has been resolved, so
                              // a key in Data guarantees a key in ParameterOrdinals.
                              Data.Add(Parameter, new List<byte[]>());
                         }

                         while (reader.Read())
                         {
                              // Values go through GetDataReaderValue with a typed generic
                              // argument, where the BinaryIORequest overload uses the reader's own
                              // typed getters.
                              long StartTime = FENROBEX.DBFramework.DataAgent.GetDataReaderValue<long>(reader, StartTimeOrdinal);
                              long EndTime = FENROBEX.DBFramework.DataAgent.GetDataReaderValue<long>(reader, EndTimeOrdinal);
                              int NumberOfCycles = FENROBEX.DBFramework.DataAgent.GetDataReaderValue<int>(reader, NumberOfCyclesOrdinal);
                              long SyncTime = FENROBEX.DBFramework.DataAgent.GetDataReaderValue<long>(reader, SyncTimeOrdinal);

                              // The cycle count is passed to the record and also copied onto each
                              // signal below.
                              PQBinaryRecord Record = new PQBinaryRecord(StartTime, EndTime, NumberOfCycles);
                              Record.TenMinutesSync = SyncTime;

                              // The topology and nominal blocks create a DeviceInfo on demand and
                              // each fills only its own field.
                              if (FetchNetworkTopology)
                              {
                                   NetworkTopology NT = (NetworkTopology)FENROBEX.DBFramework.DataAgent.GetDataReaderValue<int>(reader, NetworkTopologyOrdinal);
                                   if (Record.Device == null)
                                        Record.Device = new DeviceInfo();
                                   Record.Device.NetworkTopology = NT;
                              }
                              if (FetchNetworkNominal)
                              {
                                   int nominal = FENROBEX.DBFramework.DataAgent.GetDataReaderValue<int>(reader, NetworkNominalOrdinal);
                                   if (Record.Device == null)
                                        Record.Device = new DeviceInfo();
                                   Record.Device.NetworkNominal = nominal;
                              }

                              // Full device information replaces Record.Device with a new object
                              // read by column name, so it also overwrites the topology and
                              // nominal set just above, with values from the same row's columns.
                              // These columns are looked up by name on each row and are not
                              // checked beforehand.
                              if (FetchDeviceInfo)
                              {
                                   DeviceInfo info = new DeviceInfo();
                                   info.Technology = FENROBEX.DBFramework.DataAgent.GetDataReaderValue<int>(reader, "Technology");
                                   info.NetworkTopology = (NetworkTopology)FENROBEX.DBFramework.DataAgent.GetDataReaderValue<int>(reader, "NetworkTopology");
                                   info.SiteName = FENROBEX.DBFramework.DataAgent.GetDataReaderValue<string>(reader, "SiteName");
                                   info.ConnectionPoint = FENROBEX.DBFramework.DataAgent.GetDataReaderValue<string>(reader, "ConnectionPoint");
                                   info.AnalyzerProductName = FENROBEX.DBFramework.DataAgent.GetDataReaderValue<string>(reader, "AnalyzerProductName");
                                   info.AnalyzerHardwareVersion = FENROBEX.DBFramework.DataAgent.GetDataReaderValue<string>(reader, "AnalyzerHardwareVersion");
                                   info.AnalyzerSoftwareVersion = FENROBEX.DBFramework.DataAgent.GetDataReaderValue<string>(reader, "AnalyzerSoftwareVersion");
                                   info.AnalyzerDeviceSerialNumber = FENROBEX.DBFramework.DataAgent.GetDataReaderValue<string>(reader, "AnalyzerDeviceSerialNumber");
                                   info.UserName = FENROBEX.DBFramework.DataAgent.GetDataReaderValue<string>(reader, "UserName");
                                   info.CompanyName = FENROBEX.DBFramework.DataAgent.GetDataReaderValue<string>(reader, "CompanyName");

                                   // InfoVersion is set to a fixed value and not read from the
                                   // row.
                                   info.InfoVersion = 3; //Based on stored procedure
                                   info.NetworkNominal = FENROBEX.DBFramework.DataAgent.GetDataReaderValue<int>(reader, "NetworkNominal");

                                   info.DigitalInputChannels = FENROBEX.DBFramework.DataAgent.GetDataReaderValue<int>(reader, "DigitalInputChannels");
                                   info.DigitalOutputChannels = FENROBEX.DBFramework.DataAgent.GetDataReaderValue<int>(reader, "DigitalOutputChannels");
                                   info.AnalogInputChannels = FENROBEX.DBFramework.DataAgent.GetDataReaderValue<int>(reader, "AnalogInputChannels");
                                   info.AnalogOutputChannels = FENROBEX.DBFramework.DataAgent.GetDataReaderValue<int>(reader, "AnalogOutputChannels");
                                   info.RelayChannels = FENROBEX.DBFramework.DataAgent.GetDataReaderValue<int>(reader, "RelayChannels");

                                   Record.Device = info;
                              }

                              // Walks the request's order and reads only the signals that got a
                              // Data key; the blob is fetched by the ordinal resolved before the
                              // first row.
                              foreach (BinaryParameter Parameter in Request.Parameters)
                              {
                                   if (Data.ContainsKey(Parameter))
                                   {
                                        byte[] CompressedData = FENROBEX.DBFramework.DataAgent.GetDataReaderValue<byte[]>(reader, ParameterOrdinals[Parameter]);

                                        BinarySignal Signal = null;
                                        // The signal type depends on the parameter group: voltage,
                                        // current, frequency, digital IO or simple values.
                                        switch (Parameter)
                                        {
                                             case BinaryParameter.V1:
                                             case BinaryParameter.V2:
                                             case BinaryParameter.V3:
                                             case BinaryParameter.VN:
                                                  // Voltage phases take all four optional values. Each
                                                  // one is read only when its flag is set and its
                                                  // column was found for this signal.
                                                  BinaryVoltageSignal voltageSignal = new BinaryVoltageSignal();
                                                  voltageSignal.NumberOfCycles = NumberOfCycles;

                                                  if (FetchTolerance)
                                                       if (ToleranceData.ContainsKey(Parameter))
                                                            voltageSignal.Tolerance = FENROBEX.DBFramework.DataAgent.GetDataReaderValue<float>(reader, ToleranceParameterOrdinals[Parameter]);
                                                  if (FetchMultiplier)
                                                       if (MultiplierData.ContainsKey(Parameter))
                                                            voltageSignal.Multiplier = FENROBEX.DBFramework.DataAgent.GetDataReaderValue<float>(reader, MultiplierParameterOrdinals[Parameter]);
                                                  if (FetchFactor)
                                                       if (FactorData.ContainsKey(Parameter))
                                                            voltageSignal.Factor = FENROBEX.DBFramework.DataAgent.GetDataReaderValue<float>(reader, FactorParameterOrdinals[Parameter]);
                                                  if (FetchNominal)
                                                       if (NominalData.ContainsKey(Parameter))
                                                            voltageSignal.Nominal = FENROBEX.DBFramework.DataAgent.GetDataReaderValue<float>(reader, NominalParameterOrdinals[Parameter]);

                                                  Signal = voltageSignal;
                                                  break;

                                             case BinaryParameter.I1:
                                             case BinaryParameter.I2:
                                             case BinaryParameter.I3:
                                             case BinaryParameter.IN:
                                             case BinaryParameter.I5:
                                                  // Current phases follow the same rules as voltage,
                                                  // using a current signal object.
                                                  BinaryCurrentSignal currentSignal = new BinaryCurrentSignal();
                                                  currentSignal.NumberOfCycles = NumberOfCycles;

                                                  if (FetchTolerance)
                                                       if (ToleranceData.ContainsKey(Parameter))
                                                            currentSignal.Tolerance = FENROBEX.DBFramework.DataAgent.GetDataReaderValue<float>(reader, ToleranceParameterOrdinals[Parameter]);
                                                  if (FetchMultiplier)
                                                       if (MultiplierData.ContainsKey(Parameter))
                                                            currentSignal.Multiplier = FENROBEX.DBFramework.DataAgent.GetDataReaderValue<float>(reader, MultiplierParameterOrdinals[Parameter]);
                                                  if (FetchFactor)
                                                       if (FactorData.ContainsKey(Parameter))
                                                            currentSignal.Factor = FENROBEX.DBFramework.DataAgent.GetDataReaderValue<float>(reader, FactorParameterOrdinals[Parameter]);
                                                  if (FetchNominal)
                                                       if (NominalData.ContainsKey(Parameter))
                                                            currentSignal.Nominal = FENROBEX.DBFramework.DataAgent.GetDataReaderValue<float>(reader, NominalParameterOrdinals[Parameter]);

                                                  Signal = currentSignal;
                                                  break;

                                             case BinaryParameter.Frequency:
                                                  // Frequency supports only tolerance and nominal,
                                                  // matching the columns looked up for it.
                                                  BinaryFrequencySignal freqSignal = new BinaryFrequencySignal();
                                                  freqSignal.NumberOfCycles = NumberOfCycles;

                                                  if (FetchTolerance)
                                                       if (ToleranceData.ContainsKey(Parameter))
                                                            freqSignal.Tolerance = FENROBEX.DBFramework.DataAgent.GetDataReaderValue<float>(reader, ToleranceParameterOrdinals[Parameter]);
                                                  if (FetchNominal)
                                                       if (NominalData.ContainsKey(Parameter))
                                                            freqSignal.Nominal = FENROBEX.DBFramework.DataAgent.GetDataReaderValue<float>(reader, NominalParameterOrdinals[Parameter]);

                                                  Signal = freqSignal;
                                                  break;

                                             case BinaryParameter.IODigitalInput:
                                             case BinaryParameter.IODigitalOutput:
                                             case BinaryParameter.IORelay:
                                                  // Digital input, digital output and relay share the
                                                  // digital signal type and carry no extra values.
                                                  BinaryIODigitalSignal digitalSignal = new BinaryIODigitalSignal();
                                                  digitalSignal.NumberOfCycles = NumberOfCycles;
                                                  Signal = digitalSignal;
                                                  break;

                                             case BinaryParameter.IOAnalogInput:
                                             case BinaryParameter.IOAnalogOutput:
                                             case BinaryParameter.UserValues:
                                             case BinaryParameter.Vdc:
                                                  // Analog IO, user values and Vdc use the simple
                                                  // signal type with no extra values.
                                                  BinarySimpleParameterSignal simpleSignal = new BinarySimpleParameterSignal();
                                                  simpleSignal.NumberOfCycles = NumberOfCycles;
                                                  Signal = simpleSignal;
                                                  break;

                                             // Not reached for parameters that passed the column
                                             // lookup, since every other parameter already threw
                                             // NotSupportedException there.
                                             default:
                                                  throw new ArgumentOutOfRangeException();
                                        }

                                        // The compressed blob is assigned after the signal's
                                        // values, then the signal is added to the record under its
                                        // parameter.
                                        Signal.CompressedData = CompressedData;
                                        Record.AddBinarySignal(Parameter, Signal);
                                   }
                              }

                              // One record is added per row, even when none of the requested
                              // signals had a column.
                              Records.Add(Record);
                         }
                    }
               }
               finally
               {
                    // Closes the connection after the reader is disposed, whether reading
                    // succeeded or threw.
                    DataAgent.CloseConnection();
               }

               return Records;

          }

          /// <summary>
          /// Loads the digital input descriptors and groups for the given times, optionally
          /// filtered by channel IDs or names, and returns a map from group ID to a map from
          /// channel ID to descriptor. Two procedures run one after the other on one connection:
          /// the first fills a descriptor lookup keyed by iod_id, and the second links each group
          /// row to a descriptor from that lookup.
          /// </summary>
          private Dictionary<int, Dictionary<int, DescriptorIOChannel>> GetDescriptorGroups(DateTime StartTime, DateTime EndTime,
               ICollection<int> IODigitalInput_ChanelIDs, ICollection<string> IODigitalInput_ChanelNames, DataAgent DataAgent)
          {
               DataAgent.OpenConnection();
               try
               {
                    Dictionary<int, DescriptorIOChannel> descriptorItems = null;
                    Dictionary<int, Dictionary<int, DescriptorIOChannel>> descriptorGroups = null;

                    descriptorItems = new Dictionary<int, DescriptorIOChannel>();
                    descriptorGroups = new Dictionary<int, Dictionary<int, DescriptorIOChannel>>();

                    StoredProcedure StoredProcedure = new StoredProcedure("Sig_Binary_IODigitalInputDescriptors_GET");
                    // Times are sent as ticks. The filter parameters are added only when their
                    // collections are non-null and non-empty, so null and empty both leave the
                    // parameter out.
                    StoredProcedure.Parameters.AddInputParam("StartTime", StartTime.Ticks);
                    StoredProcedure.Parameters.AddInputParam("EndTime", EndTime.Ticks);
                    if (IODigitalInput_ChanelIDs != null && IODigitalInput_ChanelIDs.Count > 0)
                    {
                         // Channel IDs are sent as one string built by IntCollectionToString with
                         // a declared size of 512; names use a declared size of 1024.
                         StoredProcedure.Parameters.AddInputParam("IODigitalInputChanelIDs", 512, IntCollectionToString(IODigitalInput_ChanelIDs));
                    }
                    if (IODigitalInput_ChanelNames != null && IODigitalInput_ChanelNames.Count > 0)
                    {
                         StoredProcedure.Parameters.AddInputParam("IODigitalInputLables", 1024, StringCollectionToString(IODigitalInput_ChanelNames));
                    }

                    using (DbDataReader descriptorReader = DataAgent.ExecuteReader(StoredProcedure))
                    {
                         if (descriptorReader.HasRows)
                         {
                              while (descriptorReader.Read())
                              {
                                   // Columns are unboxed with direct casts, so each must arrive as
                                   // exactly the cast type (byte, int, float or string). A NULL or
                                   // differently typed value throws InvalidCastException.
                                   byte iodesc_type_polarity = (byte)descriptorReader["iod_type_polarity"];
                                   byte iodesc_display_preference = (byte)descriptorReader["iod_display_preference"];
                                   int iodesc_debounce_deuration_In_MS = (int)descriptorReader["iod_debounce_deuration_In_MS"];
                                   // The debounce value is narrowed from int to ushort; a value
                                   // outside 0 to 65535 wraps around unless checked arithmetic is
                                   // enabled.
                                   DescriptorIOChannel DescItem = new DescriptorIOChannel(iodesc_type_polarity,
                                        iodesc_display_preference, (ushort)iodesc_debounce_deuration_In_MS, (float)descriptorReader["iod_incase_of_counting"],
                                        (string)descriptorReader["iod_units"], (string)descriptorReader["iod_label"]);
                                   // A repeated iod_id makes Dictionary.Add throw
                                   // ArgumentException.
                                   descriptorItems.Add((int)descriptorReader["iod_id"], DescItem);
                              }
                         }
                    }

                    // The variable is reused for the group procedure, which gets the same time and
                    // filter parameters as the descriptor procedure.
                    StoredProcedure = new StoredProcedure("Sig_Binary_IODigitalInputDescriptorsGroups_GET");

                    StoredProcedure.Parameters.AddInputParam("StartTime", StartTime.Ticks);
                    StoredProcedure.Parameters.AddInputParam("EndTime", EndTime.Ticks);
                    if (IODigitalInput_ChanelIDs != null && IODigitalInput_ChanelIDs.Count > 0)
                    {
                         StoredProcedure.Parameters.AddInputParam("IODigitalInputChanelIDs", 512, IntCollectionToString(IODigitalInput_ChanelIDs));
                    }
                    if (IODigitalInput_ChanelNames != null && IODigitalInput_ChanelNames.Count > 0)
                    {
                         StoredProcedure.Parameters.AddInputParam("IODigitalInputLables", 1024, StringCollectionToString(IODigitalInput_ChanelNames));
                    }

                    using (DbDataReader groupReader = DataAgent.ExecuteReader(StoredProcedure))
                    {
                         if (groupReader.HasRows)
                         {
                              while (groupReader.Read())
                              {
                                   // Rows are grouped by IOGroupID, and each inner map is created
                                   // the first time its group appears. The DescriptorID must exist
                                   // in the descriptor lookup, or the indexer throws
                                   // KeyNotFoundException; a repeated channel ID within one group
                                   // throws ArgumentException.
                                   int groupID = (int)groupReader["IOGroupID"];
                                   Dictionary<int, DescriptorIOChannel> ioItem = null;
                                   if (descriptorGroups.ContainsKey(groupID))
                                        ioItem = descriptorGroups[groupID];
                                   else
                                   {
                                        ioItem = new Dictionary<int, DescriptorIOChannel>();
                                        descriptorGroups.Add(groupID, ioItem);
                                   }
                                   DescriptorIOChannel descItem = descriptorItems[(int)groupReader["DescriptorID"]];
                                   ioItem.Add((int)groupReader["ChanelID"], descItem);
                              }
                         }
                    }

                    // Returned from inside try; the finally block still closes the connection.
                    return descriptorGroups;
               }
               finally
               {
                    DataAgent.CloseConnection();
               }
          }

          /// <summary>
          /// Derived classes build and run the query for each request type on the given DataAgent,
          /// whose connection the caller has already opened, and return the open reader for the
          /// caller to parse and dispose.
          /// </summary>
          protected abstract DbDataReader GetBinaryData(BinaryIORequest Request, DataAgent DataAgent);
          protected abstract DbDataReader GetBinaryData(BinaryRequest Request, DataAgent DataAgent);

          /// <summary>
          /// Looks up a column by name and reports success without throwing. A missing column adds
          /// an Info-severity entry to Errors, sets Ordinal to -1 and returns false; each caller
          /// decides whether that is fatal.
          /// </summary>
          private bool TryGetOrdinal(DbDataReader Reader, string ExpectedField, out int Ordinal, DALErrors Errors)
          {
               try
               {
                    Ordinal = Reader.GetOrdinal(ExpectedField);
                    return true;
               }
               catch (IndexOutOfRangeException ex) //Reder.GetOrdinal throws this exception when column is not found!
               {
                    // GetOrdinal signals a missing column with IndexOutOfRangeException. Only that
                    // exception is caught, and it is stored with the error entry.
                    Errors.Add(string.Format("Expected field '{0}' does not exist in the result set", ExpectedField), ex, Severity.Info);
               }
               Ordinal = -1;
               return false;
          }

          ///<summary>
          /// Calculates the time span that already exists in the database between two given time stamps
          /// </summary>
          internal void GetExistingTimeSpan(long StartTime, long EndTime, out long? ExistingStartTime, out long? ExistingEndTime, DataAgent DataAgent)
          {
               // Asks Sig_Binary_GetExistingTimeSpan which part of the given range is already
               // stored and returns it through two nullable outputs. It works on the caller's
               // DataAgent and neither opens nor closes the connection. A start after the end
               // throws before the procedure is built.
               if (StartTime > EndTime)
                    throw new InvalidOperationException("The start time cannot be bigger than the end time");

               StoredProcedure StoredProcedure = new StoredProcedure("Sig_Binary_GetExistingTimeSpan");
               SPParameters Parameters = StoredProcedure.Parameters;
               Parameters.AddInputParam("StartTime", StartTime);
               Parameters.AddInputParam("EndTime", EndTime);
               // The two output parameters are declared as long and are read back after execution.
               Parameters.AddOutputParam("ExistingStartTime", DBDataType.Long);
               Parameters.AddOutputParam("ExistingEndTime", DBDataType.Long);

               try
               {
                    DataAgent.ExecuteNonQuery(StoredProcedure);
                    object existingStartTime = StoredProcedure.Parameters["ExistingStartTime"].Value;
                    object existingEndTime = StoredProcedure.Parameters["ExistingEndTime"].Value;
                    // A null output becomes null. Otherwise the value is unboxed to long, which
                    // needs a boxed Int64.
                    ExistingStartTime = existingStartTime == null ? null : (long?)existingStartTime;
                    ExistingEndTime = existingEndTime == null ? null : (long?)existingEndTime;
               }
               catch (DataAgent.CouldNotRunStoredProcedureException)
               {
                    // A procedure failure is absorbed here: both outputs are set to null and no
                    // exception leaves the method.
                    ExistingStartTime = null;
                    ExistingEndTime = null;
               }
          }

          /// <summary>
          /// Fetches tolerances for binaries by calling suitable StoreProcedure. 
          /// The method returns an ToleranceRecord object containing the time information and the tolerances.
          /// </summary>
          /// <param name="Request">The request.</param>
          public ToleranceRecord GetTolerance(ToleranceRequest Request, out DALErrors Errors)
          {
               // Null is checked before a DataAgent is created; the agent is disposed when the
               // using block ends.
               if (Request == null) throw new ArgumentNullException("Request");
               using (DataAgent DataAgent = NewDataAgent())
               {
                    return GetTolerance(Request, out Errors, DataAgent);
               }
          }
          /// <summary>
          /// Fetches tolerances for binaries by calling suitable StoreProcedure. 
          /// The method returns an ToleranceRecord object containing the time information and the tolerances.
          /// </summary>
          /// <param name="Request">The request.</param>
          /// <paramref name="DataAgent">The data-agent to use.</paramref>
          internal virtual ToleranceRecord GetTolerance(ToleranceRequest Request, out DALErrors Errors, DataAgent DataAgent)
          {
               // Builds the time vector and per-signal tolerance and factor lists from
               // Sig_Binary_GET and packs them into a ToleranceRecord. Each row adds one entry to
               // the start, end and cycle-count lists and to every list of a signal whose column
               // exists, so all lists stay index-aligned: entry n of any list belongs to row n.
               if (Request == null) throw new ArgumentNullException("Request");
               if (DataAgent == null) throw new ArgumentNullException("DataAgent");
               Errors = new DALErrors();

               List<long> StartTimes = new List<long>();
               List<long> EndTimes = new List<long>();
               // Collects the bd_numberofcycles value of each row.
               List<int> TimeOrdinals = new List<int>();

               IDictionary<BinaryParameter, List<float>> tolerances = new Dictionary<BinaryParameter, List<float>>();
               IDictionary<BinaryParameter, List<float>> factors = new Dictionary<BinaryParameter, List<float>>();


               DataAgent.OpenConnection();

               try
               {
                    // This method builds the Sig_Binary_GET call itself and does not use the
                    // abstract GetBinaryData.
                    StoredProcedure Procedure = new StoredProcedure("Sig_Binary_GET");
                    SPParameters Parameters = Procedure.Parameters;

                    Parameters.AddInputParam("StartTime", Request.StartTime.Ticks);
                    Parameters.AddInputParam("EndTime", Request.EndTime.Ticks);

                    // Each supported signal is switched on by a true flag parameter named after it
                    // (v1 to i5 and freq). An unsupported one only adds an Info entry to Errors at
                    // this step and sends no flag.
                    foreach (BinaryParameter Parameter in Request.Parameters)
                    {
                         string parameterName = string.Empty;
                         switch (Parameter)
                         {
                              case BinaryParameter.V1:
                                   parameterName = "v1";
                                   break;
                              case BinaryParameter.V2:
                                   parameterName = "v2";
                                   break;
                              case BinaryParameter.V3:
                                   parameterName = "v3";
                                   break;
                              case BinaryParameter.VN:
                                   parameterName = "vn";
                                   break;
                              case BinaryParameter.I1:
                                   parameterName = "i1";
                                   break;
                              case BinaryParameter.I2:
                                   parameterName = "i2";
                                   break;
                              case BinaryParameter.I3:
                                   parameterName = "i3";
                                   break;
                              case BinaryParameter.IN:
                                   parameterName = "in";
                                   break;
                              case BinaryParameter.I5:
                                   parameterName = "i5";
                                   break;
                              case BinaryParameter.Frequency:
                                   parameterName = "freq";
                                   break;
                              default:
                                   Errors.Add(string.Format("The parameter '{0}' is not supported", Parameter.ToString()), Severity.Info);
                                   break;
                         }
                         if (parameterName != string.Empty)
                              Parameters.AddInputParam(parameterName, true);
                    }

                    // Fixed flags for the procedure: tolerance and factor are set true, while
                    // binary, IODigitalInput, nominal and multiplier are set false.
                    Parameters.AddInputParam("tolerance", true);
                    Parameters.AddInputParam("binary", false);
                    Parameters.AddInputParam("IODigitalInput", false);
                    Parameters.AddInputParam("nominal", false);
                    Parameters.AddInputParam("multiplier", false);
                    Parameters.AddInputParam("factor", true);

                    // Runs the procedure on the connection opened above; the reader is disposed
                    // before the finally block closes the connection.
                    using (DbDataReader reader = DataAgent.ExecuteReader(Procedure))
                    {
                         int Ordinal;

                         // Start, end and cycle-count columns are required; SyncTime is not read
                         // by this method.
                         if (!TryGetOrdinal(reader, "StartTime", out Ordinal, Errors))  //DateTime/int64
                              throw new FieldDoesNotExistException("StartTime");
                         int StartTimeOrdinal = Ordinal;

                         if (!TryGetOrdinal(reader, "EndTime", out Ordinal, Errors))    //DateTime/int64
                              throw new FieldDoesNotExistException("EndTime");
                         int EndTimeOrdinal = Ordinal;

                         if (!TryGetOrdinal(reader, "bd_numberofcycles", out Ordinal, Errors))  //int
                              throw new FieldDoesNotExistException("bd_numberofcycles");
                         int NumberOfCyclesOrdinal = Ordinal;


                         Dictionary<BinaryParameter, int> toleranceOrdinals = new Dictionary<BinaryParameter, int>();
                         Dictionary<BinaryParameter, int> factorOrdinals = new Dictionary<BinaryParameter, int>();

                         // For frequency only tv_freq is looked up, and digital input gets no
                         // columns. The phase signals look up tv_ and fv_ with their suffix. Any
                         // other parameter, such as Vdc, throws NotSupportedException here, and
                         // the catch below does not turn it into a GetToleranceException.
                         foreach (BinaryParameter Parameter in Request.Parameters)
                         {
                              if (Parameter == BinaryParameter.Frequency)
                              {
                                   if (TryGetOrdinal(reader, "tv_freq", out Ordinal, Errors)) //real
                                   {
                                        // Finding a column registers both its ordinal and an empty
                                        // list. A parameter repeated in the request makes Add
                                        // throw ArgumentException.
                                        toleranceOrdinals.Add(Parameter, Ordinal);
                                        tolerances.Add(Parameter, new List<float>());
                                   }
                              }
                              else if (Parameter == BinaryParameter.IODigitalInput)
                              {

                              }
                              else
                              {
                                   string suffix = string.Empty;
                                   switch (Parameter)
                                   {
                                        case BinaryParameter.V1:
                                             suffix = "v1";
                                             break;
                                        case BinaryParameter.V2:
                                             suffix = "v2";
                                             break;
                                        case BinaryParameter.V3:
                                             suffix = "v3";
                                             break;
                                        case BinaryParameter.VN:
                                             suffix = "vn";
                                             break;
                                        case BinaryParameter.I1:
                                             suffix = "i1";
                                             break;
                                        case BinaryParameter.I2:
                                             suffix = "i2";
                                             break;
                                        case BinaryParameter.I3:
                                             suffix = "i3";
                                             break;
                                        case BinaryParameter.IN:
                                             suffix = "in";
                                             break;
                                        case BinaryParameter.I5:
                                             suffix = "i5";
                                             break;
                                        default:
                                             throw new NotSupportedException("Param is not supported: " + Parameter.ToString());
                                   }

                                   if (TryGetOrdinal(reader, "tv_" + suffix, out Ordinal, Errors))   //real
                                   {
                                        toleranceOrdinals.Add(Parameter, Ordinal);
                                        tolerances.Add(Parameter, new List<float>());
                                   }
                                   if (TryGetOrdinal(reader, "fv_" + suffix, out Ordinal, Errors))  //real
                                   {
                                        factorOrdinals.Add(Parameter, Ordinal);
                                        factors.Add(Parameter, new List<float>());
                                   }
                              }
                         }

                         // For each row, reads the time columns, then one tolerance and one factor
                         // for each signal that has the column.
                         while (reader.Read())
                         {
                              long StartTime = FENROBEX.DBFramework.DataAgent.GetDataReaderValue<long>(reader, StartTimeOrdinal);
                              long EndTime = FENROBEX.DBFramework.DataAgent.GetDataReaderValue<long>(reader, EndTimeOrdinal);
                              int NumberOfCycles = FENROBEX.DBFramework.DataAgent.GetDataReaderValue<int>(reader, NumberOfCyclesOrdinal);
                              StartTimes.Add(StartTime);
                              EndTimes.Add(EndTime);
                              TimeOrdinals.Add(NumberOfCycles);

                              foreach (BinaryParameter param in Request.Parameters)
                              {
                                   if (tolerances.ContainsKey(param))
                                        tolerances[param].Add(FENROBEX.DBFramework.DataAgent.GetDataReaderValue<float>(reader, toleranceOrdinals[param]));
                              }

                              foreach (BinaryParameter param in Request.Parameters)
                              {
                                   if (factors.ContainsKey(param))
                                        factors[param].Add(FENROBEX.DBFramework.DataAgent.GetDataReaderValue<float>(reader, factorOrdinals[param]));
                              }
                         }
                    }
               }
               catch (DataAgent.CouldNotRunStoredProcedureException ex)
               {
                    // Only procedure failures are wrapped; the message is built from the request
                    // with no extra text.
                    throw new GetToleranceException(Request, string.Empty, ex);
               }
               finally
               {
                    // Closes the connection on every path, including the wrapped and unwrapped
                    // exceptions.
                    DataAgent.CloseConnection();
               }

               // Assembled after the connection is closed. The setters are reached through the
               // IDALToleranceRecord interface, by an explicit cast of the record.
               ToleranceRecord Record = new ToleranceRecord();
               ((IDALToleranceRecord)Record).SetTimeVector(StartTimes, EndTimes, TimeOrdinals);

               // Signals without a tolerance or factor column get no values set on the record.
               foreach (BinaryParameter Parameter in Request.Parameters)
               {
                    if (tolerances.ContainsKey(Parameter))
                         ((IDALToleranceRecord)Record).SetToleranceValues(Parameter, tolerances[Parameter]);
                    if (factors.ContainsKey(Parameter))
                         ((IDALToleranceRecord)Record).SetFactorValues(Parameter, factors[Parameter]);
               }
               return Record;

          }

          /// <summary>
          /// Update Binaries by calling suitable StoreProcedure. 
          /// The method returns void.
          /// </summary>
          /// <param name="BinaryData">The package.</param>
          public void UpdateBinaryData(Package BinaryData)
          {
               // A null or empty package is refused before any DataAgent is created.
               if (BinaryData == null) throw new ArgumentNullException("BinaryData");
               else if (BinaryData.Items.Count == 0) throw new ArgumentException("No Binaries records to update");
               using (DataAgent DataAgent = NewDataAgent())
               {
                    UpdateBinaryData(BinaryData, DataAgent);
               }
          }
          /// <summary>
          /// Writes each record of the package back with Sig_Binary_UPDATE inside one transaction.
          /// Each signal present on a record is compressed and sent as its bd_ column, and the row
          /// is identified by the record's start and end ticks. Every record must affect exactly
          /// one row; otherwise the batch is rolled back.
          /// </summary>
          internal void UpdateBinaryData(Package BinaryData, DataAgent DataAgent)
          {
               if (BinaryData == null) throw new ArgumentNullException("BinaryData");
               else if (BinaryData.Items.Count == 0) throw new ArgumentException("No Binaries records to update");
               DataAgent.OpenConnection();
               DataAgent.BeginTransaction();
               try
               {
                    foreach (object Item in BinaryData.Items)
                    {
                         // Items other than PQBinaryRecord stop the batch with
                         // UpdateBinariesException, which the catch below rolls back.
                         if (!(Item is PQBinaryRecord))
                              throw new UpdateBinariesException(string.Format("Record not recognized '{0}'", Item.GetType().ToString()), null);
                         PQBinaryRecord Record = Item as PQBinaryRecord;

                         StoredProcedure Procedure = new StoredProcedure("Sig_Binary_UPDATE");
                         SPParameters Parameters = Procedure.Parameters;
                         // The row is found by its start and end ticks. Only signals present on
                         // the record become parameters, so absent signals are not passed at all.
                         Parameters.AddInputParam("StartTime", Record.StartTimeTicks);
                         Parameters.AddInputParam("EndTime", Record.EndTimeTicks);

                         BinaryCurrentVoltageSignal cvSignal;

                         // Each phase is fetched as BinaryCurrentVoltageSignal and compressed
                         // before its bytes are sent; the same variable is reused for all nine
                         // phases.
                         if (Record.TryGetSignal<BinaryCurrentVoltageSignal>(BinaryParameter.V1, out cvSignal))
                         {
                              cvSignal.Compress(false);
                              Parameters.AddInputParam("bd_v1", cvSignal.CompressedData);
                         }

                         if (Record.TryGetSignal<BinaryCurrentVoltageSignal>(BinaryParameter.V2, out cvSignal))
                         {
                              cvSignal.Compress(false);
                              Parameters.AddInputParam("bd_v2", cvSignal.CompressedData);
                         }

                         if (Record.TryGetSignal<BinaryCurrentVoltageSignal>(BinaryParameter.V3, out cvSignal))
                         {
                              cvSignal.Compress(false);
                              Parameters.AddInputParam("bd_v3", cvSignal.CompressedData);
                         }

                         if (Record.TryGetSignal<BinaryCurrentVoltageSignal>(BinaryParameter.VN, out cvSignal))
                         {
                              cvSignal.Compress(false);
                              Parameters.AddInputParam("bd_vn", cvSignal.CompressedData);
                         }

                         if (Record.TryGetSignal<BinaryCurrentVoltageSignal>(BinaryParameter.I1, out cvSignal))
                         {
                              cvSignal.Compress(false);
                              Parameters.AddInputParam("bd_i1", cvSignal.CompressedData);
                         }

                         if (Record.TryGetSignal<BinaryCurrentVoltageSignal>(BinaryParameter.I2, out cvSignal))
                         {
                              cvSignal.Compress(false);
                              Parameters.AddInputParam("bd_i2", cvSignal.CompressedData);
                         }

                         if (Record.TryGetSignal<BinaryCurrentVoltageSignal>(BinaryParameter.I3, out cvSignal))
                         {
                              cvSignal.Compress(false);
                              Parameters.AddInputParam("bd_i3", cvSignal.CompressedData);
                         }

                         if (Record.TryGetSignal<BinaryCurrentVoltageSignal>(BinaryParameter.IN, out cvSignal))
                         {
                              cvSignal.Compress(false);
                              Parameters.AddInputParam("bd_in", cvSignal.CompressedData);
                         }

                         if (Record.TryGetSignal<BinaryCurrentVoltageSignal>(BinaryParameter.I5, out cvSignal))
                         {
                              cvSignal.Compress(false);
                              Parameters.AddInputParam("bd_i5", cvSignal.CompressedData);
                         }

                         cvSignal = null;

                         BinaryFrequencySignal freqSignal;
                         // Frequency is sent as bd_freq after compressing, in the same way as the
                         // phases.
                         if (Record.TryGetSignal<BinaryFrequencySignal>(BinaryParameter.Frequency, out freqSignal))
                         {
                              freqSignal.Compress(false);
                              Parameters.AddInputParam("bd_freq", freqSignal.CompressedData);
                         }

                         freqSignal = null;

                         BinaryIODigitalSignal digitalSignal;
                         // Of the IO signals, only the digital input is sent.
                         if (Record.TryGetSignal<BinaryIODigitalSignal>(BinaryParameter.IODigitalInput, out digitalSignal))
                         {
                              digitalSignal.Compress(false);
                              Parameters.AddInputParam("bd_IODigitalInput", digitalSignal.CompressedData);
                         }

                         try
                         {
                              // ExecuteNonQuery's result must be exactly 1; any other count throws
                              // UpdateBinariesException, whose message says the record does not
                              // exist, and the whole batch is rolled back.
                              int Result = DataAgent.ExecuteNonQuery(Procedure, true);
                              if (Result != 1)
                                   throw new UpdateBinariesException("BinaryRecord does not exists to be updated", null);
                         }
                         catch (DataAgent.CouldNotRunStoredProcedureException ex)
                         {
                              // Procedure failures are wrapped with the original as inner
                              // exception, then rolled back by the outer catch.
                              throw new UpdateBinariesException(ex);
                         }
                    }

                    // Commits only after every record in the package has been updated.
                    DataAgent.CommitTransaction();
               }
               catch (UpdateBinariesException)
               {
                    // Failures already wrapped as UpdateBinariesException roll back and propagate
                    // unchanged.
                    DataAgent.RollbackTransaction();
                    throw;
               }
               catch (FENROBEX.DBFramework.DataAgent.DatabaseException ex)
               {
                    // Database failures roll back and are wrapped once as UpdateBinariesException.
                    DataAgent.RollbackTransaction();
                    throw new UpdateBinariesException(ex);
               }
               finally
               {
                    // Closes the connection after commit or rollback.
                    DataAgent.CloseConnection();
               }
          }

          /// <summary>
          /// Clean binaries stuff that has no parent in the database.
          /// </summary>
          internal virtual void CleanupSatellites()
          {
               // Runs Sig_Binary_CleanupSatellites with no parameters on its own short-lived
               // connection; failures propagate without wrapping.
               StoredProcedure CleanupSatellites = new StoredProcedure("Sig_Binary_CleanupSatellites");

               using (DataAgent DataAgent = NewDataAgent())
               {
                    DataAgent.OpenConnection();
                    try { DataAgent.ExecuteNonQuery(CleanupSatellites); }
                    finally { DataAgent.CloseConnection(); }
               }
          }

          /// <summary>
          /// Sets binary source status by Time.
          /// </summary>
          /// <param name="Start">Start time of the time range.</param>
          /// <param name="End">End time of the time range.</param>
          /// <param name="Status">Status to set.</param>
          internal virtual int SetStatus(DateTime Start, DateTime End, BinaryStatus Status)
          {
               // Sets Status on binaries in the range through Sig_Binary_SetStatusByTime with its
               // own DataAgent, and returns the procedure's integer return value. Equal start and
               // end are allowed; only a start after the end is rejected.
               if (Start > End)
                    throw new InvalidOperationException("The start time cannot be bigger than the end time");

               StoredProcedure Procedure = new StoredProcedure("Sig_Binary_SetStatusByTime");
               SPParameters Parameters = Procedure.Parameters;

               Parameters.AddInputParam("StartTime", Start.Ticks);
               Parameters.AddInputParam("EndTime", End.Ticks);
               Parameters.AddInputParam("Status", (int)Status);

               // The return parameter is kept in a local so it can be read after the agent has
               // been disposed.
               SPReturnParameter ResultParam = new SPReturnParameter();
               Parameters.Add(ResultParam);

               using (DataAgent DataAgent = NewDataAgent())
               {
                    // Open, run and close all happen inside the using block, so the agent is
                    // disposed only after its connection is closed.
                    DataAgent.OpenConnection();
                    try
                    {
                         DataAgent.ExecuteNonQuery(Procedure);
                    }
                    catch (DataAgent.CouldNotRunStoredProcedureException ex)
                    {
                         throw new SetStatusException(Start, End, Status, ex);
                    }
                    finally
                    {
                         DataAgent.CloseConnection();
                    }
               }

               // A null return value is treated as failure and reported with no inner exception;
               // otherwise it is unboxed to int.
               if (ResultParam.Value == null) throw new SetStatusException(Start, End, Status, null);
               else return (int)ResultParam.Value;

          }

          /// <summary>
          /// Sets binary source status by Time and considers binany records.
          /// </summary>
          /// <param name="Start">Start time of the time range.</param>
          /// <param name="End">End time of the time range.</param>
          /// <param name="Status">Status to set.</param>
          internal virtual int SetStatusByRecord(DateTime Start, DateTime End, BinaryStatus Status, DataAgent DataAgent)
          {
               // Same contract as SetStatus, using Sig_Binary_SetStatusByRecord on the caller's
               // DataAgent. It neither opens nor closes the connection, so it runs inside whatever
               // connection and transaction the caller has set up.
               if (Start > End)
                    throw new InvalidOperationException("The start time cannot be bigger than the end time");
               if (DataAgent == null)
                    throw new ArgumentNullException("DataAgent");

               StoredProcedure Procedure = new StoredProcedure("Sig_Binary_SetStatusByRecord");
               SPParameters Parameters = Procedure.Parameters;

               Parameters.AddInputParam("StartTime", Start.Ticks);
               Parameters.AddInputParam("EndTime", End.Ticks);
               Parameters.AddInputParam("Status", (int)Status);

               SPReturnParameter ResultParam = new SPReturnParameter();
               Parameters.Add(ResultParam);

               try
               {
                    DataAgent.ExecuteNonQuery(Procedure);
               }
               catch (DataAgent.CouldNotRunStoredProcedureException ex)
               {
                    throw new SetStatusException(Start, End, Status, ex);
               }

               // A null return value is treated as failure and reported with no inner exception;
               // otherwise it is unboxed to int and returned.
               if (ResultParam.Value == null) throw new SetStatusException(Start, End, Status, null);
               else return (int)ResultParam.Value;
          }

          /// <summary>
          /// Removes parameters from binaries by Time.
          /// </summary>
          /// <param name="Start">Start time of the time range.</param>
          /// <param name="End">End time of the time range.</param>
          /// <param name="Args">Parameters to clear </param>
          public int ClearParameters(DateTime Start, DateTime End, BinaryArgs Args)
          {
               // The range check runs here as well, so a bad range throws before a DataAgent is
               // created.
               if (Start > End)
                    throw new InvalidOperationException("The start time cannot be bigger than the end time");

               using (DataAgent DataAgent = NewDataAgent())
               {
                    return ClearParameters(Start, End, Args, DataAgent);
               }

          }

          /// <summary>
          /// Removes parameters from binaries by Time.
          /// </summary>
          /// <param name="Start">Start time of the time range.</param>
          /// <param name="End">End time of the time range.</param>
          /// <param name="Args">Parameters to clear </param>
          internal int ClearParameters(DateTime Start, DateTime End, BinaryArgs Args, DataAgent DataAgent)
          {
               // Clears the flagged parameters from binaries in the range through
               // Sig_Binary_ClearParameterByTime on the caller's DataAgent, without opening or
               // closing the connection, and returns the procedure's integer return value.
               if (Start > End)
                    throw new InvalidOperationException("The start time cannot be bigger than the end time");
               if (DataAgent == null)
                    throw new ArgumentNullException("DataAgent");

               StoredProcedure Procedure = new StoredProcedure("Sig_Binary_ClearParameterByTime");
               SPParameters Parameters = Procedure.Parameters;

               Parameters.AddInputParam("StartTime", Start.Ticks);
               Parameters.AddInputParam("EndTime", End.Ticks);
               // Only the flags that are set are sent, each as a true parameter; a cleared flag is
               // left out rather than sent as false. For example, Args with only V1 and Freq set
               // sends v1 and freq.
               if (Args.V1) Parameters.AddInputParam("v1", true);
               if (Args.V2) Parameters.AddInputParam("v2", true);
               if (Args.V3) Parameters.AddInputParam("v3", true);
               if (Args.Vn) Parameters.AddInputParam("vn", true);
               if (Args.I1) Parameters.AddInputParam("i1", true);
               if (Args.I2) Parameters.AddInputParam("i2", true);
               if (Args.I3) Parameters.AddInputParam("i3", true);
               if (Args.In) Parameters.AddInputParam("in", true);
               if (Args.I5) Parameters.AddInputParam("i5", true);
               if (Args.Freq) Parameters.AddInputParam("freq", true);

               SPReturnParameter ResultParam = new SPReturnParameter();
               Parameters.Add(ResultParam);

               try
               {
                    DataAgent.ExecuteNonQuery(Procedure);
               }
               catch (DataAgent.CouldNotRunStoredProcedureException ex)
               {
                    throw new ClearParameterException(Start, End, Args, ex);
               }

               // A null return value counts as failure, and the exception then has no inner
               // exception.
               if (ResultParam.Value == null) throw new ClearParameterException(Start, End, Args, null);
               else return (int)ResultParam.Value;
          }

          /// <summary>
          /// Deletes binaries by Time.
          /// </summary>
          /// <param name="Start">Start time of the time range.</param>
          /// <param name="End">End time of the time range.</param>
          public int Delete(DateTime Start, DateTime End)
          {
               // Validates the range before creating the DataAgent; the overload repeats the check
               // for callers that reach it directly.
               if (Start > End)
                    throw new InvalidOperationException("The start time cannot be bigger than the end time");

               using (DataAgent DataAgent = NewDataAgent())
               {
                    return Delete(Start, End, DataAgent);
               }
          }
          /// <summary>
          /// Deletes binaries by Time.
          /// </summary>
          /// <param name="Start">Start time of the time range.</param>
          /// <param name="End">End time of the time range.</param>
          protected int Delete(DateTime Start, DateTime End, DataAgent DataAgent)
          {
               // Deletes binaries in the range through Sig_Binary_DeleteByTime, opening and
               // closing the connection itself, and returns the procedure's integer return value.
               if (Start > End)
                    throw new InvalidOperationException("The start time cannot be bigger than the end time");
               if (DataAgent == null)
                    throw new ArgumentNullException("DataAgent");

               StoredProcedure Procedure = new StoredProcedure("Sig_Binary_DeleteByTime");
               SPParameters Parameters = Procedure.Parameters;

               Parameters.AddInputParam("StartTime", Start.Ticks);
               Parameters.AddInputParam("EndTime", End.Ticks);
               SPReturnParameter ResultParam = new SPReturnParameter();
               Parameters.Add(ResultParam);

               DataAgent.OpenConnection();
               try
               {
                    DataAgent.ExecuteNonQuery(Procedure);
               }
               catch (DataAgent.CouldNotRunStoredProcedureException ex)
               {
                    throw new DeleteBinaryException(Start, End, ex);
               }
               finally
               {
                    DataAgent.CloseConnection();
               }

               // Statistics are invalidated only after the procedure has run and returned a value;
               // a failed delete leaves them untouched.
               if (ResultParam.Value == null) throw new DeleteBinaryException(Start, End, null);

               Parent.InvalidateBinaryStatistics();
               return (int)ResultParam.Value;
          }

          /// <summary>
          /// Checks if a signal record already exist within a certain time range.
          /// </summary>
          public bool CheckTimeOverlap(DateTime Start, DateTime End)
          {
               // Returns true only for RecordOverlaps; NoOverlap and RecordExists both give false.
               using (DataAgent DataAgent = NewDataAgent())
               {
                    if (CheckTimeOverlap(Start, End, DataAgent) == TimeOverlapResult.RecordOverlaps)
                         return true;
                    else
                         return false;
               }
          }

          /// <summary>
          /// Checks if a signal record already exist within a certain time range.
          /// </summary>
          protected TimeOverlapResult CheckTimeOverlap(DateTime Start, DateTime End, DataAgent DataAgent)
          {
               // Runs Sig_CheckTimeOverlap_Index1 on the given agent, opening and closing the
               // connection itself, and converts the integer return value to TimeOverlapResult.
               // Because it closes the connection, InsertDataRecord calls it before opening its
               // own transaction.
               if (Start > End)
                    throw new InvalidOperationException("The start time cannot be bigger than the end time");

               StoredProcedure Procedure = new StoredProcedure("Sig_CheckTimeOverlap_Index1");
               SPParameters Parameters = Procedure.Parameters;

               Parameters.AddInputParam("StartTime", Start.Ticks);
               Parameters.AddInputParam("EndTime", End.Ticks);
               // Resolution is passed as 0, and the same 0 is given to CheckTimeOverlapException
               // on failure.
               Parameters.AddInputParam("Resolution", 0);
               SPReturnParameter ResultParam = new SPReturnParameter();
               Parameters.Add(ResultParam);

               DataAgent.OpenConnection();
               try
               {
                    DataAgent.ExecuteNonQuery(Procedure);
               }
               catch (DataAgent.CouldNotRunStoredProcedureException ex)
               {
                    throw new DbNodeDAL.CheckTimeOverlapException(Start, End, 0, ex);
               }
               finally
               {
                    DataAgent.CloseConnection();
               }

               if (ResultParam.Value == null)
               {
                    throw new DbNodeDAL.CheckTimeOverlapException(Start, End, 0, null);
               }

               // Unboxes the return value to int and casts it: 2 gives RecordOverlaps, 1
               // RecordExists, 0 NoOverlap. A value outside 0 to 2 still casts without error but
               // matches none of the named members.
               return (TimeOverlapResult)(int)ResultParam.Value;
          }

          /// <summary>
          /// Gets information about the binaries in the database, such as the number of records in the database, 
          /// the first and last timestamp (of binaries) in the database.
          /// </summary>
          public BinaryStatistics GetStatistics()
          {
               // Reads the record count and the first and last timestamp from
               // Sig_Binary_GetStatistics, with a ten-minute command timeout passed to
               // ExecuteReader.
               using (DataAgent DataAgent = NewDataAgent())
               {
                    DataAgent.OpenConnection();
                    try
                    {
                         FENROBEX.DBFramework.StoredProcedures.StoredProcedure sp = new FENROBEX.DBFramework.StoredProcedures.StoredProcedure("Sig_Binary_GetStatistics");
                         using (DbDataReader Reader = DataAgent.ExecuteReader(sp, DataAgent.ReaderBehavior.Default, TimeSpan.FromMinutes(10)))
                         {
                              // Only the first row is read. Columns 0, 1 and 2 are taken by
                              // position, and a NULL in any of them becomes null in the result.
                              Reader.Read();

                              long? Count = Reader.IsDBNull(0) ? null : (long?)FENROBEX.DBFramework.DataAgent.GetDataReaderValue<long>(Reader, 0);
                              long? TimestampStart = Reader.IsDBNull(1) ? null : (long?)FENROBEX.DBFramework.DataAgent.GetDataReaderValue<long>(Reader, 1);
                              long? TimestampEnd = Reader.IsDBNull(2) ? null : (long?)FENROBEX.DBFramework.DataAgent.GetDataReaderValue<long>(Reader, 2);

                              return new BinaryStatistics(Count, TimestampStart, TimestampEnd);
                         }
                    }
                    catch (DataAgent.CouldNotRunStoredProcedureException ex)
                    {
                         // Only procedure failures are wrapped as GetBinaryStatisticsException;
                         // the finally block closes the connection either way.
                         throw new GetBinaryStatisticsException(ex);
                    }
                    finally
                    {
                         DataAgent.CloseConnection();
                    }
               }
          }

          /// <summary>
          /// Updates the factor values for parameters within a certain timespan
          /// </summary>
          public void UpdateFactorValues(DateTime StartTime, DateTime EndTime, Dictionary<BinaryParameter, float> FactorValues)
          {
               // Sends one fv_ parameter for each entry of FactorValues to
               // Sig_Binary_UpdateFactorValues for the range. Only the nine phase signals are
               // accepted; any other key throws NotSupportedException before the procedure runs,
               // and the connection is still closed by the finally block.
               DataAgent DataAgent = NewDataAgent();
               try
               {
                    DataAgent.OpenConnection();
                    FENROBEX.DBFramework.StoredProcedures.StoredProcedure procedure = new FENROBEX.DBFramework.StoredProcedures.StoredProcedure("Sig_Binary_UpdateFactorValues");
                    FENROBEX.DBFramework.StoredProcedures.SPParameters parameters = procedure.Parameters;
                    parameters.AddInputParam("StartTime", StartTime.Ticks);
                    parameters.AddInputParam("EndTime", EndTime.Ticks);
                    // Dictionary keys are unique, so each fv_ parameter is added at most once. For
                    // example, {V1: 1.5, I2: 0.8} sends fv_v1 = 1.5 and fv_i2 = 0.8.
                    foreach (KeyValuePair<BinaryParameter, float> kvPair in FactorValues)
                    {
                         switch (kvPair.Key)
                         {
                              case BinaryParameter.V1:
                                   parameters.AddInputParam("fv_v1", kvPair.Value);
                                   break;
                              case BinaryParameter.V2:
                                   parameters.AddInputParam("fv_v2", kvPair.Value);
                                   break;
                              case BinaryParameter.V3:
                                   parameters.AddInputParam("fv_v3", kvPair.Value);
                                   break;
                              case BinaryParameter.VN:
                                   parameters.AddInputParam("fv_vn", kvPair.Value);
                                   break;
                              case BinaryParameter.I1:
                                   parameters.AddInputParam("fv_i1", kvPair.Value);
                                   break;
                              case BinaryParameter.I2:
                                   parameters.AddInputParam("fv_i2", kvPair.Value);
                                   break;
                              case BinaryParameter.I3:
                                   parameters.AddInputParam("fv_i3", kvPair.Value);
                                   break;
                              case BinaryParameter.IN:
                                   parameters.AddInputParam("fv_in", kvPair.Value);
                                   break;
                              case BinaryParameter.I5:
                                   parameters.AddInputParam("fv_i5", kvPair.Value);
                                   break;
                              default:
                                   throw new NotSupportedException("Not supported type");

                         }
                    }
                    // Runs once with all the factor parameters collected above; a procedure
                    // failure propagates without wrapping.
                    DataAgent.ExecuteNonQuery(procedure);
               }

               finally
               {
                    DataAgent.CloseConnection();
               }

          }

          /// <summary>
          /// Swicth between phases within a certain timespan
          /// </summary>
          /// <param name="StartTime"></param>
          /// <param name="EndTime"></param>
          /// <param name="PhaseFrom">The phase from which new parameter should be calculated. 
          /// Can be V1, V2, V3 or VN for voltage records and I1,I2,I3, IN or I5 for Current records.</param>
          /// <param name="PhaseTo">The phase to that switcht to. Can noy be the same as PhaseFrom</param>
          public void SwitchPhase(DateTime StartTime, DateTime EndTime, BinaryParameter PhaseFrom, BinaryParameter PhaseTo)
          {
               // Parameters that are not phase signals are rejected before any database work.
               switch (PhaseTo)
               {
                    // Only phase signals may be switched. The named non-phase parameters are
                    // rejected with ArgumentException, whose message is the argument's name;
                    // values not listed here go on to the procedure.
                    case BinaryParameter.Vdc:
                    case BinaryParameter.Frequency:
                    case BinaryParameter.IODigitalInput:
                    case BinaryParameter.IODigitalOutput:
                    case BinaryParameter.IORelay:
                    case BinaryParameter.IOAnalogInput:
                    case BinaryParameter.IOAnalogOutput:
                    case BinaryParameter.UserValues:
                         throw new ArgumentException("PhaseTo");
               }
               switch (PhaseFrom)
               {
                    case BinaryParameter.Vdc:
                    case BinaryParameter.Frequency:
                    case BinaryParameter.IODigitalInput:
                    case BinaryParameter.IODigitalOutput:
                    case BinaryParameter.IORelay:
                    case BinaryParameter.IOAnalogInput:
                    case BinaryParameter.IOAnalogOutput:
                    case BinaryParameter.UserValues:
                         throw new ArgumentException("PhaseFrom");
               }
               // The agent lives only for this call, and the overload opens and closes its
               // connection.
               using (DataAgent DataAgent = NewDataAgent())
               {
                    SwitchPhase(StartTime, EndTime, PhaseFrom, PhaseTo, DataAgent);
               }
          }

          /// <summary>
          /// Swicth between phases within a certain timespan
          /// </summary>
          /// <param name="StartTime"></param>
          /// <param name="EndTime"></param>
          /// <param name="PhaseFrom">The phase from which new parameter should be calculated. 
          /// Can be V1, V2, V3 or VN for voltage records and I1,I2,I3, IN or I5 for Current records.</param>
          /// <param name="PhaseTo">The phase to that switcht to. Can noy be the same as PhaseFrom</param>
          private void SwitchPhase(DateTime StartTime, DateTime EndTime, BinaryParameter PhaseFrom, BinaryParameter PhaseTo,
            DataAgent DataAgent)
          {
               // Runs Sig_SwitchPhases for the range with the two phases given as lower-case enum
               // names, opening and closing the connection itself.
               if (StartTime > EndTime)
                    throw new InvalidOperationException("The start time cannot be bigger than the end time");
               if (DataAgent == null)
                    throw new ArgumentNullException("DataAgent");

               // Invariant culture keeps the lower-casing independent of the current culture: V1
               // becomes "v1", IN becomes "in" and I5 becomes "i5".
               System.Globalization.CultureInfo Culture = System.Globalization.CultureInfo.InvariantCulture;
               string Source = PhaseFrom.ToString().ToLower(Culture);
               string Dest = PhaseTo.ToString().ToLower(Culture);

               StoredProcedure storedProcedure = new StoredProcedure("Sig_SwitchPhases");
               SPParameters Parameters = storedProcedure.Parameters;

               Parameters.AddInputParam("StartTime", StartTime.Ticks);
               Parameters.AddInputParam("EndTime", EndTime.Ticks);
               Parameters.AddInputParam("FromParam", Source);
               Parameters.AddInputParam("ToParam", Dest);

               DataAgent.OpenConnection();
               try
               {
                    DataAgent.ExecuteNonQuery(storedProcedure);
               }
               catch (DataAgent.CouldNotRunStoredProcedureException ex)
               {
                    // Procedure failures are wrapped with both phases kept; the finally block
                    // still closes the connection.
                    throw new SwitchPhaseException(PhaseFrom, PhaseTo, ex);
               }
               finally
               {
                    DataAgent.CloseConnection();
               }
          }

          /// <summary>
          /// Joins integer IDs through StringUtils.CollectionToString with a comma separator and a
          /// single quote for both remaining arguments; used for the channel-ID filter of the
          /// descriptor procedures.
          /// </summary>
          protected string IntCollectionToString(ICollection<int> Collection)
          {
               return StringUtils.CollectionToString(Collection, ",", "'", "'");
          }
          /// <summary>
          /// Joins channel names with the same separator and quote arguments; used for the label
          /// filter of the descriptor procedures.
          /// </summary>
          protected string StringCollectionToString(ICollection<string> Collection)
          {
               return StringUtils.CollectionToString(Collection, ",", "'", "'");
          }

          /// <summary>
          /// Reads a float through GetDataReaderValue; used for the frequency tolerance in the
          /// BinaryIORequest overload of GetBinary.
          /// </summary>
          private float GetFloatValue(DbDataReader Reader, int Index)
          {
               return FENROBEX.DBFramework.DataAgent.GetDataReaderValue<float>(Reader, Index);
          }

     }
}
