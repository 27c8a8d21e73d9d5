using System;
using System.Collections.Generic;
using FENROBEX.DAL;
using FENROBEX.Node.Common.Data;
using FENROBEX.Node.Common.Data.ToStorage;
using FENROBEX.Node.DAL.Request;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Node.Common.Data.FromStorage;

namespace FENROBEX.Node.DAL
{
    /// <summary>
    /// Flags for each signal group to clear in IBinaries.ClearParameters; a true field selects that
    /// group.
    /// </summary>
    public struct BinaryArgs
    {
        public bool V1, V2, V3, Vn;
        public bool I1, I2, I3, In, I5;
        public bool Freq;
        public bool DigitalInput, DigitalOutput, AnalogueInput, AnalogueOutput;
    }

    public interface IBinaries
    {
        /// <summary>
        /// Records that overlap or repeat stored ones end in the typed exceptions thrown by the SQL
        /// implementation.
        /// </summary>
        void InsertDataRecord(PQBinaryRecord Record, bool LogException);

        /// <summary>
        /// Gets the binary data that match the criteria of an InputsSignalRequest.
        /// </summary>
        /// <param name="Request">An IO signal data request</param>
        /// <param name="Errors">DAL errors object</param>
        /// <returns>A list of PQBinaryRecord</returns>
        List<PQBinaryRecord> GetBinary(BinaryIORequest Request, out DALErrors Errors);

        /// <summary>
        /// Gets the binary data that match the criteria of a BinarySignalRequest.
        /// </summary>
        /// <param name="Request">A binary signal data request</param>
        /// <param name="Errors">DAL errors object</param>
        /// <returns>A list of PQBinaryRecord</returns>
        List<PQBinaryRecord> GetBinary(BinaryRequest Request, out DALErrors Errors);

		ToleranceRecord GetTolerance(ToleranceRequest Request, out DALErrors Errors);


		/// <summary>
        /// Clears all values that matches a specific BinarySignalParameter.
        /// </summary>
        /// <returns>The amount of rows that were affected</returns>
        int ClearParameters(DateTime Start, DateTime End, BinaryArgs Args);

        /// <summary>
        /// Deletes the binary data within the given time range.
        /// </summary>
        /// <param name="Start">Start time</param>
        /// <param name="End">End time</param>
        /// <returns>The amount of rows that were affected</returns>
        int Delete(DateTime Start, DateTime End);

        /// <summary>
        /// Returns true when stored binary data overlaps the given range.
        /// </summary>
        bool CheckTimeOverlap(DateTime Start, DateTime End);
		void UpdateBinaryData(Package BinaryData);
		/// <summary>
		/// Moves data from one phase parameter to another within the given time range.
		/// </summary>
		void SwitchPhase(DateTime StartTime, DateTime EndTime, BinaryParameter PhaseFrom, BinaryParameter PhaseTo);
		/// <summary>
		/// Applies a factor per parameter to the data within the given time range.
		/// </summary>
		void UpdateFactorValues(DateTime StartTime, DateTime EndTime, Dictionary<BinaryParameter, float> FactorValues);
    }

}
