using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common.Data.Enums;

namespace FENROBEX.Node.Common.Data.FromStorage
{
    /// <summary>
    /// Holds an array of compliance reecord information which is stored in a DAL
    /// These records will be the DAL native format and will have not been converted
    /// Into .NET compliant types, as such you will not be able to, in most cases
    /// access information directly from these records and will be required
    /// To use Utility Classes such as BitVectorHelper.
    /// </summary>
    public class ComplianceRecord : DataRecord, IDALComplianceRecord
    {
        #region - Constructor -
        /// <summary>
        /// Constructs the base record with all vectors set to null initially
        /// </summary>
        public ComplianceRecord()
        {
            _Standard = new List<CodeComplianceStandard>();
            _EndTime = new List<long>();
            _Version = new List<byte>();
            _ComplianceCodes = new List<uint[]>();
            _DurationInSeconds = new List<int>();
            _Running = new List<bool>();
        }
        #endregion

        #region - IDALComplianceRecord Implementation -
        /// <summary>
        /// Sets the timing vectors that will be returned
        /// </summary>
        /// <param name="EndTime">List of long time ticks that represents the ending time of the period, the starting time is
        /// calulcated from EndTime - Duration</param>
        /// <param name="DurationInSeconds">List of intergers with DurationInSeconds of the period, can not be null</param>
        /// <exception cref="ArgumentNullException">If the DurationInSeconds is Null</exception>
        /// <exception cref="ArgumentException">If the Count of DurationInSeconds is not the same as EndTime</exception>
        void IDALComplianceRecord.SetTimeVectors(List<long> EndTime, List<int> DurationInSeconds)
        {
            // Both lists are stored by reference, not copied, so later changes by the caller show
            // through EndTime and DurationInSeconds.
            if (EndTime == null)
            {
                throw new ArgumentNullException("EndTime");
            }
            if (DurationInSeconds == null)
            {
                throw new ArgumentNullException("DurationInSeconds");
            }
            if(EndTime.Count != DurationInSeconds.Count)
            {
                throw new ArgumentException("EndTime.Count != DurationInSeconds.Count");
            }

            _EndTime = EndTime;
            _DurationInSeconds = DurationInSeconds;
        }

        /// <summary>
        /// Sets the Compliance Vector that will be returned
        /// </summary>
        /// <param name="BytesArray">List of array of bytes which represents the ComplianceCodes, this will be converted into uint[]'s in the List.</param>
        /// <param name="Version">See the Version Property for information</param>
        /// <param name="Standard">See the Standard Property for information</param>
        /// <exception cref="ArgumentException">If an inner byte array length is not a multiple of 4</exception>
        /// <exception cref="ArgumentNullException">If the BytesArry is null</exception>
        void IDALComplianceRecord.SetComplianceVector(List<byte[]> BytesArray, List<byte> Version, List<FENROBEX.Server.Common.Data.Codes.CodeComplianceStandard> Standard)
        {
            if (BytesArray == null)
            {
                throw new ArgumentNullException("BytesArray");
            }

            if (Version == null)
            {
                throw new ArgumentNullException("Version");
            }

            _Version = Version;
            // Standard is stored without a null check, so Standard can return null afterwards.
            _Standard = Standard;

            // Allocate the out side vector of Compliance Codes, this will be the same as the Endtime Count
            _ComplianceCodes = new List<uint[]>(BytesArray.Count);
            // A null inner array throws NullReferenceException. The length is only checked after
            // the uint array is allocated, and the whole call throws on the first bad entry, which
            // leaves _ComplianceCodes partly filled.
            for (int i = 0; i < BytesArray.Count; i++)
            {
                // Calculate how many uint's we will need to represent this array of byte which may not be a "Correct" size
                uint[] _U = new uint[BytesArray[i].Length / 4];

                // Are we a correct uint boundry sized array?
                if ((BytesArray[i].Length % 4) != 0)
                {
                    throw new ArgumentException(string.Format("BytesArray[{0}].Length % 4 != 0", i), "BytesArray");
                }

                // Loop around converting the bytes to uint's
                int Index = 0;
                int UIntIndex = 0;
                while (Index < BytesArray[i].Length)
                {
                    // BitConverter uses the machine's byte order, which is little-endian on the
                    // .NET Framework platforms, so bytes 0..3 of each group form one code word.
                    _U[UIntIndex] = BitConverter.ToUInt32(BytesArray[i], Index);
                    Index += 4;
                    UIntIndex++;
                }

                // Append this to the List compliance Codes
                _ComplianceCodes.Add(_U);
            }
        }

        /// <summary>
        /// Sets teh Running Vector, the index will be in sync with the Other Information Vectors.
        /// </summary>
        /// <param name="Running">True if the window is runniong, faleseotherwise.</param>
        void IDALComplianceRecord.SetRunning(List<bool> Running)
        {
            if(Running == null)
            {
                throw new ArgumentNullException("Running");
            }
            _Running = Running;
        }

        #endregion

