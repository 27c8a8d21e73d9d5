/*
 * Reads and deletes flicker measurements in the node database by time span. Delete runs a fixed
 * stored procedure on the tick bounds. Subclasses supply the reader, through GetFlickeringData,
 * and the insertion. Reading turns rows into one time vector, one type vector and one float list
 * for each requested phase, then loads them into a FlickeringRecord through IDALFlickeringRecord.
 * Public overloads own the DataAgent through a using block; the internal overloads run on an agent
 * owned by the caller.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using FENROBEX.DAL.Database;
using FENROBEX.DBFramework;
using FENROBEX.DBFramework.StoredProcedures;
using FENROBEX.Node.Common.Data;
using FENROBEX.Node.Common.Data.FromStorage;
using FENROBEX.Node.DAL.Request;
using FENROBEX.PQZIP.Records;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Server.Common.Data.Codes;
using Codes = FENROBEX.Server.Common.Data.Codes;


namespace FENROBEX.Node.DAL.Database
{
	public abstract class Flickering : DbNodeDALComponent, IFlickering
	{
		#region Constructor

		protected internal Flickering (DbNodeDAL Parent)
			: base(Parent)
		{
		}

		#endregion

		#region Delete
        /// <summary>
        /// Checks the range first, so an inverted span throws InvalidOperationException before any
        /// agent is created.
        /// </summary>
        public int Delete(DateTime StartTime, DateTime EndTime)
        {
			if (StartTime > EndTime)
				throw new InvalidOperationException("The start time cannot be bigger than the end time");
			using (DataAgent da = NewDataAgent())
			{
                return Delete(StartTime, EndTime, da);
			}

        }
        /// <summary>
        /// Works on the caller's agent and returns the ExecuteNonQuery result; start equal to end
        /// is accepted.
        /// </summary>
        internal int Delete(DateTime StartTime, DateTime EndTime, DataAgent DataAgent)
        {

			if (StartTime > EndTime)
				throw new InvalidOperationException("The start time cannot be bigger than the end time");
			
			// Bounds are sent as ticks, matching the tick values read back from fl_end_time.
			StoredProcedure sp = new StoredProcedure("Dat_Flickering_DeleteByTime");
			sp.Parameters.AddInputParam	("StartTime" , StartTime.Ticks);
			sp.Parameters.AddInputParam	("EndTime"	, EndTime.Ticks);

			try
			{
                return DataAgent.ExecuteNonQuery(sp);
			}
			catch (DataAgent.CouldNotRunStoredProcedureException e)
			{
				// Only a stored-procedure run failure is wrapped, with the span attached.
				throw new DeleteFlickeringException(StartTime, EndTime, e);
			}


        }
		#endregion

		#region GetFloicker

		public class GetFlickeringException : DataException
		{

			public readonly FlickeringRequest Request;
			public GetFlickeringException(FlickeringRequest Request, Exception InnerException)
				: base("Could not fetch Flickering information", InnerException)
			{
				this.Request = Request;
			}


		}
        /// <summary>
        /// Phases must not be null here, because its Length is read.
        /// </summary>
        public FlickeringRecord GetFlickering(DateTime StartTime, DateTime EndTime, FlickeringType FlickeringType, Codes.CodesPhase[] Phases)
        {

            if (StartTime > EndTime)
                throw new InvalidOperationException("The start time cannot be bigger than the end time");


            // An empty phase array is stored in the request as null.
            if (Phases.Length == 0)
                Phases = null;


            FlickeringRequest flickeringRequest = new FlickeringRequest();
            flickeringRequest.StartTime = StartTime;
            flickeringRequest.EndTime = EndTime;
            flickeringRequest.FlickeringType = FlickeringType;
            flickeringRequest.Phases = Phases;

            return GetFlickering(flickeringRequest);
        }

		public FlickeringRecord GetFlickering(FlickeringRequest Request)
		{
            if (Request == null)
                throw new ArgumentNullException("Request");

			if (Request.StartTime > Request.EndTime)
				throw new InvalidOperationException("The start time cannot be bigger than the end time");

			
			using (DataAgent da = NewDataAgent())
            { 
                return GetFlickering(Request, da);
			}
        }
        /// <summary>
        /// Subclasses choose the query through GetFlickeringData; this method only maps columns to
        /// vectors.
        /// </summary>
        internal FlickeringRecord GetFlickering(FlickeringRequest Request, DataAgent DataAgent)
        {
            if (Request == null)
                throw new ArgumentNullException("Request");

            if (Request.StartTime > Request.EndTime)
                throw new InvalidOperationException("The start time cannot be bigger than the end time");

            // Opened explicitly and closed in finally, including on the empty-result return; the
            // reader is disposed before the close.
            DataAgent.OpenConnection();
            try
            {
                using (DbDataReader reader = GetFlickeringData(Request, DataAgent))
                {
                    // No rows yields a FlickeringRecord whose vectors were never set.
                    if (!reader.HasRows)
                        return new FlickeringRecord();

                    const int ESTIMATE_NUMBER_OF_RECORDS = 1024;

                    var resultsTimeVector = new List<long>();
                    var resultsTypeVector = new List<FlickeringType>();
                    // Each requested phase gets its own list; a phase listed twice makes
                    // Dictionary.Add throw ArgumentException.
                    var resultsFlickeringValues = new Dictionary<Codes.CodesPhase, List<float>>(6);


                    foreach (Codes.CodesPhase phase in Request.Phases)
                    {
                        resultsFlickeringValues.Add(phase, new List<float>(ESTIMATE_NUMBER_OF_RECORDS));
                    }

                    int Ordinal_fl_end_time = reader.GetOrdinal("fl_end_time"),
                        Ordinal_fl_type = reader.GetOrdinal("fl_type");

                    // Maps each phase to its value column, for example L12 to fl_v12; ordinals are
                    // looked up once, before reading.
                    var flickeringValueOrdinals = new Dictionary<Codes.CodesPhase, int>();
                    if (Request.Phases != null && Request.Phases.Length > 0)
                    {
                        foreach (Codes.CodesPhase phase in Request.Phases)
                        {
                            // Only these six phases have a column; a phase outside them gets no
                            // ordinal, and the lookup for it fails on the first row read.
                            switch (phase)
                            {
                                case Codes.CodesPhase.L1:
                                    flickeringValueOrdinals.Add(Codes.CodesPhase.L1, reader.GetOrdinal("fl_v1"));
                                    break;
                                case Codes.CodesPhase.L2:
                                    flickeringValueOrdinals.Add(Codes.CodesPhase.L2, reader.GetOrdinal("fl_v2"));
                                    break;
                                case Codes.CodesPhase.L3:
                                    flickeringValueOrdinals.Add(Codes.CodesPhase.L3, reader.GetOrdinal("fl_v3"));
                                    break;
                                case Codes.CodesPhase.L12:
                                    flickeringValueOrdinals.Add(Codes.CodesPhase.L12, reader.GetOrdinal("fl_v12"));
                                    break;
                                case Codes.CodesPhase.L23:
                                    flickeringValueOrdinals.Add(Codes.CodesPhase.L23, reader.GetOrdinal("fl_v23"));
                                    break;
                                case Codes.CodesPhase.L31:
                                    flickeringValueOrdinals.Add(Codes.CodesPhase.L31, reader.GetOrdinal("fl_v31"));
                                    break;
                            }
                        }
                    }

                    // Each row appends one end time, one type and one value for each requested
                    // phase, so all lists stay the same length and aligned by index.
                    while (reader.Read())
                    {
                        resultsTimeVector.Add(reader.GetValue<long>(Ordinal_fl_end_time));
                        // The type is read as an int and cast without a check that it is a defined
                        // member.
                        resultsTypeVector.Add((FlickeringType)reader.GetValue<int>(Ordinal_fl_type));

                        foreach (Codes.CodesPhase phase in Request.Phases)
                        {
                            resultsFlickeringValues[phase].Add(reader.GetValue<float>(flickeringValueOrdinals[phase]));
                        }
                    }


                    var results = new FlickeringRecord();

                    ((IDALFlickeringRecord)results).SetTimeVector(resultsTimeVector, resultsTypeVector);
                    
                    // Values are handed over one phase at a time; the phase set matches the one
                    // used to build the dictionary.
                    foreach (Codes.CodesPhase phase in Request.Phases)
                    {
                        ((IDALFlickeringRecord)results).SetFlickeringValues(phase, resultsFlickeringValues[phase]);
                    }

                    return results;
                }
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

		#endregion

	
		/// <summary>
		/// Must return an open reader with columns fl_end_time and fl_type plus the fl_v* columns
		/// for the requested phases; the caller disposes it.
		/// </summary>
		protected abstract DbDataReader GetFlickeringData(FlickeringRequest Request, DataAgent DataAgent);
		internal abstract void InsertFlickeringRecord(FlickeringEventRecord Record, bool LogException, DataAgent DataAgent);

		#region Inner Classes

		public class InsertFlickeringRecordException : DataException
		{
			public readonly FlickeringEventRecord Record;

			internal InsertFlickeringRecordException(FlickeringEventRecord Record, Exception InnerException)
				: this(Record, null, InnerException)
			{
			}

            /// <summary>
            /// AdditionalInfo runs straight into "End time:" with no separator; a null record makes
            /// the message builder throw.
            /// </summary>
            internal InsertFlickeringRecordException(FlickeringEventRecord prmRecord, string AdditionalInfo, Exception InnerException)
                : base(GetMessage(prmRecord, AdditionalInfo), InnerException)
            {
                Record = prmRecord;
            }
			
			static string GetMessage(FlickeringEventRecord Record, string AdditionalInfo)
			{
				StringBuilder sb = new StringBuilder();

				sb.Append("Could not insert Flickering record. ");

				if (!string.IsNullOrEmpty(AdditionalInfo))
					sb.Append(AdditionalInfo);
				
				sb.AppendFormat("End time: {0}", Record.EndTime.ToString());
				
				return sb.ToString();
			}

		}

		public class InsertFlickeringTimeOverlapException : InsertFlickeringRecordException
		{
			public InsertFlickeringTimeOverlapException(FlickeringEventRecord Record, Exception InnerException)
				: base(Record, "Time overlap.", InnerException)
			{
			}
		}

		public class InsertFlickeringRecordExistsException : InsertFlickeringRecordException
		{
			public InsertFlickeringRecordExistsException(FlickeringEventRecord Record, Exception InnerException)
				: base(Record, "Record exists.", InnerException)
			{
			}
		}

		/// <summary>
		/// Carries the span whose delete failed.
		/// </summary>
		public class DeleteFlickeringException : DataException
		{
			public readonly DateTime StartTime;
			public readonly DateTime EndTime;

			internal DeleteFlickeringException (DateTime Start, DateTime End, Exception InnerException)
				: base(string.Format("Could not delete Flickering for time span {0} to {1}", Start.ToString(), End.ToString()), InnerException)
			{
				this.StartTime = Start;
				this.EndTime = End;
			}
		}

		#endregion

	}
}
