/*
 * Builds per-channel configuration records for one chunk of measurement data from time-stamped
 * configuration histories, and picks the channel used as the frequency reference.
 * InitConfigurationsOfChannel reads a fixed set of settings for one channel within the chunk's
 * time range. For each setting it keeps the most recently updated value and falls back to a
 * default when the setting is absent or stored as a different value type. Some factors and the DC
 * offset are taken first from the channel's own formatted data and only otherwise from the
 * configuration history. GetSystemFrequency and GetFrequencyChannel then choose the frequency
 * channel from the built records, and InitRequestedParametersToCalc registers the requested
 * parameters on the data object.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Data.Binary.Chunks.Data;
using FENROBEX.Data.Binary.Chunks.Data.Channels;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.MathProcessor;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Server.MathProcessor.Data;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Configurations.ElectricalMapping.ByID;
using FENROBEX.Data.Common.Values;
using TelroLor;

namespace FENROBEX.Server.MathProcessor.Utils
{
	public static partial class DataObjectBuilderUtils
	{
		/// <summary>
		/// Returns null when the channel key has no configuration history. Otherwise every setting
		/// gets a value from the history within the chunk range, from channelData, or from a
		/// default.
		/// </summary>
		private static ConfigurationsOfChannel InitConfigurationsOfChannel(Dictionary<Tuple<uint, Guid>, IDConfigurationCollectionByTime<BaseValue>> channelsConfigurations,
																			Tuple<uint,Guid> channelID,
																			IFormatedData channelData,
																			Int64 chunkStartTime,
																			Int64 chunkEndTime)
		{
			bool exactlyCovers;

			if(!channelsConfigurations.ContainsKey(channelID))
			{
				return null;
			}

			// The tag is read first because it decides which of the two scale factors below is
			// looked up.
			IDConfigurationsSortedByTime<BaseValue> valueList = channelsConfigurations[channelID].GetInTimeRange(StandardConfigurationEnum.TagConfig, chunkStartTime, chunkEndTime, out exactlyCovers);
			TagConfigEnum tag = TagConfigEnum.NONE;

			bool isCurrentType = false;
			if(valueList != null && valueList.Count > 0)
			{
				// Only the most updated entry in the range counts. If it is not a byte value, the
				// `as` cast gives null, so the tag stays NONE and isCurrentType stays false.
				FENROBEXValue<byte> phaseTag = valueList.GetMostUpdatedValue().Value as FENROBEXValue<byte>;

				if(phaseTag != null)
				{
					tag = (TagConfigEnum)phaseTag.Value;
					isCurrentType = TagPhaseUtils.IsTagOfCurrentType(tag);
				}
			}

			uint vc = 0;
			// Exactly one of vc and ic is read. A voltage-type or unknown tag reads VscaleFactor
			// and leaves ic at 0, while a current-type tag reads CscaleFactor and leaves vc at 0.
			if (!isCurrentType)
			{
				valueList = channelsConfigurations[channelID].GetInTimeRange(StandardConfigurationEnum.VscaleFactor, chunkStartTime, chunkEndTime, out exactlyCovers);

				if (valueList != null && valueList.Count > 0)
				{
					FENROBEXValue<uint> vcValue = valueList.GetMostUpdatedValue().Value as FENROBEXValue<uint>;

					if (vcValue != null)
					{
						vc = vcValue.Value;
					}
				}
			}

			uint ic= 0;
			if (isCurrentType)
			{
				valueList = channelsConfigurations[channelID].GetInTimeRange(StandardConfigurationEnum.CscaleFactor, chunkStartTime, chunkEndTime, out exactlyCovers);

				if (valueList != null && valueList.Count > 0)
				{
					FENROBEXValue<uint> icValue = valueList.GetMostUpdatedValue().Value as FENROBEXValue<uint>;

					if(icValue != null)
					{
						ic = icValue.Value;
					}
				}
			}

			// Without a stored byte topology value, the channel is treated as WYE.
			TopologyEnum topology = TopologyEnum.WYE;
			valueList = channelsConfigurations[channelID].GetInTimeRange(StandardConfigurationEnum.STD_TOPOLOGY_TYPE, chunkStartTime, chunkEndTime, out exactlyCovers);

			if (valueList != null && valueList.Count > 0)
			{
				FENROBEXValue<byte> topologyValue = valueList.GetMostUpdatedValue().Value as FENROBEXValue<byte>;

				if (topologyValue != null)
				{
					topology = (TopologyEnum)topologyValue.Value;
				}
			}

			double voltageNominal = 0;
			valueList = channelsConfigurations[channelID].GetInTimeRange(StandardConfigurationEnum.VoltageNominal, chunkStartTime, chunkEndTime, out exactlyCovers);

			if (valueList != null && valueList.Count > 0)
			{
				FENROBEXValue<Double> nominalValue = valueList.GetMostUpdatedValue().Value as FENROBEXValue<Double>;

				if (nominalValue != null)
				{
					voltageNominal = nominalValue.Value;
				}
			}

			float vFactor = 1;
			// A MultFactor on the channel's own data takes precedence over the configured one. A
			// null channelData also falls through to the configuration, and with neither source
			// the factor stays 1.
			if (channelData?.MultFactor != null)
			{
				vFactor = (float)channelData.MultFactor;
			}
			else
			{
				valueList = channelsConfigurations[channelID].GetInTimeRange(StandardConfigurationEnum.MultFactor, chunkStartTime, chunkEndTime, out exactlyCovers);

				if (valueList != null && valueList.Count > 0)
				{
					FENROBEXValue<float> phaseValue = valueList.GetMostUpdatedValue().Value as FENROBEXValue<float>;

					if (phaseValue != null)
					{
						vFactor = (float)phaseValue.Value;
					}
				}
			}

			float iFactor = 1;
			// Same precedence as vFactor, using MultFactorVI from the data first and then from the
			// configuration.
			if (channelData?.MultFactorVI != null)
			{
				iFactor = (float)channelData.MultFactorVI;
			}
			else
			{
				valueList = channelsConfigurations[channelID].GetInTimeRange(StandardConfigurationEnum.MultFactorVI, chunkStartTime, chunkEndTime, out exactlyCovers);

				if (valueList != null && valueList.Count > 0)
				{
					FENROBEXValue<float> phaseValue = valueList.GetMostUpdatedValue().Value as FENROBEXValue<float>;

					if (phaseValue != null)
					{
						iFactor = (float)phaseValue.Value;
					}
				}
			}

			float vA = 1;
			valueList = channelsConfigurations[channelID].GetInTimeRange(StandardConfigurationEnum.RangeMultFactorV, chunkStartTime, chunkEndTime, out exactlyCovers);

			if (valueList != null && valueList.Count > 0)
			{
				FENROBEXValue<float> phaseValue = valueList.GetMostUpdatedValue().Value as FENROBEXValue<float>;

				if (phaseValue != null)
				{
					vA = (float)phaseValue.Value;
				}
			}

			float iA = 1;
			valueList = channelsConfigurations[channelID].GetInTimeRange(StandardConfigurationEnum.RangeMultFactorI, chunkStartTime, chunkEndTime, out exactlyCovers);

			if (valueList != null && valueList.Count > 0)
			{
				FENROBEXValue<float> phaseValue = valueList.GetMostUpdatedValue().Value as FENROBEXValue<float>;

				if (phaseValue != null)
				{
					iA = (float)phaseValue.Value;
				}
			}

			float vB = 1;
			valueList = channelsConfigurations[channelID].GetInTimeRange(StandardConfigurationEnum.RangeMultFactorV_2, chunkStartTime, chunkEndTime, out exactlyCovers);

			if (valueList != null && valueList.Count > 0)
			{
				FENROBEXValue<float> phaseValue = valueList.GetMostUpdatedValue().Value as FENROBEXValue<float>;

				if (phaseValue != null)
				{
					vB = (float)phaseValue.Value;
				}
			}

			float vC = 1;
			valueList = channelsConfigurations[channelID].GetInTimeRange(StandardConfigurationEnum.RangeMultFactorV_3, chunkStartTime, chunkEndTime, out exactlyCovers);

			if (valueList != null && valueList.Count > 0)
			{
				FENROBEXValue<float> phaseValue = valueList.GetMostUpdatedValue().Value as FENROBEXValue<float>;

				if (phaseValue != null)
				{
					vC = (float)phaseValue.Value;
				}
			}

			float dcOffsetV = 0;
			// The DC offset follows the same data-first precedence but defaults to 0 instead of 1.
			if (channelData?.DCOffset != null)
			{
				dcOffsetV = (float)channelData.DCOffset;
			}
			else
			{
				valueList = channelsConfigurations[channelID].GetInTimeRange(StandardConfigurationEnum.DCOffset, chunkStartTime, chunkEndTime, out exactlyCovers);

				if (valueList != null && valueList.Count > 0)
				{
					FENROBEXValue<float> phaseValue = valueList.GetMostUpdatedValue().Value as FENROBEXValue<float>;

					if (phaseValue != null)
					{
						dcOffsetV = (float)phaseValue.Value;
					}
				}
			}

			// Channel type defaults to none; it is needed below to resolve the phase of virtual
			// channels.
			ChannelTypeEnum channelType = ChannelTypeEnum.none;
			valueList = channelsConfigurations[channelID].GetInTimeRange(StandardConfigurationEnum.CHANNEL_TYPE, chunkStartTime, chunkEndTime, out exactlyCovers);

			if (valueList != null && valueList.Count > 0)
			{
				FENROBEXValue<byte> channelValue = valueList.GetMostUpdatedValue().Value as FENROBEXValue<byte>;

				if (channelValue != null)
				{
					channelType = (ChannelTypeEnum)channelValue.Value;
				}
			}

			// Both nominal scales default to 0 when not configured or not stored as float values.
			float nominalV = 0;
			valueList = channelsConfigurations[channelID].GetInTimeRange(StandardConfigurationEnum.VoltageNominalScale, chunkStartTime, chunkEndTime, out exactlyCovers);

			if (valueList != null && valueList.Count > 0)
			{
				FENROBEXValue<float> nominalVValue = valueList.GetMostUpdatedValue().Value as FENROBEXValue<float>;

				if (nominalVValue != null)
				{
					nominalV = nominalVValue.Value;
				}
			}

			float nominalI = 0;
			valueList = channelsConfigurations[channelID].GetInTimeRange(StandardConfigurationEnum.CurrentNominalScale, chunkStartTime, chunkEndTime, out exactlyCovers);

			if (valueList != null && valueList.Count > 0)
			{
				FENROBEXValue<float> nominalIValue = valueList.GetMostUpdatedValue().Value as FENROBEXValue<float>;

				if (nominalIValue != null)
				{
					nominalI = nominalIValue.Value;
				}
			}

			// The phase is derived from the tag read at the start, so a missing or mistyped tag
			// converts NONE.
			PhaseMeasurementEnum phase = TagPhaseUtils.ConvertTagToPhase(tag);

			// A virtual channel whose tag maps to no phase is treated as a summation channel. For
			// example, tag NONE on a VIRTUAL channel gives Summation, while the same tag on any
			// other channel type keeps None.
			if(phase == PhaseMeasurementEnum.None && channelType == ChannelTypeEnum.VIRTUAL)
			{
				phase =  PhaseMeasurementEnum.Summation;
			}

			// The arguments follow the constructor's parameter order, in which iFactor comes after
			// dcOffsetV rather than beside vFactor. Only the uint part of the channel key is
			// passed.
			return new ConfigurationsOfChannel(topology, channelID.Item1, vc, ic, phase, voltageNominal, vFactor, vA, iA, vB, vC, dcOffsetV, iFactor, nominalV, nominalI, channelType);
		}

		/// <summary>
		/// Both out values are always assigned. The nominal frequency enum depends on
		/// freqNominalDouble alone, whichever channel is chosen.
		/// </summary>
		private static void GetSystemFrequency(Dictionary<Tuple<uint, Guid>, ConfigurationsOfChannel> configurationsOfChannels, Guid compFreqID, uint? frequencyChannel, double freqNominalDouble, out ConfigurationsOfChannel frequencyChannelConfiguration, out BaseFrequencyEnum freqSystemNominal)
		{
			if (frequencyChannel.HasValue)
			{
				Tuple <uint, Guid> freqChIDTuple = new Tuple<uint, Guid>(frequencyChannel.Value, compFreqID);
				// The explicit channel is paired with compFreqID as its Guid; the indexer throws
				// KeyNotFoundException if no record was built for that pair.
				frequencyChannelConfiguration = configurationsOfChannels[freqChIDTuple];
			}
			else
			{
				// Without an explicit channel, a phase-A channel is searched for, and the result
				// may be null.
				frequencyChannelConfiguration = GetFrequencyChannel(configurationsOfChannels);
			}

			freqSystemNominal = CalculationUtils.GetFreqNominalEnum(freqNominalDouble);
		}

		private static ConfigurationsOfChannel GetFrequencyChannel(Dictionary<Tuple<uint, Guid>, ConfigurationsOfChannel> configurationsOfChannels)
		{
			// Returns the first record whose phase is PA in the dictionary's enumeration order, so
			// with several phase-A channels the choice depends on that order.
			foreach (ConfigurationsOfChannel config in configurationsOfChannels.Values)
			{
				if (config.Phase == PhaseMeasurementEnum.PA)
				{
					return config;
				}
			}

			// With no phase-A channel, the caller receives a null frequency configuration.
			return null;
		}


		private static void InitRequestedParametersToCalc(List<StandardMeasurementParameter> parameters, ref MathProcessorDataObject dataObject, bool needToNotCalculateSomeParameters, Dictionary<StandardMeasurementParameter, bool> posibleNotToCalculateParameters)
		{
			foreach (StandardMeasurementParameter parameter in parameters)
			{
				// The clone, not the caller's instance, is what gets handed to the data object.
				StandardMeasurementParameter _parameter = parameter.Clone() as StandardMeasurementParameter;

				// The lookup uses the original parameter as the key; a missing key leaves the
				// parameter to be calculated. An exception from AddRequestedParameter is
				// swallowed, and that parameter is skipped while the loop continues.
				try
				{
					bool notToCalculateItIsEvent = false;
					bool isNotToCalculate;
					// Short-circuit evaluation means the dictionary is never read when
					// needToNotCalculateSomeParameters is false. A parameter is flagged only if
					// its entry exists and is true.
					if (needToNotCalculateSomeParameters && posibleNotToCalculateParameters.TryGetValue(parameter, out isNotToCalculate) && isNotToCalculate)
					{
						notToCalculateItIsEvent = true;
					}
					// Flagged parameters are still added, just with notToCalculateItIsEvent set to
					// true.
					dataObject.AddRequestedParameter(_parameter, notToCalculateItIsEvent);
				}
				catch
				{
				}
			}
		}

	}
}
