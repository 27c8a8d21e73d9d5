/*
 * Turns one PQDIF record into base data records in _recordsContainer, and can also describe a
 * record without storing anything. For each data source, a monitor and observation pair is chosen
 * by recordCounter. Each channel's time series becomes a vector of second offsets and a vector of
 * absolute times. Channels whose offset vectors match exactly share one record and its measurement
 * container, tracked through _baseDataRecIDToTimeStamps and _syncIntervals under the same integer
 * key. The remaining members map phases to channel numbers, pick reference voltage and current
 * channels, average values and compare timestamp vectors with a tolerance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.PQDif.Common.ID;
using FENROBEX.PQDif.Common.Public;
using FENROBEX.PQDIFEngine.Common.Public;
using TelroLor;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.Common;
using FENROBEX.Common;
using FENROBEX.Translator;
using FENROBEX.PQDif;
using MathNet.Numerics;
using System.Numerics;
using MathNet.Numerics.LinearAlgebra.Double;

namespace FENROBEX.Data.Protocols.PQDIF
{
    public partial class PQSPQDIFEngine
    {
        /// <summary>
        /// Maps a phase to a channel number: AN and BN return the class constants ID_PHASE_AN and
        /// ID_PHASE_BN, CN gives 3, NG gives 4, the line-to-line phases AB, BC and CA give 12, 13
        /// and 14, and any other phase falls back to 0.
        /// </summary>
        private int ConvertPhaseIDToChannelNumber(PhaseID phase)
        {
            switch (phase)
            {
                case PhaseID.ID_PHASE_AN:
                    return ID_PHASE_AN;
                case PhaseID.ID_PHASE_BN:
                    return ID_PHASE_BN;
                case PhaseID.ID_PHASE_CN:
                    return 3;
                case PhaseID.ID_PHASE_NG:
                    return 4;
                case PhaseID.ID_PHASE_AB:
                    return 12;
                case PhaseID.ID_PHASE_BC:
                    return 13;
                case PhaseID.ID_PHASE_CA:
                    return 14;
                default :
                    return 0;
            }
        }


        /// <summary>
        /// Collects reference channels in a fixed order: voltage for AN, BN, CN, AB, BC and CA,
        /// then current for the same six phases. List.Find keeps only the first match for each
        /// pair, and missing pairs are left out, so the result holds 0 to 12 channels. A position
        /// in the result does not identify a phase: with only AN voltage and AN current present,
        /// the current lands at index 1.
        /// </summary>
        private List<PQDIFOneChannelInstanceWithInfo> GetRefrenseChannel(List<PQDIFOneChannelInstanceWithInfo> channels)
        {
            

            PQDIFOneChannelInstanceWithInfo channel;
            List<PQDIFOneChannelInstanceWithInfo> chanelsRefrence = new List<PQDIFOneChannelInstanceWithInfo>();

            // get voltage reference
            channel = channels.Find(p => p.ChannelDefinition.Phase == FENROBEX.PQDif.Common.ID.PhaseID.ID_PHASE_AN && p.ChannelDefinition.QuantityMeasured == FENROBEX.PQDif.Common.ID.QuantityMeasuredID.ID_QM_VOLTAGE);
            if (channel != null)
            {
                chanelsRefrence.Add(channel);
            }
            //get voltage B
            channel = channels.Find(p => p.ChannelDefinition.Phase == FENROBEX.PQDif.Common.ID.PhaseID.ID_PHASE_BN && p.ChannelDefinition.QuantityMeasured == FENROBEX.PQDif.Common.ID.QuantityMeasuredID.ID_QM_VOLTAGE);
            if (channel != null)
            {
                chanelsRefrence.Add(channel);
            }
            //get voltage C
            channel = channels.Find(p => p.ChannelDefinition.Phase == FENROBEX.PQDif.Common.ID.PhaseID.ID_PHASE_CN && p.ChannelDefinition.QuantityMeasured == FENROBEX.PQDif.Common.ID.QuantityMeasuredID.ID_QM_VOLTAGE);
            if (channel != null)
            {
                chanelsRefrence.Add(channel);
            }
            // get voltage line A to B
            channel = channels.Find(p => p.ChannelDefinition.Phase == FENROBEX.PQDif.Common.ID.PhaseID.ID_PHASE_AB && p.ChannelDefinition.QuantityMeasured == FENROBEX.PQDif.Common.ID.QuantityMeasuredID.ID_QM_VOLTAGE);
            if (channel != null)
            {
                chanelsRefrence.Add(channel);
            }
            //get voltage line B to C
            channel = channels.Find(p => p.ChannelDefinition.Phase == FENROBEX.PQDif.Common.ID.PhaseID.ID_PHASE_BC && p.ChannelDefinition.QuantityMeasured == FENROBEX.PQDif.Common.ID.QuantityMeasuredID.ID_QM_VOLTAGE);
            if (channel != null)
            {
                chanelsRefrence.Add(channel);
            }
            //get voltage line C to A
            channel = channels.Find(p => p.ChannelDefinition.Phase == FENROBEX.PQDif.Common.ID.PhaseID.ID_PHASE_CA && p.ChannelDefinition.QuantityMeasured == FENROBEX.PQDif.Common.ID.QuantityMeasuredID.ID_QM_VOLTAGE);
            if (channel != null)
            {
                chanelsRefrence.Add(channel);
            }
            //get A current
            channel = channels.Find(p => p.ChannelDefinition.Phase == FENROBEX.PQDif.Common.ID.PhaseID.ID_PHASE_AN && p.ChannelDefinition.QuantityMeasured == FENROBEX.PQDif.Common.ID.QuantityMeasuredID.ID_QM_CURRENT);
            if (channel != null)
            {
                chanelsRefrence.Add(channel);
            }
            // get current B
            channel = channels.Find(p => p.ChannelDefinition.Phase == FENROBEX.PQDif.Common.ID.PhaseID.ID_PHASE_BN && p.ChannelDefinition.QuantityMeasured == FENROBEX.PQDif.Common.ID.QuantityMeasuredID.ID_QM_CURRENT);
            if (channel != null)
            {
                chanelsRefrence.Add(channel);
            }
            //get current  C
            channel = channels.Find(p => p.ChannelDefinition.Phase == FENROBEX.PQDif.Common.ID.PhaseID.ID_PHASE_CN && p.ChannelDefinition.QuantityMeasured == FENROBEX.PQDif.Common.ID.QuantityMeasuredID.ID_QM_CURRENT);
            if (channel != null)
            {
                chanelsRefrence.Add(channel);
            }
            // get current A-B
            channel = channels.Find(p => p.ChannelDefinition.Phase == FENROBEX.PQDif.Common.ID.PhaseID.ID_PHASE_AB && p.ChannelDefinition.QuantityMeasured == FENROBEX.PQDif.Common.ID.QuantityMeasuredID.ID_QM_CURRENT);
            if (channel != null)
            {
                chanelsRefrence.Add(channel);
            }
            //get current B-C
            channel = channels.Find(p => p.ChannelDefinition.Phase == FENROBEX.PQDif.Common.ID.PhaseID.ID_PHASE_BC && p.ChannelDefinition.QuantityMeasured == FENROBEX.PQDif.Common.ID.QuantityMeasuredID.ID_QM_CURRENT);
            if (channel != null)
            {
                chanelsRefrence.Add(channel);
            }
            //get current  C - A
            channel = channels.Find(p => p.ChannelDefinition.Phase == FENROBEX.PQDif.Common.ID.PhaseID.ID_PHASE_CA && p.ChannelDefinition.QuantityMeasured == FENROBEX.PQDif.Common.ID.QuantityMeasuredID.ID_QM_CURRENT);
            if (channel != null)
            {
                chanelsRefrence.Add(channel);
            }

            return chanelsRefrence;
        }

        /// <summary>
        /// function build one pqz recoed
        /// </summary>
        /// <param name="pqdifRecord">pqdif record</param>
        /// <param name="recordCounter">record counter</param>
        /// <param name="syncTimeIntervals">collection of all sync time intervals</param>
        private void ConvertPQDIFRecordToOnePQZReord(FENROBEX.PQDif.Common.Public.PQDIFRecord pqdifRecord, int recordCounter, ref List<double> syncTimeIntervals, out PQDifRecordInfo recordInfo, out List<string> logError)
        {
            // Both outputs are created fresh, so they report only on this record, and problems are
            // collected as text instead of being thrown.
            recordInfo = new PQDifRecordInfo();
			logError = new List<string>();

			foreach (FENROBEX.PQDif.Common.Public.PQDIFDataSourceRecord dataSourse in pqdifRecord.DataSourceRecords)
			{
				// With IsNewDataSourceRecords the pair is read from slots 0 and 1. Otherwise the
				// pairs lie back to back, so recordCounter 3 reads the monitor from slot 6 and the
				// observation from slot 7.
				int monitorRecordIndex = 0;
				int observationRecordIndex = 1;
				if (!pqdifRecord.IsNewDataSourceRecords)
				{
					monitorRecordIndex = recordCounter * 2;
					observationRecordIndex = (recordCounter * 2) + 1;
				}

                // The as casts give null when a slot holds another record type. A null observation
                // skips the data source, while monitorRecord is dereferenced later for its nominal
                // frequency.
                PQDIFMonitorRecord monitorRecord = dataSourse.InnerDataSourceDataAndInfo[monitorRecordIndex] as PQDIFMonitorRecord;
                PQDIFObservationRecord observationRecord = dataSourse.InnerDataSourceDataAndInfo[observationRecordIndex] as PQDIFObservationRecord;

                if (observationRecord != null)
                {
                    recordInfo.Name = observationRecord.ObservationName;
                    PQZDateTime recordStartTime = observationRecord.TimeStart;
                    foreach (PQDIFOneChannelInstance channelInstance in observationRecord.ChannelInstancesCollection)
                    {
                        uint channelDefinitionIndex = channelInstance.ChannelDefnIdx;
                        // This interval comes from the channel definition's first series
                        // definition and is passed on next to the interval rebuilt from the actual
                        // timestamps.
                        SyncInterval syncInterval = dataSourse.ChannelDefinitions.ElementAt((int)channelDefinitionIndex)
                                           .SeriesDefinitions.First().SyncData;

                        // The channel counts as waveform if any series definition from index 1 up
                        // to the instance's series count passes CheckIfParameterIsWaveform. The
                        // flag only changes how BuildSyncIntervalFromTimes builds the interval
                        // when a new record is created.
                        bool waveform = false;
                        for (int i = 1; i < channelInstance.ElmementSeriesInstaces.Count; i++)
                        {
                            PQDIFOneChannelDefinition channelDefinition = dataSourse.ChannelDefinitions[(int)channelDefinitionIndex];
                            if (this.CheckIfParameterIsWaveform(channelDefinition.SeriesDefinitions[i]))
                            {
                                waveform = true;
                                break;
                            }
                        }

                        List<PQZDateTime> timeVector = new List<PQZDateTime>();
						List<double> secondsVector = new List<double>();
						// A channel needs at least a time series and one data series. With fewer,
						// it is logged and yields no data, and the loop moves on.
						if (channelInstance.ElmementSeriesInstaces.Count < 2)
						{
							logError.Add("Channel instance with channel definition number " + channelDefinitionIndex + " must have at least one time and one data vector");
						}
						else
						{
							int timeElementSeriesIndex = FindTimeVectorInChannelDefinition(dataSourse.ChannelDefinitions[(int)channelDefinitionIndex]);

							// A channel definition with no time series is logged and skipped, and
							// processing continues with the next channel instance.
							if (timeElementSeriesIndex == -1)
							{
								logError.Add("Channel instance with channel definition number " + channelDefinitionIndex + " doesnt have a time vector.(Skipped)");
								continue;
							}

							PQDIFOneSeriesInstance timeElementSeriesInstance = channelInstance.ElmementSeriesInstaces[timeElementSeriesIndex];
							PQZDateTime startTime = new PQZDateTime(recordStartTime.TicksTelroLor);

							PQDIFOneSeriesDefinition timeSeriesDefinition = dataSourse.ChannelDefinitions[(int)channelDefinitionIndex].SeriesDefinitions[timeElementSeriesIndex];
							PQDIFOneSeriesInstance timeSeriesInstance = channelInstance.ElmementSeriesInstaces[timeElementSeriesIndex];

							// Each time value is an offset in seconds from the observation start.
							// Offsets 0, 0.2 and 0.4 from start T give T, T+0.2s and T+0.4s, and
							// the raw offsets are kept in secondsVector for matching.
							foreach (double measurementTimeAsSeconds in GetValuesFromSeriesAccordingToType(timeSeriesDefinition, timeSeriesInstance))
							{
								secondsVector.Add(measurementTimeAsSeconds);
								startTime = recordStartTime.AddSeconds(measurementTimeAsSeconds);
								timeVector.Add(startTime);
							}

							//check for the same timestamps
							bool toAddNewRecord = false;

							SyncInterval sycInterval = null;
							MeasurementParameterAndValuesContainer measurementContainer = null;
							foreach (var timestampIter in _baseDataRecIDToTimeStamps)
							{
								if (timestampIter.Value.SequenceEqual(secondsVector))
								{
									toAddNewRecord = true;
									measurementContainer = (_recordsContainer.GetRecord(timestampIter.Key) as BaseDataRecord).MeasurementContainer;
									sycInterval = _syncIntervals[timestampIter.Key];
								}
							}

							// The new key is the current count, so keys run 0, 1, 2 and so on. The
							// same key is passed to _recordsContainer.GetRecord when later
							// channels match, so it acts as the record's identifier.
							if (!toAddNewRecord)
							{
								_baseDataRecIDToTimeStamps.Add(_baseDataRecIDToTimeStamps.Count, secondsVector);
								measurementContainer = new MeasurementParameterAndValuesContainer();

								// The record spans from the observation start to the last
								// timestamp, with Guid.Empty, OK status and MinValue for the other
								// two times. timeVector must hold at least one element here,
								// because its last element is read.
								FENROBEXRecordBase baseDataRecord = new BaseDataRecord
									(Guid.Empty,
									PQZStatus.OK,
									recordStartTime,
									timeVector[timeVector.Count - 1],
									PQZDateTime.MinValue,
									PQZDateTime.MinValue,
									timeVector,
									measurementContainer);
								_recordsContainer.AddRecord(baseDataRecord);

								double timeInterval;
								BuildSyncIntervalFromTimes(secondsVector, waveform, out sycInterval, out timeInterval);
								// After the Add above, Count - 1 is the key just inserted, so the
								// sync interval is stored under the same key as its timestamps.
								_syncIntervals.Add(_baseDataRecIDToTimeStamps.Count - 1, sycInterval);
							}

							//for recordInfo
							if (recordInfo.StartTime > timeVector.First().TicksTelroLor)
							{
								recordInfo.StartTime = timeVector.First().TicksTelroLor;
							}
							if (recordInfo.EndTime < timeVector.Last().TicksTelroLor)
							{
								recordInfo.EndTime = timeVector.Last().TicksTelroLor;
							}

							// Each series from index 1 is converted with both intervals, a zero
							// time interval and the monitor's nominal frequency. The result goes
							// into the matched or the newly created container.
							for (int i = 1; i < channelInstance.ElmementSeriesInstaces.Count; i++)
							{
								// An exception in one series is caught and ignored, so the
								// channel's other series are still converted. The failed series is
								// simply absent from the container.
								try
								{
									PQDIFOneChannelDefinition channelDefinition = dataSourse.ChannelDefinitions[(int)channelDefinitionIndex];
									PQDIFOneSeriesInstance seriesInstance = channelInstance.ElmementSeriesInstaces[i];

									MeasurementParameterAndValues parameter = GetDataFromOneSeriesInstance(pqdifRecord,
																									channelDefinition,
																									channelDefinition.SeriesDefinitions[i],
																									seriesInstance,
																									sycInterval,
																									syncInterval,
																									0,
																									channelInstance.ChannelGroupID,
																									i,
																									channelInstance.FrequencyHarmonicValue,
																									monitorRecord.NominalFrequency,
																									ref recordInfo);
									// A series for which GetDataFromOneSeriesInstance returns null
									// adds nothing.
									if (parameter != null)
									{
										measurementContainer.Add(parameter);
									}
								}
								catch (Exception)
								{
								}
							}
						}
					}
                }
            }

            
       }

        /// <summary>
        /// builds average value from a list of values
        /// </summary>
        /// <param name="values">list of values</param>
        /// <returns>average value from a list of values</returns>
        private double BuildAvg(List<BaseValue> values)
        {
            // Each item must be an FENROBEXValue<float>. The sum is kept in double.
            double sum = 0;
            // Values 1, 2 and 3 give 6 / 3 = 2. An empty list gives 0 / 0, which is NaN in double
            // arithmetic. An item of another type makes the cast null, and reading its Value
            // throws.
            foreach (var item in values)
            {
               sum += (item as FENROBEXValue<float>).Value;
            }

            return sum = sum / values.Count;
		}

		/// <summary>
		/// Tolerance is one hundredth of the first vector's first step: 0, 0.2, 0.4 gives epsilon
		/// 0.002, so 0.2015 still matches 0.2. Vectors of different lengths never match.
		/// One-element vectors must be exactly equal, and two empty vectors match.
		/// </summary>
		private bool CompareTimeStampsVectors(List<double> timerVector1, List<double> timerVector2)
		{
			if (timerVector1.Count != timerVector2.Count)
				return false;

			double epsilon = 0;
			if (timerVector1.Count > 1)
			{
				epsilon = (timerVector1[1] - timerVector1[0]) / 100;
			}

			for (int i = 0; i < timerVector1.Count; i++)
			{
				if ((Math.Abs(timerVector1[i] - timerVector2[i])) > epsilon)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Builds a PQDifRecordInfo with name, time span and parameter descriptions from the same
		/// monitor and observation slots as the conversion. It adds nothing to the records
		/// container or to the timestamp map.
		/// </summary>
		private PQDifRecordInfo GetRecordNameAndParameters(FENROBEX.PQDif.Common.Public.PQDIFRecord pqdifRecord, int recordCounter)
		{
			PQDifRecordInfo recordInfo = new PQDifRecordInfo();
			foreach (FENROBEX.PQDif.Common.Public.PQDIFDataSourceRecord dataSourse in pqdifRecord.DataSourceRecords)
			{
				int monitorRecordIndex = 0;
				int observationRecordIndex = 1;

				if (!pqdifRecord.IsNewDataSourceRecords)
				{
					monitorRecordIndex = recordCounter * 2;
					observationRecordIndex = (recordCounter * 2) + 1;
				}

                PQDIFMonitorRecord monitorRecord = dataSourse.InnerDataSourceDataAndInfo[monitorRecordIndex] as PQDIFMonitorRecord;
                PQDIFObservationRecord observationRecord = dataSourse.InnerDataSourceDataAndInfo[observationRecordIndex] as PQDIFObservationRecord;

                if (observationRecord != null)
                {
                    recordInfo.Name = observationRecord.ObservationName;
                    PQZDateTime recordStartTime = observationRecord.TimeStart;
                    foreach (PQDIFOneChannelInstance channelInstance in observationRecord.ChannelInstancesCollection)
                    {
						List<PQZDateTime> timeVector = new List<PQZDateTime>();
						List<double> secondsVector = new List<double>();

						uint channelDefinitionIndex = channelInstance.ChannelDefnIdx;
                        SyncInterval syncInterval = dataSourse.ChannelDefinitions.ElementAt((int)channelDefinitionIndex)
                                           .SeriesDefinitions.First().SyncData;

						// Unlike the conversion, a channel without a time series is skipped here
						// without any log entry.
						int timeElementSeriesIndex = FindTimeVectorInChannelDefinition(dataSourse.ChannelDefinitions[(int)channelDefinitionIndex]);

						if (timeElementSeriesIndex == -1)
						{
							continue;
						}

						PQDIFOneSeriesInstance timeElementSeriesInstance = channelInstance.ElmementSeriesInstaces[timeElementSeriesIndex];

						PQZDateTime startTime = new PQZDateTime(recordStartTime.TicksTelroLor);

						PQDIFOneSeriesDefinition timeSeriesDefinition = dataSourse.ChannelDefinitions[(int)channelDefinitionIndex].SeriesDefinitions[timeElementSeriesIndex];
						PQDIFOneSeriesInstance timeSeriesInstance = channelInstance.ElmementSeriesInstaces[timeElementSeriesIndex];

						foreach (double measurementTimeAsSeconds in GetValuesFromSeriesAccordingToType(timeSeriesDefinition, timeSeriesInstance))
						{
							secondsVector.Add(measurementTimeAsSeconds);
							startTime = recordStartTime.AddSeconds(measurementTimeAsSeconds);
							timeVector.Add(startTime);
						}

						// The interval is always built with waveform set to false.
						// _syncForTimeInterval is cleared right after each build, so its contents
						// do not accumulate from one channel to the next.
						double timeInterval;
						SyncInterval sycInterval;
						BuildSyncIntervalFromTimes(secondsVector, false, out sycInterval, out timeInterval);
						_syncForTimeInterval.Clear();

						//for recordInfo
						if (recordInfo.StartTime > timeVector.First().TicksTelroLor)
						{
							recordInfo.StartTime = timeVector.First().TicksTelroLor;
						}
						if (recordInfo.EndTime < timeVector.Last().TicksTelroLor)
						{
							recordInfo.EndTime = timeVector.Last().TicksTelroLor;
						}
						
						for (int i = 1; i < channelInstance.ElmementSeriesInstaces.Count; i++)
						{
							PQDIFOneChannelDefinition channelDefinition = dataSourse.ChannelDefinitions[(int)channelDefinitionIndex];
							PQDIFOneSeriesInstance seriesInstance = channelInstance.ElmementSeriesInstaces[i];

							// Each parameter gets its own temporary PQDifRecordInfo, so anything
							// GetParameterBase writes through the ref is not merged into the
							// returned info. The last argument marks a series as a sampled
							// waveform when it has more values than
							// MIN_NUMBER_FOR_SAMPLE_WAVEFORM.
							PQDifRecordInfo pqdifRecordInfo = new PQDifRecordInfo();
							MeasurementParameterBase parameter = this.GetParameterBase(pqdifRecord,
																							channelDefinition,
																							channelDefinition.SeriesDefinitions[i],
																							sycInterval,
																							syncInterval,
																							timeInterval,
																							channelInstance.ChannelGroupID,
																							i,
																							channelInstance.FrequencyHarmonicValue,
																							monitorRecord.NominalFrequency,
																							(channelInstance.ElmementSeriesInstaces[i].SeriesValues.Count > MIN_NUMBER_FOR_SAMPLE_WAVEFORM),
																							ref pqdifRecordInfo);
							// Whatever GetParameterBase returns is added, null included, so the
							// list gains one entry for every data series processed.
							recordInfo.Parameters.Add(parameter);
						}
					}
                }
            }

			return recordInfo;
        }

	}
}
