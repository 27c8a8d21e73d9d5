/*
 * Implements the summary maintenance operations for SQL: clearing selected parameters over a time
 * range, deleting by time range, and enabling or disabling a parameter. Each method checks its
 * arguments, fills the parameters of a StoredProcedure, runs it on the caller's DataAgent, and
 * wraps CouldNotRunStoredProcedureException in an exception for that operation. Times are sent as
 * DateTime.Ticks, counts of 100-nanosecond intervals, rather than as date values.
 */
using System;
using System.Collections.Generic;
using FENROBEX.DBFramework;
using FENROBEX.Server.Common;
using FENROBEX.DBFramework.StoredProcedures;
using FENROBEX.Node.Common.Data;
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.DAL.Database.Sql
{
    public class SqlSummaries : Summaries
    {
        protected internal SqlSummaries(DbNodeDAL Parent)
            : base(Parent)
        {
        }

        //----------------------------------------------------------------------
        internal override void ClearParameters(DateTime Start, DateTime End, SummaryResolution SummaryResolution, List<ParameterCode> Parameters, DataAgent DataAgent)
        {
            // Equal start and end times are accepted; only a reversed range is rejected, and this
            // is checked before any other argument.
            if (Start > End)
                throw new InvalidOperationException("The start time cannot be bigger than the end time");
            // Rejects integers cast to the enum that match no named member.
            if (!Enum.IsDefined(typeof(SummaryResolution), SummaryResolution))
                throw new ArgumentOutOfRangeException("SummaryResolution doesn't exist in the enum");
            if (Parameters == null)
                throw new ArgumentNullException("Parameters");
            if (DataAgent == null)
                throw new ArgumentNullException("DataAgent");

            StoredProcedure mySP = new StoredProcedure("Sig_Summary_ClearParameterByTime");
            SPParameters myParameters = mySP.Parameters;
            myParameters.AddInputParam("StartTime", Start.Ticks);
            myParameters.AddInputParam("EndTime", End.Ticks);
            myParameters.AddInputParam("Resolution", (int)SummaryResolution);
            myParameters.AddInputParam("Columns", 4000, StringUtils.CollectionToString(Parameters, ","));   // The 4000 is the maximum number of chars allowed in the stored proc
            SPReturnParameter myReturnValue = new SPReturnParameter();
            myParameters.Add(myReturnValue);
            
            try
            {
                DataAgent.ExecuteNonQuery(mySP);
            }
            catch (DataAgent.CouldNotRunStoredProcedureException exc)
            {
                throw new ClearParameterException(Start, End, SummaryResolution, Parameters, exc);
            }
        }

    //----------------------------------------------------------------------
    internal override int Delete(DateTime Start, DateTime End, SummaryResolution SummaryResolution, int IndexType, bool DeletePartialRecords, DataAgent DataAgent)
        {
            // As in ClearParameters, Start equal to End passes this check.
            if (Start > End)
                throw new InvalidOperationException("The start time cannot be bigger than the end time");
            if (DataAgent == null)
                throw new ArgumentNullException("DataAgent");

            StoredProcedure mySP = new StoredProcedure("Sig_Summary_DeleteByTime");
            SPParameters myParameters = mySP.Parameters;
            myParameters.AddInputParam("StartTime", Start.Ticks);
            myParameters.AddInputParam("EndTime", End.Ticks);
            myParameters.AddInputParam("Resolution", (int)SummaryResolution);
            myParameters.AddInputParam("IndexType", IndexType);
            myParameters.AddInputParam("DeletePartialRecords", DeletePartialRecords);
            // The return parameter is read after the call; it only holds a value once the
            // procedure has run.
            SPReturnParameter myReturnValue = new SPReturnParameter();
            myParameters.Add(myReturnValue);

            try
            {
                DataAgent.ExecuteNonQuery(mySP);
            }
            catch (DataAgent.CouldNotRunStoredProcedureException exc)
            {
                throw new DeleteException(Start, End, SummaryResolution, exc);
            }

            // A missing return value also raises DeleteException, but with a null inner exception,
            // which sets it apart from a failed procedure call.
            if (myReturnValue.Value == null)
                throw new DeleteException(Start, End, SummaryResolution, null);

            // This is an unboxing cast, so the value must be a boxed int; any other type throws
            // InvalidCastException.
            return (int)myReturnValue.Value;
        }

        //----------------------------------------------------------------------
        internal override void EnableParameter(ParameterCode Param, DataAgent DataAgent)
        {
            // A parameter with no code name is rejected; the code name and the text of its
            // attribute are each sent with a size of 50.
            if (String.IsNullOrEmpty(Param.CodeName))
                throw new ArgumentNullException("Param");
            if(DataAgent == null)
                throw new ArgumentNullException("DataAgent");

            StoredProcedure mySP = new StoredProcedure("Sig_Summary_EnableParameter");
            SPParameters myParameters = mySP.Parameters;
            myParameters.AddInputParam("Param", 50, Param.CodeName);
            myParameters.AddInputParam("Attribute", 50, Param.ParameterAttribute.ToString());
            try
            {
                DataAgent.ExecuteNonQuery(mySP);
            }
            catch (DataAgent.CouldNotRunStoredProcedureException exc)
            {
                throw new EnableParameterException(Param, String.Empty, exc);
            }
        }

        //----------------------------------------------------------------------
        internal override void DisableParameter(ParameterCode Param, DataAgent DataAgent)
        {
            if (String.IsNullOrEmpty(Param.CodeName))
                throw new ArgumentNullException("Param");
            if (DataAgent == null)
                throw new ArgumentNullException("DataAgent");

            StoredProcedure mySP = new StoredProcedure("Sig_Summary_DisableParameter");
            SPParameters myParameters = mySP.Parameters;
            myParameters.AddInputParam("Param", 50, Param.CodeName);
            myParameters.AddInputParam("Attribute", 50, Param.ParameterAttribute.ToString());
            try
            {
                DataAgent.ExecuteNonQuery(mySP);
            }
            catch (DataAgent.CouldNotRunStoredProcedureException exc)
            {
                throw new DisableParameterException(Param, String.Empty, exc);
            }
        }
    }
}
