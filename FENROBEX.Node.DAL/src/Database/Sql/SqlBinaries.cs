/*
 * SQL Server implementation of the binary-record storage calls: one insert through
 * Sig_Binary_INSERT and two reads through Sig_Binary_GET and Sig_Binary_IO_GET. Each method builds
 * a StoredProcedure and adds named input parameters only for the signals or flags that the record
 * or request actually carries. It then runs the procedure on the DataAgent passed in by the
 * caller. Insert errors from SQL Server are sorted by severity class and state into separate
 * Binaries exceptions, and a successful insert invalidates the parent's binary statistics. Reads
 * hand back the DbDataReader unread, so the caller consumes and disposes it.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using FENROBEX.DBFramework;
using FENROBEX.DBFramework.StoredProcedures;
using FENROBEX.Logger;
using FENROBEX.Node.Common.Data;
using FENROBEX.Node.DAL.Request;
using FENROBEX.Server.Common.Data.Enums;

namespace FENROBEX.Node.DAL.Database.Sql
{
    /// <summary>
    /// Binaries subclass that supplies the SQL Server stored-procedure calls behind the base
    /// class's insert and read overrides.
    /// </summary>
    public class SqlBinaries : Binaries
    {
        /// <summary>
        /// Protected internal, so only this assembly or a subclass can create it; the parent DAL
        /// goes to the base constructor, and Parent is called again after every successful insert.
        /// </summary>
        protected internal SqlBinaries(DbNodeDAL Parent) : base(Parent)
        {

        }

        #region InsertBinaryDataRecord

        /// <summary>
        /// Every signal block follows the same pattern: if the record holds that channel, compress
        /// it and add its data and attributes under names suffixed with the channel. For example,
        /// bd_v1 carries the data and nv_v1, mv_v1, fv_v1 and tv_v1 carry Nominal, Multiplier,
        /// Factor and Tolerance. A channel missing from the record adds no parameters at all.
        /// LogException is passed straight to ExecuteNonQuery.
        /// </summary>
        protected override void InsertBinaryDataRecord(PQBinaryRecord Record, int IODigitalInputDescGroupID, int DeviceInfoID, bool LogException, DataAgent DataAgent)
        {
            var sp = new StoredProcedure("Sig_Binary_INSERT");
            SPParameters p = sp.Parameters;
            
            // Times travel as DateTime ticks of 100 ns, so a record from 12:00:00 to 12:00:01 has
            // EndTime minus StartTime equal to 10,000,000.
            p.AddInputParam("StartTime", Record.StartTime.Ticks);
            p.AddInputParam("EndTime", Record.EndTime.Ticks);
            p.AddInputParam("status", 1);
            p.AddInputParam("SyncTime", Record.TenMinutesSync);            
            p.AddInputParam("bd_numberofcycles", Record.NumberOfCycles);
            
            p.AddInputParam("di_id", DeviceInfoID);

            // One variable is reused for all nine current and voltage channels; each TryGetSignal
            // call overwrites it before use.
            BinaryCurrentVoltageSignal signal;
            if (Record.TryGetSignal(BinaryParameter.V1, out signal))
            {
                // Compress(false) is called on every signal before its CompressedData is read,
                // here and in each block below.
                signal.Compress(false);
                p.AddInputParam("bd_v1", signal.CompressedData);
                p.AddInputParam("nv_v1", signal.Nominal);
                p.AddInputParam("mv_v1", signal.Multiplier);
                p.AddInputParam("fv_v1", signal.Factor);
                p.AddInputParam("tv_v1", signal.Tolerance);
            }
            if (Record.TryGetSignal(BinaryParameter.V2, out signal))
            {
                signal.Compress(false);
                p.AddInputParam("bd_v2", signal.CompressedData);
                p.AddInputParam("nv_v2", signal.Nominal);
                p.AddInputParam("mv_v2", signal.Multiplier);
                p.AddInputParam("fv_v2", signal.Factor);
                p.AddInputParam("tv_v2", signal.Tolerance);
            }
            if (Record.TryGetSignal(BinaryParameter.V3, out signal))
            {
                signal.Compress(false);
                p.AddInputParam("bd_v3", signal.CompressedData);
                p.AddInputParam("nv_v3", signal.Nominal);
                p.AddInputParam("mv_v3", signal.Multiplier);
                p.AddInputParam("fv_v3", signal.Factor);
                p.AddInputParam("tv_v3", signal.Tolerance);
            }
            if (Record.TryGetSignal(BinaryParameter.VN, out signal))
            {
                signal.Compress(false);
                p.AddInputParam("bd_vn", signal.CompressedData);
                p.AddInputParam("nv_vn", signal.Nominal);
                p.AddInputParam("mv_vn", signal.Multiplier);
                p.AddInputParam("fv_vn", signal.Factor);
                p.AddInputParam("tv_vn", signal.Tolerance);
            }
            if (Record.TryGetSignal(BinaryParameter.I1, out signal))
            {
                signal.Compress(false);
                p.AddInputParam("bd_i1", signal.CompressedData);
                p.AddInputParam("nv_i1", signal.Nominal);
                p.AddInputParam("mv_i1", signal.Multiplier);
                p.AddInputParam("fv_i1", signal.Factor);
                p.AddInputParam("tv_i1", signal.Tolerance);
            }
            if (Record.TryGetSignal(BinaryParameter.I2, out signal))
            {
                signal.Compress(false);
                p.AddInputParam("bd_i2", signal.CompressedData);
                p.AddInputParam("nv_i2", signal.Nominal);
                p.AddInputParam("mv_i2", signal.Multiplier);
                p.AddInputParam("fv_i2", signal.Factor);
                p.AddInputParam("tv_i2", signal.Tolerance);
            }
            if (Record.TryGetSignal(BinaryParameter.I3, out signal))
            {
                signal.Compress(false);
                p.AddInputParam("bd_i3", signal.CompressedData);
                p.AddInputParam("nv_i3", signal.Nominal);
                p.AddInputParam("mv_i3", signal.Multiplier);
                p.AddInputParam("fv_i3", signal.Factor);
                p.AddInputParam("tv_i3", signal.Tolerance);
            }
            if (Record.TryGetSignal(BinaryParameter.IN, out signal))
            {
                signal.Compress(false);
                p.AddInputParam("bd_in", signal.CompressedData);
                p.AddInputParam("nv_in", signal.Nominal);
                p.AddInputParam("mv_in", signal.Multiplier);
                p.AddInputParam("fv_in", signal.Factor);
                p.AddInputParam("tv_in", signal.Tolerance);
            }

            if (Record.TryGetSignal(BinaryParameter.I5, out signal))
            {
                signal.Compress(false);
                p.AddInputParam("bd_i5", signal.CompressedData);
                p.AddInputParam("nv_i5", signal.Nominal);
                p.AddInputParam("mv_i5", signal.Multiplier);
                p.AddInputParam("fv_i5", signal.Factor);
                p.AddInputParam("tv_i5", signal.Tolerance);
            }
            
            signal = null;
            // Frequency has its own signal type and sends only data, tolerance and nominal; it has
            // no multiplier or factor parameters.
            BinaryFrequencySignal freqSignal;
            if (Record.TryGetSignal(BinaryParameter.Frequency, out freqSignal))
            {
                freqSignal.Compress(false);
                p.AddInputParam("bd_freq", freqSignal.CompressedData);
                p.AddInputParam("tv_freq", freqSignal.Tolerance);
                p.AddInputParam("nv_freq", freqSignal.Nominal);
            }
            freqSignal = null;

            // Digital input, digital output and relay share one variable and send only compressed
            // data, with no nominal or scaling attributes.
            BinaryIODigitalSignal ioDigitalSignal;
            if (Record.TryGetSignal(BinaryParameter.IODigitalInput, out ioDigitalSignal))
            {
                ioDigitalSignal.Compress(false);
                p.AddInputParam("bd_IODigitalInput", ioDigitalSignal.CompressedData);
            }
            if (Record.TryGetSignal(BinaryParameter.IODigitalOutput, out ioDigitalSignal))
            {
                ioDigitalSignal.Compress(false);
                p.AddInputParam("bd_IODigitalOutput", ioDigitalSignal.CompressedData);
            }
            if (Record.TryGetSignal(BinaryParameter.IORelay, out ioDigitalSignal))
            {
                ioDigitalSignal.Compress(false);
                p.AddInputParam("bd_IORelay", ioDigitalSignal.CompressedData);
            }


            // Analog input and output, user values and Vdc share one BinarySimpleParameterSignal
            // variable; like the IO signals they send only compressed data, with Vdc going under
            // bd_VDC.
            BinarySimpleParameterSignal simpleSignal;
            if (Record.TryGetSignal(BinaryParameter.IOAnalogInput, out simpleSignal))
            {
                simpleSignal.Compress(false);
                p.AddInputParam("bd_IOAnalogInput", simpleSignal.CompressedData);
            }
            if (Record.TryGetSignal(BinaryParameter.IOAnalogOutput, out simpleSignal))
            {
                simpleSignal.Compress(false);
                p.AddInputParam("bd_IOAnalogOutput", simpleSignal.CompressedData);
            }
            if (Record.TryGetSignal(BinaryParameter.UserValues, out simpleSignal))
            {
                simpleSignal.Compress(false);
                p.AddInputParam("bd_UserValues", simpleSignal.CompressedData);
            }
			if (Record.TryGetSignal(BinaryParameter.Vdc, out simpleSignal))
			{
				simpleSignal.Compress(false);
				p.AddInputParam("bd_VDC", simpleSignal.CompressedData);
			}


            {
                // ExecuteNonQuery reports failure as CouldNotRunStoredProcedureException; when its
                // inner exception is a SqlException, the severity Class and State tell which
                // procedure error occurred. For example, Class 16 with State 2 becomes
                // InsertBinaryTimeOverlapException and Class 16 with State 1 becomes
                // InsertBinaryRecordExistsException. Any other combination, such as Class 16 with
                // State 3, becomes the generic InsertBinaryRecordException.
                try
                {
                    DataAgent.ExecuteNonQuery(sp, LogException);
                }
                catch (DataAgent.CouldNotRunStoredProcedureException e)
                {
                    if (e.InnerException is SqlException)
                    {
                        var se = e.InnerException as SqlException;
                        if (se.Class == 16 && se.State == 1)
                        {
                            throw new Binaries.InsertBinaryRecordExistsException(Record, e);
                        }
                        else if (se.Class == 16 && se.State == 2)
                        {
                            throw new Binaries.InsertBinaryTimeOverlapException(Record, e);
                        }
                        else
                        {
                            throw new Binaries.InsertBinaryRecordException(Record, e);
                        }
                    }
                    // Failures whose inner exception is not a SqlException, including a null inner
                    // exception, also end as the generic InsertBinaryRecordException.
                    throw new Binaries.InsertBinaryRecordException(Record, e);
                }
            }
            // Reached only after a successful insert, since every catch branch throws, so the
            // parent's binary statistics are invalidated only when a row was actually written.
            Parent.InvalidateBinaryStatistics();
        }
        #endregion

        #region GetBinaryData
        /// <summary>
        /// Builds the Sig_Binary_GET call: the time range as ticks and the time option as its
        /// integer value. It then adds a true flag for each requested channel, IO or simple
        /// parameter and optional attribute group. Anything not requested is left out rather than
        /// sent as false.
        /// </summary>
        protected override DbDataReader GetBinaryData(BinaryRequest Request, DataAgent DataAgent)
        {
            bool fetchTolerance = Request.FetchTolerance;
            bool fetchMultiplier = Request.FetchMultiplier;
            bool fetchFactor = Request.FetchFactor;
            bool fetchNominal = Request.FetchNominal;
            // IO and simple parameters are detected by membership in Request.Parameters, while the
            // attribute groups and the network and device info come from separate request flags.
            bool fetchDigitalInput = Request.Parameters.Contains(BinaryParameter.IODigitalInput);
            bool fetchDigitalOutput = Request.Parameters.Contains(BinaryParameter.IODigitalOutput);
            bool fetchRelay = Request.Parameters.Contains(BinaryParameter.IORelay);
            bool fetchAnalogInput = Request.Parameters.Contains(BinaryParameter.IOAnalogInput);
            bool fetchAnalogOutput = Request.Parameters.Contains(BinaryParameter.IOAnalogOutput);
            bool fetchUserValues = Request.Parameters.Contains(BinaryParameter.UserValues);
            bool fetchVDC = Request.Parameters.Contains(BinaryParameter.Vdc);
            bool fetchNetworkTopology = Request.FetchNetworkTopology;
            bool fetchNetworkNominal = Request.FetchNetworkNominal;
            bool fechDeviceInfo = Request.FetchDeviceInfo;

            var sp = new StoredProcedure("Sig_Binary_GET");
            SPParameters p = sp.Parameters;
            p.AddInputParam("StartTime", Request.StartTime.Ticks);
            p.AddInputParam("EndTime", Request.EndTime.Ticks);
            // Sent as an integer, so the procedure depends on the numeric order of the option
            // enum's members.
            p.AddInputParam("BinaryTimeOption", (int)Request.TimeOption);

            // Maps each current, voltage or frequency channel to a lower-case flag name. Every
            // other parameter hits default and continues, and the IO and simple parameters among
            // them are added after the loop. For example, Parameters {V1, Frequency, IORelay}
            // yields v1 and freq here and IORelay below.
            foreach (BinaryParameter param in Request.Parameters)
            {
                string s = string.Empty;
                switch (param)
                {
                    case BinaryParameter.V1:
                        s = "v1";
                        break;
                    case BinaryParameter.V2:
                        s = "v2";
                        break;
                    case BinaryParameter.V3:
                        s = "v3";
                        break;
                    case BinaryParameter.VN:
                        s = "vn";
                        break;
                    case BinaryParameter.I1:
                        s = "i1";
                        break;
                    case BinaryParameter.I2:
                        s = "i2";
                        break;
                    case BinaryParameter.I3:
                        s = "i3";
                        break;
                    case BinaryParameter.IN:
                        s = "in";
                        break;
                    case BinaryParameter.I5:
                        s = "i5";
                        break;
                    case BinaryParameter.Frequency:
                        s = "freq";
                        break;
                    default:
                        continue;
                }
                if (s != string.Empty)
                {
                    p.AddInputParam(s, true);
                }
            }
            if (fetchDigitalInput)
            {
                p.AddInputParam("IODigitalInput", true);
            }
            if (fetchDigitalOutput)
            {
                p.AddInputParam("IODigitalOutput", true);
            }
            if (fetchRelay)
            {
                p.AddInputParam("IORelay", true);
            }
            if (fetchAnalogInput)
            {
                p.AddInputParam("IOAnalogInput", true);
            }
            if (fetchAnalogOutput)
            {
                p.AddInputParam("IOAnalogOutput", true);
            }
            if (fetchUserValues)
            {
                p.AddInputParam("UserValues", true);
            }
			if (fetchVDC)
			{
				p.AddInputParam("VDC", true);
			}


            // One flag per attribute, not per channel: nominal, multiplier, factor and tolerance
            // are each asked for once for the whole request.
            if (fetchNominal)
            {
                p.AddInputParam("nominal", true);
            }
            if (fetchMultiplier)
            {
                p.AddInputParam("multiplier", true);
            }
            if (fetchFactor)
            {
                p.AddInputParam("factor", true);
            }
            if (fetchTolerance)
            {
                p.AddInputParam("tolerance", true);
            }
            if (fetchNetworkTopology)
            {
                p.AddInputParam("networkTopology", true);
            }
            if (fetchNetworkNominal)
            {
                p.AddInputParam("networkNominal", true);
            }
            if (fechDeviceInfo)
            {
                p.AddInputParam("deviceinfo", true);
            }

            {
                try
                {
                    // ExecuteReader is called without a log flag, unlike the insert; a failure is
                    // rewrapped as GetBinaryException with an empty message and the request
                    // attached.
                    return DataAgent.ExecuteReader(sp);
                }
                catch (DataAgent.CouldNotRunStoredProcedureException ex)
                {
                    throw new Binaries.GetBinaryException(Request, string.Empty, ex);
                }
            }
        }
        #endregion

        #region GetBinaryData IO
        /// <summary>
        /// Builds the Sig_Binary_IO_GET call for IO queries: the time range as ticks, then digital
        /// inputs selected as all, by channel ID list, by label list, or any mix of these. Optional
        /// frequency and tolerance flags follow.
        /// </summary>
        protected override DbDataReader GetBinaryData(BinaryIORequest Request, DataAgent DataAgent)
        {
            var sp = new StoredProcedure("Sig_Binary_IO_GET");
            SPParameters p = sp.Parameters;
            p.AddInputParam("StartTime", Request.StartTime.Ticks);
            p.AddInputParam("EndTime", Request.EndTime.Ticks);

            if (Request.FetchAllIODigitalInput)
                p.AddInputParam("AllIODigitalInput", true);

            // Each collection is turned into a single string parameter only when it has entries,
            // so an empty list sends nothing instead of an empty string.
            if (Request.IODigitalInput_ChanelIDs.Count > 0)
                p.AddInputParam("IODigitalInputChanelIDs", 512, IntCollectionToString(Request.IODigitalInput_ChanelIDs));

            if (Request.IODigitalInput_ChanelNames.Count > 0)
                p.AddInputParam("IODigitalInputLables", 1024, StringCollectionToString(Request.IODigitalInput_ChanelNames));


            // These reuse the freq and tolerance flag names of Sig_Binary_GET.
            if (Request.FetchFrequency)
                p.AddInputParam("freq", true);

            if (Request.FetchTolerance)
                p.AddInputParam("tolerance", true);

            {
                try
                {
                    return DataAgent.ExecuteReader(sp);
                }
                catch (DataAgent.CouldNotRunStoredProcedureException ex)
                {
                    // Failures surface as GetBinaryIOException carrying the request.
                    throw new Binaries.GetBinaryIOException(Request, ex);
                }
            }
        }
        #endregion



    }

}