        #region - Public Accessors -
        /// <summary>
        /// Collection of End Times for the Records
        /// </summary>
        public List<long> EndTime
        {
            get
            {
                return _EndTime;
            }
        }

        /// <summary>
        /// Collection of Version Number for the Records
        /// </summary>
        public System.Collections.Generic.ICollection<byte> Version
        {
            get
            {
                return _Version.AsReadOnly();
            }
        }

        /// <summary>
        /// Gets a Read only collecion of if the window is running, indexed in Sync with the other inforamtion collections.
        /// </summary>
        public System.Collections.Generic.ICollection<bool> Running
        {
            get
            {
                return _Running.AsReadOnly();
            }
        }

        /// <summary>
        /// Collection of duration for the Records
        /// </summary>
        public List<int> DurationInSeconds
        {
            get
            {
                return _DurationInSeconds;
            }
        }

        /// <summary>
        /// Collection of Compliances Codes, this is a Collection of arrays of unsigned integers, see IDALComplianceRecord.ReceiveComplianceRecord
        /// for more information.
        /// </summary>
        public List<uint[]> ComplianceCodes
        {
            get
            {
                return _ComplianceCodes;
            }
        }

        /// <summary>
        /// Gets a vector of compliance standards that are described within the mulitple uint array.
        /// </summary>
        public List<CodeComplianceStandard> Standard
        {
            get
            {
                return _Standard;
            }
        }
        #endregion

        #region - Helper Functions -
        
        /// <summary>
        /// Bit 31 of each code word marks whether windowed information exists for that code. The
        /// code index picks a word out of each period's array, so the array must be longer than
        /// (int)Code.
        /// </summary>
        public bool[] WindowedInfoAvailability(CodeCompliancesType Code)
        {
            bool[] b = new bool[_ComplianceCodes.Count];
		    if(Code == CodeCompliancesType.Overall)
		    {
			    throw new System.NotSupportedException("Overall for this fucntion is not supported");
		    }
		    for(int i=0;i<b.Length;i++)
		    {
			    b[i]= _ComplianceCodes[i][(int)Code]>>31==1;
		    }
		    return b;
	    }
    	
	    public byte[] PeriodPercent(CodeCompliancesType Code)
	    {
		    byte[] b =new byte[_ComplianceCodes.Count];
		    if(Code == CodeCompliancesType.Overall)
		    {
			    throw new System.NotSupportedException("Overall for this fucntion is not supported");
		    }
		    for(int i=0;i<b.Length;i++)
		    {
			    // Bits 16..22 hold a 7-bit period percentage, for example 0x00640000 gives 100.
			    b[i]=(byte)((_ComplianceCodes[i][(int)Code] &0x7F0000)>>16);
		    }
		    return b;
	    }
    	
	    public List<float> PeriodPercentFloat(CodeCompliancesType Code)
	    {
		    List<float> l =new List<float>(_ComplianceCodes.Count);
		    if(Code == CodeCompliancesType.Overall)
		    {
			    throw new System.NotSupportedException("Overall for this fucntion is not supported");
		    }
		    for(int i=0;i<_ComplianceCodes.Count;i++)
		    {
			    l.Add((float)((_ComplianceCodes[i][(int)Code] &0x7F0000)>>16));
		    }
		    return l;
	    }
    	
	    public bool[] PeriodStatus(CodeCompliancesType Code)
	    {
		    bool[] b =new bool[_ComplianceCodes.Count];
		    if(Code == CodeCompliancesType.Overall)
		    {
			    return PeriodStatus();
		    }
		    for(int i=0;i<b.Length;i++)
		    {
			    // Bit 23 is the period compliant flag.
			    b[i]=(_ComplianceCodes[i][(int)Code] &0x800000)!=0;
		    }
		    return b;
	    }

	    /// <summary>
	    /// Overall result: a period is compliant unless some nonzero word from index 1 onward has
	    /// bit 23 clear. Word 0 is never checked, and zero words count as compliant, so an empty or
	    /// one-word array is reported as compliant.
	    /// </summary>
	    public bool[] PeriodStatus()
	    {
		    bool[] b =new bool[_ComplianceCodes.Count];
		    for(int i=0;i<b.Length;i++)
		    {
			    uint[] u =_ComplianceCodes[i];
			    bool Compliant=true;
			    for(int j =1; j < u.Length; j++)
			    {
				    if(u[j] != 0 && (u[j] &0x800000)==0)
				    {
					    Compliant = false;
					    break;
				    }
			    }
			    if(Compliant)
				    b[i] = true;
			    else
				    b[i] = false;
		    }
		    return b;
	    }
    	
	    public List<float> PeriodStatusFloat(CodeCompliancesType Code)
	    {
		    List<float> l =new List<float>(_ComplianceCodes.Count);
		    if(Code == CodeCompliancesType.Overall)
		    {
			    bool[] b = PeriodStatus();
			    for(int i=0;i<b.Length;i++)
			    {
				    if(b[i])
					    l.Add(1);
				    else
					    l.Add(0);
			    }
		    }
		    else
		    {
			    for(int i=0;i<_ComplianceCodes.Count;i++)
			    {
				    if((_ComplianceCodes[i][(int)Code] & 0x800000) > 0)//Comliant 
					    l.Add(1);
				    else
					    l.Add(0);
			    }
		    }
		    return l;
	    }
    	

