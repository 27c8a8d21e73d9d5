/*
 * Collects the parameters read by one Modbus request and keeps running totals for it. Each
 * AddParam appends a ParamRequest, re-sorts the list by start address and adds to the parameter,
 * register and value-byte counts. AddParamInSameAddressRange instead attaches a parameter to an
 * entry already at that address. InitFinalCollections then copies widths, types, factors and SCADA
 * types into parallel arrays in that sorted order, the shape that
 * ParseResponseMultipleParametersTypes takes.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.UnionDataByTimeUtil;
using System.Collections.Generic;
using System.Linq;
namespace FENROBEX.Modbus.Models
{
    public class RealTimeRequestInfo : ElementWithStartEndTime
    {
        public int NumOfParameters { get; set; }
        public int NumOfRegisters { get; set; }
        public bool IsWriteBeforeRead { get; set; }
        public string WriteValue { get; set; }
        public int WriteAddress { get; set; }
        /// <summary>
        /// Sum of the per-parameter answer widths; it does not change when
        /// AddParamInSameAddressRange attaches to an existing entry.
        /// </summary>
        public int SumNumOfValueBytesForAllParameters { get; set; }
        public List<ParamRequest> SortedParamters { get; set; }
        public int FunctionCode { get; set; }
        public byte[] RequestBytes { get; set; }
        public int ResponseBufferSize { get; set; }

        /// <summary>
        /// is init if needed from SortedParamters
        /// </summary>
        public int[] NumberOfBytesInOneParamAnswer { get; set; }
        /// <summary>
        /// is init if needed from SortedParamters
        /// </summary>
        public FENROBEXType[] TypeForParameter { get; set; }
        public FENROBEXType[] ParameterTypeInScada { get; set; }

        /// <summary>
        /// is init if needed from SortedParamters
        /// </summary>
        public float[] Factor { get; set; }
        public int NumberOfRegistersToReadInResponse { get; set; }

        public Dictionary<MeasurementParameterBase, ParamSyncType> ParamSyncTypeCollection { get; set; }

        public RealTimeRequestInfo()
        {
            SortedParamters = new List<ParamRequest>();
            SumNumOfValueBytesForAllParameters = 0;
            IsWriteBeforeRead = false;
            ParamSyncTypeCollection = new Dictionary<MeasurementParameterBase, ParamSyncType>();
        }

        public RealTimeRequestInfo(int start, int end, MeasurementParameterBase param, FENROBEXType type, int numOfRegisters, int functionCode, int numOfBytesInOneParamAnswer, float factor, bool isWriteBeforeRead, int writeAddress, string writeValue, FENROBEXType typeInScada) : base(start, end)
        {
            SortedParamters = new List<ParamRequest>();
            // AddParam already sets the counters for this one parameter; the lines after it set
            // the request-level fields.
            AddParam(start, param, numOfRegisters, type, numOfBytesInOneParamAnswer, factor, typeInScada);
            FunctionCode = functionCode;
            // Equals the value AddParam left, since the sum started at zero.
            SumNumOfValueBytesForAllParameters = numOfBytesInOneParamAnswer;
            IsWriteBeforeRead = isWriteBeforeRead;
            WriteValue = writeValue;
            WriteAddress = writeAddress;
            ParamSyncTypeCollection = new Dictionary<MeasurementParameterBase, ParamSyncType>();
        }

        public void AddParamInSameAddressRange(int start, MeasurementParameterBase param)
        {
            // Only the first entry with exactly that start address is used; if there is none,
            // nothing is added and no counter changes.
            var pr = SortedParamters.Find(p => p.StartAddress == start);
            if (pr != null)
                pr.AddParam(param);
        }

        public void AddParam(int start, MeasurementParameterBase param, int numOfRegisters, FENROBEXType type, int numOfBytesInOneParamAnswer, float factor, FENROBEXType typeInScada)
        {

            var pr = new ParamRequest(start, param, numOfRegisters, type, numOfBytesInOneParamAnswer, factor, typeInScada);
            SortedParamters.Add(pr);
            // OrderBy is a stable sort, so entries with equal start addresses keep the order they
            // were added in; the list is replaced rather than sorted in place.
            SortedParamters = SortedParamters.OrderBy(a => a.StartAddress).ToList();
            // Counters only grow, since no method here removes an entry.
            NumOfParameters++;
            NumOfRegisters += numOfRegisters;
            SumNumOfValueBytesForAllParameters += numOfBytesInOneParamAnswer;
        }

        public void AddParam(ParamRequest newParam)
        {
            SortedParamters.Add(newParam);
            SortedParamters = SortedParamters.OrderBy(a => a.StartAddress).ToList();
            NumOfParameters++;
            NumOfRegisters += newParam.NumOfRegistersToRead;
            SumNumOfValueBytesForAllParameters += newParam.NumberOfBytesInOneParamAnswer;
        }

        /// <summary>
        /// Call this after the last AddParam, because the arrays are snapshots and later additions
        /// are not reflected; index i matches SortedParamters[i].
        /// ParseResponseMultipleParametersTypes takes values at consecutive offsets in this index
        /// order, so address order is the order in which values are cut from the response.
        /// </summary>
        public void InitFinalCollections()
        {
            NumberOfBytesInOneParamAnswer = new int[SortedParamters.Count];
            TypeForParameter = new FENROBEXType[SortedParamters.Count];
            Factor = new float[SortedParamters.Count];
            ParameterTypeInScada = new FENROBEXType[SortedParamters.Count];
            for (int i = 0; i < SortedParamters.Count; i++)
            {
                NumberOfBytesInOneParamAnswer[i] = SortedParamters[i].NumberOfBytesInOneParamAnswer;
                TypeForParameter[i] = SortedParamters[i].ParamType;
                Factor[i] = SortedParamters[i].Factor;
                ParameterTypeInScada[i] = SortedParamters[i].TypeInScada;
            }
        }
    }
}
