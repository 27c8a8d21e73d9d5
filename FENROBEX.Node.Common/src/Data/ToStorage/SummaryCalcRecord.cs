using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.Common.Data.ToStorage
{
    /// <summary>
    /// A request for the engine to compute a summary, either of all parameters or of a chosen set
    /// of codes.
    /// </summary>
    public class SummaryCalcRecord : SummaryRecordBase
    {
        #region - Constructors -
        /// <summary>
        /// Constructs a Summary Calculation record that this being sent for FENROBEX engine for calculation,
        /// This constructor when called will default the calulation for all configured parameters
        /// </summary>
        /// <param name="StartTime">The Start Time of the Summary in ticks</param>
        /// <param name="EndTime">The End Time of the Summary in ticks</param>
        /// <param name="SummaryResolution">The resoultion of the Summary</param>
        /// <param name="DoCalculateHarmonics">Whether the FENROBEX Enginer should calculate harmonics and inverharmonics for this summary</param>
        public SummaryCalcRecord(long StartTime, long EndTime, SummaryResolution SummaryResolution, bool DoCalculateHarmonics)
            : base(StartTime, EndTime, SummaryResolution)
        {
            _SimpleCodes = new HashSet<ParameterCode>();
            // The set of codes starts empty, and the flag is what signals "all". Codes added later
            // do not clear the flag.
            _DoCalculateAllParameters = true;
            _DoCalculateHarmonics = DoCalculateHarmonics;
        }

        /// <summary>
        /// Constructs a Summary Calculation Record for the engine to Calculate
        /// </summary>
        /// <param name="StartTime">The Start Time of the Summary in ticks</param>
        /// <param name="EndTime">The End Time of the Summary in ticks</param>
        /// <param name="SummaryResolution">The resolution of the Summary</param>
        /// <param name="Codes">The ICollection of Codes that will should be summarized, The FENROBEX Node will select
        /// only calculated parameters required</param>
        /// <param name="DoCalculateHarmonics">Whther the engine should calculate harmonics or interharmonics for this summary.</param>
        public SummaryCalcRecord(long StartTime, long EndTime, SummaryResolution SummaryResolution, ICollection<ParameterCode> Codes, bool DoCalculateHarmonics)
            : base(StartTime, EndTime, SummaryResolution)
        {
            _SimpleCodes = new HashSet<ParameterCode>();
            // A null Codes is accepted and leaves the set empty, but DoCalculateAllParameters is
            // still false.
            this.AddCodes(Codes);
            _DoCalculateAllParameters = false;
            _DoCalculateHarmonics = DoCalculateHarmonics;
        }
        #endregion - Constructors -
        #region - Public Methods -
        /// <summary>
        /// Adds a Simple Code onto this Summary Calculation Record for the Node to calculate a
        /// </summary>
        /// <param name="Code">The ParameterCode to Add</param>
        /// <exception cref="ArgumentNullException">If Code == null</exception>
        public void AddSimpleCode(ParameterCode Code)
        {
            if (Code == null)
            {
                throw new ArgumentNullException("Code");
            }

            // The HashSet already ignores duplicates; it depends on ParameterCode equality and
            // hashing.
            if (this._SimpleCodes.Contains(Code) == false)
            {
                _SimpleCodes.Add(Code);
            }
        }
        /// <summary>
        /// Adds a series of simple codes onto this summary record.
        /// </summary>
        /// <param name="Codes"></param>
        public void AddCodes(ICollection<ParameterCode> Codes)
        {
            if (Codes != null)
            {
                foreach (ParameterCode p in Codes)
                {
                    AddSimpleCode(p);
                }
            }
        }
        /// <summary>
        /// Gets all the Codes that were added to this Summary Calculation Record via the IList interface
        /// </summary>
        /// <returns>A typed ICollection of ParameterCode's</returns>
        public ICollection<ParameterCode> GetSimpleCodes()
        {
            // Returns the live set, so changes made by callers change this record.
            return _SimpleCodes;
        }

        /// <summary>
        /// Gets a typed collection of the ParameterCode's that are added to this calculation record, for example calling
        /// GetSimpleCodes&lt; ParameterCode.Complex&gt; will return only the ParameterCode's added to this collection which are typed 
        /// as ParameterCode.Complex.
        /// </summary>
        /// <typeparam name="T">One Of the ParameterCode Types</typeparam>
        /// <returns>A generically typed collection of ParameterCodes for example if T == ParameterCode.Complex then the return value
        /// will be a collection of all the ParameterCode.Complex which were added to this calculation record.</returns>
        public ICollection<ParameterCode> GetSimpleCodes<T>()
        {
            HashSet<ParameterCode> rtn = new HashSet<ParameterCode>();
            
            foreach (ParameterCode p in _SimpleCodes)
            {
                // Filters by runtime type, so T should be a ParameterCode subtype; any other T
                // gives an empty set.
                if (p is T)
                {
                    rtn.Add(p);
                }
            }
            return rtn;
        }
        #endregion - Public Methods -
        #region - Public Properties -
        /// <summary>
        /// Whether the Initalisation set of Codes has been set to all codes true or not, This is a hard coded attribute
        /// which is set by the constructor type.
        /// </summary>
        public bool DoCalculateAllParameters
        {
            get
            {
                return _DoCalculateAllParameters;
            }
        }

        /// <summary>
        /// Whether the FENROBEX Calculation engine should do harmonics / or not.
        /// </summary>
        public bool DoCalculateHarmonics
        {
            get
            {
                return _DoCalculateHarmonics;
            }
        }
        #endregion - Public Properties -
        #region - Private Fields -
        private HashSet<ParameterCode> _SimpleCodes;
        private bool _DoCalculateAllParameters;
        private bool _DoCalculateHarmonics;
        #endregion - Private Fields -
    }
}