	    public byte[] WindowPercent(CodeCompliancesType Code)
	    {
		    byte[] b = new byte[_ComplianceCodes.Count];
		    if(Code == CodeCompliancesType.Overall)
		    {
			    throw new System.NotSupportedException("Overall for this fucntion is not supported");
		    }
		    for(int i=0;i<b.Length;i++)
		    {
			    // Bits 0..6 hold the window percentage.
			    b[i]=(byte)(_ComplianceCodes[i][(int)Code]& 0x7F);
		    }
		 
		    return b;
	    }

	    public List<float> WindowPercentFloat(CodeCompliancesType Code)
	    {
		    List<float> l = new List<float>(_ComplianceCodes.Count);   
	    	
		    if(Code == CodeCompliancesType.Overall)
		    {
			    throw new System.NotSupportedException("Overall for this fucntion is not supported");
		    }
		    
		    for(int i=0;i<_ComplianceCodes.Count;i++)
		    {
			    uint u =_ComplianceCodes[i][(int)Code];
			    // NaN marks periods without windowed information (bit 31 clear), so they are not
			    // read as 0%.
			    if( (u & 0x80000000) == 0 )
				    l.Add(float.NaN);
			    else
				    l.Add((float)(u &0x7F));
		    }
		    return l;
	    }
    	
	    
	    public bool[] WindowStatus(CodeCompliancesType Code)
	    {
		    bool[] b =new bool[_ComplianceCodes.Count];
		    if(Code == CodeCompliancesType.Overall)
		    {
			    return WindowStatus();
		    }
		    for(int i=0;i<b.Length;i++)
		    {
			    // Bit 7 is the window compliant flag. Unlike WindowStatusFloat, this ignores bit
			    // 31.
			    b[i]=(_ComplianceCodes[i][(int)Code] &0x80)!=0;
		    }
		    return b;
	    }

	    public List<float> WindowStatusFloat(CodeCompliancesType Code)
	    {
		    List<float> l = new List<float>(_ComplianceCodes.Count);	//Number of Codes should align wiht number of TimeVectors which should align with number of Windows
		    if(Code == CodeCompliancesType.Overall)
		    {
			    bool[] b = WindowStatus();
			    for(int i=0;i<b.Length;i++)	
			    {
				    if(b[i])
					    l.Add(1);
				    else
					    l.Add(0);
			    }
		    }
		    else
		    {
			    for(int i=0;i<_ComplianceCodes.Count;i++)
			    {
				    uint u =_ComplianceCodes[i][(int)Code];
    				
				    if( (u & 0x80000000) == 0 )	//Testing first bit, if run
				    {
					    l.Add(float.NaN);
				    }
				    else if((u & 0x80) > 0)	//Testing second bit, if Compliant
					    l.Add(1);
				    else
					    l.Add(0);
			    }
		    }
		    return l;
	    }

	    /// <summary>
	    /// Same rule as PeriodStatus(), tested on bit 7, with word 0 skipped.
	    /// </summary>
	    public bool[] WindowStatus()
	    {
		    bool[] b =new bool[_ComplianceCodes.Count];
		    for(int i=0;i<b.Length;i++)
		    {
			    uint[] u =_ComplianceCodes[i];
			    bool Compliant=true;
			    for(int j =1; j < u.Length; j++)
			    {
				    if(u[j] != 0 && (u[j] &0x80)==0)
				    {
					    Compliant = false;
					    break;
				    }
			    }
			    if(Compliant)
				    b[i] = true;
			    else
				    b[i] = false;
		    }
		    return b;
	    }
    	

	    public List<FENROBEX.Server.Common.Data.Enums.ComplianceWindowTimeCode> WindowTime(FENROBEX.Server.Common.Data.Codes.CodeCompliancesType Code)
	    {
		    List<FENROBEX.Server.Common.Data.Enums.ComplianceWindowTimeCode> l = new List<FENROBEX.Server.Common.Data.Enums.ComplianceWindowTimeCode>(this._ComplianceCodes.Count);
		    if(Code == CodeCompliancesType.Overall)
		    {
			    throw new System.NotSupportedException("Overall for this fucntion is not supported");
		    }
		    for(int i=0;i<this._ComplianceCodes.Count;i++)
		    {
			    // Bits 8..15 hold the window time code, cast straight to the enum with no range
			    // check.
			    l.Add((ComplianceWindowTimeCode)((_ComplianceCodes[i][(int)Code] & 0xFF00)>>8));
		    }
		    return l;
	    }

        #endregion

        #region - Private Fields -
        private List<long> _EndTime;
        private List<byte> _Version;
        private List<bool> _Running;
        private List<CodeComplianceStandard> _Standard;
        private List<int> _DurationInSeconds;
        private List<uint[]> _ComplianceCodes;
        #endregion
    }
}
