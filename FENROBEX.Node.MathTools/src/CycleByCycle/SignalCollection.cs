/*
 * Holds the signals of one measurement chunk and drives their processing cycle by cycle. A caller
 * starts each chunk with InitializeColleaction. It then builds the base frequency signal, then
 * single-phase voltages and currents, then the signals derived from them: line-to-line
 * differences, three-phase groups, powers and per-phase frequency. Each successful Initialize call
 * adds the built object to an activation list. Signals registered through
 * AddSignalToCalculateSignalsList are calculated and summed bucket by bucket, while NextCycle
 * steps every activated signal. GetCurrentCyclesDictionary turns the registered single-phase
 * parameters into CycleBase snapshots whose start times move forward by the accumulated cycle
 * durations.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Node.MathTools.ClassA;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Server.Common.Parallel;
using BaseFrequency = FENROBEX.Node.Common.Data.Enums.BaseFrequency;

namespace FENROBEX.Node.MathTools.CycleByCycle
{
	/// <summary>
	/// Signal objects stay in fields across chunks. InitializeColleaction only resets them, and
	/// later Initialize calls refill an existing object through InitializeData instead of
	/// allocating a new one.
	/// </summary>
	public class SignalCollection
	{
		#region fields
		/// <summary>
		/// The base activation list receives the frequency signal and the single-phase signals.
		/// NextCycle steps it before _ActivateNotBaseSignals, which holds everything built from
		/// them.
		/// </summary>
		private List<ISignalBase> _ActivateBaseSignals;
		private List<ISignalBase> _ActivateNotBaseSignals;
		/// <summary>
		/// AddSignalToCalculateSignalsList fills these four sets, and InitializeFrequency also adds
		/// to the base set. A signal registered twice is still calculated once. Order inside one
		/// set is not defined; only the order between sets (base, delta, power, triple) is fixed.
		/// </summary>
		private HashSet<ISignalBase> _CalculateBaseSignals;
		private HashSet<ISignalBase> _CalculateDeltaSignals;
		private HashSet<ISignalBase> _CalculatePowerSignals;
		private HashSet<ISignalBase> _CalculateTripelSignals;
		/// <summary>
		/// Maps each parameter registered by AddParameterToCycleList to its latest CycleBase.
		/// Entries start as null, and GetCurrentCyclesDictionary fills or removes them.
		/// </summary>
		private Dictionary<BinaryParameter, CycleBase> _CurrentCycles;
		/// <summary>
		/// Set only by InitiateTopology and passed to each SignalDataWye when it is first
		/// constructed. It is separate from _NetworkTopology.
		/// </summary>
		private NetworkTopology _Topology;
		/// <summary>
		/// Chunk bounds are tick values: GetCurrentCyclesDictionary adds tick offsets to the start.
		/// A value of -1 marks a bound not yet given.
		/// </summary>
		private long _CurrentChunkStartTime;
		private long _CurrentChunkEndTime;
		/// <summary>
		/// Receives the previous chunk's end when InitializeColleaction starts a new chunk.
		/// </summary>
		private long _LastChunkEndTime;
		/// <summary>
		/// Seconds of cycles already handed out in this chunk. Zero at the start of every chunk.
		/// </summary>
		private double _DurationTillCurrentCycle;
		private PQTaskScheduler _Scheduler;

		/// <summary>
		/// Set by the second constructor and by InitializeColleaction. When it is Delta,
		/// InitializeDualPhase skips current differences and InitializePower pairs line voltages
		/// with phase currents.
		/// </summary>
		private NetworkTopology _NetworkTopology;
		private BaseFrequency _SystemFrequencyMode;

		private SignalDataFrequency _SignalDataFrequency;

		private SignalDataWye _V1;
		private SignalDataWye _V2;
		private SignalDataWye _V3;
		private SignalDataWye _VN;
		private SignalDataWye _I1;
		private SignalDataWye _I2;
		private SignalDataWye _I3;
		private SignalDataWye _IN;
		private SignalDataWye _I5;

		private SignalDataDelta _V12;
		private SignalDataDelta _V23;
		private SignalDataDelta _V31;
		private SignalDataDelta _I12;
		private SignalDataDelta _I23;
		private SignalDataDelta _I31;

		private SignalDataTriple _V123;
		private SignalDataTriple _I123;
		private SignalDataTriple _V123Delta;
		private SignalDataTriple _I123Delta;
		private SignalDataTriple _V123WithoutAllPhases;
		private SignalDataTriple _I123WithoutAllPhases;

		private SignalDataPower _PN;
		private SignalDataPower _P1;
		private SignalDataPower _P2;
		private SignalDataPower _P3;
		private SignalDataPower _P12;
		private SignalDataPower _P23;
		private SignalDataPower _P31;
		private SignalDataPowerTriple _P123;
		private SignalDataPowerTriple _P123Delta;

		private SignalDataPowerTriple _PowerAlwaysZero;
		private SignalDataPower _PowerWithoutAllPhases;

		/// <summary>
		/// Per-phase frequency objects, created and returned by InitializeFrequency(CodesPhase,
		/// ...).
		/// </summary>
		private FrequencyData _FrequencyL1;
		private FrequencyData _FrequencyL2;
		private FrequencyData _FrequencyL3;
		private FrequencyData _FrequencyL12;
		#endregion

		#region constants
		/// <summary>
		/// TimeSpan.TicksPerMillisecond is 10000, so 20 ms becomes 200000 ticks.
		/// </summary>
		private static readonly long TICKS_PER_MILLISECOND = TimeSpan.TicksPerMillisecond;
		private static readonly double MILLISECONDS_IN_ONE_SECOND = 1000d;
		#endregion

		#region constructors
		/// <summary>
		/// Leaves chunk bounds at -1 and _NetworkTopology at its default value until
		/// InitializeColleaction sets them.
		/// </summary>
		public SignalCollection(BaseFrequency BaseFreq, PQTaskScheduler Scheduler)
		{
			_ActivateBaseSignals = new List<ISignalBase>();
			_ActivateNotBaseSignals = new List<ISignalBase>();
			_CalculateBaseSignals = new HashSet<ISignalBase>();
			_CalculateDeltaSignals = new HashSet<ISignalBase>();
			_CalculatePowerSignals = new HashSet<ISignalBase>();
			_CalculateTripelSignals = new HashSet<ISignalBase>();
			_CurrentCycles = new Dictionary<BinaryParameter, CycleBase>();

			_SystemFrequencyMode = BaseFreq;
			_CurrentChunkStartTime = -1;
			_CurrentChunkEndTime = -1;
			_LastChunkEndTime = -1;
			_DurationTillCurrentCycle = 0.0;

			_Scheduler = Scheduler;
		}

		/// <summary>
		/// Sets topology and chunk bounds at once. _DurationTillCurrentCycle keeps its default of
		/// zero.
		/// </summary>
		public SignalCollection(NetworkTopology Topology, BaseFrequency BaseFreq, long StartTime, long EndTime, PQTaskScheduler Scheduler)
		{
			_ActivateBaseSignals = new List<ISignalBase>();
			_ActivateNotBaseSignals = new List<ISignalBase>();
			_CalculateBaseSignals = new HashSet<ISignalBase>();
			_CalculateDeltaSignals = new HashSet<ISignalBase>();
			_CalculatePowerSignals = new HashSet<ISignalBase>();
			_CalculateTripelSignals = new HashSet<ISignalBase>();
			_CurrentCycles = new Dictionary<BinaryParameter, CycleBase>();

			_NetworkTopology = Topology;
			_SystemFrequencyMode = BaseFreq;
			_CurrentChunkStartTime = StartTime;
			_CurrentChunkEndTime = EndTime;
			_LastChunkEndTime = -1;

			_Scheduler = Scheduler;
		}
		#endregion

		#region Initialize of signas
		/// <summary>
		/// Allocates a new frequency signal on every call and activates it. A null signal returns
		/// early and leaves _SignalDataFrequency as it was. Every single-phase case checks this
		/// field, so this call has to come before InitializeSinglePhase.
		/// </summary>
		public void InitializeFrequency(Node.Common.Data.BinaryFrequencySignal Signal)
		{
			if (Signal == null)
				return;

			_SignalDataFrequency = new SignalDataFrequency(Signal, _SystemFrequencyMode, _CurrentChunkStartTime, _CurrentChunkEndTime);
			_ActivateBaseSignals.Add(_SignalDataFrequency);
		}

		/// <summary>
		/// Every case follows one pattern. It skips when an object exists but reports IsInitialized
		/// false, and skips when there is no base frequency signal yet. Otherwise it creates the
		/// object, or refills it via InitializeData with the current chunk bounds, and activates
		/// it. A skipped code leaves the field untouched, so the property keeps returning whatever
		/// object the field already held.
		/// </summary>
		public void InitializeSinglePhase(CodeSignals SignalCode, Node.Common.Data.BinaryCurrentVoltageSignal Signal)
		{
			switch (SignalCode)
			{
				case CodeSignals.V1:
					if (_V1 != null && !_V1.IsInitialized)
						break;
					if (_SignalDataFrequency == null)
						break;

					if (_V1 == null)
						_V1 = new SignalDataWye(Signal, _SignalDataFrequency, _Topology, _CurrentChunkStartTime, _CurrentChunkEndTime);
					else _V1.InitializeData(Signal, _SignalDataFrequency, _CurrentChunkStartTime, _CurrentChunkEndTime);
					// Added again even for a reused object, because InitializeColleaction emptied
					// the list.
					_ActivateBaseSignals.Add(_V1);
					break;

				case CodeSignals.V2:
					if (_V2 != null && !_V2.IsInitialized)
						break;
					if (_SignalDataFrequency == null)
						break;

					if (_V2 == null)
						_V2 = new SignalDataWye(Signal, _SignalDataFrequency, _Topology, _CurrentChunkStartTime, _CurrentChunkEndTime);
					else _V2.InitializeData(Signal, _SignalDataFrequency, _CurrentChunkStartTime, _CurrentChunkEndTime);
					_ActivateBaseSignals.Add(_V2);
					break;

				case CodeSignals.V3:
					if (_V3 != null && !_V3.IsInitialized)
						break;
					if (_SignalDataFrequency == null)
						break;

					if (_V3 == null)
						_V3 = new SignalDataWye(Signal, _SignalDataFrequency, _Topology, _CurrentChunkStartTime, _CurrentChunkEndTime);
					else _V3.InitializeData(Signal, _SignalDataFrequency, _CurrentChunkStartTime, _CurrentChunkEndTime);
					_ActivateBaseSignals.Add(_V3);
					break;

				case CodeSignals.VN:
					if (_VN != null && !_VN.IsInitialized)
						break;
					if (_SignalDataFrequency == null)
						break;

					if (_VN == null)
						_VN = new SignalDataWye(Signal, _SignalDataFrequency,_Topology, _CurrentChunkStartTime, _CurrentChunkEndTime);
					else _VN.InitializeData(Signal, _SignalDataFrequency, _CurrentChunkStartTime, _CurrentChunkEndTime);
					_ActivateBaseSignals.Add(_VN);
					break;

				case CodeSignals.I1:
					if (_I1 != null && !_I1.IsInitialized)
						break;
					if (_SignalDataFrequency == null)
						break;

					if (_I1 == null)
						_I1 = new SignalDataWye(Signal, _SignalDataFrequency, _Topology, _CurrentChunkStartTime, _CurrentChunkEndTime);
					else _I1.InitializeData(Signal, _SignalDataFrequency, _CurrentChunkStartTime, _CurrentChunkEndTime);
					_ActivateBaseSignals.Add(_I1);
					break;

				case CodeSignals.I2:
					if (_I2 != null && !_I2.IsInitialized)
						break;
					if (_SignalDataFrequency == null)
						break;

					if (_I2 == null)
						_I2 = new SignalDataWye(Signal, _SignalDataFrequency, _Topology, _CurrentChunkStartTime, _CurrentChunkEndTime);
					else _I2.InitializeData(Signal, _SignalDataFrequency, _CurrentChunkStartTime, _CurrentChunkEndTime);
					_ActivateBaseSignals.Add(_I2);
					break;

				case CodeSignals.I3:
					if (_I3 != null && !_I3.IsInitialized)
						break;
					if (_SignalDataFrequency == null)
						break;

					if (_I3 == null)
						_I3 = new SignalDataWye(Signal, _SignalDataFrequency, _Topology, _CurrentChunkStartTime, _CurrentChunkEndTime);
					else _I3.InitializeData(Signal, _SignalDataFrequency, _CurrentChunkStartTime, _CurrentChunkEndTime);
					_ActivateBaseSignals.Add(_I3);
					break;

				case CodeSignals.IN:
					if (_IN != null && !_IN.IsInitialized)
						break;
					if (_SignalDataFrequency == null)
						break;

					if (_IN == null)
						_IN = new SignalDataWye(Signal, _SignalDataFrequency, _Topology, _CurrentChunkStartTime, _CurrentChunkEndTime);
					else _IN.InitializeData(Signal, _SignalDataFrequency, _CurrentChunkStartTime, _CurrentChunkEndTime);
					_ActivateBaseSignals.Add(_IN);
					break;

				case CodeSignals.I5:
					if (_I5 != null && !_I5.IsInitialized)
						break;
					if (_SignalDataFrequency == null)
						break;

					if (_I5 == null)
						_I5 = new SignalDataWye(Signal, _SignalDataFrequency, _Topology, _CurrentChunkStartTime, _CurrentChunkEndTime);
					else _I5.InitializeData(Signal, _SignalDataFrequency, _CurrentChunkStartTime, _CurrentChunkEndTime);
					_ActivateBaseSignals.Add(_I5);
					break;

				// Any code other than the nine single-phase ones throws ArgumentNullException with
				// the code in its message.
				default:
					throw new ArgumentNullException("Not correct signal " + SignalCode);
			}
		}

		/// <summary>
		/// Builds line-to-line differences from two wye fields. Only non-null is checked, not
		/// initialization in this chunk. Argument order sets the pairing: V31 is built from V3 then
		/// V1. Results join the non-base activation list, and unsupported codes throw.
		/// </summary>
		public void InitializeDualPhase(CodeSignals SignalCode)
		{
			switch (SignalCode)
			{
				case CodeSignals.V12:
					if (_V1 == null || _V2 == null)
						break;
					if (_V12 != null && !_V12.IsInitialized)
						break;
					if (_V12 == null)
						_V12 = new SignalDataDelta(_V1, _V2);
					else _V12.InitializeData(_V1, _V2);
					_ActivateNotBaseSignals.Add(_V12);
					break;

				case CodeSignals.V23:
					if (_V2 == null || _V3 == null)
						break;
					if (_V23 != null && !_V23.IsInitialized)
						break;
					if (_V23 == null)
						_V23 = new SignalDataDelta(_V2, _V3);
					else _V23.InitializeData(_V2, _V3);
					_ActivateNotBaseSignals.Add(_V23);
					break;

				case CodeSignals.V31:
					if (_V3 == null || _V1 == null)
						break;
					if (_V31 != null && !_V31.IsInitialized)
						break;
					if (_V31 == null)
						_V31 = new SignalDataDelta(_V3, _V1);
					else _V31.InitializeData(_V3, _V1);
					_ActivateNotBaseSignals.Add(_V31);
					break;

				case CodeSignals.I12:
					// In delta topology no current differences are built, and I12/I23/I31 keep
					// their previous value.
					if (_NetworkTopology == NetworkTopology.Delta)
						break;
					if (_I1 == null || _I2 == null)
						break;
					if (_I12 != null && !_I12.IsInitialized)
						break;
					if (_I12 == null)
						_I12 = new SignalDataDelta(_I1, _I2);
					else _I12.InitializeData(_I1, _I2);
					_ActivateNotBaseSignals.Add(_I12);
					break;

				case CodeSignals.I23:
					if (_NetworkTopology == NetworkTopology.Delta)
						break;
					if (_I2 == null || _I3 == null)
						break;
					if (_I23 != null && !_I23.IsInitialized)
						break;
					if (_I23 == null)
						_I23 = new SignalDataDelta(_I2, _I3);
					else _I23.InitializeData(_I2, _I3);
					_ActivateNotBaseSignals.Add(_I23);
					break;

				case CodeSignals.I31:
					if (_NetworkTopology == NetworkTopology.Delta)
						break;
					if (_I3 == null || _I1 == null)
						break;
					if (_I31 != null && !_I31.IsInitialized)
						break;
					if (_I31 == null)
						_I31 = new SignalDataDelta(_I3, _I1);
					else _I31.InitializeData(_I3, _I1);
					_ActivateNotBaseSignals.Add(_I31);
					break;

				default:
					throw new ArgumentNullException("Not correct signal " + SignalCode);
			}
		}

		/// <summary>
		/// V123 and I123 group the three wye phases. The Delta variants group the three
		/// differences, so V123Delta needs V12, V23 and V31 from InitializeDualPhase first. A
		/// missing input makes the call return without any change.
		/// </summary>
		public void InitializeTriplePhase(CodeSignals SignalCode)
		{
			switch (SignalCode)
			{
				case CodeSignals.V123:
					if (_V1 == null || _V2 == null || _V3 == null)
						break;
					if (_V123 != null && !_V123.IsInitialized)
						break;
					if (_V123 == null)
						_V123 = new SignalDataTriple(_V1, _V2, _V3);
					else _V123.InitializeData(_V1, _V2, _V3);
					_ActivateNotBaseSignals.Add(_V123);
					break;

				case CodeSignals.V123Delta:
					if (_V12 == null || _V23 == null || _V31 == null)
						break;
					if (_V123Delta != null && !_V123Delta.IsInitialized)
						break;
					if (_V123Delta == null)
						_V123Delta = new SignalDataTriple(_V12, _V23, _V31);
					else _V123Delta.InitializeData(_V12, _V23, _V31);
					_ActivateNotBaseSignals.Add(_V123Delta);
					break;

				case CodeSignals.I123:
					if (_I1 == null || _I2 == null || _I3 == null)
						break;
					if (_I123 != null && !_I123.IsInitialized)
						break;
					if (_I123 == null)
						_I123 = new SignalDataTriple(_I1, _I2, _I3);
					else _I123.InitializeData(_I1, _I2, _I3);
					_ActivateNotBaseSignals.Add(_I123);
					break;

				case CodeSignals.I123Delta:
					if (_I12 == null || _I23 == null || _I31 == null)
						break;
					if (_I123Delta != null && !_I123Delta.IsInitialized)
						break;
					if (_I123Delta == null)
						_I123Delta = new SignalDataTriple(_I12, _I23, _I31);
					else _I123Delta.InitializeData(_I12, _I23, _I31);
					_ActivateNotBaseSignals.Add(_I123Delta);
					break;

				default:
					throw new ArgumentNullException("Not correct signal " + SignalCode);
			}
		}

		/// <summary>
		/// Builds a three-phase group from one caller-supplied signal, with the same reuse rules as
		/// the other builders. Null input returns without any change.
		/// </summary>
		public void InitializeTripleDataVoltageWithoutAllPhases(SignalDataBase Signal)
		{
			if (Signal == null)
				return;
			if (_V123WithoutAllPhases != null && !_V123WithoutAllPhases.IsInitialized)
				return;
			if (_V123WithoutAllPhases == null)
				_V123WithoutAllPhases = new SignalDataTriple(Signal);
			else _V123WithoutAllPhases.InitializeData(Signal);
			_ActivateNotBaseSignals.Add(_V123WithoutAllPhases);
		}

		/// <summary>
		/// Current counterpart of the voltage method above, writing _I123WithoutAllPhases.
		/// </summary>
		public void InitializeTripleDataCurrentWithoutAllPhases(SignalDataBase Signal)
		{
			if (Signal == null)
				return;
			if (_I123WithoutAllPhases != null && !_I123WithoutAllPhases.IsInitialized)
				return;
			if (_I123WithoutAllPhases == null)
				_I123WithoutAllPhases = new SignalDataTriple(Signal);
			else _I123WithoutAllPhases.InitializeData(Signal);
			_ActivateNotBaseSignals.Add(_I123WithoutAllPhases);
		}

		/// <summary>
		/// Per-phase powers pair a voltage with the current of the same phase. Outside delta,
		/// P12/P23/P31 pair the line voltage with the current difference. In delta, they pair it
		/// with the current of the pair's first phase: V12 with I1, V23 with I2, V31 with I3. P123
		/// and P123Delta read the component power fields, so their codes must come after the
		/// per-phase or line codes.
		/// </summary>
		public void InitializePower(CodeSignals SignalCode)
		{
			switch (SignalCode)
			{
				case CodeSignals.P1:
					if (_V1 == null || _I1 == null)
						break;
					if (_P1 != null && !_P1.IsInitialized)
						break;
					if (_P1 == null)
						_P1 = new SignalDataPower(_V1, _I1);
					else _P1.InitializeData(_V1, _I1);
					_ActivateNotBaseSignals.Add(_P1);
					break;

				case CodeSignals.P2:
					if (_V2 == null || _I2 == null)
						break;
					if (_P2 != null && !_P2.IsInitialized)
						break;
					if (_P2 == null)
						_P2 = new SignalDataPower(_V2, _I2);
					else _P2.InitializeData(_V2, _I2);
					_ActivateNotBaseSignals.Add(_P2);
					break;

				case CodeSignals.P3:
					if (_V3 == null || _I3 == null)
						break;
					if (_P3 != null && !_P3.IsInitialized)
						break;
					if (_P3 == null)
						_P3 = new SignalDataPower(_V3, _I3);
					else _P3.InitializeData(_V3, _I3);
					_ActivateNotBaseSignals.Add(_P3);
					break;

				case CodeSignals.PN:
					if (_VN == null || _IN == null)
						break;
					if (_PN != null && !_PN.IsInitialized)
						break;
					if (_PN == null)
						_PN = new SignalDataPower(_VN, _IN);
					else _PN.InitializeData(_VN, _IN);
					_ActivateNotBaseSignals.Add(_PN);
					break;

				case CodeSignals.P12:
					if (_NetworkTopology != NetworkTopology.Delta)
					{
						if (_V12 == null || _I12 == null)
							break;
						if (_P12 != null && !_P12.IsInitialized)
							break;
						if (_P12 == null)
							_P12 = new SignalDataPower(_V12, _I12);
						else _P12.InitializeData(_V12, _I12);
						_ActivateNotBaseSignals.Add(_P12);
					}
					else
					{
						if (_V12 == null || _I1 == null)
							break;
						if (_P12 != null && !_P12.IsInitialized)
							break;
						if (_P12 == null)
							_P12 = new SignalDataPower(_V12, _I1);
						else _P12.InitializeData(_V12, _I1);
						_ActivateNotBaseSignals.Add(_P12);
					}
					break;

				case CodeSignals.P23:
					if (_NetworkTopology != NetworkTopology.Delta)
					{
						if (_V23 == null || _I23 == null)
							break;
						if (_P23 != null && !_P23.IsInitialized)
							break;
						if (_P23 == null)
							_P23 = new SignalDataPower(_V23, _I23);
						else _P23.InitializeData(_V23, _I23);
						_ActivateNotBaseSignals.Add(_P23);
					}
					else
					{
						if (_V23 == null || _I2 == null)
							break;
						if (_P23 != null && !_P23.IsInitialized)
							break;
						if (_P23 == null)
							_P23 = new SignalDataPower(_V23, _I2);
						else _P23.InitializeData(_V23, _I2);
						_ActivateNotBaseSignals.Add(_P23);
					}
					break;

				case CodeSignals.P31:
					if (_NetworkTopology != NetworkTopology.Delta)
					{
						if (_V31 == null || _I31 == null)
							break;
						if (_P31 != null && !_P31.IsInitialized)
							break;
						if (_P31 == null)
							_P31 = new SignalDataPower(_V31, _I31);
						else _P31.InitializeData(_V31, _I31);
						_ActivateNotBaseSignals.Add(_P31);
					}
					else
					{
						if (_V31 == null || _I3 == null)
							break;
						if (_P31 != null && !_P31.IsInitialized)
							break;
						if (_P31 == null)
							_P31 = new SignalDataPower(_V31, _I3);
						else _P31.InitializeData(_V31, _I3);
						_ActivateNotBaseSignals.Add(_P31);
					}
					break;

				case CodeSignals.P123:
					if (_P1 == null || _P2 == null || _P3 == null)
						break;
					if (_P123 != null && !_P123.IsInitialized)
						break;
					if (_P123 == null)
						_P123 = new SignalDataPowerTriple(_P1, _P2, _P3);
					else _P123.InitializeData(_P1, _P2, _P3);
					_ActivateNotBaseSignals.Add(_P123);
					break;

				case CodeSignals.P123Delta:
					if (_P12 == null || _P23 == null || _P31 == null)
						break;
					if (_P123Delta != null && !_P123Delta.IsInitialized)
						break;
					if (_P123Delta == null)
						_P123Delta = new SignalDataPowerTriple(_P12, _P23, _P31);
					else _P123Delta.InitializeData(_P12, _P23, _P31);
					_ActivateNotBaseSignals.Add(_P123Delta);
					break;

				default:
					throw new ArgumentNullException("Not correct signal " + SignalCode);
			}
		}

		/// <summary>
		/// Power from a caller-supplied voltage and current. Both must be non-null, otherwise the
		/// call returns without any change.
		/// </summary>
		public void InitializePowerWithoutAllPhases(SignalDataBase VSignal, SignalDataBase ISignal)
		{
			if (VSignal == null || ISignal == null)
				return;
			if (_PowerWithoutAllPhases != null && !_PowerWithoutAllPhases.IsInitialized)
				return;
			if (_PowerWithoutAllPhases == null)
				_PowerWithoutAllPhases = new SignalDataPower(VSignal, ISignal);
			else _PowerWithoutAllPhases.InitializeData(VSignal, ISignal);
			_ActivateNotBaseSignals.Add(_PowerWithoutAllPhases);
		}

		/// <summary>
		/// Always allocates a new triple and never checks IsInitialized. Each call replaces the
		/// previous object and appends another activation entry.
		/// </summary>
		public void InitializeAlwaysZeroPower(SignalDataPower Signal)
		{
			if (Signal == null)
				return;
			_PowerAlwaysZero = new SignalDataPowerTriple(Signal);
			_ActivateNotBaseSignals.Add(_PowerAlwaysZero);
		}

		/// <summary>
		/// Returns the field for the phase, or null for any phase other than L1, L2, L3 and L12.
		/// StartTime and EndTime come from the caller rather than the chunk fields. Because
		/// &amp;&amp; binds tighter than ||, a null field is created without checking Signal or
		/// _SignalDataFrequency. An existing one is refilled only when it reports IsInitialized and
		/// both are non-null. It also adds itself to the base calculation set.
		/// </summary>
		public FrequencyData InitializeFrequency(CodesPhase Phase, SignalDataBase Signal, long StartTime, long EndTime)
		{
			switch (Phase)
			{
				case CodesPhase.L1:

					if (_FrequencyL1 == null || _FrequencyL1.IsInitialized && _SignalDataFrequency != null && Signal != null)
					{
						if (_FrequencyL1 == null)
							_FrequencyL1 = new FrequencyData(Signal, _SignalDataFrequency, _SystemFrequencyMode, StartTime, EndTime);
						else _FrequencyL1.InitializeData(Signal, _SignalDataFrequency, _SystemFrequencyMode, StartTime, EndTime);
						_ActivateNotBaseSignals.Add(_FrequencyL1);
						_CalculateBaseSignals.Add(_FrequencyL1);
					}
					return _FrequencyL1;

				case CodesPhase.L2:

					if (_FrequencyL2 == null || _FrequencyL2.IsInitialized && _SignalDataFrequency != null && Signal != null)
					{
						if (_FrequencyL2 == null)
							_FrequencyL2 = new FrequencyData(Signal, _SignalDataFrequency, _SystemFrequencyMode, StartTime, EndTime);
						else _FrequencyL2.InitializeData(Signal, _SignalDataFrequency, _SystemFrequencyMode, StartTime, EndTime);
						_ActivateNotBaseSignals.Add(_FrequencyL2);
						_CalculateBaseSignals.Add(_FrequencyL2);
					}
					return _FrequencyL2;

				case CodesPhase.L3:

					if (_FrequencyL3 == null || _FrequencyL3.IsInitialized && _SignalDataFrequency != null && Signal != null)
					{
						if (_FrequencyL3 == null)
							_FrequencyL3 = new FrequencyData(Signal, _SignalDataFrequency, _SystemFrequencyMode, StartTime, EndTime);
						else _FrequencyL3.InitializeData(Signal, _SignalDataFrequency, _SystemFrequencyMode, StartTime, EndTime);
						_ActivateNotBaseSignals.Add(_FrequencyL3);
						_CalculateBaseSignals.Add(_FrequencyL3);
					}
					return _FrequencyL3;

				case CodesPhase.L12:

					if (_FrequencyL12 == null || _FrequencyL12.IsInitialized && _SignalDataFrequency != null && Signal != null)
					{
						if (_FrequencyL12 == null)
							_FrequencyL12 = new FrequencyData(Signal, _SignalDataFrequency, _SystemFrequencyMode, StartTime, EndTime);
						else _FrequencyL12.InitializeData(Signal, _SignalDataFrequency, _SystemFrequencyMode, StartTime, EndTime);
						_ActivateNotBaseSignals.Add(_FrequencyL12);
						_CalculateBaseSignals.Add(_FrequencyL12);
					}
					return _FrequencyL12;

				default:
					return null;
			}
		}
		#endregion

		#region properties
		/// <summary>
		/// Reports _NetworkTopology, not the _Topology handed to wye signals.
		/// </summary>
		public NetworkTopology Topology { get { return _NetworkTopology; } }

		public SignalDataFrequency Frequency { get { return _SignalDataFrequency; } }

		public FrequencyData FrequencyDataV1 { get { return _FrequencyL1; } }
		public FrequencyData FrequencyDataV2 { get { return _FrequencyL2; } }
		public FrequencyData FrequencyDataV3 { get { return _FrequencyL3; } }
		public FrequencyData FrequencyDataV12 { get { return _FrequencyL12; } }

		public SignalDataWye V1 { get { return _V1; } }
		public SignalDataWye V2 { get { return _V2; } }
		public SignalDataWye V3 { get { return _V3; } }
		public SignalDataWye VN { get { return _VN; } }
		public SignalDataWye I1 { get { return _I1; } }
		public SignalDataWye I2 { get { return _I2; } }
		public SignalDataWye I3 { get { return _I3; } }
		public SignalDataWye I5 { get { return _I5; } }
		public SignalDataWye IN { get { return _IN; } }

		public SignalDataDelta V12 { get { return _V12; } }
		public SignalDataDelta V23 { get { return _V23; } }
		public SignalDataDelta V31 { get { return _V31; } }
		public SignalDataDelta I12 { get { return _I12; } }
		public SignalDataDelta I23 { get { return _I23; } }
		public SignalDataDelta I31 { get { return _I31; } }

		public SignalDataTriple V123 { get { return _V123; } }
		public SignalDataTriple I123 { get { return _I123; } }
		public SignalDataTriple V123Delta { get { return _V123Delta; } }
		public SignalDataTriple I123Delta { get { return _I123Delta; } }
		public SignalDataTriple V123WithoutAllPhases { get { return _V123WithoutAllPhases; } }
		public SignalDataTriple I123WithoutAllPhases { get { return _I123WithoutAllPhases; } }

		public SignalDataPower P1 { get { return _P1; } }
		public SignalDataPower P2 { get { return _P2; } }
		public SignalDataPower P3 { get { return _P3; } }
		public SignalDataPower P12 { get { return _P12; } }
		public SignalDataPower P23 { get { return _P23; } }
		public SignalDataPower P31 { get { return _P31; } }
		public SignalDataPower PN { get { return _PN; } }
		public SignalDataPowerTriple P123 { get { return _P123; } }
		public SignalDataPowerTriple P123Delta { get { return _P123Delta; } }

		public SignalDataPower PowerWithoutAllPhases { get { return _PowerWithoutAllPhases; } }
		public SignalDataPowerTriple PowerAlwaysZero { get { return _PowerAlwaysZero; } }
		#endregion

		#region methods

		#region work with base signals
		/// <summary>
		/// Registers a signal for Calculate, SummUp and the harmonic passes under its phase type.
		/// Null throws ArgumentNullException, and an unknown type throws NotSupportedException. A
		/// repeat registration is ignored by the hash set.
		/// </summary>
		public void AddSignalToCalculateSignalsList(ISignalBase CalcSignal, PhaseType Type)
		{
			if (CalcSignal == null)
				throw new ArgumentNullException("Signal can't be null");

			switch (Type)
			{
				case PhaseType.Base:
					_CalculateBaseSignals.Add(CalcSignal);
					break;

				case PhaseType.Delta:
					_CalculateDeltaSignals.Add(CalcSignal);
					break;

				case PhaseType.Power:
					_CalculatePowerSignals.Add(CalcSignal);
					break;

				case PhaseType.Triple:
					_CalculateTripelSignals.Add(CalcSignal);
					break;

				default:
					throw new NotSupportedException("Not supported phae type");
			}
		}

		/// <summary>
		/// Anything registered as base is calculated before delta, then power, then triple signals.
		/// Only registered signals are calculated, whether or not they were activated.
		/// </summary>
		public void Calculate()
		{
			foreach (ISignalBase signal in _CalculateBaseSignals)
				signal.Calculate();
			foreach (ISignalBase signal in _CalculateDeltaSignals)
				signal.Calculate();
			foreach (ISignalBase signal in _CalculatePowerSignals)
				signal.Calculate();
			foreach (ISignalBase signal in _CalculateTripelSignals)
				signal.Calculate();
		}

		/// <summary>
		/// Same bucket order as Calculate.
		/// </summary>
		public void SummUp()
		{
			foreach (ISignalBase signal in _CalculateBaseSignals)
				signal.SummUp();
			foreach (ISignalBase signal in _CalculateDeltaSignals)
				signal.SummUp();
			foreach (ISignalBase signal in _CalculatePowerSignals)
				signal.SummUp();
			foreach (ISignalBase signal in _CalculateTripelSignals)
				signal.SummUp();
		}

		/// <summary>
		/// IsBinaryState goes unchanged to every registered signal, in the same bucket order.
		/// </summary>
		public void CalculateHarmonics(bool IsBinaryState)
		{
			foreach (ISignalBase signal in _CalculateBaseSignals)
				signal.CalculateHarmonics(IsBinaryState);
			foreach (ISignalBase signal in _CalculateDeltaSignals)
				signal.CalculateHarmonics(IsBinaryState);
			foreach (ISignalBase signal in _CalculatePowerSignals)
				signal.CalculateHarmonics(IsBinaryState);
			foreach (ISignalBase signal in _CalculateTripelSignals)
				signal.CalculateHarmonics(IsBinaryState);
		}

		public void SummUpHarmonics()
		{
			foreach (ISignalBase signal in _CalculateBaseSignals)
				signal.SummUpHarmonics();
			foreach (ISignalBase signal in _CalculateDeltaSignals)
				signal.SummUpHarmonics();
			foreach (ISignalBase signal in _CalculatePowerSignals)
				signal.SummUpHarmonics();
			foreach (ISignalBase signal in _CalculateTripelSignals)
				signal.SummUpHarmonics();
		}

		/// <summary>
		/// Steps every activated signal, base list first. Activation is separate from calculation
		/// registration, so a signal can step cycles without ever being calculated.
		/// </summary>
		public void NextCycle()
		{
			for (int i = 0; i < _ActivateBaseSignals.Count; i++)
				_ActivateBaseSignals[i].NextCycle();
			for (int i = 0; i < _ActivateNotBaseSignals.Count; i++)
				_ActivateNotBaseSignals[i].NextCycle();
		}

		/// <summary>
		/// All base signals still step. Among non-base signals, only FrequencyData instances step;
		/// the others stay on their current cycle.
		/// </summary>
		public void NextCycleInSuppressMode()
		{
			for (int i = 0; i < _ActivateBaseSignals.Count; i++)
				_ActivateBaseSignals[i].NextCycle();

			for (int i = 0; i < _ActivateNotBaseSignals.Count; i++)
			{
				FrequencyData signal = _ActivateNotBaseSignals[i] as FrequencyData;
				if (signal != null)
					_ActivateNotBaseSignals[i].NextCycle();
			}
		}

		/// <summary>
		/// Calculates only FrequencyData found in the base calculation set. The delta, power and
		/// triple sets are not visited.
		/// </summary>
		public void CalculateInSupressMode()
		{
			foreach (ISignalBase signal in _CalculateBaseSignals)
			{
				FrequencyData freq = signal as FrequencyData;
				if (freq != null)
					signal.Calculate();
			}
		}

		/// <summary>
		/// Same filter as CalculateInSupressMode, applied to SummUp.
		/// </summary>
		public void SummUpInSuppressMode()
		{
			foreach (ISignalBase signal in _CalculateBaseSignals)
			{
				FrequencyData freq = signal as FrequencyData;
				if (freq != null)
					signal.SummUp();
			}
		}
		#endregion

		#region work with cycles
		/// <summary>
		/// Starts a new chunk. It stores the new bounds and topology, clears the activation lists,
		/// calculation sets and cycle map, and resets each existing signal object. Objects are kept
		/// so the next Initialize calls can refill them through InitializeData. Cycle parameters
		/// must be registered again with AddParameterToCycleList. _Topology is not touched.
		/// </summary>
		public void InitializeColleaction(NetworkTopology Topology, long StartTime, long EndTime)
		{
			_NetworkTopology = Topology;
			// Read before the overwrite, so it holds the previous chunk's end, or -1 after the
			// first constructor.
			_LastChunkEndTime = _CurrentChunkEndTime;
			_CurrentChunkStartTime = StartTime;
			_CurrentChunkEndTime = EndTime;
			_DurationTillCurrentCycle = 0;
			_ActivateBaseSignals.Clear();
			_ActivateNotBaseSignals.Clear();
			_CalculateBaseSignals.Clear();
			_CalculateDeltaSignals.Clear();
			_CalculatePowerSignals.Clear();
			_CalculateTripelSignals.Clear();
			_CurrentCycles.Clear();

			if (_SignalDataFrequency != null)
				_SignalDataFrequency.Reset();

			if (_V1 != null)
				_V1.Reset();
			if (_V2 != null)
				_V2.Reset();
			if (_V3 != null)
				_V3.Reset();
			if (_VN != null)
				_VN.Reset();
			if (_I1 != null)
				_I1.Reset();
			if (_I2 != null)
				_I2.Reset();
			if (_I3 != null)
				_I3.Reset();
			if (_I5 != null)
				_I5.Reset();
			if (_IN != null)
				_IN.Reset();

			if (_V12 != null)
				_V12.Reset();
			if (_V23 != null)
				_V23.Reset();
			if (_V31 != null)
				_V31.Reset();
			if (_I12 != null)
				_I12.Reset();
			if (_I23 != null)
				_I23.Reset();
			if (_I31 != null)
				_I31.Reset();

			if (_V123 != null)
				_V123.Reset();
			if (_I123 != null)
				_I123.Reset();
			if (_V123Delta != null)
				_V123Delta.Reset();
			if (_I123Delta != null)
				_I123Delta.Reset();
			if (_V123WithoutAllPhases != null)
				_V123WithoutAllPhases.Reset();
			if (_I123WithoutAllPhases != null)
				_I123WithoutAllPhases.Reset();

			if (_PN != null)
				_PN.Reset();
			if (_P1 != null)
				_P1.Reset();
			if (_P2 != null)
				_P2.Reset();
			if (_P3 != null)
				_P3.Reset();
			if (_P12 != null)
				_P12.Reset();
			if (_P23 != null)
				_P23.Reset();
			if (_P31 != null)
				_P31.Reset();
			if (_P123 != null)
				_P123.Reset();
			if (_P123Delta != null)
				_P123Delta.Reset();

			if (_PowerWithoutAllPhases != null)
				_PowerWithoutAllPhases.Reset();
			if (_PowerAlwaysZero != null)
				_PowerAlwaysZero.Reset();

			// These properties return the per-phase frequency fields themselves.
			if (FrequencyDataV1 != null)
				FrequencyDataV1.Reset();
			if (FrequencyDataV2 != null)
				FrequencyDataV2.Reset();
			if (FrequencyDataV3 != null)
				FrequencyDataV3.Reset();
			if (FrequencyDataV12 != null)
				FrequencyDataV12.Reset();
		}

		/// <summary>
		/// Affects only wye signals constructed afterwards. InitializeData is never passed
		/// _Topology, so an existing wye object keeps the topology it was created with.
		/// </summary>
		public void InitiateTopology(NetworkTopology Topology)
		{
			_Topology = Topology;
		}

		/// <summary>
		/// Produces one CycleBase per registered parameter for the current cycle, then moves the
		/// running duration forward by one cycle. Keys are copied to a list first because entries
		/// are replaced or removed inside the loop. The dictionary returned is the internal one, so
		/// its entries change on the next call and on the next chunk.
		/// </summary>
		public Dictionary<BinaryParameter, CycleBase> GetCurrentCyclesDictionary()
		{
			// Ends up holding the CycleDuration of the last signal processed. If no key has a
			// signal, it stays -1 and the running duration goes down by one second.
			double currenCycleDuration = -1d;

			List<BinaryParameter> keys = new List<BinaryParameter>(_CurrentCycles.Keys);
			for (int i = 0; i < keys.Count; i++)
			{
				SignalDataBase signal;
				BinaryParameter key = keys[i];
				switch (key)
				{
					case BinaryParameter.V1:
						signal = V1;
						break;
					case BinaryParameter.V2:
						signal = V2;
						break;
					case BinaryParameter.V3:
						signal = V3;
						break;
					case BinaryParameter.VN:
						signal = VN;
						break;
					case BinaryParameter.I1:
						signal = I1;
						break;
					case BinaryParameter.I2:
						signal = I2;
						break;
					case BinaryParameter.I3:
						signal = I3;
						break;
					case BinaryParameter.IN:
						signal = IN;
						break;
					case BinaryParameter.I5:
						signal = I5;
						break;
					default:
						signal = null;
						break;
				}

				// The start time depends only on the running duration, so it is the same for every
				// key in this call. Example: after two 0.02 s cycles the duration is 0.04 s, that
				// is 40 ms or 400000 ticks after the chunk start.
				double duration = _DurationTillCurrentCycle * MILLISECONDS_IN_ONE_SECOND;
				long durationTicks = (long)Math.Round(duration * TICKS_PER_MILLISECOND);
				long newCycleStartTime = _CurrentChunkStartTime + durationTicks;

				CycleBase cycle;
				// A parameter that is not a single-phase voltage or current leaves signal null,
				// and a parameter whose signal was never set up also gives null here. It has no
				// cycle, so it is taken out rather than handed on with a null cycle.
				if (signal == null)
				{
					_CurrentCycles.Remove(key);
					continue;
				}
				// A changed cycle gets a new CycleBase built from cloned harmonic, real and
				// imaginary data. Otherwise the cycle stored earlier for this key is
				// shallow-cloned and only its frequency and start time are updated.
				if (signal.IsCycleChanged)
					cycle = new CycleBase
						(newCycleStartTime, signal.Frequency, 
						signal.CloneHarmonicList, signal.CloneReal, signal.CloneImage, 
						signal.NominalDouble, _SystemFrequencyMode);
				else
				{
					cycle = _CurrentCycles[key].ShallowClone();
					cycle.Frequency = signal.Frequency;
					cycle.StartTime = newCycleStartTime;
				}

				_CurrentCycles[key] = cycle;
				// Each signal overwrites this value, so the chunk clock moves forward by the last
				// signal's duration, not by a sum over signals.
				currenCycleDuration = signal.CycleDuration;
			}
			// Added once per call, after all keys.
			_DurationTillCurrentCycle += currenCycleDuration;
			return _CurrentCycles;
		}

		/// <summary>
		/// Registers a parameter with a null placeholder; a repeat registration is ignored.
		/// GetCurrentCyclesDictionary later fills the placeholder, or drops the parameter if it
		/// maps to no wye signal.
		/// </summary>
		public void AddParameterToCycleList(BinaryParameter Parameter)
		{
			if (!_CurrentCycles.ContainsKey(Parameter))
				_CurrentCycles.Add(Parameter, null);
		}
		#endregion
		#endregion
	}
}
