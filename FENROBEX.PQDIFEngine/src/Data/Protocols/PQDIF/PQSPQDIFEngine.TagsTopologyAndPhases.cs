/*
 * Maps PQDIF phase and measured-quantity identifiers onto the engine's channel numbers and tags,
 * converts PQDIF topology codes and alternative phase names to the engine's own enums, and
 * rewrites topology and feeder entries in configuration containers. ChangeTopology and
 * MergeConfigurationsAndChangeFeederIDAndTopology both write through
 * ReplaceTopologyForConfigurations, which overwrites every CaptureTopology and CaptureFeederID
 * entry in a container. When a container is switched to feeder 2, ReplaceFeeders also moves the
 * record's network feeder parameters to feeder 2, so that entries and parameters keep the same
 * feeder number. Progress and the ProgressChange event share _progress, which
 * HandleProgressChanged passes to subscribers.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.PQDIFEngine.Common.Enum;
using FENROBEX.PQDif.Common.ID;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Data.Protocols.PQDIF
{
	public partial class PQSPQDIFEngine
	{
		/// <summary>
		/// Holds 2 to the power 23, that is 8388608.0, computed once for the whole type.
		/// </summary>
		private static double TWO23 = Math.Pow(2.0, 23.0);

		/// <summary>
		/// Read-only view of _progress, the same value HandleProgressChanged passes to
		/// ProgressChange subscribers.
		/// </summary>
		public double Progress
		{
			get
			{
				return this._progress;
			}
		}

		public event PQSPQDIFEngine.ProgressChangedHanler ProgressChange;

		/// <summary>
		/// Fills four parallel lists: entry i of each list describes the same channel. On a false
		/// return all four lists are empty, because they are created fresh before any check. A
		/// single quantity adds one entry, and power adds two. The voltage channels are physical 33
		/// to 36 and 44 to 46, and the current channels are physical 37 to 39 and 200 to 203. Each
		/// channel also has its own virtual number.
		/// </summary>
		private bool TryGetTagAndChannelNumberFromIdentifier(PhaseID phase, QuantityMeasuredID? measuredID, MeasurementParameterBase param, out List<uint> physicalChannelNumber, out List<uint> virtualChannelNumber, out List<TagConfigEnum> tag, out List<ChannelTypeEnum> channelType)
		{
			physicalChannelNumber = new List<uint>();
			virtualChannelNumber = new List<uint>();
			tag = new List<TagConfigEnum>();
			channelType = new List<ChannelTypeEnum>();
			// A missing quantity is handled exactly like voltage. For example, a null measuredID
			// with phase BN yields physical 34, virtual 2, tag V2N.
			if (!measuredID.HasValue || measuredID == QuantityMeasuredID.ID_QM_VOLTAGE)
			{
				switch (phase)
				{
				case PhaseID.ID_PHASE_AN:
					physicalChannelNumber.Add(33u);
					virtualChannelNumber.Add(1u);
					channelType.Add(ChannelTypeEnum.ElectricalVoltage);
					tag.Add(TagConfigEnum.V1N);
					return true;
				case PhaseID.ID_PHASE_BN:
					physicalChannelNumber.Add(34u);
					virtualChannelNumber.Add(2u);
					channelType.Add(ChannelTypeEnum.ElectricalVoltage);
					tag.Add(TagConfigEnum.V2N);
					return true;
				case PhaseID.ID_PHASE_CN:
					physicalChannelNumber.Add(35u);
					virtualChannelNumber.Add(3u);
					channelType.Add(ChannelTypeEnum.ElectricalVoltage);
					tag.Add(TagConfigEnum.V3N);
					return true;
				case PhaseID.ID_PHASE_AB:
					physicalChannelNumber.Add(44u);
					virtualChannelNumber.Add(12u);
					channelType.Add(ChannelTypeEnum.ElectricalVoltage);
					tag.Add(TagConfigEnum.V12);
					return true;
				case PhaseID.ID_PHASE_BC:
					physicalChannelNumber.Add(45u);
					virtualChannelNumber.Add(13u);
					channelType.Add(ChannelTypeEnum.ElectricalVoltage);
					tag.Add(TagConfigEnum.V23);
					return true;
				case PhaseID.ID_PHASE_CA:
					physicalChannelNumber.Add(46u);
					virtualChannelNumber.Add(14u);
					channelType.Add(ChannelTypeEnum.ElectricalVoltage);
					tag.Add(TagConfigEnum.V31);
					return true;
				case PhaseID.ID_PHASE_NG:
					physicalChannelNumber.Add(36u);
					virtualChannelNumber.Add(4u);
					channelType.Add(ChannelTypeEnum.ElectricalVoltage);
					tag.Add(TagConfigEnum.VN);
					return true;
				default:
					return false;
				}
			}
			// Current uses the same phase keys as voltage, but different channels. Line-to-line
			// and neutral currents sit in the 200 to 203 physical range, with virtual numbers 15
			// to 17 and 8.
			if (measuredID == QuantityMeasuredID.ID_QM_CURRENT)
			{
				switch (phase)
				{
				case PhaseID.ID_PHASE_AN:
					physicalChannelNumber.Add(37u);
					virtualChannelNumber.Add(5u);
					channelType.Add(ChannelTypeEnum.ElectricalCurrent);
					tag.Add(TagConfigEnum.I1);
					return true;
				case PhaseID.ID_PHASE_BN:
					physicalChannelNumber.Add(38u);
					virtualChannelNumber.Add(6u);
					channelType.Add(ChannelTypeEnum.ElectricalCurrent);
					tag.Add(TagConfigEnum.I2);
					return true;
				case PhaseID.ID_PHASE_CN:
					physicalChannelNumber.Add(39u);
					virtualChannelNumber.Add(7u);
					channelType.Add(ChannelTypeEnum.ElectricalCurrent);
					tag.Add(TagConfigEnum.I3);
					return true;
				case PhaseID.ID_PHASE_AB:
					physicalChannelNumber.Add(200u);
					virtualChannelNumber.Add(15u);
					channelType.Add(ChannelTypeEnum.ElectricalCurrent);
					tag.Add(TagConfigEnum.I12);
					return true;
				case PhaseID.ID_PHASE_BC:
					physicalChannelNumber.Add(201u);
					virtualChannelNumber.Add(16u);
					channelType.Add(ChannelTypeEnum.ElectricalCurrent);
					tag.Add(TagConfigEnum.I23);
					return true;
				case PhaseID.ID_PHASE_CA:
					physicalChannelNumber.Add(202u);
					virtualChannelNumber.Add(17u);
					channelType.Add(ChannelTypeEnum.ElectricalCurrent);
					tag.Add(TagConfigEnum.I31);
					return true;
				case PhaseID.ID_PHASE_NG:
					physicalChannelNumber.Add(203u);
					virtualChannelNumber.Add(8u);
					channelType.Add(ChannelTypeEnum.ElectricalCurrent);
					tag.Add(TagConfigEnum.IN);
					return true;
				default:
					return false;
				}
			}
			// Power adds the voltage channel first and then the current channel of the same phase.
			// For example, AB gives physical [44, 200], virtual [12, 15], tags [V12, I12] and
			// types [ElectricalVoltage, ElectricalCurrent].
			if (measuredID == QuantityMeasuredID.ID_QM_POWER)
			{
				switch (phase)
				{
				case PhaseID.ID_PHASE_AN:
					physicalChannelNumber.Add(33u);
					virtualChannelNumber.Add(1u);
					channelType.Add(ChannelTypeEnum.ElectricalVoltage);
					tag.Add(TagConfigEnum.V1N);
					physicalChannelNumber.Add(37u);
					virtualChannelNumber.Add(5u);
					channelType.Add(ChannelTypeEnum.ElectricalCurrent);
					tag.Add(TagConfigEnum.I1);
					return true;
				case PhaseID.ID_PHASE_BN:
					physicalChannelNumber.Add(34u);
					virtualChannelNumber.Add(2u);
					channelType.Add(ChannelTypeEnum.ElectricalVoltage);
					tag.Add(TagConfigEnum.V2N);
					physicalChannelNumber.Add(38u);
					virtualChannelNumber.Add(6u);
					channelType.Add(ChannelTypeEnum.ElectricalCurrent);
					tag.Add(TagConfigEnum.I2);
					return true;
				case PhaseID.ID_PHASE_CN:
					physicalChannelNumber.Add(35u);
					virtualChannelNumber.Add(3u);
					channelType.Add(ChannelTypeEnum.ElectricalVoltage);
					tag.Add(TagConfigEnum.V3N);
					physicalChannelNumber.Add(39u);
					virtualChannelNumber.Add(7u);
					channelType.Add(ChannelTypeEnum.ElectricalCurrent);
					tag.Add(TagConfigEnum.I3);
					return true;
				case PhaseID.ID_PHASE_AB:
					physicalChannelNumber.Add(44u);
					virtualChannelNumber.Add(12u);
					channelType.Add(ChannelTypeEnum.ElectricalVoltage);
					tag.Add(TagConfigEnum.V12);
					physicalChannelNumber.Add(200u);
					virtualChannelNumber.Add(15u);
					channelType.Add(ChannelTypeEnum.ElectricalCurrent);
					tag.Add(TagConfigEnum.I12);
					return true;
				case PhaseID.ID_PHASE_BC:
					physicalChannelNumber.Add(45u);
					virtualChannelNumber.Add(13u);
					channelType.Add(ChannelTypeEnum.ElectricalVoltage);
					tag.Add(TagConfigEnum.V23);
					physicalChannelNumber.Add(201u);
					virtualChannelNumber.Add(16u);
					channelType.Add(ChannelTypeEnum.ElectricalCurrent);
					tag.Add(TagConfigEnum.I23);
					return true;
				case PhaseID.ID_PHASE_CA:
					physicalChannelNumber.Add(46u);
					virtualChannelNumber.Add(14u);
					channelType.Add(ChannelTypeEnum.ElectricalVoltage);
					tag.Add(TagConfigEnum.V31);
					physicalChannelNumber.Add(202u);
					virtualChannelNumber.Add(17u);
					channelType.Add(ChannelTypeEnum.ElectricalCurrent);
					tag.Add(TagConfigEnum.I31);
					return true;
				case PhaseID.ID_PHASE_NG:
					physicalChannelNumber.Add(36u);
					virtualChannelNumber.Add(4u);
					channelType.Add(ChannelTypeEnum.ElectricalVoltage);
					tag.Add(TagConfigEnum.VN);
					physicalChannelNumber.Add(203u);
					virtualChannelNumber.Add(8u);
					channelType.Add(ChannelTypeEnum.ElectricalCurrent);
					tag.Add(TagConfigEnum.IN);
					return true;
				default:
					return false;
				}
			}
			// With no quantity given, the parameter decides. Only a StandardMeasurementParameter
			// whose Group is 42, 43 or 32 is accepted, and it maps to the voltage channels. Any
			// other parameter type or group returns false with empty lists.
			if (measuredID == QuantityMeasuredID.ID_QM_NONE)
			{
				StandardMeasurementParameter standardMeasurementParameter = param as StandardMeasurementParameter;
				if (standardMeasurementParameter == null)
				{
					return false;
				}
				if (standardMeasurementParameter.Group != (Group)42 && standardMeasurementParameter.Group != (Group)43 && standardMeasurementParameter.Group != (Group)32)
				{
					return false;
				}
				switch (phase)
				{
				case PhaseID.ID_PHASE_AN:
					physicalChannelNumber.Add(33u);
					virtualChannelNumber.Add(1u);
					channelType.Add(ChannelTypeEnum.ElectricalVoltage);
					tag.Add(TagConfigEnum.V1N);
					return true;
				case PhaseID.ID_PHASE_BN:
					physicalChannelNumber.Add(34u);
					virtualChannelNumber.Add(2u);
					channelType.Add(ChannelTypeEnum.ElectricalVoltage);
					tag.Add(TagConfigEnum.V2N);
					return true;
				case PhaseID.ID_PHASE_CN:
					physicalChannelNumber.Add(35u);
					virtualChannelNumber.Add(3u);
					channelType.Add(ChannelTypeEnum.ElectricalVoltage);
					tag.Add(TagConfigEnum.V3N);
					return true;
				case PhaseID.ID_PHASE_AB:
					physicalChannelNumber.Add(44u);
					virtualChannelNumber.Add(12u);
					channelType.Add(ChannelTypeEnum.ElectricalVoltage);
					tag.Add(TagConfigEnum.V12);
					return true;
				case PhaseID.ID_PHASE_BC:
					physicalChannelNumber.Add(45u);
					virtualChannelNumber.Add(13u);
					channelType.Add(ChannelTypeEnum.ElectricalVoltage);
					tag.Add(TagConfigEnum.V23);
					return true;
				case PhaseID.ID_PHASE_CA:
					physicalChannelNumber.Add(46u);
					virtualChannelNumber.Add(14u);
					channelType.Add(ChannelTypeEnum.ElectricalVoltage);
					tag.Add(TagConfigEnum.V31);
					return true;
				case PhaseID.ID_PHASE_NG:
					physicalChannelNumber.Add(36u);
					virtualChannelNumber.Add(4u);
					channelType.Add(ChannelTypeEnum.ElectricalVoltage);
					tag.Add(TagConfigEnum.VN);
					return true;
				default:
					return false;
				}
			}
			// Any other quantity, for example a measuredID that is neither voltage, current, power
			// nor none, yields false.
			return false;
		}

		/// <summary>
		/// Runs in two steps, and the second can override the first. If useTopology is set, every
		/// topology entry gets the given topology and every feeder ID entry gets 1. Then a
		/// container that holds the CONNECTION entry with value 12 but not the one with value 1 is
		/// forced to DELTA on feeder 2. For that case the network feeder parameters of recordInfo
		/// are also moved to feeder 2.
		/// </summary>
		private void ChangeTopology(ConfigurationParameterAndValueContainer configurationContianer, bool useTopology, TopologyEnum topology, ref PQDifRecordInfo recordInfo)
		{
			// These two entries are built only to test the container with Contains; neither is
			// ever added to it.
			ChannelConfiguration channelConfiguration = new ChannelConfiguration(StandardConfigurationEnum.CONNECTION, FENROBEXType.UIntEnum, 1u);
			ChannelConfiguration channelConfiguration2 = new ChannelConfiguration(StandardConfigurationEnum.CONNECTION, FENROBEXType.UIntEnum, 12u);
			if (useTopology)
			{
				ReplaceTopologyForConfigurations(configurationContianer, topology, 1u);
			}
			if (!configurationContianer.Contains(channelConfiguration) && configurationContianer.Contains(channelConfiguration2))
			{
				ReplaceTopologyForConfigurations(configurationContianer, TopologyEnum.DELTA, 2u);
				// Keeps the record's feeder parameters on the same feeder number, 2, that the
				// configuration entries were just given.
				this.ReplaceFeeders(ref recordInfo);
			}
		}

		/// <summary>
		/// Returns true for a container with no capture configuration entries, and Condition tags
		/// are skipped. Each matching value must be an FENROBEXValue&lt;byte&gt;, otherwise the cast
		/// throws InvalidCastException.
		/// </summary>
		private bool IsOnlyCurrentConfigurations(ConfigurationParameterAndValueContainer configurationContianer)
		{
			foreach (ConfigurationParameterAndValue current in from p in configurationContianer.GetAllConfigurationsParameterAndValues()
			where p.ConfigurationParameter is StandardConfiguration && ((StandardConfiguration)p.ConfigurationParameter).ParameterEnum == StandardConfigurationEnum.CaptureConfiguration
			select p)
			{
				TagConfigEnum tagConfigEnum = (TagConfigEnum)((FENROBEXValue<byte>)current.ConfigurationValue).Value;
				// Stops at the first capture tag that is neither Condition nor a current tag, so a
				// single voltage tag makes the result false.
				if (tagConfigEnum != TagConfigEnum.Condition && !FENROBEX.Data.Measurements.Utils.TagPhaseUtils.IsTagOfCurrentType(tagConfigEnum))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Copies the feeder ID and topology of mergeTo onto the entries of mergeFrom, then appends
		/// mergeFrom to mergeTo. If mergeTo lacks either entry, neither container is changed and
		/// the result is false.
		/// </summary>
		private bool MergeConfigurationsAndChangeFeederIDAndTopology(ConfigurationParameterAndValueContainer mergeFrom, ConfigurationParameterAndValueContainer mergeTo)
		{
			IEnumerable<ConfigurationParameterAndValue> enumerable = from p in mergeTo.GetAllConfigurationsParameterAndValues()
			where p.ConfigurationParameter is StandardConfiguration && ((StandardConfiguration)p.ConfigurationParameter).ParameterEnum == StandardConfigurationEnum.CaptureFeederID
			select p;
			IEnumerable<ConfigurationParameterAndValue> enumerable2 = from p in mergeTo.GetAllConfigurationsParameterAndValues()
			where p.ConfigurationParameter is StandardConfiguration && ((StandardConfiguration)p.ConfigurationParameter).ParameterEnum == StandardConfigurationEnum.CaptureTopology
			select p;
			// Only the first feeder ID entry and the first topology entry are used; any later ones
			// are ignored.
			if (enumerable.Count() > 0 && enumerable2.Count() > 0)
			{
				// A feeder ID value must be an FENROBEXValue<uint> and a topology value an
				// FENROBEXValue<byte>, otherwise the cast throws.
				uint value = ((FENROBEXValue<uint>)enumerable.First().ConfigurationValue).Value;
				TopologyEnum value2 = (TopologyEnum)((FENROBEXValue<byte>)enumerable2.First().ConfigurationValue).Value;
				// Rewriting mergeFrom before AddRange means the appended entries already carry
				// mergeTo's feeder and topology.
				ReplaceTopologyForConfigurations(mergeFrom, value2, value);
				mergeTo.AddRange(mergeFrom);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Sets FeederNumber to 2 on each NetworkFeederMeasurementParameter in the record and
		/// leaves every other parameter untouched. The objects are changed in place; the list
		/// itself keeps its members and their order.
		/// </summary>
		private void ReplaceFeeders(ref PQDifRecordInfo recordInfo)
		{
			foreach (MeasurementParameterBase parameter in recordInfo.Parameters)
			{
				NetworkFeederMeasurementParameter networkFeederMeasurementParameter = parameter as NetworkFeederMeasurementParameter;
				if (networkFeederMeasurementParameter != null)
				{
					networkFeederMeasurementParameter.FeederNumber = 2u;
				}
			}
		}

		/// <summary>
		/// Both value objects are created once and shared by every matching entry. Each
		/// CaptureTopology and CaptureFeederID entry is replaced with status OK. Entries of other
		/// kinds, and non-standard parameters, keep their values. A container with no matching
		/// entries is left as it was.
		/// </summary>
		private static void ReplaceTopologyForConfigurations(ConfigurationParameterAndValueContainer configurationContianer, TopologyEnum topology, uint feederNumber)
		{
			// The topology is stored as a byte. This matches the byte cast that
			// MergeConfigurationsAndChangeFeederIDAndTopology uses to read it back.
			FENROBEXValue<byte> configurationValue = new FENROBEXValue<byte>((byte)topology, FENROBEXType.UIntEnum);
			FENROBEXValue<uint> configurationValue2 = new FENROBEXValue<uint>(feederNumber, FENROBEXType.UINT4);
			foreach (ConfigurationParameterBase item in configurationContianer.GetAllConfigurationsParameter())
			{
				StandardConfiguration standardConfiguration = item as StandardConfiguration;
				if (standardConfiguration != null && standardConfiguration.ParameterEnum == StandardConfigurationEnum.CaptureTopology)
				{
					configurationContianer[item] = new ConfigurationParameterAndValue(item, configurationValue, PQZStatus.OK, null);
				}
				if (standardConfiguration != null && standardConfiguration.ParameterEnum == StandardConfigurationEnum.CaptureFeederID)
				{
					configurationContianer[item] = new ConfigurationParameterAndValue(item, configurationValue2, PQZStatus.OK, null);
				}
			}
		}

		/// <summary>
		/// Several PQDIF codes collapse onto one engine topology. The 2.5-element and 3-element wye
		/// and None all become WYE, while 2-element delta and 2-element 2-phase both become
		/// _2ELEMENT_DELTA. Any code not listed throws NotSupportedException, so a new PQDIF
		/// topology needs a case here before it can be read.
		/// </summary>
		private TopologyEnum ConvertPqdifTopologyToPQZTopoloyg(PQDIFTopologyEnum pqdifTopology)
		{
			switch (pqdifTopology)
			{
			case PQDIFTopologyEnum.ID_SINGLE_PHASE:
				return TopologyEnum.SINGLE_LN;
			case PQDIFTopologyEnum.ID_2ELEMENT_DELTA:
				return TopologyEnum._2ELEMENT_DELTA;
			case PQDIFTopologyEnum.ID_2_5ELEMENT_WYE:
			case PQDIFTopologyEnum.ID_3ELMENT_WYE:
				return TopologyEnum.WYE;
			case PQDIFTopologyEnum.ID_3ELEMENT_DELTA:
				return TopologyEnum.DELTA;
			case PQDIFTopologyEnum.ID_SPLIT_PHASE:
				return TopologyEnum.SplitPhase;
			case PQDIFTopologyEnum.ID_2ELEMENT_2PHASE:
				return TopologyEnum._2ELEMENT_DELTA;
			case PQDIFTopologyEnum.None:
				return TopologyEnum.WYE;
			default:
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Folds the alternative phase namings onto the standard ones: Ra, Sa and Ta map to A_N, B_N
		/// and C_N, Neutral to N_G, and the differences RsDiff, StDiff and TrDiff to A_B, B_C and C_A.
		/// The anticlockwise names map by position: the first three to A_N, B_N and C_N, the fourth
		/// to N_G, and the last three to A_B, B_C and C_A. For example, AntiClockwiseBFlicker becomes
		/// A_B. Values that are not listed come back unchanged.
		/// </summary>
		private PhaseMeasurementEnum GetPhase(PhaseMeasurementEnum phase)
		{
			switch (phase)
			{
			case PhaseMeasurementEnum.Ra:
			case PhaseMeasurementEnum.AntiClockwiseA:
				return PhaseMeasurementEnum.A_N;
			case PhaseMeasurementEnum.Sa:
			case PhaseMeasurementEnum.AntiClockwiseB:
				return PhaseMeasurementEnum.B_N;
			case PhaseMeasurementEnum.Ta:
			case PhaseMeasurementEnum.AntiClockwiseC:
				return PhaseMeasurementEnum.C_N;
			case PhaseMeasurementEnum.Neutral:
			case PhaseMeasurementEnum.AntiClockwiseAFlicker:
				return PhaseMeasurementEnum.N_G;
			case PhaseMeasurementEnum.RsDiff:
			case PhaseMeasurementEnum.AntiClockwiseBFlicker:
				return PhaseMeasurementEnum.A_B;
			case PhaseMeasurementEnum.StDiff:
			case PhaseMeasurementEnum.AntiClockwiseCFlicker:
				return PhaseMeasurementEnum.B_C;
			case PhaseMeasurementEnum.TrDiff:
			case PhaseMeasurementEnum.AntiClockwiseNeutral:
				return PhaseMeasurementEnum.C_A;
			// The sequence components are also folded, although they are not part of the naming
			// table above. ASequenceComponent becomes A_N, and the S0, S1 and S2 components all
			// become ThreePhase.
			case PhaseMeasurementEnum.ASequenceComponent:
				return PhaseMeasurementEnum.A_N;
			case PhaseMeasurementEnum.S0SequenceComponent:
			case PhaseMeasurementEnum.S1SequenceComponent:
			case PhaseMeasurementEnum.S2SequenceComponent:
				return PhaseMeasurementEnum.ThreePhase;
			default:
				return phase;
			}
		}

		/// <summary>
		/// The alternative names listed here are exactly those that GetPhase folds onto A_B, B_C or
		/// C_A. Keep this list and GetPhase in sync.
		/// </summary>
		private bool IsDeferentialPhase(PhaseMeasurementEnum phase)
		{
			switch (phase)
			{
			case PhaseMeasurementEnum.A_B:
			case PhaseMeasurementEnum.B_C:
			case PhaseMeasurementEnum.C_A:
			// Ua_s, Ub_s and Uc_s also count as differential.
			case PhaseMeasurementEnum.Ua_s:
			case PhaseMeasurementEnum.Ub_s:
			case PhaseMeasurementEnum.Uc_s:
			case PhaseMeasurementEnum.RsDiff:
			case PhaseMeasurementEnum.StDiff:
			case PhaseMeasurementEnum.TrDiff:
			case PhaseMeasurementEnum.AntiClockwiseBFlicker:
			case PhaseMeasurementEnum.AntiClockwiseCFlicker:
			case PhaseMeasurementEnum.AntiClockwiseNeutral:
				return true;
			}
			// Every value not listed returns false, for example A_N, N_G and ThreePhase.
			return false;
		}

		private void HandleProgressChanged()
		{
			// The null check avoids a NullReferenceException when there are no subscribers.
			// Subscribers receive _progress as it is at call time, so callers must update
			// _progress first.
			if (this.ProgressChange != null)
			{
				this.ProgressChange(this._progress);
			}
		}
	}
}
