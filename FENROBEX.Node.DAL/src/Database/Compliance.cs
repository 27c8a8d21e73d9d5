/*
 * Gives compliance data in the node database a read path and a delete path, both keyed by a time
 * span. Each path runs a stored procedure that takes the span bounds as DateTime ticks. Each
 * public overload checks its arguments, creates a DataAgent in a using block and passes it to an
 * internal overload, which accepts an agent owned by the caller. A stored-procedure failure is
 * rethrown as a nested exception that carries the span or the request. Inserting is left to
 * subclasses.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using FENROBEX.DAL.Database;
using FENROBEX.DBFramework;
using FENROBEX.DBFramework.StoredProcedures;
using FENROBEX.PQZIP.Records;
using FENROBEX.Node.Common.Data.FromStorage;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Node.DAL.Request;

namespace FENROBEX.Node.DAL.Database
{
	public abstract class Compliance : DbNodeDALComponent , ICompliance
	{
		#region Constructor

		protected internal Compliance(DbNodeDAL Parent) : base(Parent)
		{
		}	

		#endregion
	
		#region Insert

		/// <summary>
		/// Subclasses implement insertion on the caller's agent; the nested InsertCompliance*
		/// exceptions below carry the record that failed.
		/// </summary>
		internal abstract void InsertComplianceRecord(ComplianceEventRecord Record, bool LogException, DataAgent DataAgent);
		
		#endregion

		#region Delete

		/// <summary>
		/// The range is checked before an agent is created, so an inverted span never opens a
		/// connection; the using block disposes the agent whether the delete returns or throws.
		/// </summary>
		public int Delete(DateTime StartTime, DateTime EndTime)
		{
			if (StartTime > EndTime)
				throw new ArgumentException("The start time cannot be bigger than the end time");

			using (DataAgent da = NewDataAgent())
			{
                return Delete(StartTime, EndTime, da);
			}
		}

        /// <summary>
        /// Runs on an agent the caller owns and disposes, and returns whatever ExecuteNonQuery
        /// reports; equal start and end pass the check.
        /// </summary>
        internal int Delete(DateTime StartTime, DateTime EndTime, DataAgent DataAgent)
        {
			if (DataAgent == null)
				throw new ArgumentNullException("DataAgent");

			if (StartTime > EndTime)
				throw new ArgumentException("The start time cannot be bigger than the end time");

            // Bounds are sent as DateTime.Ticks (100 ns units), so stored times are compared on
            // that scale.
            StoredProcedure sp = new StoredProcedure("Dat_Compliance_DeleteByTime");
			sp.Parameters.AddInputParam	("StartTime" 
				, StartTime.Ticks);
			sp.Parameters.AddInputParam	("EndTime" 
				, EndTime.Ticks);

			try
			{
				return DataAgent.ExecuteNonQuery(sp);
   			}
			catch (DataAgent.CouldNotRunStoredProcedureException e)
			{
				// Only CouldNotRunStoredProcedureException is wrapped, keeping the requested span;
				// any other exception reaches the caller unchanged.
				throw new DeleteComplianceException(StartTime, EndTime, e);
			}

        }

		#endregion

		#region Get

		public class GetComplianceException : DataException
		{
			public readonly ComplianceRequest Request;

			/// <summary>
			/// The times are formatted with ToString, so the message text follows the current
			/// culture.
			/// </summary>
			private static string GetMessage(ComplianceRequest Request)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendFormat
					(	"Could not fetch compliance information with for time span: {0} to {1}. ComplianceStandard = '{2}'."
					, Request.StartTime.ToString()
					, Request.EndTime.ToString()
					, Request.Standard.ToString()
					);
				return sb.ToString();
			}

			public GetComplianceException(ComplianceRequest Request, Exception InnerException)
				: base(GetMessage(Request), InnerException)
			{
				this.Request = Request;
			}

		}

		/// <summary>
		/// EventTimeOption is not set here, so the request keeps its initial value for it. An
		/// inverted span throws InvalidOperationException, unlike Delete, which throws
		/// ArgumentException.
		/// </summary>
		public ComplianceRecord GetCompliance(DateTime StartTime, DateTime EndTime, CodeComplianceStandard Standard)
		{
			if (StartTime > EndTime)
				throw new InvalidOperationException("The start time cannot be bigger than the end time");

			ComplianceRequest request = new ComplianceRequest();
			request.StartTime = StartTime;
			request.EndTime = EndTime;
			request.Standard = Standard;

			return GetCompliance(request);
		}

		public ComplianceRecord GetCompliance(ComplianceRequest Request)
		{
			if (Request == null)
				throw new ArgumentNullException("Request");

			if (Request.StartTime > Request.EndTime)
				throw new InvalidOperationException("The start time cannot be bigger than the end time");

			using (DataAgent da = NewDataAgent())
			{
                return GetCompliance(Request, da);
			}
		}

        /// <summary>
        /// All checks run before the connection is opened, so a bad request never touches the
        /// database.
        /// </summary>
        internal ComplianceRecord GetCompliance(ComplianceRequest Request, DataAgent DataAgent)
        {
            if (Request == null)
                throw new ArgumentNullException("Request");

            if (Request.StartTime > Request.EndTime)
                throw new InvalidOperationException("The start time cannot be bigger than the end time");

            if (DataAgent == null)
                throw new ArgumentNullException("DataAgent");

            StoredProcedure stpr = new StoredProcedure("Dat_Compliance_GET");
            SPParameters param = stpr.Parameters;
            param.AddInputParam("StartTime", Request.StartTime.Ticks);
            param.AddInputParam("EndTime", Request.EndTime.Ticks);
            param.AddInputParam("EventTimeOption", (int)Request.EventTimeOption);
            // With Standard equal to Ignore, the parameter is left off the call entirely instead
            // of being sent as a value.
            if (Request.Standard != CodeComplianceStandard.Ignore)
            {
                param.AddInputParam	("@ComStandard" , (int)(Request.Standard));
            }
            
            // The open is paired with the close in finally, which also runs on the early empty
            // return and on exceptions; the reader's using sits inside the try, so the reader is
            // disposed before the connection closes.
            DataAgent.OpenConnection();
            try
            {
                using (DbDataReader reader = DataAgent.ExecuteReader(stpr))
                {
                    // With no rows, an empty ComplianceRecord is returned and none of its vectors
                    // are set.
                    if (!reader.HasRows)
                        return new ComplianceRecord();

                    // This is only an initial capacity, and the lists grow past it.
                    const int ESTIMATE_NUMBER_OF_RECORDS = 1024;

                    var resultTimeVector = new List<long>(ESTIMATE_NUMBER_OF_RECORDS);
                    var resultTimeSpansVector = new List<int>(ESTIMATE_NUMBER_OF_RECORDS);
                    var resultComplianceNodes = new List<byte[]>(ESTIMATE_NUMBER_OF_RECORDS);
                    var resultComplianceVersions = new List<byte>(ESTIMATE_NUMBER_OF_RECORDS);
                    var resultComplianceStandard = new List<CodeComplianceStandard>(ESTIMATE_NUMBER_OF_RECORDS);
                    var resultRunning = new List<Boolean>(ESTIMATE_NUMBER_OF_RECORDS);

                    // Ordinals are resolved once, before the loop; a missing column makes
                    // GetOrdinal throw before any row is read.
                    int Ordinal_com_end_time = reader.GetOrdinal("com_end_time"),
                        Ordinal_com_span = reader.GetOrdinal("com_duration_in_seconds"),
                        Ordinal_com_data = reader.GetOrdinal("com_data"),
                        Ordinal_com_version = reader.GetOrdinal("com_version"),
                        Ordinal_com_standard = reader.GetOrdinal("com_standard"),
                        Ordinal_com_isRunning = reader.GetOrdinal("com_is_running");

                    // The six lists are parallel: index i in each of them describes result row i,
                    // so every append in the loop must stay together.
                    while (reader.Read())
                    {
                        resultTimeVector.Add(reader.GetValue<long >(Ordinal_com_end_time));		
                        resultTimeSpansVector.Add(reader.GetValue<int>(Ordinal_com_span));		
                        resultComplianceNodes.Add(reader.GetValue<byte[]>(Ordinal_com_data));		
                        resultComplianceVersions.Add(reader.GetValue<byte>(Ordinal_com_version));
                        resultRunning.Add(reader.GetValue<Boolean>(Ordinal_com_isRunning));
                        // The standard is read as a byte and cast; the cast does not check that
                        // the value is a defined enum member.
                        resultComplianceStandard.Add((CodeComplianceStandard)reader.GetValue<byte>(Ordinal_com_standard));
                    }

                    ComplianceRecord results = new ComplianceRecord();
                    ((IDALComplianceRecord)results).SetTimeVectors(resultTimeVector, resultTimeSpansVector);
                    ((IDALComplianceRecord)results).SetComplianceVector(resultComplianceNodes, resultComplianceVersions, resultComplianceStandard);
                    ((IDALComplianceRecord)results).SetRunning(resultRunning);
                    return results;
                }
            }
            catch (DataAgent.CouldNotRunStoredProcedureException e)
            {
                // Keeps the whole request on the exception so the caller can see which span and
                // standard failed.
                throw new GetComplianceException(Request, e);
            }
            finally
            {
                DataAgent.CloseConnection();
            }
            
            
        }

		#endregion

		#region Inner Classes

		public class InsertComplianceRecordException : DataException
		{
			public readonly ComplianceEventRecord Record;

			internal InsertComplianceRecordException(ComplianceEventRecord Record, Exception InnerException)
				: this(Record, null, InnerException)
			{
			}

            /// <summary>
            /// AdditionalInfo is appended with no separator, giving for example "Could not insert
            /// compliance record. Time overlap.End time: …". Record must be non-null, because the
            /// message reads Record.EndTime.
            /// </summary>
            internal InsertComplianceRecordException(ComplianceEventRecord Record, string AdditionalInfo,Exception InnerException)
				: base(GetMessage(Record, AdditionalInfo), InnerException)
			{
				this.Record = Record;
			}
			
			static string GetMessage (ComplianceEventRecord Record, string AdditionalInfo)
			{
				StringBuilder sb = new StringBuilder ();
				
				sb.Append("Could not insert compliance record. ");
				
				if (!string.IsNullOrEmpty(AdditionalInfo))
					sb.Append(AdditionalInfo);

				sb.AppendFormat("End time: {0}", Record.EndTime.ToString());

				return sb.ToString();
			}

		}

		public class InsertComplianceTimeOverlapException : InsertComplianceRecordException
		{
			public InsertComplianceTimeOverlapException (ComplianceEventRecord Record, Exception InnerException)
				: base(Record, "Time overlap.", InnerException)
			{
			}
		}

		public class InsertComplianceRecordExistsException : InsertComplianceRecordException
		{
			public InsertComplianceRecordExistsException (ComplianceEventRecord Record, Exception InnerException)
				: base(Record, "Record exists.", InnerException)
			{
			}
		}

		/// <summary>
		/// Carries the span whose delete failed; it is thrown only when the stored procedure could
		/// not run.
		/// </summary>
		public class DeleteComplianceException : DataException
		{
			public readonly DateTime StartTime;
			public readonly DateTime EndTime;

			internal DeleteComplianceException (DateTime Start, DateTime End, Exception InnerException)
				: base(string.Format("Could not delete compliance for time span {0} to {1}", Start.ToString(), End.ToString()), InnerException)
			{
				this.StartTime = Start;
				this.EndTime = End;
			}
		}

		#endregion
	}
}
