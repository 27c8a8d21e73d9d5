/*
 * Keeps, for each measurement parameter, a list of SyncValue slots together with a current sync
 * index for that parameter. The CreateOrGet methods either return the stored list or create one
 * with a fixed number of slots and register index 0 for it. Some of them also add the caller's
 * actions to every existing slot and hand back the stored index. Callers move that index forward
 * through UpdateSyncDataIndex. Union merges another collection into this one: it takes over
 * parameters this one lacks, adds missing actions to shared ones, and then attaches extra actions
 * to the QAVG variant of a general parameter.
 */
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.CustomParameter;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Data.Synchronize
{
	public class SyncHistoricalDataCollection
	{
		/// <summary>
		/// Slot lists per parameter; each list is filled once, when the parameter is first seen,
		/// and later calls only add actions to its slots.
		/// </summary>
		private Dictionary<MeasurementParameterBase, List<SyncValue>> _historicalData;

		/// <summary>
		/// Position reached in each parameter's list; every create branch and Union add it together
		/// with the _historicalData entry, starting at 0 for new lists.
		/// </summary>
		private Dictionary<MeasurementParameterBase, int> _parameterToSyncIndex;

		/// <summary>
		/// Number of slots given to a new parameter by every creating method except the sync-cycle
		/// one.
		/// </summary>
		private int _numOfPointsInData;

		public int NumOfPointsInData
		{
			get
			{
				return this._numOfPointsInData;
			}
		}

		public SyncHistoricalDataCollection(int numOfFinalPointsInData)
		{
			this._numOfPointsInData = numOfFinalPointsInData;
			this._historicalData = new Dictionary<MeasurementParameterBase, List<SyncValue>>();
			this._parameterToSyncIndex = new Dictionary<MeasurementParameterBase, int>();
		}

		/// <summary>
		/// Copies the identifying fields of parameter under a new sync interval; channel and
		/// network feeder copies get quantity QGEN, while custom copies keep their own Quantity.
		/// Any parameter that is neither channel nor network feeder is read as a
		/// CustomMeasurementParameter.
		/// </summary>
		public MeasurementParameterBase CreateGeneralSyncParameter(MeasurementParameterBase parameter, SyncInterval newSyncInterval)
		{
			MeasurementParameterBase measurementParameterBase;
			if (parameter is ChannelMeasurementParameter)
			{
				ChannelMeasurementParameter channelMeasurementParameter = parameter as ChannelMeasurementParameter;
				measurementParameterBase = new ChannelMeasurementParameter(channelMeasurementParameter.ChannelNumber, channelMeasurementParameter.Group, newSyncInterval, channelMeasurementParameter.CalcultionBase, QuantityEnum.QGEN, channelMeasurementParameter.AvgType, channelMeasurementParameter.HarmonicNum, null);
			}
			else if (parameter is NetworkFeederMeasurementParameter)
			{
				NetworkFeederMeasurementParameter networkFeederMeasurementParameter = parameter as NetworkFeederMeasurementParameter;
				measurementParameterBase = new NetworkFeederMeasurementParameter(networkFeederMeasurementParameter.SRCNumber, networkFeederMeasurementParameter.NetworkNumber, networkFeederMeasurementParameter.FeederNumber, networkFeederMeasurementParameter.Phase, networkFeederMeasurementParameter.Group, newSyncInterval, networkFeederMeasurementParameter.CalcultionBase, QuantityEnum.QGEN, networkFeederMeasurementParameter.AvgType, networkFeederMeasurementParameter.HarmonicNum, null, null);
			}
			else
			{
				CustomMeasurementParameter customMeasurementParameter = parameter as CustomMeasurementParameter;
				measurementParameterBase = new CustomMeasurementParameter(customMeasurementParameter.Group, customMeasurementParameter.Type, newSyncInterval, customMeasurementParameter.CalcultionBase, customMeasurementParameter.Quantity, customMeasurementParameter.AvgType, customMeasurementParameter.HarmonicNum, null, customMeasurementParameter.Details);
			}
			return measurementParameterBase;
		}

		/// <summary>
		/// Returns a new list of the keys, so Union can loop over another collection's keys while
		/// this one changes.
		/// </summary>
		public List<MeasurementParameterBase> GetExistingParametersList()
		{
			return this._historicalData.Keys.ToList<MeasurementParameterBase>();
		}

		/// <summary>
		/// For a known parameter, every action is passed to addAction on every slot,
		/// neededSyncDurationInSec is ignored, and the stored index is returned. For a new one,
		/// _numOfPointsInData slots are created with the given actions and duration, and syncIndex
		/// stays 0; for example, 3 points give three SyncValues.
		/// </summary>
		public List<SyncValue> CreateOrGetHistoricalData(MeasurementParameterBase parameter, List<SyncAction> actions, double neededSyncDurationInSec, out int syncIndex)
		{
			List<SyncValue> syncValues = null;
			syncIndex = 0;
			if (this._historicalData.ContainsKey(parameter))
			{
				syncValues = this._historicalData[parameter];
				foreach (SyncValue item in syncValues)
				{
					foreach (SyncAction action in actions)
					{
						item.addAction(action);
					}
				}
				syncIndex = this._parameterToSyncIndex[parameter];
			}
			else
			{
				this._historicalData.Add(parameter, new List<SyncValue>());
				this._parameterToSyncIndex.Add(parameter, 0);
				syncValues = this._historicalData[parameter];
				for (int i = 0; i < this._numOfPointsInData; i++)
				{
					syncValues.Add(new SyncValue(actions, neededSyncDurationInSec));
				}
			}
			return syncValues;
		}

		/// <summary>
		/// Works like CreateOrGetHistoricalData, but a new parameter gets one slot per start time,
		/// and each slot's needed duration is its own interval length.
		/// </summary>
		public List<SyncValue> CreateOrGetHistoricalDataForSyncCycleType(MeasurementParameterBase parameter, List<SyncAction> actions, List<long> startTimeList, List<long> endTimeList, out int syncIndex)
		{
			List<SyncValue> syncValues = null;
			syncIndex = 0;
			if (this._historicalData.ContainsKey(parameter))
			{
				syncValues = this._historicalData[parameter];
				foreach (SyncValue item in syncValues)
				{
					foreach (SyncAction action in actions)
					{
						item.addAction(action);
					}
				}
				syncIndex = this._parameterToSyncIndex[parameter];
			}
			else
			{
				this._historicalData.Add(parameter, new List<SyncValue>());
				this._parameterToSyncIndex.Add(parameter, 0);
				syncValues = this._historicalData[parameter];
				// endTimeList needs at least as many entries as startTimeList, or the indexing
				// below throws.
				for (int i = 0; i < startTimeList.Count; i++)
				{
					// Slot i needs endTimeList[i] minus startTimeList[i], converted to seconds
					// through PQZTimeSpan.
					double totalSeconds = (new PQZTimeSpan((endTimeList[i] - startTimeList[i]))).TotalSeconds;
					syncValues.Add(new SyncValue(actions, totalSeconds));
				}
			}
			return syncValues;
		}

		/// <summary>
		/// The indexer overwrites the stored index, or adds one if the parameter is not yet known.
		/// </summary>
		public void UpdateSyncDataIndex(MeasurementParameterBase parameter, int index)
		{
			this._parameterToSyncIndex[parameter] = index;
		}

		/// <summary>
		/// A known parameter's list is returned unchanged, without adding actions. For a new one,
		/// every slot gets neededSyncDurationInSec, except the slot at indexDayLight, which gets
		/// neededDurationDayLightCase. For example, 24 points with indexDayLight 5 give slot 5 the
		/// other duration. indexDayLight must be -1 or lie in [0, _numOfPointsInData).
		/// </summary>
		public List<SyncValue> CreateOrGetHistoricalDataEnergyCase(MeasurementParameterBase parameter, List<SyncAction> actions, double neededSyncDurationInSec, double neededDurationDayLightCase = 0, int indexDayLight = -1)
		{
			List<SyncValue> syncValues = null;
			if (this._historicalData.ContainsKey(parameter))
			{
				syncValues = this._historicalData[parameter];
			}
			else
			{
				this._historicalData.Add(parameter, new List<SyncValue>());
				this._parameterToSyncIndex.Add(parameter, 0);
				syncValues = this._historicalData[parameter];
				for (int i = 0; i < this._numOfPointsInData; i++)
				{
					syncValues.Add(new SyncValue(actions, neededSyncDurationInSec));
				}
				if (indexDayLight != -1)
				{
					syncValues[indexDayLight].NeededDuration = neededDurationDayLightCase;
				}
			}
			return syncValues;
		}

		/// <summary>
		/// New parameters get CurveSyncValue slots. The result is a new list holding the same slot
		/// objects, so changes to its items show in the stored list. If the parameter's list was
		/// created by another method with plain SyncValues, the cast throws InvalidCastException.
		/// </summary>
		public List<CurveSyncValue> CreateOrGetHistoricalDataForWaveParametersInInvestigationOnly(MeasurementParameterBase parameter, List<SyncAction> actions, double neededSyncDurationInSec)
		{
			List<SyncValue> syncValues = null;
			if (this._historicalData.ContainsKey(parameter))
			{
				syncValues = this._historicalData[parameter];
			}
			else
			{
				this._historicalData.Add(parameter, new List<SyncValue>());
				this._parameterToSyncIndex.Add(parameter, 0);
				syncValues = this._historicalData[parameter];
				for (int i = 0; i < this._numOfPointsInData; i++)
				{
					syncValues.Add(new CurveSyncValue(actions, neededSyncDurationInSec));
				}
			}
			return syncValues.ConvertAll<CurveSyncValue>((SyncValue p) => (CurveSyncValue)p);
		}

		/// <summary>
		/// Merges newCollection into this collection, then adds one action per final parameter to
		/// the matching QAVG entry.
		/// </summary>
		public void Union(SyncHistoricalDataCollection newCollection, MeasurementParameterBase generalParameter, HashSet<MeasurementParameterBase> newfinalParameters, bool isAvgRMSAllowed)
		{
			foreach (MeasurementParameterBase existingParametersList in newCollection.GetExistingParametersList())
			{
				List<SyncValue> syncValues = null;
				if (this._historicalData.TryGetValue(existingParametersList, out syncValues))
				{
					List<SyncValue> item = newCollection._historicalData[existingParametersList];
					// A shared parameter with an empty list on either side is skipped, because
					// First would throw on it.
					if (item.Count <= 0 || syncValues.Count <= 0)
					{
						continue;
					}
					// Only the first slot is compared: an action of the new collection that it
					// lacks is added to every slot of this list.
					List<SyncAction> actions = syncValues.First<SyncValue>().Actions;
					foreach (SyncAction syncAction in item.First<SyncValue>().Actions)
					{
						if (actions.Contains(syncAction))
						{
							continue;
						}
						foreach (SyncValue syncValue in syncValues)
						{
							syncValue.addAction(syncAction);
						}
					}
				}
				else
				{
					// Takes over the list and index by reference, so both collections now share
					// the same slot list.
					this._historicalData[existingParametersList] = newCollection._historicalData[existingParametersList];
					this._parameterToSyncIndex[existingParametersList] = newCollection._parameterToSyncIndex[existingParametersList];
				}
			}
			// A single QAVG clone serves as the lookup key; its SyncInterval is changed on each
			// pass to match the current final parameter.
			MeasurementParameterBase measurementParameterBase = generalParameter.Clone() as MeasurementParameterBase;
			measurementParameterBase.Quantity = QuantityEnum.QAVG;
			foreach (MeasurementParameterBase measurementParameterBase1 in newfinalParameters)
			{
				measurementParameterBase.SyncInterval = measurementParameterBase1.SyncInterval;
				SyncAction syncAction1 = SynchronizeUtils.InitSyncActionParameter(measurementParameterBase1, isAvgRMSAllowed, true);
				List<SyncValue> syncValues1 = null;
				// Skips when no QAVG entry exists for that interval, or when its first slot
				// already holds the action.
				if (!this._historicalData.TryGetValue(measurementParameterBase, out syncValues1) || syncValues1.First<SyncValue>().Actions.Contains(syncAction1))
				{
					continue;
				}
				foreach (SyncValue syncValue1 in syncValues1)
				{
					syncValue1.addAction(syncAction1);
				}
			}
		}
	}
}
