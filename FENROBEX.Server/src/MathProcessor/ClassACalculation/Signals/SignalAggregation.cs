using MathNet.Numerics.LinearAlgebra;
using FENROBEX.Server.MathProcessor.ClassACalculation.Aggregation;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces;
using FENROBEX.Server.MathProcessor.Data;
using FENROBEX.Server.MathProcessor.Enums;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Server.MathProcessor.ClassACalculation.Signals
{
	public partial class SignalAggregation
	{
		#region Const
		/// <summary>
		/// Upper bound on the number of harmonic groups. It matches MAX_HARMONIC below, and the two
		/// are declared separately, so changing one does not change the other.
		/// </summary>
		protected const int MAX_NUMBER_OF_GROUPS_HARMONICS = 50;
		/// <summary>
		/// Upper bound on the number of interharmonic entries, declared apart from the harmonic
		/// limits.
		/// </summary>
		protected const int MAX_NUMBER_OF_INTER_HARMONICS = 512;
		/// <summary>
		/// A fixed threshold applied to the nominal value. It is a compile-time constant, so
		/// changing it affects every instance and every derived class.
		/// </summary>
		protected const double NOMINAL_ZERO_THRESHOLD = 0.05;
		protected const int MAX_HARMONIC = 50;
		#endregion
		#region Private variables
		/// <summary>
		/// Readonly, so it can only be set by an initializer or a constructor of this class and
		/// stays fixed for the life of the instance.
		/// </summary>
		private readonly double MIN_PERCENT_VALUE;
		//Signals data for aggregation loop
		private ICycleSignal _currentData;
		/// <summary>
		/// This decides which set of 3 s aggregators is in use for the current signal: the
		/// 10MinStart set or the regular one.
		/// </summary>
		private bool _currentSignalStartAtSync10Min;       //signal start at sync 10 min - true sr false according to the range configuration before
		//Signals ranges from file, nominal, start, stop time
		private double _nominalValue;
		private long _startTime;
		private long _endTime;
		/// <summary>
		/// Set when pending aggregation data is to be flushed. It is kept with the signal's start
		/// and end times.
		/// </summary>
		private bool _doFlush;
		private SignalIdentifier _signalID;
		//Parameter for ranges aggregations
		private int lastTimeIntervalIndexBeforeClose;
		/// <summary>
		/// The expected and the real interval lists come in pairs for each of the four intervals (3
		/// s, 10 s, 1 min, 10 min). The start and end lists of one interval are meant to stay
		/// index-aligned, so add and remove their entries together.
		/// </summary>
		private List<long> _threeSecondsStartTimeInterval;         //expected time interval start frame for 3 sec aggregation
		private List<long> _threeSecondsEndTimeInterval;           //expected time interval end frame for 3 sec aggregations
		/// <summary>
		/// The start list for the real 3 s intervals, paired with _threeSecondsEndTimeList. Use the
		/// name as it stands when adding references.
		/// </summary>
		private List<long> _treeSecondsStartTimeList;              //real 3 sec aggregation start time interval
		private List<long> _threeSecondsEndTimeList;               //real 3 sec aggregation end time interval
		private double _threeSecondsDurationInSeconds;
		private List<long> _oneMinStartTimeInterval;              //expected time interval start frame for 1 min aggregations
		private List<long> _oneMinEndTimeInterval;                //expected time interval end frame for 1 min aggregations
		private List<long> _oneMinStartTimeList;                  //real 1 min aggregation start time interval
		private List<long> _oneMinEndTimeList;                    //real 1 min aggregation end time interval
		private double _oneMinDurationInSec;
		private List<long> _tenMinStartTimeInterval;             //expected time interval start frame for 10 min aggregation
		private List<long> _tenMinEndTimeInterval;               //expected time interval end frame for 10 min aggregation
		private List<long> _tenMinStartTimeList;                //real 10 min aggregation start time interval
		private List<long> _tenMinEndTimeList;                  //real 10 min aggregation end time interval
		private double _tenMinDurationInSec;
		private List<long> _tenSecondsStartTimeInterval;      //expected time interval start frame for 10 sec aggregation
		private List<long> _tenSecondsEndTimeInterval;        //expected time interval end frame for 10 sec aggregation
		private List<long> _tenSecondsStartTimeList;            //real 10 sec aggregation start time interval
		private List<long> _tenSecondsEndTimeList;                  //real 10 sec aggregation end time interval
		private double _tenSecondsDurationInSeconds;
		//status and aggregation object for 3 Seconds aggregation
		private CalculatedStatus _threeSecondsStatus;
		private int _numberOfGroupsInAggregation;
		private long _threeSecondsSyncTimeStart;                 //sync time for 3 sec
		private long _threeSecondsSyncTimeEnd;
		private bool _isThreeSecondsFull;
		/// <summary>
		/// This counter and the start time below belong to the 3 s stream that runs before the 10
		/// min boundary. They are kept apart from _threeSecondsCounter and
		/// _threeSecondsSyncTimeStart so the two streams can count on their own.
		/// </summary>
		private int _threeSecondsCounterSyncToTenMin;         //counter for 3 Seconds
		private long _threeSecondsSyncTimeStartSyncToTenMin;
		private bool _isSyncThreeSecondsToTenMinNeeded;
		//status and aggregation object for 1 Minute aggregation
		private CalculatedStatus _oneMinStatus;
		private int _oneMinCounter;
		private long _oneMinSyncTimeStart;
		private long _oneMinSyncTimeEnd;
		private bool _isOneMinFull;
		//status and aggregation object for 10 min aggregation
		private CalculatedStatus _tenMinStatus;
		private int _tenMinCounter;
		private long _tenMinSyncTimeStart;
		private long _tenMinSyncTimeEnd;
		private bool _isTenMinFull;
		/// <summary>
		/// A single flag covering suppress mode; nothing in these fields ties it to one interval.
		/// </summary>
		private bool _isSuppressMode;
		//status and aggregation object for 10 Seconds
		private CalculatedStatus _tenSecStatus;
		private bool _isTenSecFull;
		private int _tenSecCounterSyncToTenMin;          //counter for 10 Seconds
		private long _tenSecSyncTimeStartSyncToTenMin;  //sync time for 10 sec before 10 min
		private long _tenSecSyncTimeEndSyncToTenMin;
		//aggregation objects for aggregation  and other method
		protected AggregationData _RMS3SecAggregation;                    //for 3 sec RMS
		/// <summary>
		/// Each 3 s aggregator has a twin with the 10MinStart suffix, so 3 s values that come
		/// before the first 10 min boundary can be kept apart from the main 3 s stream. A new 3 s
		/// metric needs both fields, or it will have nothing to hold values from before that
		/// boundary.
		/// </summary>
		protected AggregationData _RMS3SecAggregation10MinStart;          //for 3 sec RMS before start of 10 min
		//RMS Non Fundamental
		protected AggregationData _RMSNonFundamental3SecAggregation;               //for 3 sec RMS Non Fundamental
		protected AggregationData _RMSNonFundamental3SecAggregation10MinStart;     //for 3 sec RMS Non Fundamental before start of 10 min
		//RMS Fundamental
		protected AggregationData _RMSFundamental3SecAggregation;                  //for 3 sec RMS Fundamental
		protected AggregationData _RMSFundamental3SecAggregation10MinStart;        //for 3 sec RMS Fundamental before start of 10 min
		//THD, THD_Odd, THD_Even, THD_I
		protected AggregationData _THD3SecAggregation;                             //for 3 sec THD
		protected AggregationData _THDOdd3SecAggregation;                          //for 3 sec THD_Odd
		protected AggregationData _THDEven3SecAggregation;                         //for 3 sec THD_Even
		protected AggregationData _THDI3SecAggregation;                            //for 3 sec THD_I
		protected AggregationData _THD3SecAggregation10MinStart;
		protected AggregationData _THDOdd3SecAggregation10MinStart;
		protected AggregationData _THDEven3SecAggregation10MinStart;
		protected AggregationData _THDI3SecAggregation10MinStart;
		//K Factor
		protected AggregationData _kFactor3SecAggregation;                         //for 3 sec K Factor
		protected AggregationData _kFactor3SecAggregation10MinStart;               //for 3 sec K Factor before start of 10 min
		//Crest Factor
		protected AggregationData _crestFactor3SecAggregation;                     //for 3 sec Crest Factor
		protected AggregationData _crestFactor3SecAggregation10MinStart;           //for 3 sec Crest Factor before start of 10 min
		//Under Deviation
		protected AggregationData _underDeviation3SecAggregation;                  //for 3 sec Under Deviation
		protected AggregationData _underDeviation3SecAggregation10MinStart;        //for 3 sec Under Deviation before start of 10 min
		//Over Deviation
		protected AggregationData _overDeviation3SecAggregation;                  //for 3 sec Over Deviation
		protected AggregationData _overDeviation3SecAggregation10MinStart;        //for 3 sec Over Deviation before start of 10 min
		//2.1.1 // one minute aggregation
		protected AggregationData _RMS1MinAggregation;                             //for 1 min RMS aggregation
		protected AggregationData _RMSNonFundamental1MinAggregation;               //for 1 min RMS Non Fundamental aggregation
		protected AggregationData _THD1MinAggregation;                             //for 1 min THD in percentage
		protected AggregationData _kFactor1MinAggregation;                         //for 1 min K Factor aggregation
		protected AggregationData _crestFactor1MinAggregation;                     //for 1 min Crest Factor aggregation
		protected AggregationData _underDeviation1MinAggregation;                  //for 1 min Under Deviation aggregation
		protected AggregationData _overDeviation1MinAggregation;                  //for 1 min over Deviation aggregation
																				  //2.1.2 // ten minutes aggregation
		protected AggregationData _RMS10MinAggregation;                            //for 10 min RMS
		protected AggregationData _RMSNonFundamental10MinAggregation;              //for 10 min RMS Non Fundamental
		protected AggregationData _RMSFundamental10MinAggregation;                 //for 10 min RMS Fundamental
		protected AggregationData _THD10MinAggregation;                            //for 10 min THD
		protected AggregationData _THDOdd10MinAggregation;                         //for 10 min THD_Odd
		protected AggregationData _THDEven10MinAggregation;                        //for 10 min THD_Even
		protected AggregationData _THDI10MinAggregation;                           //for 10 min THD_I
		protected AggregationData _kFactor10MinAggregation;                        //for 10 min K Factor
		protected AggregationData _crestFactor10MinAggregation;                    //for 10 min Crest Factor
		protected AggregationData _underDeviation10MinAggregation;                 //for 10 min Under Deviation
		protected AggregationData _overDeviation10MinAggregation;                 //for 10 min over Deviation

		/// <summary>
		/// The 10 min sequence and unbalance aggregators have no 10MinStart twin; only their 3 s
		/// inputs do.
		/// </summary>
		private AggregationData _positiveSequence10MinAggregation;
		//10 Minutes
		protected Dictionary<int, AggregationData> _harmonicGroupRMS10MinAggregation;
		/// <summary>
		/// Interharmonics at 3 s use RMSAggregationHarmonics, not a dictionary, while the 10 min
		/// counterpart _interHarmonic10MinAggregation is a dictionary. Code that moves data between
		/// the two has to account for the different types.
		/// </summary>
		protected RMSAggregationHarmonics _interHarmonic3SecAggregation;
		//10 Minutes
		protected Dictionary<int, AggregationData> _interHarmonicGroup10MinAggregation;
		#endregion
		#region Calculated Data
		//Data for calculation aggregation
		//3 Seconds
		protected CalculatedDataAggregation _calculatedDataRMS3SecAggregation;
		/// <summary>
		/// Each CalculatedDataAggregation below is paired with an is...Needed flag. Keep the pair
		/// together when adding a metric, so the flag and its data object stay in step.
		/// </summary>
		protected bool _isRMS3SecAggregationNeeded;

		protected CalculatedDataAggregation _calculatedDataRMSNonFundamental3SecAggregation;
		protected bool _isRMSNonFundamental3SecAggregationNeeded;

		protected CalculatedDataAggregation _calculatedDataRMSFundamental3SecAggregation;
		protected bool _isRMSFundamental3SecAggregationNeeded;

		protected CalculatedDataAggregation _calculatedDataTHD3SecAggregation;
		protected bool _isTHD3SecAggregationNeeded;

		protected CalculatedDataAggregation _calculatedDataTHDOdd3SecAggregation;
		protected bool _isTHDOdd3SecAggregationNeeded;

		protected CalculatedDataAggregation _calculatedDataTHDEven3SecAggregation;
		protected bool _isTHDEven3SecAggregationNeeded;

		protected CalculatedDataAggregation _calculatedDataTHDI3SecAggregation;
		protected bool _isTHDI3SecAggregationNeeded;

		protected CalculatedDataAggregation _calculatedDataKFactor3SecAggregation;
		protected bool _isKFactor3SecAggregationNeeded;

		protected CalculatedDataAggregation _calculatedDataCrestFactor3SecAggregation;
		protected bool _isCrestFactor3SecAggregationNeeded;

		protected CalculatedDataAggregation _calculatedDataUnderDeviation3SecAggregation;
		protected bool _isUnderDeviation3SecAggregationNeeded;

		protected CalculatedDataAggregation _calculatedDataOverDeviation3SecAggregation;
		protected bool _isOverDeviation3SecAggregationNeeded;
		//One minute aggregations
		protected CalculatedDataAggregation _calculatedDataDataRMS1MinAggregation;
		protected bool _isRMS1MinAggregationNeeded;

		protected CalculatedDataAggregation _calculatedDataRMSNonFundamental1MinAggregation;
		protected bool _isRMSNonFundamental1MinAggregationNeeded;

		protected CalculatedDataAggregation _calculatedDataDataTHD1MinAggregation;
		protected bool _isTHD1MinAggregationNeeded;

		protected CalculatedDataAggregation _calculatedDataDataKFactor1MinAggregation;
		protected bool _isKFactor1MinAggregationNeeded;

		protected CalculatedDataAggregation _calculatedDataDataCrestFactor1MinAggregation;
		protected bool _isCrestFactor1MinAggregationNeeded;

		protected CalculatedDataAggregation _calculatedDataDataUnderDeviation1MinAggregation;
		protected bool _isUnderDeviation1MinAggregationNeeded;

		protected CalculatedDataAggregation _calculatedDataDataOverDeviation1MinAggregation;
		protected bool _isOverDeviation1MinAggregationNeeded;
		//10 minutes aggregation
		protected CalculatedDataAggregation _calculatedDataRMS10MinAggregation;
		protected bool _isRMS10MinAggregationNeeded;

		protected CalculatedDataAggregation _calculatedDataRMSNonFundamental10MinAggregation;
		protected bool _isRMSNonFundamental10MinAggregationNeeded;

		protected CalculatedDataAggregation _calculatedDataRMSFundamental10MinAggregation;
		protected bool _isRMSFundamental10MinAggregationNeeded;

		protected CalculatedDataAggregation _calculatedDataTHD10MinAggregation;
		protected bool _isTHD10MinAggregationNeeded;

		protected CalculatedDataAggregation _calculatedDataTHDOdd10MinAggregation;
		protected bool _isTHDOdd10MinAggregationNeeded;

		protected CalculatedDataAggregation _calculatedDataTHDEven10MinAggregation;
		protected bool _isTHDEven10MinAggregationNeeded;

		protected CalculatedDataAggregation _calculatedDataTHDI10MinAggregation;
		protected bool _isTHDI10MinAggregationNeeded;

		protected CalculatedDataAggregation _calculatedDataKFactor10MinAggregation;
		protected bool _isKFactor10MinAggregationNeeded;

		protected CalculatedDataAggregation _calculatedDataCrestFactor10MinAggregation;
		protected bool _isCrestFactor10MinAggregationNeeded;

		protected CalculatedDataAggregation _calculatedDataUnderDeviation10MinAggregation;
		protected bool _isUnderDeviation10MinAggregationNeeded;

		protected CalculatedDataAggregation _calculatedDataOverDeviation10MinAggregation;
		protected bool _isOverDeviation10MinAggregationNeeded;


		//sequences
		private CalculatedDataAggregation _calculatedDataPositiveSequence3SecAggregation;
		private bool _isPositiveSequence3SecAggregationNeeded;

		private CalculatedDataAggregation _calculatedDataPositiveSequence10MinAggregation;
		private bool _isPositiveSequence10MinAggregationNeeded;

		private CalculatedDataAggregation _calculatedDataNegativeSequence3SecAggregation;
		private bool _isNegativeSequence3SecAggregationNeeded;

		private CalculatedDataAggregation _calculatedDataNegativeSequence10MinAggregation;
		private bool _isNegativeSequence10MinAggregationNeeded;

		private CalculatedDataAggregation _calculatedDataZeroSequence3SecAggregation;
		private bool _isZeroSequence3SecAggregationNeeded;

		private CalculatedDataAggregation _calculatedDataZeroSequence10MinAggregation;
		private bool _isZeroSequence10MinAggregationNeeded;

		private CalculatedDataAggregation _calculatedDataUnbalance3SecAggregation;
		private bool _isUnbalance3SecAggregationNeeded;

		private CalculatedDataAggregation _calculatedDataUnbalance10MinAggregation;
		private bool _isUnbalance10MinAggregationNeeded;

		private CalculatedDataAggregation _calculatedDataZeroUnbalance3SecAggregation;
		private bool _IsZeroUnbalance3SecAggregationNeeded;

		private CalculatedDataAggregation _calculatedDataZeroUnbalance10MinAggregation;
		private bool _IsZeroUnbalance10MinAggregationNeeded;

		//Data for calculation aggregation for harmonics and inter harmonics
		//3 seconds
		protected Dictionary<int, CalculatedDataAggregationHarmonic> _calculatedDataGroupHRMS3SecAggregation;
		protected bool _isHarmonicGroupRMS3SecAggregationNeeded;
		protected bool _isSummUpHarmonicGroupRMS3SecAggregation;

		protected Dictionary<int, CalculatedDataAggregationHarmonic> _calculatedDataSubGroupHRMS3SecAggregation;
		protected bool _isSubGroupHRMS3SecAggregationNeeded;
		protected bool _isSummUpSubGroupHRMS3SecAggregation;

		protected Dictionary<int, CalculatedDataAggregationHarmonic> _calculatedDataHarmonicGroupRMSPercentage3SecAggregation;
		protected bool _isHarmonicGroupRMSPercentage3SecAggregationNeeded;
		protected bool _isSummUpHarmonicGroupRMSPercentage3SecAggregation;

		protected Dictionary<int, CalculatedDataAggregationHarmonic> _calculatedDataHarmonicSubGroupRMSPercentage3SecAggregation;
		protected bool _isHarmonicSubGroupRMSPercentage3SecAggregationNeeded;
		protected bool _isSummUpHarmonicSubGroupRMSPercentage3SecAggregation;

		/// <summary>
		/// These hold the data for all harmonics at once, next to the per-key dictionaries above,
		/// for the same quantities at 3 s.
		/// </summary>
		protected CalculatedDataAggregationAllHarmonic _calculatedDataGroupAllHRMS3SecAggregation;
		protected CalculatedDataAggregationAllHarmonic _calculatedDataSubGroupAllHRMS3SecAggregation;
		protected CalculatedDataAggregationAllHarmonic _calculatedDataHarmonicGroupAllRMSPercentage3SecAggregation;
		protected CalculatedDataAggregationAllHarmonic _calculatedDataHarmonicSubGroupAllRMSPercentage3SecAggregation;

		//10 Minutes
		protected Dictionary<int, CalculatedDataAggregationHarmonic> _calculatedDataGroupHRMS10MinAggregation;
		protected bool _isHarmonicGroupRMS10MinAggregationNeeded;
		protected bool _isSummUpHarmonicGroupRMS10MinAggregation;

		protected Dictionary<int, CalculatedDataAggregationHarmonic> _calculatedDataSubGroupHRMS10MinAggregation;
		protected bool _isSubGroupHRMS10MinAggregationNeeded;
		protected bool _isSummUpSubGroupHRMS10MinAggregation;

		protected Dictionary<int, CalculatedDataAggregationHarmonic> _calculatedDataHarmonicGroupRMSPercentage10MinAggregation;
		protected bool _isHarmonicGroupRMSPercentage10MinAggregationNeeded;
		protected bool _isSummUpHarmonicGroupRMSPercentage10MinAggregation;

		protected Dictionary<int, CalculatedDataAggregationHarmonic> _calculatedDataSubGroupHRMSPercentage10MinAggregation;
		protected bool _isHarmonicSubGroupRMSPercentage10MinAggregationNeeded;
		protected bool _isSummUpHarmonicSubGroupRMSPercentage10MinAggregation;

		/// <summary>
		/// These are the all-harmonics counterparts of the 10 min dictionaries above.
		/// </summary>
		protected CalculatedDataAggregationAllHarmonic _calculatedDataGroupAllHRMS10MinAggregation;
		protected CalculatedDataAggregationAllHarmonic _calculatedDataSubGroupAllHRMS10MinAggregation;
		protected CalculatedDataAggregationAllHarmonic _calculatedDataHarmonicGroupAllRMSPercentage10MinAggregation;
		protected CalculatedDataAggregationAllHarmonic _calculatedDataHarmonicSubGroupAllRMSPercentage10MinAggregation;

		//Inter harmonics
		//3 Seconds
		protected Dictionary<int, CalculatedDataAggregationHarmonic> _calculatedDataInterHarmonic3SecAggregation;
		protected bool _isInterHarmonic3SecAggregationNeeded;
		protected bool _isSummUpInterHarmonic3SecAggregation;

		protected Dictionary<int, CalculatedDataAggregationHarmonic> _calculatedDataInterHarmonicGroupRMS3SecAggregation;
		protected bool _isInterHarmonicGroupRMS3SecAggregationNeeded;
		protected bool _isSummUpInterHarmonicGroupRMS3SecAggregation;

		protected Dictionary<int, CalculatedDataAggregationHarmonic> _calculatedDataInterHarmonicSubGroupRMS3SecAggregation;
		protected bool _isInterHarmonicSubGroupRMS3SecAggregationNeeded;
		protected bool _isSummUpInterHarmonicSubGroupRMS3SecAggregation;

		protected CalculatedDataAggregationAllHarmonic _calculatedDataInterHarmonicAll3SecAggregation;
		protected CalculatedDataAggregationAllHarmonic _calculatedDataInterHarmonicGroupAllRMS3SecAggregation;
		protected CalculatedDataAggregationAllHarmonic _calculatedDataInterHarmonicSubGroupAllRMS3SecAggregation;
		//10 Minutes
		protected Dictionary<int, CalculatedDataAggregationHarmonic> _calculatedDataInterHarmonic10MinAggregation;
		protected bool _isInterHarmonic10MinAggregationNeeded;
		protected bool _isSummUpInterHarmonic10MinAggregation;

		protected Dictionary<int, CalculatedDataAggregationHarmonic> _calculatedDataInterHarmonicGroupRMS10MinAggregation;
		protected bool _isInterHarmonicGroupRMS10MinAggregationNeeded;
		protected bool _isSummUpInterHarmonicGroupRMS10MinAggregation;

		protected Dictionary<int, CalculatedDataAggregationHarmonic> _calculatedDataInterHarmonicSubGroupRMS10MinAggregation;
		protected bool _isInterHarmonicSubGroupRMS10MinAggregationNeeded;
		protected bool _isSummUpInterHarmonicSubGroupRMS10MinAggregation;

		protected CalculatedDataAggregationAllHarmonic _calculatedDataInterHarmonicAll10MinAggregation;
		protected CalculatedDataAggregationAllHarmonic _calculatedDataInterHarmonicGroupAllRMS10MinAggregation;
		protected CalculatedDataAggregationAllHarmonic _calculatedDataInterHarmonicSubGroupAllRMS10MinAggregation;

		//Data for calculation aggregation for 10 Seconds Frequency Average
		protected CalculatedDataAggregation _calculatedDataFrequency10SecAvg;
		/// <summary>
		/// Two flags govern the frequency average: one says whether it is needed, the other whether
		/// it is summed up, following the harmonic pattern.
		/// </summary>
		protected bool _isFrequency10SecAvgNeedd;
		protected bool _isSummUpFrequency10SecAvgNeeded;
		#endregion
		/// <summary>
		/// Public and mutable, so outside code can add or remove these delegates. Being a HashSet,
		/// adding the same delegate twice keeps only one entry.
		/// </summary>
		public HashSet<delegate_SummUpAggregationParameters> _aggregationDelegetas;
	}
}
