using System;
using System.Collections.Generic;
using System.Linq;

using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.ElectricalMapping.ByElectricalIDFromChannelID;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.ParameterOfUnit;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.Synchronize;
using FENROBEX.Server.Managers.DataComposer.Aggregate;
using FENROBEX.Server.MathProcessor.Data;
using TelroLor;

namespace FENROBEX.Server.Managers.DataComposer.ParametersComposer
{
	/// <summary>
	/// Get data from DB
	/// </summary>
	public class FromDBParameterComposer : BaseParametersComposer
	{
		const long MAX_REQUEST_DB_DURATION = (long)1e10 * 1800;
		/// <summary>
		/// Coverage ratio at which the float branch of GetClosestParameterWithNewSyncInterval stops
		/// trying further sync intervals. A read whose values cover more than 70% of the requested
		/// span is accepted at once.
		/// </summary>
		const double MIN_DATA_PERCENTAGE_FOR_RESULT = 0.7;
		/// <summary>
		/// Parameter that couldn"t build because doesn't have any relvant data parameter
		/// </summary>
		private List<MeasurementParameterBase> _notValidParmaters;
		/// <summary>
		/// Maps an all-harmonics parameter (HarmonicNum -1) to the concrete harmonic numbers found
		/// for it in the database. InitAllHarmonicsParameterCollection and
		/// GetParameters_AggregationCase add entries, and the first set added for a key is kept.
		/// UpdateCollectionsWithFinalChoise, UpdateFinalParameterFlag and TryGetRootParam read it
		/// to expand a -1 parameter into one entry per harmonic.
		/// </summary>
		private Dictionary<MeasurementParameterBase, HashSet<int>> _allHarmonicParamToHarmonicList;
		/// <summary>
		/// Start times of the two-hour windows used by AggregateParameter. It starts as null and is
		/// passed by ref to the base time helpers from GetParametersToAskFromDB (when the requested
		/// time is expanded) and from UpdateCalcBaseForAUTOBase. AggregateParameter copies it, so
		/// it has to be filled before aggregation runs.
		/// </summary>
		private List<long> _startTimeListForAggregation2Hours;
		/// <summary>
		/// Answer cache of GetNewParameterWithNewSyncInterval. Each entry pairs the list of
		/// requested parameters (one item per time chunk or channel, so duplicates are possible)
		/// with the answer dictionary, or with null when the database had no data. Lookups use
		/// IsEqualParametersLists, so the order of the items does not matter.
		/// </summary>
		private List<Tuple<List<MeasurementParameterBase>, Dictionary<MeasurementParameterBase, List<ParameterDataAndTime>>>> _parametersToAskWithDuplicatesAndAns;
		/// <summary>
		/// Set by InitIsIngnorOptionSync1Day for spans shorter than seven days. When it is set,
		/// GetSortedSyncIntervalOptions removes the one-day sync option. Nothing here sets it back
		/// to false.
		/// </summary>
		private bool _isIgnoreOptionSync1Day;
		/// <summary>
		/// Number of points the client wants for a spectrum request.
		/// UpdateSortedSyncIntervalOptions and InitSyncDurationEnergyCase divide the requested span
		/// by it. Zero is handled separately: GetSortedSyncIntervalOptions takes a single finest
		/// interval, and InitSyncDurationEnergyCase returns a zero duration.
		/// </summary>
		public int RequestWishedNumOfPoints { get; set; }
		
		/// <summary>
		/// Returns the internal list itself, so the caller sees later additions and anything the
		/// caller adds goes into it.
		/// </summary>
		public List<MeasurementParameterBase> NotValidParameters
		{
			get
			{
				return _notValidParmaters;
			}
		}
		
		/// <summary>
		/// Parameter whose last lookup found no data. It waits here and is moved into
		/// _notValidParmaters at the next UpdateCollectionsWithFinalChoise call. A second failure
		/// before that call overwrites it.
		/// </summary>
		private MeasurementParameterBase _posibleNotValidParameter;
		
		/// <summary>
		/// Returns the live harmonic map, not a copy.
		/// </summary>
		public Dictionary<MeasurementParameterBase, HashSet<int>> AllHarmonicParamToHarmonicListDBCase { get { return _allHarmonicParamToHarmonicList; } }

		/// <summary>
		/// When true, IsInitCycleTypeSync returns false whatever the length of the request.
		/// </summary>
		public bool IsIgnoreCycleTypeSync { get; set; }
		
		/// <summary>
		/// Records the sync interval actually read from the database for each requested parameter.
		/// Every component found overwrites it, so it holds the sync of the last component read.
		/// </summary>
		public Dictionary<MeasurementParameterBase, FENROBEX.Data.Measurements.SyncInterval> RequestsParamToSyncFromDB { get; set; }
		
		/// <summary>
		/// For each parameter asked of the database, records per start time which sorted sync
		/// option indexes were already used. GetClosestParameterWithNewSyncInterval skips those
		/// indexes on a repeated request, so each call moves on to the next option.
		/// </summary>
		public Dictionary<MeasurementParameterBase, SkipSyncOptionsInfo> PrameterTosSyncOptionsInfo;
		/// <summary>
		/// Parameters whose built data was all NaN, mapped to the root components with their sync
		/// intervals reset. UpdateParamWitoutData fills it. Harmonic parameters share one -1 key
		/// whose HarmonicList collects the harmonics affected.
		/// </summary>
		public Dictionary<MeasurementParameterBase, List<MeasurementParameterBase>> ParametersWithoutDataInRelevantSyncTimeToParameterComponents;
		
		/// <summary>
		/// Starts every collection empty. The two-hour start list stays null until a time expansion
		/// fills it.
		/// </summary>
		public FromDBParameterComposer() : base()
        {
            _notValidParmaters = new List<MeasurementParameterBase>();
            _allHarmonicParamToHarmonicList = new Dictionary<MeasurementParameterBase, HashSet<int>>();
            _startTimeListForAggregation2Hours = null;
            
			// long.MinValue is the starting value; it is passed unchanged to the base time helpers
			// in GetParametersToAskFromDB and UpdateCalcBaseForAUTOBase.
			this.ClientUTCOffsetFor2HourSync = long.MinValue;
			
			PrameterTosSyncOptionsInfo = new Dictionary<MeasurementParameterBase, SkipSyncOptionsInfo>();
			ParametersWithoutDataInRelevantSyncTimeToParameterComponents = new Dictionary<MeasurementParameterBase, List<MeasurementParameterBase>>();
			_parametersToAskWithDuplicatesAndAns = new List<Tuple<List<MeasurementParameterBase>, Dictionary<MeasurementParameterBase, List<ParameterDataAndTime>>>>();
			RequestsParamToSyncFromDB = new Dictionary<MeasurementParameterBase, SyncInterval>();
			_isAvgRMSAllowed = false;
		}
		
		/// <summary>
		/// Returns the original root parameters of _mapping that have to be read from the database.
		/// A root without harmonics is always added. A harmonic root is added once, and only when
		/// one of its final parameters matches a harmonic set collected by IsRelevantParameter, so
		/// IsRelevantParameter has to run before this. A -1 inside a set matches every harmonic
		/// number. Along the way, IsDataExistsInSomeHarmonic is flagged for final parameters that a
		/// set does not cover.
		/// </summary>
		public List<MeasurementParameterBase> GetNeededParametersFromDBList()
		{
			List<MeasurementParameterBase> requestedParameterListFromDB = new List<MeasurementParameterBase>();
			
			foreach (var root in _mapping.Mapping)
			{
				bool rootOriginalParameterIsAddToResultList = false;
				if(root.Key.RootOriginalParameter.IsHarmonicParameter)
				{
					foreach (var finalParameterInRoot in root.Value.FinalParameters)
					{
						foreach (var paramHarmonicListPair in this._parametersAllHarmonicsToHarmonicsList)
						{
							// A root that contains harmonics is added once any final harmonic
							// matches a collected list. A BAUTO clone must also be known in
							// the converted map. A list without a match marks the final parameter
							// as having data in some harmonic.
							if (paramHarmonicListPair.Value.Contains(-1) || paramHarmonicListPair.Value.Contains(finalParameterInRoot.HarmonicNum.Value))
							{
								// Clones the collected all-harmonics key with this final
								// parameter's harmonic number, so it can be compared with the
								// final parameter through Equals.
								MeasurementParameterBase paramCloneWithOriginalHarmonicNum = paramHarmonicListPair.Key.CloneWithDiffrentHarmonic(finalParameterInRoot.HarmonicNum) as MeasurementParameterBase;
								// In a spectrum request, a clone with spectrum sync is given a
								// fixed interval of _syncDuration seconds before the comparison
								// below.
								if (IsSpectrumRequest&& paramCloneWithOriginalHarmonicNum.SyncInterval.SyncIntervalEnum == IntervalSynchronized.Specturm) 
								{
									paramCloneWithOriginalHarmonicNum.SyncInterval = new SyncInterval(this._syncDuration.TotalSeconds);
								}
								if (paramCloneWithOriginalHarmonicNum.CalcultionBase == CalculationBase.BAUTO)
								{
									bool keyFound = false;
									// Searches the keys one by one with Equals; finding the final
									// parameter among the converted keys is what allows a BAUTO
									// clone to count as a match.
									foreach (var convertedParameter in this._convertedParametrsToOriginal)
									{
										if (convertedParameter.Key.Equals(finalParameterInRoot))
										{
											keyFound = true;
											break;
										}
									}
									if (!keyFound)
									{
										// Not converted: this set does not count, so the search
										// moves to the next collected set.
										continue;
									}
									rootOriginalParameterIsAddToResultList = true;
									break;
								}
								else if (!paramCloneWithOriginalHarmonicNum.Equals(finalParameterInRoot))
								{
									// A non-BAUTO clone has to equal the final parameter exactly,
									// including its sync interval; otherwise the next set is
									// tried.
									continue;
								}
								//found
								rootOriginalParameterIsAddToResultList = true;
								break;
							}
							else
							{
								MeasurementParameterBase finalParamForExistsUpdate;
								// special case that For 10_minCalcBase HarmonicParameter 
								if (IsSpectrumRequest)
								{
									// In a spectrum request the flag is stored under a clone with
									// spectrum sync, so the final parameter held by the mapping is
									// not changed.
									finalParamForExistsUpdate = finalParameterInRoot.Clone() as MeasurementParameterBase;
									finalParamForExistsUpdate.SyncInterval = new SyncInterval(IntervalSynchronized.Specturm);
								}
								else
								{
									finalParamForExistsUpdate = finalParameterInRoot;
								}
								// Set once for each set that does not cover the harmonic. A later
								// set can still match and add the root.
								this.IsDataExistsInSomeHarmonic[finalParamForExistsUpdate] = true;
							}
						}
						if (rootOriginalParameterIsAddToResultList)
						{
							requestedParameterListFromDB.Add(root.Key.RootOriginalParameter);
							// Stops after the first matching final parameter, so each root appears
							// in the result at most once.
							break;
						}
					}
				}
				else
				{
					requestedParameterListFromDB.Add(root.Key.RootOriginalParameter);
				}
			}
			
			return requestedParameterListFromDB;
		}
		
		/// <summary>
		/// Adds each committed not-valid parameter to the container with status Root_ValuesInvalid
		/// and null data. A parameter still waiting in _posibleNotValidParameter is not included.
		/// </summary>
		public void InitNotValidParametersInResultContainer(ref MeasurementParameterAndValuesContainer parmatersContainer)
		{
			foreach (var notvalidParameter in _notValidParmaters)
			{
				parmatersContainer.Add(notvalidParameter, null, PQZStatus.Root_ValuesInvalid, null);
			}
		}
		
		/// <summary>
		/// Spans shorter than seven days turn on removal of the one-day sync option. For example, a
		/// three-day request sets the flag and a ten-day request leaves it as it was.
		/// </summary>
		protected override void InitIsIngnorOptionSync1Day(long startTime, long endTime)
		{
			if (endTime - startTime < PQZTimeSpan.FromDays(7).TicksTelroLor)
			{
				this._isIgnoreOptionSync1Day = true;
			}
		}
		
		/// <summary>
		/// Always false in the database case, so this check never takes the shortcut.
		/// </summary>
		protected override bool IsSyncEqualToCalcBaseAndBinaryResulotion(List<MeasurementParameterBase> parameters)
		{
			return false; //for db there is no meening, we check isequal because and we use it for cache construct
		}
		
		/// <summary>
		/// Requests of three hours or more, or any request while IsIgnoreCycleTypeSync is set,
		/// never use a cycle-type sync. For shorter spans the static base check on the sync
		/// decides. For example, a two-hour request with a cycle sync returns the base result.
		/// </summary>
		protected override bool IsInitCycleTypeSync(IntervalSynchronized sync)
		{
			if ((this.RequestEndTime - this.RequestStartTime) >= PQZTimeSpan.FromHours(3).TicksTelroLor || this.IsIgnoreCycleTypeSync)
			{
				return false;
			}
			return BaseParametersComposer.IsParameterOfCycleTypeSync(sync);
		}
		
		/// <summary>
		/// Returns the same instance unchanged.
		/// </summary>
		protected override MeasurementParameterBase GetOriginalFreqParamWithoutAuto(MeasurementParameterBase freqParam)
		{
			return freqParam;//current implementation sould stay this way
		}
		
		/// <summary>
		/// Returns a one-item list holding param itself and may change its HarmonicList. The list
		/// is set only when it names explicit harmonics (no -1) and has at most 30 entries. For
		/// example, {3,5,7} is stored, while {-1,3}, or a list of 31 harmonics, leaves HarmonicList
		/// as it was.
		/// </summary>
		protected override List<MeasurementParameterBase> GetUpdateHarmonicParameters(MeasurementParameterBase param, HashSet<int> harmonicList)
		{
			List<MeasurementParameterBase> parameters = new List<MeasurementParameterBase>();
			parameters.Add(param);
			// here we set clone with -1 (not param clone with -1 because we need full harmnic value (from-to)) for the case of null before when we ask from DB
			if (!harmonicList.Contains(-1) && harmonicList.Count <= 30)
			{
				param.HarmonicList = harmonicList;
			}
			return parameters;
		}
		
		/// <summary>
		/// Empties the whole answer cache, including entries that recorded no data, so the next
		/// GetNewParameterWithNewSyncInterval call asks the database again.
		/// </summary>
		protected override void DeleteDataCache()
		{
			_parametersToAskWithDuplicatesAndAns.Clear(); //db cache is deleted because if someone used this cache we are in Weird state that can be sent to DB again.
		}
		
		/// <summary>
		/// Runs only when all built data was NaN. For each built parameter whose tree has a root
		/// mapping, every original parameter mapped from it in _convertedParametrsToOriginal is
		/// recorded as having no data. When the built parameter has no mapping, it is recorded
		/// itself. Trees without a root mapping are skipped.
		/// </summary>
		protected override void UpdateAllNaNData(bool isAllNaNData, HashSet<MeasurementParameterBase> parametersToBuild_withSameSync, ParamMappingTree mappingTree)
		{
			if (isAllNaNData)
			{
				foreach (MeasurementParameterBase parameterToBuild in parametersToBuild_withSameSync)
				{
					var rootMapping = mappingTree.RootMapping;
					if (rootMapping != null)
					{
						var paramToBuild = parameterToBuild;
						// Always passed as false; UpdateParamWitoutData switches it on for
						// harmonic parameters.
						bool changeParamHarmonicToAct = false;
						HashSet<MeasurementParameterBase> resultParamsList;
						if (this._convertedParametrsToOriginal.TryGetValue(parameterToBuild, out resultParamsList))
						{
							foreach (var paramWithoutData in resultParamsList)
							{
								this.UpdateParamWitoutData(paramWithoutData, parameterToBuild, changeParamHarmonicToAct, rootMapping);
							}											
						}
						else
						{
							var paramWithoutData = paramToBuild;
							this.UpdateParamWitoutData(paramWithoutData, parameterToBuild, changeParamHarmonicToAct, rootMapping);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Records paramWithoutData in
		/// ParametersWithoutDataInRelevantSyncTimeToParameterComponents, with a new list of the
		/// root components and their sync intervals reset. A harmonic parameter is stored under a
		/// -1 key whose HarmonicList grows. For example, harmonic 3 first creates a key with {3};
		/// harmonic 5 of the same parameter then finds that key, and a clone with 5 added replaces
		/// it.
		/// </summary>
		private void UpdateParamWitoutData(MeasurementParameterBase paramWithoutData, MeasurementParameterBase paramToBuild, bool changeParamHarmonicToAct, ParamMapping mapping)
		{
			bool isHarmonicParameter = false;
			if (paramWithoutData.IsHarmonicParameter)
			{
				// The -1 clone gives every harmonic of the parameter one shared key.
				var copyParam = paramWithoutData.CloneWithDiffrentHarmonic(-1) as MeasurementParameterBase;
				bool isAutoBase = false;
				if (copyParam.CalcultionBase == CalculationBase.BAUTO)
				{
					isAutoBase = true;
					copyParam.CalcultionBase = paramToBuild.CalcultionBase;
				}
				paramWithoutData = copyParam;
				isHarmonicParameter = true;
				
				// The base is taken from the built parameter only while the clone is made, then
				// set back to BAUTO.
				if (isAutoBase)
				{
					paramWithoutData.CalcultionBase = CalculationBase.BAUTO; //Restore Value
				}
				changeParamHarmonicToAct = true;
			}
			
			List<MeasurementParameterBase> newParameterComponentsForCache = new List<MeasurementParameterBase>();
			
			// Each root component gets a sync interval. For a harmonic parameter the component is
			// cloned with harmonic -1 and given the built parameter's sync in a spectrum request,
			// or the key's sync otherwise.
			foreach (var parameterAndTime in mapping.ParameterComponentsDataAndTime)
			{
				MeasurementParameterBase rootParameterFromDB = parameterAndTime.Parameter;
				if (changeParamHarmonicToAct)
				{
					rootParameterFromDB = rootParameterFromDB.CloneWithDiffrentHarmonic(-1) as MeasurementParameterBase;
					if (IsSpectrumRequest)
					{
						rootParameterFromDB.SyncInterval = paramToBuild.SyncInterval;
					}
					else
					{
						rootParameterFromDB.SyncInterval = paramWithoutData.SyncInterval;
					}
				}
				else
				{
					// Non-harmonic case: the sync is assigned to the mapping's own component
					// object, not to a clone.
					rootParameterFromDB.SyncInterval = paramToBuild.SyncInterval;
				}
				
				newParameterComponentsForCache.Add(rootParameterFromDB);
			}
			
			Tuple<MeasurementParameterBase, MeasurementParameterBase> parameterToUpdate = null;
			//Special case for Harmonic Parameter
			if (isHarmonicParameter)
			{
				// Searches every entry; if several are equal apart from the harmonic number, the
				// last one found is the one updated.
				bool isRelevantParameterExist = false;
				foreach (var relevantParamKVP in this.ParametersWithoutDataInRelevantSyncTimeToParameterComponents)
				{
					if (relevantParamKVP.Key.IsEqualExceptHarmonicNum(paramWithoutData))
					{
						isRelevantParameterExist = true;
						var parameterWithoutData = relevantParamKVP.Key.Clone() as MeasurementParameterBase;
						if (parameterWithoutData.HarmonicList == null)
						{
							parameterWithoutData.HarmonicList = new HashSet<int>();
						}
						// The built parameter has to carry a harmonic number here; Nullable.Value
						// throws InvalidOperationException when it is null.
						parameterWithoutData.HarmonicList.Add(paramToBuild.HarmonicNum.Value);
						parameterToUpdate = new Tuple<MeasurementParameterBase, MeasurementParameterBase>(relevantParamKVP.Key, parameterWithoutData);
					}
				}
				if (!isRelevantParameterExist)
				{
					// First harmonic recorded for this parameter: the -1 key starts its own list
					// holding just this harmonic.
					paramWithoutData.HarmonicList = new HashSet<int>();
					paramWithoutData.HarmonicList.Add(paramToBuild.HarmonicNum.Value);
				}
			}
			
			//should reset to same key when needed
			if (parameterToUpdate != null)
			{
				// The old key is removed before the updated clone is added, so the parameter has
				// one entry, which now holds the new component list.
				this.ParametersWithoutDataInRelevantSyncTimeToParameterComponents.Remove(parameterToUpdate.Item1);
				this.ParametersWithoutDataInRelevantSyncTimeToParameterComponents[parameterToUpdate.Item2] = newParameterComponentsForCache;
			}
			else
			{
				this.ParametersWithoutDataInRelevantSyncTimeToParameterComponents[paramWithoutData] = newParameterComponentsForCache;
			}
		}
		
		/// <summary>
		/// Maps each final DB parameter, one per harmonic, back to the set of original requests it
		/// answers. A pending invalid parameter is recorded first, and then cleared.
		/// </summary>
		protected override void UpdateCollectionsWithFinalChoise(MeasurementParameterBase originalParam, MeasurementParameterBase updatedParam, MeasurementParameterBase updatedParamWithOriginalSync)
		{
			if (this._posibleNotValidParameter != null)
			{
				this._notValidParmaters.Add(this._posibleNotValidParameter);
				this._posibleNotValidParameter = null;
			}
			
			//update convertedParametrsToOriginal from update param to original
			if (updatedParam.HarmonicList != null)
			{
				// For example, a HarmonicList of {2,4} adds keys updated@2 and updated@4, mapping
				// to original@2 and original@4.
				foreach (var harmNum in updatedParam.HarmonicList)
				{						
						var clonedParamFromMap = updatedParam.CloneWithDiffrentHarmonic(harmNum) as MeasurementParameterBase;
						clonedParamFromMap.HarmonicList = null; //not needed because when converting to original we can use only one param (later we convert back to all harmonics)
						var originalParameterWithHarmonic = originalParam.CloneWithDiffrentHarmonic(harmNum) as MeasurementParameterBase;
						HashSet<MeasurementParameterBase> originalPrametersList;
						if (!this._convertedParametrsToOriginal.TryGetValue(clonedParamFromMap, out originalPrametersList))
						{
							originalPrametersList = new HashSet<MeasurementParameterBase>();
							this._convertedParametrsToOriginal[clonedParamFromMap] = originalPrametersList;
						}
						originalPrametersList.Add(originalParameterWithHarmonic);
				}
			}
			else if (originalParam.HarmonicNum != null && originalParam.HarmonicNum == -1)
			{ 
				HashSet<int> harmonicsList;
				
				if (this._allHarmonicParamToHarmonicList.TryGetValue(updatedParamWithOriginalSync, out harmonicsList))
				{						
					foreach (var harmNum in harmonicsList)
					{
						var clonedParamFromMap = updatedParam.Clone() as MeasurementParameterBase;
						clonedParamFromMap.MinimumHarmonicNum = null; //not needed because when converting to original we can use only one param (later we convert back to all harmonics)
						clonedParamFromMap.MaximumHarmonicNum = null; //not needed because when converting to original we can use only one param (later we convert back to all harmonics)
						clonedParamFromMap.HarmonicNum = harmNum;
						
						var originalParameterWithHarmonic = originalParam.Clone() as MeasurementParameterBase;
						originalParameterWithHarmonic.MinimumHarmonicNum = null;
						originalParameterWithHarmonic.MaximumHarmonicNum = null;
						originalParameterWithHarmonic.HarmonicNum = harmNum;
						
						HashSet<MeasurementParameterBase> originalPrametersList;
						if (!this._convertedParametrsToOriginal.TryGetValue(clonedParamFromMap, out originalPrametersList))
						{
							originalPrametersList = new HashSet<MeasurementParameterBase>();
							this._convertedParametrsToOriginal[clonedParamFromMap] = originalPrametersList;
						}
						originalPrametersList.Add(originalParameterWithHarmonic);
					}
				}
			}
			else if (originalParam.MinimumHarmonicNum != null && originalParam.MaximumHarmonicNum != null)
			{
				// The range is inclusive: min 2 and max 4 add harmonics 2, 3 and 4, each on a
				// clone with the range cleared so it matches single-harmonic keys.
				for (int currHarmonicNum = originalParam.MinimumHarmonicNum.Value; currHarmonicNum <= originalParam.MaximumHarmonicNum; currHarmonicNum++)
				{
					var clonedParamFromMap = updatedParam.Clone() as MeasurementParameterBase;
					clonedParamFromMap.MinimumHarmonicNum = null; //not needed because when converting to original we can use only one param (later we convert back to all harmonics)
					clonedParamFromMap.MaximumHarmonicNum = null; //not needed because when converting to original we can use only one param (later we convert back to all harmonics)
					clonedParamFromMap.HarmonicNum = currHarmonicNum;
					
					var originalParameterWithHarmonic = originalParam.Clone() as MeasurementParameterBase;
					originalParameterWithHarmonic.MinimumHarmonicNum = null;
					originalParameterWithHarmonic.MaximumHarmonicNum = null;
					originalParameterWithHarmonic.HarmonicNum = currHarmonicNum;
					
					HashSet<MeasurementParameterBase> originalPrametersList;
					if (!this._convertedParametrsToOriginal.TryGetValue(clonedParamFromMap, out originalPrametersList))
					{
						originalPrametersList = new HashSet<MeasurementParameterBase>();
						this._convertedParametrsToOriginal[clonedParamFromMap] = originalPrametersList;
					}
					originalPrametersList.Add(originalParameterWithHarmonic);
				}				
			}
			else
			{
				// Energy parameters are stored under BCYC; the reverse lookup puts BAUTO back.
				if(FENROBEX.Data.Measurements.Utils.IsGroupTypeUtil.IsEnergyParameter(updatedParam as StandardMeasurementParameter))
				{
					// Changes updatedParam itself before it is used as the key, so the caller's
					// object also ends up with base BCYC.
					updatedParam.CalcultionBase = CalculationBase.BCYC;
				}
				HashSet<MeasurementParameterBase> originalPrametersList;
				if (!this._convertedParametrsToOriginal.TryGetValue(updatedParam, out originalPrametersList))
				{
					originalPrametersList = new HashSet<MeasurementParameterBase>();
					this._convertedParametrsToOriginal[updatedParam] = originalPrametersList;
				}
				// The HashSet keeps each original once, even when several requests resolve to the
				// same database parameter.
				originalPrametersList.Add(originalParam); 
			}
		}

		/// <summary>
		/// Only BAUTO parameters that are not energy parameters are resolved; any other
		/// parameter returns its own base as the single option. An empty result means the DB holds
		/// no data at all.
		/// </summary>
		protected override List<CalculationBase> UpdateCalcBaseForAUTOBase(MeasurementParameterBase parameter, HashSet<int> hurmonicsNumList, PQZTimeSpan neededSyncDuration, bool isAllowToTakeFromDBInBinaryCase, out bool isRelevantParameterAfterUpdateCalcBase)
		{
			List<CalculationBase> result = new List<CalculationBase>();
			isRelevantParameterAfterUpdateCalcBase = true;
			
			if (parameter.CalcultionBase == CalculationBase.BAUTO && !IsGroupTypeUtil.IsEnergyParameter(parameter as StandardMeasurementParameter))
			{
				HashSet<MeasurementParameterBase> parametersToAskFromDB = new HashSet<MeasurementParameterBase>();
				// Expands the parameter into the database parameters it is read from. This can
				// also fill the two-hour start list.
				BaseParametersComposer.GetParametersToAskFromDB(parameter, ref parametersToAskFromDB, this._startTimeOfNeededData, this._endTimeOfNeededData, 
				                                                this.ClientUTCOffsetFor2HourSync, this.GMTOffsetTS, this._isCompGMT, 
				                                                ref this._startTimeListForAggregation2Hours, this.localComp);
				
				// One entry per database component, each mapping its available calculation bases
				// to their sync intervals.
				var baseOptionsListOfPareter = this.localComp.GetBaseListForParamList(parametersToAskFromDB.ToList());
				Dictionary<CalculationBase,int>  commonBaseListDictionary = new Dictionary<CalculationBase, int>();
				// No components, or a first component without bases, returns an empty list, which
				// tells the caller there is no data.
				if (baseOptionsListOfPareter.Count == 0)
				{
					return result;//no data
				}
				else
				{
					var firstKeyValuePair = baseOptionsListOfPareter.First();
					if (firstKeyValuePair.Value.Count == 0)
					{
						return result;//no data
					}
				}
				
				// A phase network is a network-feeder parameter with MagRes or AngRes phase, or a
				// channel whose phase configuration was tagged AR or AN at any time between 0 and
				// long.MaxValue.
				bool isPhaseNetwork = false;
				var networkFeederparam = parameter as NetworkFeederMeasurementParameter;
				if (networkFeederparam is NetworkFeederMeasurementParameter)
				{
					isPhaseNetwork = networkFeederparam.Phase == PhaseMeasurementEnum.MagRes ||
						networkFeederparam.Phase == PhaseMeasurementEnum.AngRes;
				}
				else
				{
					ChannelMeasurementParameter channelParameter = parameter as ChannelMeasurementParameter;
					if (channelParameter is ChannelMeasurementParameter)
					{
						foreach (var configInCertainTime in this.localComp.GetChannelConfigurationByTime(channelParameter.ChannelNumber, StandardConfigurationEnum._269_Phase, FENROBEXType.UINT1,  0, long.MaxValue).ConfigurationsList)
						{
							if ((configInCertainTime.Value as FENROBEXValue<byte>).Value == (byte)TagConfigEnum.Tag_AR || (configInCertainTime.Value as FENROBEXValue<byte>).Value == (byte)TagConfigEnum.Tag_AN)
							{
								isPhaseNetwork = true;
								break;
							}
						}
					}
				}
				
				var calcBaseAndSync = baseOptionsListOfPareter.First();
				
				// The candidate bases come from the first component. For phase networks the B10MIN,
				// B200MS, B3SEC and B2HOUR bases are left out so they are never read from the DB.
				foreach (var calcBase in calcBaseAndSync.Value.Keys)
				{
					if (!isPhaseNetwork)
					{
						commonBaseListDictionary[calcBase] = 0;
					}
					//special case that we dont want to take data from DB
					else if (calcBase != CalculationBase.B10MIN && calcBase != CalculationBase.B200MS 
					         && calcBase != CalculationBase.B3SEC && calcBase != CalculationBase.B2HOUR)
					{
						commonBaseListDictionary[calcBase] = 0;
					}
				}
				// Counts how many components offer each candidate base.
				foreach (var calcBaseAndSyncDictionary in baseOptionsListOfPareter.Values)
				{
					foreach (var calcBase in calcBaseAndSyncDictionary.Keys)
					{
						if (commonBaseListDictionary.ContainsKey(calcBase))
						{
							commonBaseListDictionary[calcBase]++;
						}
					}
				}
				List<CalculationBase> equalBaseList = new List<CalculationBase>();
				
				// Keeps only bases that every component offers. For example, with three
				// components, B10MIN in all three and B3SEC in two, only B10MIN is kept.
				foreach (var item in commonBaseListDictionary)
				{
					if (item.Value == baseOptionsListOfPareter.Count)
					{
						equalBaseList.Add(item.Key);
					}
				}
				
				// When no base is common, the first base of the first component is used, even one
				// left out of the candidates for phase networks.
				if (equalBaseList.Count == 0)
				{
					equalBaseList.Add(baseOptionsListOfPareter.First().Value.First().Key);
				}
				// Ordered by how well each base fits the needed sync duration; see
				// GetSortedCalculationBaseOptions.
				result = GetSortedCalculationBaseOptions(parameter, neededSyncDuration, equalBaseList);               
			}
			else
			{
				// Non-BAUTO parameters, and BAUTO energy parameters, return their own base as the
				// only option.
				result.Add(parameter.CalcultionBase);
			}
			return result;
		}
		
		/// <summary>
		/// Length of one value for each calculation base, in TelroLor ticks. _NoCalcBase gives 0
		/// and any base not listed gives long.MinValue. GetSortedCalculationBaseOptions uses these
		/// as sort keys.
		/// </summary>
		private long GetDurationForCalcBase(CalculationBase calculationsBase)
		{
			switch (calculationsBase)
			{
				case CalculationBase._NoCalcBase:
					return 0;
				case CalculationBase.BHCYC:
					return PQZTimeSpan.FromMilliseconds(10).TicksTelroLor;
				case CalculationBase.BCYC:
					return PQZTimeSpan.FromMilliseconds(20).TicksTelroLor;
				case CalculationBase.B200MS:
					return PQZTimeSpan.FromMilliseconds(200).TicksTelroLor;
				case CalculationBase.B3SEC:
					return PQZTimeSpan.FromSeconds(3).TicksTelroLor;
				case CalculationBase.B10SEC:
					return PQZTimeSpan.FromSeconds(10).TicksTelroLor;
				case CalculationBase.B10MIN:
					return PQZTimeSpan.FromMinutes(10).TicksTelroLor;
				case CalculationBase.B2HOUR:
					// B2HOUR is a two-hour duration, which matches the two-hour
					// aggregation window.
					return PQZTimeSpan.FromHours(2).TicksTelroLor;
				case CalculationBase.B1MIN:
					return PQZTimeSpan.FromMinutes(1).TicksTelroLor;
				case CalculationBase.B5MIN:
					return PQZTimeSpan.FromMinutes(5).TicksTelroLor;
				case CalculationBase.B15MIN:
					return PQZTimeSpan.FromMinutes(15).TicksTelroLor;
				case CalculationBase.B30MIN:
					return PQZTimeSpan.FromMinutes(30).TicksTelroLor;
				case CalculationBase.B1HOUR:
					return PQZTimeSpan.FromHours(1).TicksTelroLor;
				case CalculationBase.B1DAY:
					return PQZTimeSpan.FromHours(24).TicksTelroLor;
				default:
					return long.MinValue;
			}
		}
		
		/// <summary>
		/// Delegates to localComp for the longest stored interval per parameter over the given
		/// span.
		/// </summary>
		protected override Dictionary<MeasurementParameterBase, long> GetLongestIntervalForPrms(long startTimeTicks, long endTimeTicks, List<MeasurementParameterBase> msrPrmList)
		{
			return this.localComp.GetLongestIntervalForPrms(startTimeTicks, endTimeTicks, msrPrmList);
		}
		
		/// <summary>
		/// Returns the stored set itself, not a copy, so changes made by the caller reach
		/// _convertedParametrsToOriginal.
		/// </summary>
		protected override HashSet<MeasurementParameterBase> ConvertFinalParameterToRequestParameter(MeasurementParameterBase parameter)
		{
			HashSet<MeasurementParameterBase> converteedParams;
			if (this._convertedParametrsToOriginal.TryGetValue(parameter, out converteedParams))
			{
				return converteedParams;
			}
			else 
			{
				// Energy parameters with no mapping are turned back into BAUTO, to match the
				// conversion done when they were stored.
				if(FENROBEX.Data.Measurements.Utils.IsGroupTypeUtil.IsEnergyParameter(parameter))
				{
					var clonedParamFromMap = parameter.Clone() as MeasurementParameterBase;
					clonedParamFromMap.CalcultionBase = CalculationBase.BAUTO;
					
					return new HashSet<MeasurementParameterBase>() {clonedParamFromMap};
				}
				// Parameters with no mapping stand for themselves.
				return new HashSet<MeasurementParameterBase>(){parameter};
			}
		}
		
		/// <summary>
		/// Returns a list of tuples: a flag, a first index and a last index into StartTime. The
		/// starting flag depends on whether the first value is NaN, and the last tuple always ends
		/// at StartTime.Count - 1. The first data item has to be a BaseDataValue&lt;double&gt;.
		/// </summary>
		private List<Tuple<bool, int, int>> FindGroupsOfData(ParameterDataAndTime currvirtualChDataAndTime)
        {
            List<Tuple<bool, int, int>> groupsInfo = new List<Tuple<bool, int, int>>();
            int groupCounter = 0;
            bool calcDataInGroup = true;
            BaseDataValue<double> v = currvirtualChDataAndTime.Data.First() as BaseDataValue<double>;
            if (double.IsNaN(v.Value))
            {
                calcDataInGroup = false;
            }
            else
            {
                calcDataInGroup = true;
            }
            for (int dataIter = 1; dataIter < currvirtualChDataAndTime.StartTime.Count; dataIter++)
            {
                var v1 = currvirtualChDataAndTime.Data.First();
                bool calcDataInGroup1 = true;
                if (double.IsNaN(v.Value))
                {
                    calcDataInGroup = false;
                }

                if (calcDataInGroup != calcDataInGroup1)
                {
                    groupsInfo.Add(new Tuple<bool, int, int>(calcDataInGroup, groupCounter, dataIter - 1));
                    groupCounter = dataIter;
                    calcDataInGroup = calcDataInGroup1;
                }
            }
            groupsInfo.Add(new Tuple<bool, int, int>(calcDataInGroup, groupCounter, currvirtualChDataAndTime.StartTime.Count - 1));
            return groupsInfo;
        }
		
		/// <summary>
		/// Has no body for database data; nothing is added to the root mapping here.
		/// </summary>
		protected override void AddNewDataAndTimeForRootParam(ParamMapping rootMapping, List<BaseValue> newData, List<long> newStartTime, List<long> newEndTime)
		{
		}
		
		/// <summary>
		/// Aggregates the data into two-hour windows whose start times come from
		/// _startTimeListForAggregation2Hours. THDAndTHFAndKFactor parameters use MaxAvg and all
		/// others use Avg. There is one SyncValue per window, filled by
		/// AggregationUtils.AggregatedDataFor2Hour. Each end time is its start plus two hours; for
		/// example, starts of 0h and 2h give ends of 2h and 4h.
		/// </summary>
		protected override void AggregateParameter(List<BaseValue> dataList, List<long> startTimeList, List<long> endTimeList, MeasurementParameterBase parameterToAggregate, Root rootParameter, bool isGapExists, Dictionary<Tuple<uint, Guid>, ConfigurationsOfChannel> channelsConfigs, Dictionary<SignalIdentifier, Tuple<uint, Guid>> electricalToChannels, Dictionary<uint, uint> feederToNetwork, out List<long> validAggregatedStartTimes, out List<long> validAggregatedEndTimes, out List<BaseValue> validAggregatedData)
		{
			List<SyncValue> aggregatedDataWithSync = new List<SyncValue>();
			StandardMeasurementParameter stdParam = parameterToAggregate as StandardMeasurementParameter;
			SyncAction syncAction = SyncAction.Avg;
			
			if (stdParam != null && stdParam.Group == Group.THDAndTHFAndKFactor)
			{
				 syncAction = SyncAction.MaxAvg;
			}
			
			long aggregatedTimeInterval;
			aggregatedTimeInterval = PQZTimeSpan.FromHours(2).TicksTelroLor;
			// Works on a copy, so the start list returned to the caller is separate from the
			// shared field.
			List<long> startTimerList = new List<long>(this._startTimeListForAggregation2Hours);
			List<SyncAction> syncActions = new List<SyncAction>() { syncAction };
			for (int i = 0; i < startTimerList.Count; i++)
			{
				// Each window's SyncValue gets the two-hour interval in seconds (7200) and the
				// chosen action.
				aggregatedDataWithSync.Add(new SyncValue(syncActions, new PQZTimeSpan(aggregatedTimeInterval).TotalSeconds));
			}
			
			AggregationUtils.AggregatedDataFor2Hour(dataList, startTimeList, endTimeList, aggregatedTimeInterval, startTimerList, ref aggregatedDataWithSync);
			
			validAggregatedData = this.ConvertValidAggregatedDataToDataList(aggregatedDataWithSync, syncAction);
			validAggregatedStartTimes = startTimerList;
			validAggregatedEndTimes = new List<long>();
			for (int i = 0; i < validAggregatedStartTimes.Count; i++)
			{
				long endTimeOfDataAdd = startTimerList[i] + aggregatedTimeInterval;
				validAggregatedEndTimes.Add(endTimeOfDataAdd);
			}
		}
		/// <summary>
		/// Tick length of the bases that energy data is stored in. Any other base, such as BCYC,
		/// B200MS, B3SEC, B10SEC or _NoCalcBase, throws NotSupportedException.
		/// </summary>
		private long GetDurationFromCalcBaseForEnergyParam(CalculationBase calculationBase)
		{
			switch (calculationBase)
			{
				case CalculationBase.B10MIN:
					return PQZTimeSpan.FromMinutes(10).TicksTelroLor;
				case CalculationBase.B2HOUR:
					return PQZTimeSpan.FromHours(2).TicksTelroLor;
				case CalculationBase.B1MIN:
					return PQZTimeSpan.FromMinutes(1).TicksTelroLor;
				case CalculationBase.B5MIN:
					return PQZTimeSpan.FromMinutes(5).TicksTelroLor;
				case CalculationBase.B15MIN:
					return PQZTimeSpan.FromMinutes(15).TicksTelroLor;
				case CalculationBase.B30MIN:
					return PQZTimeSpan.FromMinutes(30).TicksTelroLor;
				case CalculationBase.B1HOUR:
					return PQZTimeSpan.FromHours(1).TicksTelroLor;
				case CalculationBase.B1DAY:
					return PQZTimeSpan.FromHours(24).TicksTelroLor;
				default:
					throw new NotSupportedException();
			}
		}
		/// <summary>
		/// Has no body in the database case.
		/// </summary>
		protected override void UpdateFinalParametersTimeLists_ForNoSyncCase(List<long> newStartTime, List<long> newEndTime)
		{
			
		}
		
		/// <summary>
		/// Always reports that the parameter does not exist yet.
		/// </summary>
		protected override bool CheckIfExsistParameter(MeasurementParameterBase parameter)
		{	
			return false;			
		}
		
		/// <summary>
		/// Passes final-parameter updates to _mapping. A -1 harmonic is expanded to every harmonic
		/// recorded for it, and a min/max range to every harmonic in it. For each harmonic the root
		/// is looked up again in _paramToRoot, and the same clone object is passed each time with
		/// its harmonic number changed.
		/// </summary>
		protected override void UpdateFinalParameterFlag(MeasurementParameterBase parameter, Root rootOfParam)
		{
			if (parameter.HarmonicNum != null && parameter.HarmonicNum == -1)
			{
				HashSet<int> harmonicsList;
				if (this._allHarmonicParamToHarmonicList.TryGetValue(parameter, out harmonicsList))
				{						
					var updatedParam = parameter.Clone() as MeasurementParameterBase;
					foreach (var harmNum in harmonicsList)
					{
						updatedParam.HarmonicNum = harmNum;
						this._paramToRoot.TryGetValue(updatedParam, out rootOfParam);
						this._mapping.UpdateFinalParam(updatedParam, rootOfParam);
					}
				}
				else
				{
					// A -1 parameter must already have a harmonic set from GetParameters_SyncCase
					// or GetParameters_AggregationCase; without one this throws.
					throw new Exception("cont find harmonics map of the parameter thta need to update");
				}
			}
			else if (parameter.MinimumHarmonicNum != null && parameter.MaximumHarmonicNum != null)
			{
				var updatedParam = parameter.Clone() as MeasurementParameterBase;
				updatedParam.MinimumHarmonicNum = null; //not needed because when converting to original we can use only one param (later we convert back to all harmonics)
				updatedParam.MaximumHarmonicNum = null; //not needed because when converting to original we can use only one param (later we convert back to all harmonics)
				for (int currHarmonicNum = parameter.MinimumHarmonicNum.Value; currHarmonicNum <= parameter.MaximumHarmonicNum; currHarmonicNum++)
				{
					updatedParam.HarmonicNum = currHarmonicNum;
					this._paramToRoot.TryGetValue(updatedParam, out rootOfParam);
					this._mapping.UpdateFinalParam(updatedParam, rootOfParam);
				}
			}
			else 
			{
				this._mapping.UpdateFinalParam(parameter, rootOfParam);
			}
		}
		
		protected override bool TryGetRootParam(MeasurementParameterBase parameter, out Root rootOfParam)
		{
			// A -1 harmonic is found when its harmonic list is known. A range takes its root from
			// the per-harmonic clone, checked on every step.
			if (parameter.HarmonicNum != null && parameter.HarmonicNum == -1)
			{
				HashSet<int> harmonicsList;
				if (this._allHarmonicParamToHarmonicList.TryGetValue(parameter, out harmonicsList))
				{
					// A placeholder Root with null is returned; the real roots are looked up per
					// harmonic in UpdateFinalParameterFlag.
					rootOfParam = new Root(null);
					return true;
				}
				else
				{
					rootOfParam = null;
					return false;
				}
			}
			else if (parameter.MinimumHarmonicNum != null && parameter.MaximumHarmonicNum != null)
			{
				var updatedParam = parameter.Clone() as MeasurementParameterBase;
				updatedParam.MinimumHarmonicNum = null; //not needed because when converting to original we can use only one param (later we convert back to all harmonics)
				updatedParam.MaximumHarmonicNum = null; //not needed because when converting to original we can use only one param (later we convert back to all harmonics)
				// For example, for a range of 2 to 4 with harmonic 3 missing from _paramToRoot,
				// this returns false at harmonic 3.
				for (int currHarmonicNum = parameter.MinimumHarmonicNum.Value; currHarmonicNum <= parameter.MaximumHarmonicNum; currHarmonicNum++)
				{
					updatedParam.HarmonicNum = currHarmonicNum;
					if (!this._paramToRoot.TryGetValue(updatedParam, out rootOfParam))
					{
						return false;
					}
				}
				rootOfParam = new Root(null);
				return true;
			}
			else 
			{
				return this._paramToRoot.TryGetValue(parameter, out rootOfParam);
			}
		}
		
		/// <summary>
		/// Database data is used as stored: the outputs are the same list instances that were
		/// passed in.
		/// </summary>
		protected override void AdjustDataAndTimeList(MeasurementParameterBase parameter, List<BaseValue> dataList, List<long> startTimeList, List<long> endTimeList, 
		                                              bool isKeepLastValue, 
		                                              out List<BaseValue> adjustedData, out List<long> adjustedStartTime, out List<long> adjustedEndTime)
		{
			adjustedData = dataList;
			adjustedStartTime = startTimeList;
			adjustedEndTime = endTimeList;
		}
		/// <summary>
		/// Has no body in the database case.
		/// </summary>
		protected override void InitPosibleNotToCalc200msCollection(MeasurementParameterBase parameter, bool notToCalcFlag)
		{
			
		}
		
		/// <summary>
		/// Builds a B2HOUR result from lower-rate data. It first tries B10MIN QAVG data at 200 ms
		/// sync, with the THD group temporarily set to the energy group. If that fails, it tries
		/// the THD group, or a B2HOUR base, at two-hour sync. If nothing is found, the parameter
		/// becomes the pending not-valid one and the high and middle lists are null. High
		/// parameters take the requested quantity and sync, with the B2HOUR base or, for energy,
		/// the requested base. Middle parameters are spectrum-sync QAVG copies of them.
		/// </summary>
		protected override void GetParameters_AggregationCase(MeasurementParameterBase parameter, out List<MeasurementParameterBase> highParamList, out List<MeasurementParameterBase> middleParamList, 
		                                                      out List<MeasurementParameterBase> originalLowParmaters, out List<List<ParameterDataAndTime>> lowParamComponentsLists)
		{
			MeasurementParameterBase aggregationParameter = parameter.Clone() as MeasurementParameterBase;
			List<MeasurementParameterBase> lowHighParamList;
			StandardMeasurementParameter standardParameter = parameter as StandardMeasurementParameter;
			bool isEnergyParameter = IsGroupTypeUtil.IsEnergyParameter(standardParameter);
			bool isThdGroup = standardParameter != null && standardParameter.Group == Group.THDAndTHFAndKFactor;
			if (isThdGroup)
			{
				(aggregationParameter as StandardMeasurementParameter).Group = Group.EnergyCalculationType;
			}
			aggregationParameter.Quantity = QuantityEnum.QAVG;
			aggregationParameter.CalcultionBase = CalculationBase.B10MIN;
			aggregationParameter.SyncInterval = new SyncInterval(IntervalSynchronized.IS200MS);
			
			bool isNeedToExpandRequestedTime = true;
			// isUpdateNotValidParam is false, so a failed lookup here does not mark anything
			// invalid; only the final failure below does.
			this.GetParameters_SyncCase(aggregationParameter, false, out lowHighParamList, out originalLowParmaters, out lowParamComponentsLists, isNeedToExpandRequestedTime, false, null);
			if (originalLowParmaters == null)
			{
				if (isThdGroup)
				{
					(aggregationParameter as StandardMeasurementParameter).Group = Group.THDAndTHFAndKFactor;
					aggregationParameter.Quantity = QuantityEnum.QAVG;
					aggregationParameter.CalcultionBase = parameter.CalcultionBase;
					aggregationParameter.SyncInterval = new SyncInterval(IntervalSynchronized.IS2HOUR);
					this.GetParameters_SyncCase(aggregationParameter, false, out lowHighParamList, out originalLowParmaters, out lowParamComponentsLists, isNeedToExpandRequestedTime, false, null);
				}
				else if (parameter.CalcultionBase == CalculationBase.B2HOUR)
				{
					aggregationParameter.CalcultionBase = parameter.CalcultionBase;
					aggregationParameter.SyncInterval = new SyncInterval(IntervalSynchronized.IS2HOUR);
					this.GetParameters_SyncCase(aggregationParameter, false, out lowHighParamList, out originalLowParmaters, out lowParamComponentsLists, isNeedToExpandRequestedTime, false, null);
				}
				if (originalLowParmaters == null)
				{
					this._posibleNotValidParameter = parameter;
					highParamList = null;
					middleParamList = null;
					return;
				}
			}
			
			highParamList = new List<MeasurementParameterBase>();
			foreach (var highParam in lowHighParamList)
			{
				if (isEnergyParameter)
				{
					// Energy parameters keep the requested base and quantity, because energy
					// values are aggregated from 200 ms data.
					highParam.CalcultionBase = parameter.CalcultionBase;
					highParam.Quantity = parameter.Quantity;
				}
				else
				{
					if (isThdGroup)
					{
						(highParam as StandardMeasurementParameter).Group = Group.THDAndTHFAndKFactor;
					}
					highParam.Quantity = parameter.Quantity;
					highParam.CalcultionBase = CalculationBase.B2HOUR;
				}
				// The returned low-to-high parameters are changed in place and then reused as the
				// high list.
				highParam.SyncInterval = parameter.SyncInterval;
				highParamList.Add(highParam);
			}
			
			middleParamList = new List<MeasurementParameterBase>();
			// Without component lists the middle list is returned empty.
			if (lowParamComponentsLists == null)
			{
				return;
			}
			foreach (var highParam in highParamList)
			{
				// A high parameter that already uses spectrum sync is reused as its own middle
				// parameter; the others get a spectrum-sync QAVG clone.
				if (highParam.SyncInterval.SyncIntervalEnum != IntervalSynchronized.Specturm)
				{
					var middleParam = highParam.Clone() as MeasurementParameterBase;
					middleParam.SyncInterval = new SyncInterval(IntervalSynchronized.Specturm);
					middleParam.Quantity = QuantityEnum.QAVG;
					middleParamList.Add(middleParam);
				}
				else
				{
					middleParamList.Add(highParam);
				}
			}
			
			// For a -1 request, the harmonic set found for the first low parameter is also
			// registered under the request and under the -1 middle parameter, so later expansion
			// finds it under either key.
			if (parameter.HarmonicNum.HasValue && parameter.HarmonicNum.Value == -1)
			{
				HashSet<int> harmonicsList;
				var lowParamWithAllHarmonics = originalLowParmaters.First().Clone() as MeasurementParameterBase;
				lowParamWithAllHarmonics.HarmonicNum = -1;
				if (this._allHarmonicParamToHarmonicList.TryGetValue(lowParamWithAllHarmonics, out harmonicsList))
				{
					if (!this._allHarmonicParamToHarmonicList.ContainsKey(parameter))
					{
						this._allHarmonicParamToHarmonicList.Add(parameter, harmonicsList);
					}
					var middleParamWithAllHarmonics = middleParamList.First().Clone() as MeasurementParameterBase;
					middleParamWithAllHarmonics.HarmonicNum = -1;
					if (!this._allHarmonicParamToHarmonicList.ContainsKey(middleParamWithAllHarmonics))
					{
						this._allHarmonicParamToHarmonicList.Add(middleParamWithAllHarmonics, harmonicsList);
					}
				}
			}
		}
		
		/// <summary>
		/// Finds database data for a parameter and returns the high parameters (one per harmonic or
		/// channel result), the low database parameters, and their data lists. An energy parameter
		/// is first asked as QAVG at 200 ms with no base, and with the requested quantity when that
		/// finds nothing. Other parameters are asked as requested, and also as QAVG when
		/// IsNeedToQuerySampleQuntityFromDB says so. When there is no data at all, every output is
		/// null.
		/// </summary>
		public override void GetParameters_SyncCase(MeasurementParameterBase parameter, bool initHighParamAllHarmonicInAllHarmonicCollection, out List<MeasurementParameterBase> highParamList, out List<MeasurementParameterBase> originalLowParmaters, out List<List<ParameterDataAndTime>> lowParamComponentsLists, bool isNeedToExpandRequestedTime = false, bool isUpdateNotValidParam = true, SyncInterval syncIntervalToUse = null)
		{
			Dictionary<MeasurementParameterBase, List<ParameterDataAndTime>> parametrsWithNewSyncIntervalsAndDataAndTime = null;
			Dictionary<MeasurementParameterBase, List<ParameterDataAndTime>> parametrsWithNewSyncIntervalsAndDataAndTWithOtherQuantity = null;
			
			StandardMeasurementParameter standardParameter = parameter as StandardMeasurementParameter;
			bool isEnergyGroup = standardParameter is StandardMeasurementParameter && standardParameter.Group == Group.EnergyCalculationType;
			// Energy groups are read through a QAVG 200 ms copy with no calculation base.
			if (isEnergyGroup)
			{
				var newParameter = parameter.Clone() as StandardMeasurementParameter;
				
				newParameter.SyncInterval = new SyncInterval(IntervalSynchronized.IS200MS);
				
				newParameter.Quantity = FENROBEX.Data.Measurements.Enums.QuantityEnum.QAVG;
				newParameter.CalcultionBase = CalculationBase._NoCalcBase;
				
				this.GetNewParameterWithNewSyncInterval<float>(newParameter, out parametrsWithNewSyncIntervalsAndDataAndTime, isNeedToExpandRequestedTime, false, false, syncIntervalToUse);
				if (parametrsWithNewSyncIntervalsAndDataAndTime == null && parameter.Quantity != FENROBEX.Data.Measurements.Enums.QuantityEnum.QAVG)
				{
					newParameter.Quantity = parameter.Quantity;
					
					this.GetNewParameterWithNewSyncInterval<float>(newParameter, out parametrsWithNewSyncIntervalsAndDataAndTWithOtherQuantity, isNeedToExpandRequestedTime, false, false, syncIntervalToUse);
					if (parametrsWithNewSyncIntervalsAndDataAndTime == null)
					{
						this.GetNewParameterWithNewSyncInterval<float>(parameter, out parametrsWithNewSyncIntervalsAndDataAndTime, isNeedToExpandRequestedTime, false, false, syncIntervalToUse);
					}
				}
				
			}
			else 
			{
				this.GetNewParameterWithNewSyncInterval<float>(parameter, out parametrsWithNewSyncIntervalsAndDataAndTime, isNeedToExpandRequestedTime, false, false, syncIntervalToUse);
				if (parameter.Quantity != FENROBEX.Data.Measurements.Enums.QuantityEnum.QAVG && this.IsNeedToQuerySampleQuntityFromDB(parameter, parametrsWithNewSyncIntervalsAndDataAndTime))
				{
					var newParameter = parameter.Clone() as MeasurementParameterBase;
					
					newParameter.Quantity = FENROBEX.Data.Measurements.Enums.QuantityEnum.QAVG;
					
					this.GetNewParameterWithNewSyncInterval<float>(newParameter, out parametrsWithNewSyncIntervalsAndDataAndTWithOtherQuantity, isNeedToExpandRequestedTime, false, false, syncIntervalToUse);
				}
			}
			
			if (parametrsWithNewSyncIntervalsAndDataAndTime != null)
			{						
				HashSet<int> harmonicsList;
				highParamList = this.InitHighParamList(parameter, parametrsWithNewSyncIntervalsAndDataAndTime.Keys.ToList(), out harmonicsList);
				
				if (parametrsWithNewSyncIntervalsAndDataAndTWithOtherQuantity != null)
				{														
					// Both quantities were found with different syncs.
					// GetSortedSyncIntervalOptions ranks the two syncs against the request. For
					// example, a 10 s request with answers at 3 s and 60 s scores 7 (at or finer
					// than the request) and 50 (coarser), so the 3 s answer is kept.
					if (parametrsWithNewSyncIntervalsAndDataAndTime.First().Value.First().Parameter.SyncInterval != parametrsWithNewSyncIntervalsAndDataAndTWithOtherQuantity.First().Value.First().Parameter.SyncInterval)
					{
						var twoChosenSyncOptions = new List<SyncInterval>();
						twoChosenSyncOptions.Add(parametrsWithNewSyncIntervalsAndDataAndTime.First().Value.First().Parameter.SyncInterval);
						twoChosenSyncOptions.Add(parametrsWithNewSyncIntervalsAndDataAndTWithOtherQuantity.First().Value.First().Parameter.SyncInterval);
						
						List<InternalSyncClass> sortedSyncIntervalOptions = new List<InternalSyncClass>();
						this.GetSortedSyncIntervalOptions(parameter, twoChosenSyncOptions, ref sortedSyncIntervalOptions);
						
						if (sortedSyncIntervalOptions.First().SyncIntervalValue.Equals(parametrsWithNewSyncIntervalsAndDataAndTime.First().Value.First().Parameter.SyncInterval))
						{
							if (harmonicsList != null)
							{
								// A -1 key built from the first answer parameter is registered
								// with the harmonics found. The request is registered too only
								// when initHighParamAllHarmonicInAllHarmonicCollection is set.
								var paramWithAllHarmonic = parametrsWithNewSyncIntervalsAndDataAndTime.First().Key.Clone() as MeasurementParameterBase;
								paramWithAllHarmonic.HarmonicNum = -1;
								
								this.InitAllHarmonicsParameterCollection(paramWithAllHarmonic, harmonicsList);
								if (initHighParamAllHarmonicInAllHarmonicCollection)
								{
									this.InitAllHarmonicsParameterCollection(parameter, harmonicsList);
								}
								
							}
							this.InitLowParamList_SyncCase(parameter, parametrsWithNewSyncIntervalsAndDataAndTime, out originalLowParmaters, out lowParamComponentsLists);
						}
						else //SecondParamWillReplaceTheFirst
						{
							if (harmonicsList != null)
							{
								var paramWithAllHarmonic = parametrsWithNewSyncIntervalsAndDataAndTWithOtherQuantity.First().Key.Clone() as MeasurementParameterBase;
								paramWithAllHarmonic.HarmonicNum = -1;
								
								this.InitAllHarmonicsParameterCollection(paramWithAllHarmonic, harmonicsList);
								
								if (initHighParamAllHarmonicInAllHarmonicCollection)
								{
								this.InitAllHarmonicsParameterCollection(parameter, harmonicsList);
								}
							}
							this.InitLowParamList_SyncCase(parameter, parametrsWithNewSyncIntervalsAndDataAndTWithOtherQuantity, out originalLowParmaters, out lowParamComponentsLists);
						}
					}
					else
					{
						// Same sync for both answers: the first, requested-quantity answer is
						// kept.
						if (harmonicsList != null)
						{
							var paramWithAllHarmonic = parametrsWithNewSyncIntervalsAndDataAndTime.First().Key.Clone() as MeasurementParameterBase;
							paramWithAllHarmonic.HarmonicNum = -1;
						
							this.InitAllHarmonicsParameterCollection(paramWithAllHarmonic, harmonicsList);				
							if (initHighParamAllHarmonicInAllHarmonicCollection)
							{
								this.InitAllHarmonicsParameterCollection(parameter, harmonicsList);
							}
						}
						this.InitLowParamList_SyncCase(parameter, parametrsWithNewSyncIntervalsAndDataAndTime, out originalLowParmaters, out lowParamComponentsLists);	
					}
				}
				else
				{
					if (harmonicsList != null)
					{
						var paramWithAllHarmonic = parametrsWithNewSyncIntervalsAndDataAndTime.First().Key.Clone() as MeasurementParameterBase;
						paramWithAllHarmonic.HarmonicNum = -1;
						
						this.InitAllHarmonicsParameterCollection(paramWithAllHarmonic, harmonicsList);
						
						if (initHighParamAllHarmonicInAllHarmonicCollection)
						{
							this.InitAllHarmonicsParameterCollection(parameter, harmonicsList);
						}
					}
					this.InitLowParamList_SyncCase(parameter, parametrsWithNewSyncIntervalsAndDataAndTime, out originalLowParmaters, out lowParamComponentsLists);
				}
				return;
			}
			else if (parametrsWithNewSyncIntervalsAndDataAndTWithOtherQuantity != null)
			{					
				HashSet<int> harmonicsList;
				highParamList = this.InitHighParamList(parameter, parametrsWithNewSyncIntervalsAndDataAndTWithOtherQuantity.Keys.ToList(), out harmonicsList);
				
				if (harmonicsList != null)
				{
					var paramWithAllHarmonic = parametrsWithNewSyncIntervalsAndDataAndTWithOtherQuantity.First().Key.Clone() as MeasurementParameterBase;
					paramWithAllHarmonic.HarmonicNum = -1;
				
					this.InitAllHarmonicsParameterCollection(paramWithAllHarmonic, harmonicsList);
					if (initHighParamAllHarmonicInAllHarmonicCollection)
					{
						this.InitAllHarmonicsParameterCollection(parameter, harmonicsList);
					}
				}
				this.InitLowParamList_SyncCase(parameter, parametrsWithNewSyncIntervalsAndDataAndTWithOtherQuantity, out originalLowParmaters, out lowParamComponentsLists);
				return;
			}
			
			// No answer: the request becomes the pending not-valid parameter unless the caller
			// turned that off.
			if (isUpdateNotValidParam)
			{
				this._posibleNotValidParameter = parameter;
			}
			originalLowParmaters = null;
			lowParamComponentsLists = null;
			highParamList = null;
		}
		
		/// <summary>
		/// Decides whether a QAVG read should also be tried. It returns false for a standard
		/// parameter with base B10MIN, or when the original-quantity answer already has a sync at
		/// least as fine as requested. For example, a 60 s request answered at 10 s returns false,
		/// and one answered at 600 s returns true. Non-standard parameters always return true.
		/// </summary>
		private bool IsNeedToQuerySampleQuntityFromDB(MeasurementParameterBase parameter, Dictionary<MeasurementParameterBase, List<ParameterDataAndTime>> newParameterComponentsWithNewSyncInterval_OriginalQuantity)
		{
			StandardMeasurementParameter standardParameter = parameter as StandardMeasurementParameter;
			if (standardParameter != null)
			{
				if (standardParameter.CalcultionBase == CalculationBase.B10MIN)
				{
					return false;
				}
				
				if (newParameterComponentsWithNewSyncInterval_OriginalQuantity != null && parameter.SyncInterval.TimeIntervalInSec >= newParameterComponentsWithNewSyncInterval_OriginalQuantity.First().Value.First().Parameter.SyncInterval.TimeIntervalInSec)
				{
					return false;
				}
			}
			return true;
		}
		
		/// <summary>
		/// Harmonic parameters are collected into _parametersAllHarmonicsToHarmonicsList under a -1
		/// clone, for GetNeededParametersFromDBList. A range adds each harmonic in it and a single
		/// parameter adds its own number. HRMSPER groups also add harmonic 1, which is the divisor
		/// used later. For example, a range of 3 to 5 adds {3,4,5}, and HRMSPER harmonic 7 adds
		/// {7,1}. Non-harmonic parameters return true.
		/// </summary>
		protected override bool IsRelevantParameter(MeasurementParameterBase parameter, bool IsRelevantParameter)
		{
			if (parameter.IsHarmonicParameter)
			{
				var rootAllHarmonicParameter = parameter.CloneWithDiffrentHarmonic(-1) as MeasurementParameterBase;
				
				
				HashSet<int> harmonicsList;
				
				if (!this._parametersAllHarmonicsToHarmonicsList.TryGetValue(rootAllHarmonicParameter, out harmonicsList))
				{
					harmonicsList = new HashSet<int>();
					this._parametersAllHarmonicsToHarmonicsList[rootAllHarmonicParameter] = harmonicsList;
				}

				if (parameter.MinimumHarmonicNum.HasValue && parameter.MaximumHarmonicNum.HasValue)
				{
					for (int currHarmonicNum = parameter.MinimumHarmonicNum.Value; currHarmonicNum <= parameter.MaximumHarmonicNum.Value; currHarmonicNum++)
					{
						harmonicsList.Add(currHarmonicNum);
					}
				}
				else
				{
					harmonicsList.Add(parameter.HarmonicNum.Value);
				}
				
				if (parameter.GroupCode.StartsWith("HRMSPER"))
				{
					harmonicsList.Add(1);
				}
				return false;//pretend like we don't have data so it will not be put as final parameter but it will stay on tree and later converted to normal root param.
			}
			
			return true;
		}
		
		/// <summary>
		/// Only B2HOUR parameters are built by aggregation.
		/// </summary>
		protected override bool IsParamNeedAggregation(MeasurementParameterBase parameter)
		{
			if (parameter.CalcultionBase == CalculationBase.B2HOUR)
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Finds the sync duration for an energy parameter. The parameter is temporarily switched
		/// to BCYC, QAVG and spectrum sync to get its longest stored interval, and these fields are
		/// restored before each return. When the target sync is finer than the stored interval:
		/// with dividing allowed, IsNeedToDevideEnergyChunk is set and the target is returned;
		/// otherwise the stored interval is rounded to whole minutes, at least one. For example, 1
		/// h 10 min 40 s becomes 71 minutes.
		/// </summary>
		protected override PQZTimeSpan InitSyncDurationEnergyCase(MeasurementParameterBase parameter, long requestStartTime, long requestEndTime, int requestWhishedNumOfPoints, bool isAllowDevideOfEnergy = false)
		{
			var CachedCalcBase = parameter.CalcultionBase;
			parameter.CalcultionBase = CalculationBase.BCYC;
			var cachedQuantity = parameter.Quantity;
			parameter.Quantity = FENROBEX.Data.Measurements.Enums.QuantityEnum.QAVG;
			var cachedSync = parameter.SyncInterval;
			parameter.SyncInterval = new SyncInterval(IntervalSynchronized.Specturm);
			System.Collections.Generic.Dictionary<MeasurementParameterBase, long> res = this.GetLongestIntervalForPrms(requestStartTime, requestEndTime, new List<MeasurementParameterBase> { parameter });
			if (res.Count == 0)
			{				
				// Nothing stored under QAVG: the _Continuous quantity is tried, and its finest
				// listed interval is taken as the duration.
				var newParam = parameter.Clone() as MeasurementParameterBase;
				
				
				newParam.Quantity = QuantityEnum._Continuous;
				var res_quantity = this.localComp.GetIntervalListForParamList(new List<MeasurementParameterBase>() { newParam });
				if (res_quantity.Count > 0 && res_quantity.First().Value.Count > 0)
				{
					var orderedIntervals = res_quantity.First().Value.OrderBy(p => p.TimeIntervalInSec);
					res[parameter] = TelroLor.PQZTimeSpan.FromSeconds(orderedIntervals.First().TimeIntervalInSec).TicksTelroLor;
				}
				else
				{									
					parameter.CalcultionBase = CachedCalcBase;
					parameter.Quantity = cachedQuantity;
					parameter.SyncInterval = cachedSync;
					return new PQZTimeSpan(0);
				}			

			}
			var duration = res[parameter];
			parameter.CalcultionBase = CachedCalcBase;
			parameter.Quantity = cachedQuantity;
			parameter.SyncInterval = cachedSync;
			
			PQZTimeSpan syncDurationTS = new PQZTimeSpan(duration);
			
			// Seconds are converted to ticks by multiplying by 1e9, the same unit used for the
			// duration above.
			long syncDuration = (long)(parameter.SyncInterval.TimeIntervalInSec * 1e9);
			if (parameter.SyncInterval.SyncIntervalEnum == IntervalSynchronized.Specturm)
			{
				// A spectrum sync with zero wished points returns a zero duration. Otherwise the
				// target is the span divided by the number of points.
				if (requestWhishedNumOfPoints == 0)
				{
					return new PQZTimeSpan(0);
				}
				syncDuration = (requestEndTime - requestStartTime) / (requestWhishedNumOfPoints);
			}
				
			if (syncDuration < duration)
			{
				if (isAllowDevideOfEnergy)
				{
                    IsNeedToDevideEnergyChunk = true;
					return  new PQZTimeSpan(syncDuration);
				}
				// Days are folded into minutes; for example, 1 day 2 h 5 min 40 s gives 1440 + 120
				// + 5 + 1 = 1566 minutes.
				if (syncDurationTS.Days > 0) 
				{

					if (syncDurationTS.Seconds > 30)
					{
						return TelroLor.PQZTimeSpan.FromMinutes(syncDurationTS.Days * 24 * 60 + syncDurationTS.Hours * 60 + syncDurationTS.Minutes + 1);
					}
					else
					{
						return TelroLor.PQZTimeSpan.FromMinutes(syncDurationTS.Days * 24 * 60 + syncDurationTS.Hours * 60 + syncDurationTS.Minutes);
					}
				}

				if (syncDurationTS.Hours > 0)
				{
					if (syncDurationTS.Seconds > 30)
					{
						return TelroLor.PQZTimeSpan.FromMinutes(syncDurationTS.Hours * 60 + syncDurationTS.Minutes + 1);					 
					}
					else
					{
						return TelroLor.PQZTimeSpan.FromMinutes(syncDurationTS.Hours * 60 + syncDurationTS.Minutes);					 
					}
				}
				else if (syncDurationTS.Minutes > 0)
				{	
					if (syncDurationTS.Seconds > 30)
					{
						return TelroLor.PQZTimeSpan.FromMinutes(syncDurationTS.Minutes + 1);
					}
					else
					{
						return TelroLor.PQZTimeSpan.FromMinutes(syncDurationTS.Minutes);
					}
				}
				else
				{
					// Stored intervals under a minute are raised to one minute.
					return TelroLor.PQZTimeSpan.FromMinutes(1);					
				}
			}
			// The target is at least as long as the stored interval, so it is used as it is.
			return new PQZTimeSpan(syncDuration);
		}
		
		/// <summary>
		/// Turns the answer dictionary into two lists in the same order: keys and their component
		/// lists. For a spectrum request, each key's sync and quantity are overwritten with the
		/// requested ones, which changes the key objects shared with the answer cache.
		/// </summary>
		private void InitLowParamList_SyncCase(MeasurementParameterBase parameter, Dictionary<MeasurementParameterBase, List<ParameterDataAndTime>> newParameterComponentsWithNewSyncInterval, 
		                                       out List<MeasurementParameterBase> originalLowParameters, out List<List<ParameterDataAndTime>> lowParamComponentsList)
		{
			originalLowParameters = new List<MeasurementParameterBase>();
			lowParamComponentsList = new List<List<ParameterDataAndTime>>();
			
			//add low params to final collecctions
			foreach (var parameterAndPrameterComponents in newParameterComponentsWithNewSyncInterval)
			{
				var parameterComp = parameterAndPrameterComponents.Key;
				if (parameter.SyncInterval.SyncIntervalEnum == IntervalSynchronized.Specturm)
				{
					parameterComp.SyncInterval = parameter.SyncInterval;
					parameterComp.Quantity = parameter.Quantity;
					IsGroupTypeUtil.IsEnergyParameter(parameterComp as StandardMeasurementParameter);
				}
				originalLowParameters.Add(parameterComp);
				lowParamComponentsList.Add(parameterAndPrameterComponents.Value);
			}
		}
		
		/// <summary>
		/// A null set means the parameter is not a -1 harmonic and nothing is registered. For a -1
		/// harmonic the first set registered for a key is kept.
		/// </summary>
		private void InitAllHarmonicsParameterCollection(MeasurementParameterBase parameterWithAllHarmonic, HashSet<int> harmonicsList)
		{
			if (harmonicsList != null) //mean its a harmonic parameter -1
			{
				if (!_allHarmonicParamToHarmonicList.ContainsKey(parameterWithAllHarmonic))
				{
					_allHarmonicParamToHarmonicList.Add(parameterWithAllHarmonic, harmonicsList);
				}
			}
		}
		
		/// <summary>
		/// Create the request parameter that we need to request from db
		/// </summary>
		/// <param name="parameter">parameter we build</param>
		/// <param name="lowParamList">lower parameters</param>
		/// <returns>Higher </returns>
		private List<MeasurementParameterBase> InitHighParamList(MeasurementParameterBase parameter, List<MeasurementParameterBase> lowParamList, out HashSet<int> harmonicsList)
		{
			List<MeasurementParameterBase> highParamList = new List<MeasurementParameterBase>();
			// An explicit HarmonicList gives one high parameter per listed harmonic, each with the
			// list cleared.
			if (parameter.HarmonicList != null)
			{
				harmonicsList = null;
				foreach (var harmonicNum in parameter.HarmonicList)
				{
					MeasurementParameterBase newHighParamList = parameter.CloneWithDiffrentHarmonic(harmonicNum) as MeasurementParameterBase;
					newHighParamList.HarmonicList = null;
					highParamList.Add(newHighParamList);
				}
			}
			else if (parameter.HarmonicNum != null && parameter.HarmonicNum == -1)
			{
				// -1 request: one high parameter per low parameter, each taking that low
				// parameter's harmonic number, which has to be set. The numbers are also
				// collected. For example, low harmonics 2 and 3 give two high parameters and
				// {2,3}.
				harmonicsList = new HashSet<int>();
				foreach (MeasurementParameterBase lowParm in lowParamList)
				{
					MeasurementParameterBase newParameterWithAllHarmnoic = parameter.Clone() as MeasurementParameterBase;
					newParameterWithAllHarmnoic.HarmonicNum = lowParm.HarmonicNum;
					highParamList.Add(newParameterWithAllHarmnoic);
					
					harmonicsList.Add(lowParm.HarmonicNum.Value);
				}
			}
			else if (parameter.MinimumHarmonicNum != null && parameter.MaximumHarmonicNum != null)
			{
				// The min/max range gives one high parameter per harmonic, with the range cleared.
				for (int currHarmonicNum = parameter.MinimumHarmonicNum.Value; currHarmonicNum <= parameter.MaximumHarmonicNum; currHarmonicNum++)
				{
					MeasurementParameterBase newParameterWithAllHarmnoic = parameter.Clone() as MeasurementParameterBase;
					newParameterWithAllHarmnoic.MinimumHarmonicNum = null; //not needed because when converting to original we can use only one param (later we convert back to all harmonics)
					newParameterWithAllHarmnoic.MaximumHarmonicNum = null; //not needed because when converting to original we can use only one param (later we convert back to all harmonics)
					newParameterWithAllHarmnoic.HarmonicNum = currHarmonicNum;
					highParamList.Add(newParameterWithAllHarmnoic);
				}
				harmonicsList = null;
			}
			else if (FENROBEX.Data.Measurements.Utils.IsGroupTypeUtil.IsEnergyParameter(parameter as StandardMeasurementParameter))
			{
                //Since energy param by meaning is an aggregation of 200ms, we need to take the calone and not convert the group
                harmonicsList = null;
                MeasurementParameterBase newParameter = parameter.Clone() as MeasurementParameterBase;
                newParameter.CalcultionBase = lowParamList.First().CalcultionBase;
                highParamList.Add(newParameter);
            }
			else
			{
				harmonicsList = null;
				// Any other parameter is its own single high parameter.
				highParamList.Add(parameter);
			}
			return highParamList;
		}
		
		
		/// <summary>
		/// Reads database data for a parameter and groups it by component key. The time chunks and
		/// channels to ask for come from GetParametersToAskFromDB. A cached answer for an equal
		/// request list is returned at once. Otherwise localComp lists the stored sync intervals,
		/// and GetClosestParameterWithNewSyncInterval picks one per chunk and reads it. The output
		/// is null when no chunk has data, and both outcomes are added to the cache.
		/// </summary>
		public void GetNewParameterWithNewSyncInterval<T>(MeasurementParameterBase parameter, out Dictionary<MeasurementParameterBase, List<ParameterDataAndTime>> parametrsWithNewSyncIntervalsAndDataAndTime
		                                                                                	                            , bool isNeedToExpandRequestedTime = false, bool isNeedToSplitBigRequest = false, bool isGetWithExactRequestedSync = false, SyncInterval syncIntervalToUse = null)
		{
			parametrsWithNewSyncIntervalsAndDataAndTime = new Dictionary<MeasurementParameterBase, List<ParameterDataAndTime>>();
			
			HashSet<MeasurementParameterBase> parametersToAskFromDB;
			List<MeasurementParameterBase> parametersToAskFromDBWithDuplicate;
			List<long> startTimeListToAskFromDB;
			List<long> endTimeListToAskFromDB;
			bool isConvertedFromNetworkFeederToChannel;
			this.GetParametersToAskFromDB(parameter, out parametersToAskFromDB, out parametersToAskFromDBWithDuplicate, out startTimeListToAskFromDB, out endTimeListToAskFromDB, out isConvertedFromNetworkFeederToChannel, isNeedToExpandRequestedTime, isNeedToSplitBigRequest);
			
			bool isPreviouslyAsk = false;
			Dictionary<MeasurementParameterBase, List<ParameterDataAndTime>>  cachedAns = null;
			// A cached entry can hold a null answer, in which case null is returned without asking
			// the database.
			foreach (var paramListAndAns in this._parametersToAskWithDuplicatesAndAns)
			{
				if (this.IsEqualParametersLists(parametersToAskFromDBWithDuplicate, paramListAndAns.Item1))
				{
					isPreviouslyAsk = true;
					cachedAns = paramListAndAns.Item2;
					break;
				}
			}
			if (isPreviouslyAsk)
			{
				parametrsWithNewSyncIntervalsAndDataAndTime = cachedAns;
				return;
			}
			
            Dictionary<MeasurementParameterBase, List<FENROBEX.Data.Measurements.SyncInterval>> sortedParameterIntervals = localComp.GetIntervalListForParamList(parametersToAskFromDB.ToList());

            // Keeps only stored intervals whose enum equals the asked parameter's own sync. This
            // removes items from the lists returned by localComp.
            if (isGetWithExactRequestedSync)
			{
				foreach (var priamterAndSync in sortedParameterIntervals)
				{
					var neededSync = priamterAndSync.Key.SyncInterval;
					priamterAndSync.Value.RemoveAll(sync => sync.SyncIntervalEnum != neededSync.SyncIntervalEnum);
				}
			}
			
			bool isExistData = false;
			for (int i = 0; i < parametersToAskFromDBWithDuplicate.Count; i++)
			{
				var paramToAskFromDB = parametersToAskFromDBWithDuplicate[i];
				// sortedParameterIntervals has to contain every asked parameter; the dictionary
				// indexer throws KeyNotFoundException otherwise.
				var parameterComponentsWithNewSyncInterval_OriginalQuantity = this.GetClosestParameterWithNewSyncInterval<T>(paramToAskFromDB, startTimeListToAskFromDB[i], endTimeListToAskFromDB[i], sortedParameterIntervals[paramToAskFromDB], out List<List<BaseValue>> dataList, out List<List<long>> startTimeFromDBList, out List<List<long>> endTimeFromDBList, syncIntervalToUse);
				if (parameterComponentsWithNewSyncInterval_OriginalQuantity != null)
				{	
					for (int j = 0; j < parameterComponentsWithNewSyncInterval_OriginalQuantity.Count; j++)
					{
						MeasurementParameterBase paramComponentWithNewSync = null;
						StandardMeasurementParameter standParameter = parameterComponentsWithNewSyncInterval_OriginalQuantity[j] as StandardMeasurementParameter;
						// Results converted from network feeder to channels, and PWRHRMS results,
						// are keyed by a clone of the request with the component's sync and
						// quantity, so data from all channels is stored under one key.
						if (isConvertedFromNetworkFeederToChannel || (standParameter is StandardMeasurementParameter && standParameter.Group == Group.PWRHRMS))
						{
							paramComponentWithNewSync = parameter.Clone() as MeasurementParameterBase;
							paramComponentWithNewSync.SyncInterval = parameterComponentsWithNewSyncInterval_OriginalQuantity[j].SyncInterval;
							paramComponentWithNewSync.Quantity = parameterComponentsWithNewSyncInterval_OriginalQuantity[j].Quantity;
						}
						else if (parameter.GroupCode.StartsWith(Group.HarmonicTHDPercent.ToString()) && parameterComponentsWithNewSyncInterval_OriginalQuantity[j].GroupCode.Equals(parameter.GroupCode.Replace("PER", "")))
						{
							paramComponentWithNewSync = parameter.Clone() as MeasurementParameterBase;
						}
						else
						{
							paramComponentWithNewSync = parameterComponentsWithNewSyncInterval_OriginalQuantity[j];
						}
						// In the last case this changes the component parameter itself: it takes
						// its own harmonic number and loses any range.
						paramComponentWithNewSync.HarmonicNum = parameterComponentsWithNewSyncInterval_OriginalQuantity[j].HarmonicNum;
						paramComponentWithNewSync.MinimumHarmonicNum = null;
						paramComponentWithNewSync.MaximumHarmonicNum = null;
						
						List<ParameterDataAndTime> dataAndTime;
						// The same key coming from several chunks or channels gets its data added
						// to one list.
						if (!parametrsWithNewSyncIntervalsAndDataAndTime.TryGetValue(paramComponentWithNewSync, out dataAndTime))
						{
							dataAndTime = new List<ParameterDataAndTime>();
							parametrsWithNewSyncIntervalsAndDataAndTime.Add(paramComponentWithNewSync, dataAndTime);
						}
						ParameterDataAndTime dataAndTimeItem = new ParameterDataAndTime(parameterComponentsWithNewSyncInterval_OriginalQuantity[j]);
						
						dataAndTimeItem.Data = dataList[j];
						dataAndTimeItem.StartTime = startTimeFromDBList[j];
						dataAndTimeItem.EndTime = endTimeFromDBList[j];
						
						dataAndTime.Add(dataAndTimeItem);
						
						isExistData = true;
						
						this.RequestsParamToSyncFromDB[parameter] = parameterComponentsWithNewSyncInterval_OriginalQuantity[j].SyncInterval;
					}
				}
			}
			
			//Cache set and init
			if (!isExistData)
			{
				parametrsWithNewSyncIntervalsAndDataAndTime = null;
				
				// For a no-data entry, clones of the requested parameters are cached; an entry
				// with data keeps the requested objects themselves.
				List<MeasurementParameterBase> parList_findData = new List<MeasurementParameterBase>(parametersToAskFromDBWithDuplicate.Count);
				foreach (var paramWithDuplicate in parametersToAskFromDBWithDuplicate)
				{
					parList_findData.Add(paramWithDuplicate.Clone() as MeasurementParameterBase);
				}
				
				this._parametersToAskWithDuplicatesAndAns.Add(new Tuple<List<MeasurementParameterBase>, Dictionary<MeasurementParameterBase, List<ParameterDataAndTime>>>(parList_findData, null));
				
				return;
			}
			
			List<MeasurementParameterBase> parList_final = new List<MeasurementParameterBase>(parametersToAskFromDBWithDuplicate.Count);
			parList_final.AddRange(parametersToAskFromDBWithDuplicate);
			
			this._parametersToAskWithDuplicatesAndAns.Add(new Tuple<List<MeasurementParameterBase>, Dictionary<MeasurementParameterBase, List<ParameterDataAndTime>>>(parList_final, parametrsWithNewSyncIntervalsAndDataAndTime));
		}
		/// <summary>
		/// Equal when the counts match and every item of list2 is in list1 by Equals. With
		/// duplicates, [a,a,b] and [a,b,b] also count as equal.
		/// </summary>
		private bool IsEqualParametersLists(List<MeasurementParameterBase> list1, List<MeasurementParameterBase> list2)
		{
			if (list1.Count != list2.Count)
			{
				return false;
			}
			foreach (var param in list2)
			{
				if (!list1.Contains(param))
				{
					return false;
				}
			}
			return true;
		}
		
		/// <summary>
		/// Builds the database requests for a parameter. The end time is extended to FinalEndTime
		/// when that is later, and the base helper adjusts the window. A B10MIN non-energy
		/// parameter is read as its QAVG 200 ms copy. An energy parameter is read as a BCYC copy at
		/// _10MIN_Agg sync when its group is fetched binary-only under BAUTO, and at spectrum sync
		/// otherwise. Network-feeder parameters are expanded into channel parameters.
		/// </summary>
		private void GetParametersToAskFromDB(MeasurementParameterBase parameter, out HashSet<MeasurementParameterBase> parametersToAskFromDB, out List<MeasurementParameterBase> parametersToAskFromDBWithDuplicate, out List<long> startTimeListToAskFromDB, out List<long> endTimeListToAskFromDB,
		                                                      out bool isConvertedFromNetworkFeederToChannel, bool isNeedToExpandRequestedTime = false, bool isNeedToSplitBigRequest = false)
		{
			long startTime;
			long endTime;
			
			long cahcedendtime= _endTimeOfNeededData;
			if(this.FinalEndTime > _endTimeOfNeededData)
			{
				cahcedendtime = this.FinalEndTime;
			}
			BaseParametersComposer.GetUpdatedStartTimeAndEndTime(isNeedToExpandRequestedTime, this._startTimeOfNeededData, cahcedendtime, this.ClientUTCOffsetFor2HourSync, this.GMTOffsetTS, this._isCompGMT, out startTime, out endTime);
			
			if (isNeedToExpandRequestedTime)
			{	
				// A time expansion also recomputes the two-hour window starts used by
				// AggregateParameter.
				BaseParametersComposer.UpdateTimeListFor2HourAggregation(startTime, endTime, ref this._startTimeListForAggregation2Hours);
			}
			
			parametersToAskFromDB = new HashSet<MeasurementParameterBase>();
			isConvertedFromNetworkFeederToChannel = false;
			parametersToAskFromDBWithDuplicate = new List<MeasurementParameterBase>();
			startTimeListToAskFromDB = new List<long>();
			endTimeListToAskFromDB = new List<long>();
			
			MeasurementParameterBase parameterAfterConvertAutoForBinary = parameter;
			
			StandardMeasurementParameter stnadParam = parameter as StandardMeasurementParameter;
			if (stnadParam != null)
			{
				if (stnadParam.CalcultionBase == CalculationBase.B10MIN && stnadParam.Group != Group.EnergyCalculationType)
				{
					stnadParam = parameter.Clone() as StandardMeasurementParameter;
					stnadParam.Quantity = QuantityEnum.QAVG;
					stnadParam.SyncInterval = new SyncInterval(IntervalSynchronized.IS200MS);
					parameterAfterConvertAutoForBinary = stnadParam;
				}
				else if (IsGroupTypeUtil.IsEnergyParameter(stnadParam))
				{
					stnadParam = parameter.Clone() as StandardMeasurementParameter;
					stnadParam.CalcultionBase = CalculationBase.BCYC; 
					
					var chnagedParam = new ParameterAndCalcBase(stnadParam.GetGroupName(), CalculationBase.BAUTO);
					FetchingMethodEnum requestMethod;
					// Fetch type is looked up by the group name together with the BAUTO base.
					if (this.localComp.ParameterToFetchType.TryGetValue(chnagedParam, out requestMethod) && requestMethod == FetchingMethodEnum.BinaryOnly)
					{
						stnadParam.SyncInterval = new SyncInterval(IntervalSynchronized._10MIN_Agg);
					}
					else
					{
						stnadParam.SyncInterval = new SyncInterval(IntervalSynchronized.Specturm);
					}
					
					parameterAfterConvertAutoForBinary = stnadParam;
				}
			
			}
			
			if (BaseParametersComposer.IsParaemterPossibleToCompsedFromSeveralChannelParameters(parameterAfterConvertAutoForBinary))
			{
				NetworkFeederMeasurementParameter netFeederparam = parameterAfterConvertAutoForBinary as NetworkFeederMeasurementParameter;
				if (netFeederparam != null)
				{
					var phase =  TagPhaseUtils.ConvertPhaseToTag(netFeederparam.Phase);
					// Each channel that was configured for the feeder and phase inside the window
					// is asked for over its own start and end time.
					List<IDAndStartEndTimes> feederChannelsList = this.localComp.GetChannelsAccordingToElectricalConfiguration(netFeederparam.NetworkNumber, netFeederparam.FeederNumber, phase, startTime, endTime); 
					if (feederChannelsList.Count > 0)
					{
						isConvertedFromNetworkFeederToChannel = true;
						foreach (var channelIDAndStartEndTime in feederChannelsList)
						{
							ChannelMeasurementParameter channelFeederParam = null;
							if (netFeederparam.IsHarmonicParameter)
							{
								if (netFeederparam.HarmonicNum != null)
								{
									channelFeederParam = new ChannelMeasurementParameter(channelIDAndStartEndTime.ID, netFeederparam.Group, netFeederparam.SyncInterval, netFeederparam.CalcultionBase, netFeederparam.Quantity, netFeederparam.AvgType, netFeederparam.HarmonicNum, null);
								}
								else
								{
									channelFeederParam = new ChannelMeasurementParameter(channelIDAndStartEndTime.ID, netFeederparam.Group, netFeederparam.SyncInterval, netFeederparam.CalcultionBase, netFeederparam.Quantity, netFeederparam.AvgType, netFeederparam.MinimumHarmonicNum, netFeederparam.MaximumHarmonicNum, null);
								}
								// The channel parameter gets the same HarmonicList reference as
								// the feeder parameter.
								channelFeederParam.HarmonicList = netFeederparam.HarmonicList;
							}
							else 
							{
								channelFeederParam = new ChannelMeasurementParameter(channelIDAndStartEndTime.ID, netFeederparam.Group, netFeederparam.SyncInterval, netFeederparam.CalcultionBase, netFeederparam.Quantity, netFeederparam.AvgType, null, null);
							}
							InitRequestToDB(channelFeederParam, channelIDAndStartEndTime.StartTime, channelIDAndStartEndTime.EndTime, isNeedToSplitBigRequest, ref parametersToAskFromDBWithDuplicate, ref startTimeListToAskFromDB, ref endTimeListToAskFromDB, ref parametersToAskFromDB);
						}
					}
					else
					{
						// With no configured channel, the feeder parameter is asked for directly.
						InitRequestToDB(parameterAfterConvertAutoForBinary, startTime, endTime, isNeedToSplitBigRequest, ref parametersToAskFromDBWithDuplicate, ref startTimeListToAskFromDB, ref endTimeListToAskFromDB, ref parametersToAskFromDB);
					}
				}
			}
			else
			{
				InitRequestToDB(parameterAfterConvertAutoForBinary, startTime, endTime, isNeedToSplitBigRequest, ref parametersToAskFromDBWithDuplicate, ref startTimeListToAskFromDB, ref endTimeListToAskFromDB, ref parametersToAskFromDB);
			}
		}
		
		/// <summary>
		/// Always adds the parameter to the set of distinct parameters. With splitting on, one
		/// entry per 10-hour chunk is added to the parallel lists; otherwise a single entry covers
		/// the whole span. It returns false on every path.
		/// </summary>
		public bool InitRequestToDB(MeasurementParameterBase parameterToGetFromDB, long startTimebigReq, long endTimeBigReq, bool isNeedToDevideBigRequest, ref List<MeasurementParameterBase> parametersToAskFromDBDuplicate, ref List<long> startTimeListToAskFromDB, ref List<long> endTimeListToAskFromDB, ref HashSet<MeasurementParameterBase> parametersToAskFromDB)
		{
			bool isAddParameterToHashSetOnly = false;
			parametersToAskFromDB.Add(parameterToGetFromDB);
			if (isNeedToDevideBigRequest)
			{
				SplitBigRequestToDB(startTimebigReq, endTimeBigReq, parameterToGetFromDB, ref parametersToAskFromDBDuplicate, ref startTimeListToAskFromDB, ref endTimeListToAskFromDB);
				return isAddParameterToHashSetOnly;
			}
			else
			{
				parametersToAskFromDBDuplicate.Add(parameterToGetFromDB);
				startTimeListToAskFromDB.Add(startTimebigReq);
				endTimeListToAskFromDB.Add(endTimeBigReq);
			}
			return isAddParameterToHashSetOnly;
		}
		
		
		/// <summary>
		/// Orders candidate bases. Bases no longer than the needed duration go first, with the
		/// longest first unless the quantity is QMIN or QMAX; longer bases follow from shortest up.
		/// Example: needed 15 min, bases B3SEC, B10MIN and B1HOUR with QAVG (B10MIN also brings
		/// B2HOUR) give B10MIN, B3SEC, B1HOUR, B2HOUR. With QMAX the order is B3SEC, B10MIN,
		/// B1HOUR, B2HOUR.
		/// </summary>
		private List<CalculationBase> GetSortedCalculationBaseOptions(MeasurementParameterBase paramter, PQZTimeSpan neededDuratinForBauto, List<CalculationBase> commonCalcBase)
		{
			var paramterQuantity = paramter.Quantity;
			bool isNonOptionalCalcBaseExist = false;
			bool isEnergyCalcBaseExist = false;
			var calcBaseOptWithHighPriority = new List<CalcBaseWithPriority>();
			var calcBaseOptWithLowPriority = new List<CalcBaseWithPriority>();
			foreach (var calcBase in commonCalcBase)
			{
				if (calcBase == CalculationBase._NoCalcBase)
				{
					isNonOptionalCalcBaseExist = true;
				}
				else 
				{
					if (calcBase == CalculationBase.B10MIN)
					{
						isEnergyCalcBaseExist = true;
					}
					var duration = GetDurationForCalcBase(calcBase);
					if (neededDuratinForBauto.TicksTelroLor - duration >= 0)
					{
						// Here the Diffrence field holds the base's own duration, so sorting
						// orders the bases by length.
						calcBaseOptWithHighPriority.Add(new CalcBaseWithPriority(calcBase,duration));
					}
					else
					{
						calcBaseOptWithLowPriority.Add(new CalcBaseWithPriority(calcBase, duration));
					}
				}
			}
			// When a B10MIN base exists, the B2HOUR base is also offered, except for
			// energy and single groups.
			if (isEnergyCalcBaseExist)
			{
				StandardMeasurementParameter standParam = paramter as StandardMeasurementParameter;
					if (standParam != null && standParam.Group != Group.EnergyCalculationType && standParam.Group != Group.SingleCalculationType)
					{
						var durationFrom1hourBase = GetDurationForCalcBase(CalculationBase.B2HOUR);
						if (neededDuratinForBauto.TicksTelroLor - durationFrom1hourBase >= 0)
						{
							calcBaseOptWithHighPriority.Add(new CalcBaseWithPriority(CalculationBase.B2HOUR, durationFrom1hourBase));
						}
						else
						{
							calcBaseOptWithLowPriority.Add(new CalcBaseWithPriority(CalculationBase.B2HOUR, durationFrom1hourBase));
						}
					}
			}
			
			// Both lists are sorted ascending by duration before the first one may be reversed.
			calcBaseOptWithHighPriority.Sort();
			calcBaseOptWithLowPriority.Sort();
			if(paramterQuantity != QuantityEnum.QMIN && paramterQuantity != QuantityEnum.QMAX)
			{
				calcBaseOptWithHighPriority.Reverse();
			}
			calcBaseOptWithHighPriority.AddRange(calcBaseOptWithLowPriority);
			List<CalculationBase> result = new List<CalculationBase>();
			// For the two unit types named in this check, _NoCalcBase goes first; for every other
			// unit it goes last.
			if (this.localComp.UnitType.Equals(ComponentUnitTypeEnum.PQubeSMARTII.ToString()) || this.localComp.UnitType.Equals(ComponentUnitTypeEnum.PQubeSMART.ToString()))
			{
				if (isNonOptionalCalcBaseExist)
				{
					result.Add(CalculationBase._NoCalcBase);
				}
				result.AddRange(calcBaseOptWithHighPriority.ConvertAll(a => a.CalcBaseValue));
			}
			else
			{
				result = calcBaseOptWithHighPriority.ConvertAll(a => a.CalcBaseValue);
				if (isNonOptionalCalcBaseExist)
				{
					result.Add(CalculationBase._NoCalcBase);
				}
			}
			return result;
		}
		
		/// <summary>
		/// Sets the base of a MIN/MAX BAUTO parameter. Among options shorter than _syncDuration it
		/// picks the shortest, starting from a one-day ceiling. When a B10MIN option exists and two
		/// hours is shorter than both _syncDuration and the best option, it sets B10MIN and the
		/// aggregation flag. Otherwise it uses the best option, or B1DAY when neither a shorter
		/// option nor _NoCalcBase exists; _NoCalcBase is used only when nothing shorter fits. For
		/// example, with sync one day and options B1MIN and B10MIN, B1MIN is chosen.
		/// </summary>
		private void FindCalculationBaseForMINMAXParameterAutoBase(ref MeasurementParameterBase parameterToGetFromDB, List<Tuple<PQZTimeSpan, CalculationBase>> optionalCalcBaseList, out bool isAggregationCase)
		{
			var mindurationForQuery = new Tuple<PQZTimeSpan, CalculationBase>(PQZTimeSpan.FromHours(24), CalculationBase.B1DAY);
			bool hasNoCalcBase = false;
			bool hasBestBase = false;
			bool isPeriodicNearestBase = false;
			isAggregationCase = false;
            foreach (var calcBaseOption in optionalCalcBaseList)
			{
				if (calcBaseOption.Item2 == CalculationBase._NoCalcBase)
				{
					hasNoCalcBase = true;
				}
				else
				{
					if (calcBaseOption.Item2 == CalculationBase.B10MIN)
					{
						isPeriodicNearestBase = true;
					}
					if (calcBaseOption.Item1.TotalMilliseconds < this._syncDuration.TotalMilliseconds)
					{
						if (calcBaseOption.Item1.TotalMilliseconds < mindurationForQuery.Item1.TotalMilliseconds)
						{
							mindurationForQuery = calcBaseOption;
							hasBestBase = true;
						}
					}
				}
			}
			if (isPeriodicNearestBase)
			{
				var periodicNeartestBases = new Tuple<PQZTimeSpan, CalculationBase>(PQZTimeSpan.FromHours(2), CalculationBase.B2HOUR);
				if (periodicNeartestBases.Item1.TotalMilliseconds < this._syncDuration.TotalMilliseconds)
				{
					if (periodicNeartestBases.Item1.TotalMilliseconds < mindurationForQuery.Item1.TotalMilliseconds)
					{
						parameterToGetFromDB.CalcultionBase = CalculationBase.B10MIN;
						isAggregationCase = true;
						return;
					}
				}
			}
			
			if ((hasBestBase) || (!hasBestBase && !hasNoCalcBase))
			{
				parameterToGetFromDB.CalcultionBase = mindurationForQuery.Item2;
			}
			else if (hasNoCalcBase)
			{
				parameterToGetFromDB.CalcultionBase =  CalculationBase._NoCalcBase;
			}			
		}
		
		/// <summary>
		/// Splits a span into 10-hour chunks plus any shorter remainder, all for the same
		/// parameter. For example, 25 hours gives [0,10h], [10h,20h] and [20h,25h], while exactly
		/// 20 hours gives two chunks. An empty or reversed span adds nothing.
		/// </summary>
		private static void SplitBigRequestToDB(long startTimeBigReq, long endTimeBigReq, MeasurementParameterBase parameterToGetFromDB, ref List<MeasurementParameterBase> parametersToAskFromDBDuplicate, ref List<long> startTimeListToAskFromDB, ref List<long> endTimeListToAskFromDB)
		{
			long currentStartTime = startTimeBigReq;
			long requestChunkDuration = 36000000000000; //10 hours
			while (currentStartTime + requestChunkDuration <= endTimeBigReq)
			{
				parametersToAskFromDBDuplicate.Add(parameterToGetFromDB);
				startTimeListToAskFromDB.Add(currentStartTime);
				currentStartTime += requestChunkDuration;
				endTimeListToAskFromDB.Add(currentStartTime);
			}
			if (currentStartTime < endTimeBigReq)
			{
				parametersToAskFromDBDuplicate.Add(parameterToGetFromDB);
				startTimeListToAskFromDB.Add(currentStartTime);
				endTimeListToAskFromDB.Add(endTimeBigReq);
			}
		}
		
		/// <summary>
		/// Picks a stored sync interval for one chunk and converts its values. Sorted options are
		/// tried in order, skipping indexes already used for this parameter and start time. PWRHRMS
		/// and list-valued reads return the first option with data. Float reads keep the option
		/// with the best coverage, with a spectrum read as a first fallback. The index chosen is
		/// recorded so the next request moves on to another option. Null means no option had data.
		/// </summary>
		private List<MeasurementParameterBase> GetClosestParameterWithNewSyncInterval<T>(MeasurementParameterBase parameter, long startTime, long endTime, List<SyncInterval> existingSyncIntervals, 
		                                                                                out List<List<BaseValue>> data, out List<List<long>> startTimeFromDB, out List<List<long>> endTimeFromDB, SyncInterval syncIntervalToUse)
		{
			List<MeasurementParameterBase> resultParameters = new List<MeasurementParameterBase>();
			data = new List<List<BaseValue>>();
			startTimeFromDB = new List<List<long>>();
			endTimeFromDB = new List<List<long>>();
			List<InternalSyncClass> sortedSyncIntervals = new List<InternalSyncClass>();
			this.GetSortedSyncIntervalOptions(parameter, existingSyncIntervals, ref sortedSyncIntervals);
			
			Dictionary<MeasurementParameterBase, ParameterDataAndTimeRange<float>> bestHistoricalData = null;
			double bestDataPercentage = 0;
			SkipSyncOptionsInfo skipSyncOptionsInfo;
			List<int> indexesToSkip;
			// Entries are created on first use, so the later calls on
			// PrameterTosSyncOptionsInfo[parameter] find one.
			if (this.PrameterTosSyncOptionsInfo.TryGetValue(parameter, out skipSyncOptionsInfo))
			{
				if (!skipSyncOptionsInfo.TimeToSkipIndexList.TryGetValue(startTime, out indexesToSkip))
				{
					indexesToSkip = new List<int>();
				}
			}
			else
			{
				indexesToSkip = new List<int>();
				this.PrameterTosSyncOptionsInfo[parameter] = new SkipSyncOptionsInfo();
			}
			
			int chosenIndex = -1;
			bool isRequestedSyncFound = false;
			for (int syncIndex = 0; syncIndex < sortedSyncIntervals.Count; syncIndex++)
			{
				if (indexesToSkip.Contains(syncIndex))
				{
					continue;
				}
				SyncInterval currentSync = sortedSyncIntervals[syncIndex].SyncIntervalValue;
				// When syncIntervalToUse is given, only the requested sync is considered. Once the
				// requested sync has been seen, the first coarser option ends the search. For
				// example, with sorted options 10 s, 1 s and 60 s for a 10 s request, 10 s and 1 s
				// are tried and 60 s stops the search.
				if (currentSync.Equals(parameter.SyncInterval))
				{
					isRequestedSyncFound = true;
				}
				else if (syncIntervalToUse != null)
				{
					continue;
				}
				if (isRequestedSyncFound && currentSync.TimeIntervalInSec > parameter.SyncInterval.TimeIntervalInSec)
				{
					break;
				}
				
				MeasurementParameterBase parameterWithSync = parameter.Clone() as MeasurementParameterBase;
				parameterWithSync.SyncInterval = currentSync;
				List<MeasurementParameterBase> parametersToQuery = new List<MeasurementParameterBase>();
				// An explicit HarmonicList is read as one single-harmonic parameter per listed
				// harmonic.
				if (parameterWithSync.HarmonicList != null)
				{
					foreach (var harmonicNum in parameterWithSync.HarmonicList)
					{
						parametersToQuery.Add(parameterWithSync.CloneWithDiffrentHarmonic(harmonicNum) as MeasurementParameterBase);
					}
				}
				else
				{
					parametersToQuery.Add(parameterWithSync);
				}
				
				StandardMeasurementParameter standardParameter = parameter as StandardMeasurementParameter;
				if (standardParameter != null && standardParameter.Group == Group.PWRHRMS)
				{
					var historicalData = this.localComp.GetHistoricalData<float>(startTime, endTime, parametersToQuery);
					if (historicalData.Count > 0)
					{
						chosenIndex = syncIndex;
						indexesToSkip.Add(chosenIndex);
						// isMoreSyncOptions is false once every sorted option has been used for
						// this start time.
						bool isMoreSyncOptions = sortedSyncIntervals.Count != indexesToSkip.Count;
						this.PrameterTosSyncOptionsInfo[parameter].Add(startTime, indexesToSkip, isMoreSyncOptions);
						foreach (var paramAndData in historicalData)
						{
							resultParameters.Add(paramAndData.Key);
							List<BaseValue> values = new List<BaseValue>();
							for (int valueIndex = 0; valueIndex < paramAndData.Value.HistoricalDataList.Count; valueIndex++)
							{
								double value = paramAndData.Value.HistoricalDataList[valueIndex];
								values.Add(new BaseDataValue<double>(value, FENROBEXType.REAL8, DataValueStatus.Valid));
							}
							data.Add(values);
							startTimeFromDB.Add(paramAndData.Value.StartTimeList);
							endTimeFromDB.Add(paramAndData.Value.EndTimeList);
						}
						return resultParameters;
					}
				}
				else if (typeof(T) == typeof(float))
				{
					var historicalData = this.localComp.GetHistoricalData<float>(startTime, endTime, parametersToQuery);
					// Once some coverage exists, hourly and daily syncs are skipped.
					if (historicalData.Count <= 0 || (bestDataPercentage != 0 && (currentSync.SyncIntervalEnum == IntervalSynchronized.IS1HOUR || currentSync.SyncIntervalEnum == IntervalSynchronized.IS1DAY)))
					{
						continue;
					}
					// The first spectrum read with data is kept as a fallback without computing
					// its coverage, and the search continues.
					if (currentSync.SyncIntervalEnum == IntervalSynchronized.Specturm && bestHistoricalData == null)
					{
						bestHistoricalData = historicalData;
						chosenIndex = syncIndex;
						continue;
					}
					var firstParamAndData = historicalData.First();
					// Coverage is the number of values times the interval, over the requested
					// span. For example, 500 values at 60 s over a 10-hour span give 30000 /
					// 36000, about 0.83, which is above 0.7 and stops the search.
					double coveredSeconds = firstParamAndData.Value.HistoricalDataList.Count * currentSync.TimeIntervalInSec;
					double dataPercentage = coveredSeconds / PQZTimeSpan.FromPQZTicks(endTime - startTime).TotalSeconds;
					if (dataPercentage > bestDataPercentage)
					{
						bestDataPercentage = dataPercentage;
						bestHistoricalData = historicalData;
						chosenIndex = syncIndex;
					}
					if (bestDataPercentage > MIN_DATA_PERCENTAGE_FOR_RESULT)
					{
						break;
					}
					// Reaching the requested sync also stops the search, even when coverage is
					// lower.
					if (currentSync.SyncIntervalEnum == parameter.SyncInterval.SyncIntervalEnum)
					{
						break;
					}
				}
				else
				{
					var historicalListData = this.localComp.GetHistoricalData<List<float>>(startTime, endTime, parametersToQuery);
					if (historicalListData.Count > 0)
					{
						chosenIndex = syncIndex;
						indexesToSkip.Add(chosenIndex);
						bool isMoreSyncOptions = sortedSyncIntervals.Count != indexesToSkip.Count;
						this.PrameterTosSyncOptionsInfo[parameter].Add(startTime, indexesToSkip, isMoreSyncOptions);
						foreach (var paramAndData in historicalListData)
						{
							resultParameters.Add(paramAndData.Key);
							List<BaseValue> values = new List<BaseValue>();
							for (int valueIndex = 0; valueIndex < paramAndData.Value.HistoricalDataList.Count; valueIndex++)
							{
								List<float> valueList = paramAndData.Value.HistoricalDataList[valueIndex];
								// A null stored list becomes an empty container with status
								// Invalid, so the data keeps one value per time.
								if (valueList == null)
								{
									var emptyContainer = new ListValuesContainer<float>(new List<float>());
									values.Add(new BaseDataValue<ListValuesContainer<float>>(emptyContainer, FENROBEXType.VREAL4, DataValueStatus.Invalid));
								}
								else
								{
									var valuesContainer = new ListValuesContainer<float>(valueList);
									values.Add(new BaseDataValue<ListValuesContainer<float>>(valuesContainer, FENROBEXType.VREAL4, DataValueStatus.Valid));
								}
							}
							data.Add(values);
							startTimeFromDB.Add(paramAndData.Value.StartTimeList);
							endTimeFromDB.Add(paramAndData.Value.EndTimeList);
						}
						return resultParameters;
					}
				}
			}
			
			if (bestHistoricalData != null)
			{
				indexesToSkip.Add(chosenIndex);
				bool isMoreSyncOptions = sortedSyncIntervals.Count != indexesToSkip.Count;
				this.PrameterTosSyncOptionsInfo[parameter].Add(startTime, indexesToSkip, isMoreSyncOptions);
				
				// Harmonic 1 values are the divisor for HRMSPER requests below.
				var firstHarmonicData = bestHistoricalData.FirstOrDefault(kv => kv.Key.HarmonicNum == 1);
				
				List<KeyValuePair<MeasurementParameterBase, ParameterDataAndTimeRange<float>>> ratioComponents = null;
				// When the stored data has no percent-of-total parameter, the percent is built
				// from the total and part components.
				bool isRatioParameterFound = bestHistoricalData.Any(kv => (kv.Key.GroupCode.Equals(Group.PercentOfTotal1.ToString()) || kv.Key.GroupCode.Equals(Group.PercentOfTotal2.ToString()))
				                                                     && kv.Key.GroupCode.Equals(parameter.GroupCode) && kv.Key.CalcultionBase == parameter.CalcultionBase);
				if (!isRatioParameterFound)
				{
					if (parameter.GroupCode.Equals(Group.PercentOfTotal1.ToString()))
					{
						ratioComponents = GetRatioComponents(bestHistoricalData, parameter, Group.PartOfTotal1);
					}
					else if (parameter.GroupCode.Equals(Group.PercentOfTotal2.ToString()))
					{
						ratioComponents = GetRatioComponents(bestHistoricalData, parameter, Group.PartOfTotal2);
					}
				}
				
				foreach (var paramAndData in bestHistoricalData)
				{
					List<BaseValue> values = new List<BaseValue>();
					// PWRHRMSPF values: NaN becomes an invalid NaN, and float.MaxValue becomes NaN
					// with status Valid.
					if (paramAndData.Key.GetGroupName().Contains("PWRHRMSPF"))
					{
						resultParameters.Add(paramAndData.Key);
						for (int valueIndex = 0; valueIndex < paramAndData.Value.HistoricalDataList.Count; valueIndex++)
						{
							float value = paramAndData.Value.HistoricalDataList[valueIndex];
							if (float.IsNaN(value))
							{
								values.Add(new BaseDataValue<double>(double.NaN, FENROBEXType.REAL8, DataValueStatus.Invalid));
							}
							else if (float.MaxValue == value)
							{
								values.Add(new BaseDataValue<double>(double.NaN, FENROBEXType.REAL8, DataValueStatus.Valid));
							}
							else
							{
								values.Add(new BaseDataValue<double>(value, FENROBEXType.REAL8, DataValueStatus.Valid));
							}
						}
					}
					else if (firstHarmonicData.Key != null && firstHarmonicData.Value != null && paramAndData.Key.GroupCode.StartsWith("HRMS") 
					         && !paramAndData.Key.GroupCode.Contains("PER") && parameter.GroupCode.StartsWith("HRMSPER"))
					{
						resultParameters.Add(paramAndData.Key);
						List<float> firstHarmonicValues = firstHarmonicData.Value.HistoricalDataList;
						for (int valueIndex = 0; valueIndex < paramAndData.Value.HistoricalDataList.Count; valueIndex++)
						{
							double harmonicValue = paramAndData.Value.HistoricalDataList[valueIndex];
							double firstHarmonicValue = firstHarmonicValues[valueIndex];
							if (double.IsNaN(harmonicValue) || double.IsNaN(firstHarmonicValue))
							{
								values.Add(new BaseDataValue<double>(double.NaN, FENROBEXType.REAL8, DataValueStatus.Invalid));
							}
							else
							{
								values.Add(new BaseDataValue<double>(harmonicValue / firstHarmonicValue, FENROBEXType.REAL8, DataValueStatus.Valid));
							}
						}
					}
					else
					{
						// Only the first data entry is replaced by the computed percent and
						// reported as the requested parameter; ratioComponents is then cleared, so
						// later entries are handled as plain values.
						bool isRequestedParameterFound = bestHistoricalData.Any(kv => kv.Key.GroupCode.Equals(parameter.GroupCode) && kv.Key.CalcultionBase == parameter.CalcultionBase);
						if (!isRequestedParameterFound && parameter.GroupCode.Equals(Group.PercentOfTotal1.ToString()) && ratioComponents != null
						    && AddPercentOfTotalValues(values, ratioComponents, Group.PartOfTotal1))
						{
							resultParameters.Add(parameter);
							ratioComponents = null;
						}
						else if (!isRequestedParameterFound && parameter.GroupCode.Equals(Group.PercentOfTotal2.ToString()) && ratioComponents != null)
						{
							resultParameters.Add(parameter);
							AddPercentOfTotalValues(values, ratioComponents, Group.PartOfTotal2);
							ratioComponents = null;
						}
						else
						{
							resultParameters.Add(paramAndData.Key);
							for (int valueIndex = 0; valueIndex < paramAndData.Value.HistoricalDataList.Count; valueIndex++)
							{
								double value = paramAndData.Value.HistoricalDataList[valueIndex];
								if (double.IsNaN(value))
								{
									values.Add(new BaseDataValue<double>(double.NaN, FENROBEXType.REAL8, DataValueStatus.Invalid));
								}
								else
								{
									values.Add(new BaseDataValue<double>(value, FENROBEXType.REAL8, DataValueStatus.Valid));
								}
							}
						}
					}
					data.Add(values);
					startTimeFromDB.Add(paramAndData.Value.StartTimeList);
					endTimeFromDB.Add(paramAndData.Value.EndTimeList);
				}
				return resultParameters;
			}
			
			// No option had data: this start time is recorded with no further options.
			this.PrameterTosSyncOptionsInfo[parameter].Add(startTime, indexesToSkip, false);
			return null;
		}
		
		/// <summary>
		/// Finds the total and part components by name. The names are built by putting the
		/// TotalOfParts and part group codes in place of the group code in a clone set to
		/// _10MIN_Agg sync and BHCYC base. This relies on ToString containing the group code.
		/// </summary>
		private static List<KeyValuePair<MeasurementParameterBase, ParameterDataAndTimeRange<float>>> GetRatioComponents(Dictionary<MeasurementParameterBase, ParameterDataAndTimeRange<float>> historicalData, MeasurementParameterBase parameter, Group partGroup)
		{
			MeasurementParameterBase newParam = parameter.Clone() as MeasurementParameterBase;
			newParam.SyncInterval = new SyncInterval(IntervalSynchronized._10MIN_Agg);
			newParam.CalcultionBase = CalculationBase.BHCYC;
			string totalParameterName = newParam.ToString().Replace(newParam.GroupCode, Group.TotalOfParts.ToString());
			string partParameterName = newParam.ToString().Replace(newParam.GroupCode, partGroup.ToString());
			return historicalData.Where(kv => kv.Key.ToString().Equals(totalParameterName) || kv.Key.ToString().Equals(partParameterName)).ToList();
		}
		
		/// <summary>
		/// Adds the part as percent of the total (limited to 100), returns false when one of the components is missing
		/// </summary>
		private static bool AddPercentOfTotalValues(List<BaseValue> values, List<KeyValuePair<MeasurementParameterBase, ParameterDataAndTimeRange<float>>> ratioComponents, Group partGroup)
		{
			var totalData = ratioComponents.FirstOrDefault(kv => kv.Key.GroupCode.Equals(Group.TotalOfParts.ToString()));
			var partData = ratioComponents.FirstOrDefault(kv => kv.Key.GroupCode.Equals(partGroup.ToString()));
			if (totalData.Key == null || totalData.Value == null || partData.Key == null || partData.Value == null)
			{
				return false;
			}
			// Walks the total's values; the part list has to have at least as many. A NaN in
			// either, or a total of 0 or less, gives an invalid NaN. For example, a part of 30
			// over a total of 120 gives 25; a part of 130 over 120 gives about 108.3, which is
			// limited to 100.
			for (int valueIndex = 0; valueIndex < totalData.Value.HistoricalDataList.Count; valueIndex++)
			{
				double totalValue = totalData.Value.HistoricalDataList[valueIndex];
				double partValue = partData.Value.HistoricalDataList[valueIndex];
				if (double.IsNaN(totalValue) || double.IsNaN(partValue) || totalValue <= 0)
				{
					values.Add(new BaseDataValue<double>(double.NaN, FENROBEXType.REAL8, DataValueStatus.Invalid));
				}
				else
				{
					double percent = partValue / totalValue * 100;
					if (percent > 100)
					{
						percent = 100;
					}
					values.Add(new BaseDataValue<double>(percent, FENROBEXType.REAL8, DataValueStatus.Valid));
				}
			}
			return true;
		}
		
		/// <summary>
		/// Ranks stored sync intervals against the request. An empty input leaves the list
		/// unchanged. The output holds syncs at or finer than the request, closest first, then
		/// coarser syncs, closest first, then spectrum. For example, a 10 s request with 1 s, 3 s,
		/// 60 s and 600 s stored gives 3 s, 1 s, 60 s, 600 s. Spans under seven days then drop the
		/// one-day option when more than one option exists.
		/// </summary>
		private void GetSortedSyncIntervalOptions(MeasurementParameterBase parameter, List<SyncInterval> existingSyncIntervals, ref List<InternalSyncClass> sortedSyncIntervals)
		{
			if (existingSyncIntervals.Count == 0)
			{
				return;
			}
			bool isSpectrumExists = false;
			long duration = this._endTimeOfNeededData - this._startTimeOfNeededData;
			List<InternalSyncClass> sortedSyncIntervalsWithNegtiveDiffrence = new List<InternalSyncClass>();
			// A spectrum request with zero wished points takes spectrum if it is stored, otherwise
			// the single finest interval. For energy, a finest Filter interval is passed over when
			// another interval exists.
			if (parameter.SyncInterval.SyncIntervalEnum == IntervalSynchronized.Specturm && this.RequestWishedNumOfPoints == 0)
			{
				if (existingSyncIntervals.Contains(new SyncInterval(IntervalSynchronized.Specturm)))
				{
					isSpectrumExists = true;
				}
				else
				{
					List<SyncInterval> orderedSyncIntervals = existingSyncIntervals.OrderBy(s => s.TimeIntervalInSec).ToList();
					if (IsGroupTypeUtil.IsEnergyParameter(parameter) && orderedSyncIntervals.First().SyncIntervalEnum == IntervalSynchronized.Filter && orderedSyncIntervals.Count > 1)
					{
						sortedSyncIntervals.Add(new InternalSyncClass(orderedSyncIntervals[1], double.MaxValue));
					}
					else
					{
						sortedSyncIntervals.Add(new InternalSyncClass(orderedSyncIntervals.First(), double.MaxValue));
					}
				}
			}
			else
			{
				foreach (var existingInterval in existingSyncIntervals)
				{
					this.UpdateSortedSyncIntervalOptions(parameter, existingInterval, duration, ref isSpectrumExists, ref sortedSyncIntervals, ref sortedSyncIntervalsWithNegtiveDiffrence);
				}
			}
			sortedSyncIntervals.Sort();
			sortedSyncIntervalsWithNegtiveDiffrence.Sort();
			sortedSyncIntervals.AddRange(sortedSyncIntervalsWithNegtiveDiffrence);
			if (isSpectrumExists)
			{
				sortedSyncIntervals.Add(new InternalSyncClass(new SyncInterval(IntervalSynchronized.Specturm), double.MaxValue));
			}
			if (this._isIgnoreOptionSync1Day && sortedSyncIntervals.Count > 1)
			{
				sortedSyncIntervals.RemoveAll(item => item.SyncIntervalValue.SyncIntervalEnum == IntervalSynchronized.IS1DAY);
			}
		}
		
		/// <summary>
		/// Scores one stored interval. A spectrum request compares ticks: for example, 3.6e13 ticks
		/// over 600 points is 6e10; a 10 s interval (1e10) scores 5e10, and a 600 s interval goes
		/// to the coarser list with 5.4e11. Other requests compare seconds. A stored spectrum
		/// interval only sets the flag.
		/// </summary>
		private void UpdateSortedSyncIntervalOptions(MeasurementParameterBase parameter, SyncInterval existingInterval, long duration, ref bool isINExists, 
		                                             ref List<InternalSyncClass> sortedSyncIntervals, ref List<InternalSyncClass> sortedSyncIntervalsWithNegtiveDiffrence)
		{
			if (parameter.SyncInterval.SyncIntervalEnum == IntervalSynchronized.Specturm)
			{
				if (existingInterval.SyncIntervalEnum == IntervalSynchronized.Specturm)
				{
					isINExists = true;
					return;
				}
				// RequestWishedNumOfPoints is nonzero here, because GetSortedSyncIntervalOptions
				// handles the zero case for spectrum itself. The long span is divided as an
				// integer before being converted to double.
				double wishedInterval = duration / this.RequestWishedNumOfPoints;
				long existingIntervalTicks = (long)(existingInterval.TimeIntervalInSec * 1e9);
				double spectrumDiffrence = wishedInterval - existingIntervalTicks;
				if (spectrumDiffrence < 0)
				{
					spectrumDiffrence = Math.Abs(spectrumDiffrence);
					sortedSyncIntervalsWithNegtiveDiffrence.Add(new InternalSyncClass(existingInterval, spectrumDiffrence));
					return;
				}
				sortedSyncIntervals.Add(new InternalSyncClass(existingInterval, spectrumDiffrence));
				return;
			}
			if (existingInterval.SyncIntervalEnum == IntervalSynchronized.Specturm)
			{
				isINExists = true;
				return;
			}
			double diffrence = parameter.SyncInterval.TimeIntervalInSec - existingInterval.TimeIntervalInSec;
			if (diffrence < 0)
			{
				diffrence = Math.Abs(diffrence);
				sortedSyncIntervalsWithNegtiveDiffrence.Add(new InternalSyncClass(existingInterval, diffrence));
				return;
			}
			sortedSyncIntervals.Add(new InternalSyncClass(existingInterval, diffrence));
		}
		
		#region inner Class
		/// <summary>
		/// structre for query parameters from db
		/// </summary>
		public class ParametersInformationToGetFromDB
		{
			public List<MeasurementParameterBase> parametersToAskFromDBWithDuplicate;
			public List<long> startTimeListToAskFromDB;
			public List<long> endTimeListToAskFromDB;
			public bool isConvertedFromNetworkFeederToChannel;
			public HashSet<MeasurementParameterBase> parametersToAskFromDB;
		}
		
		/// <summary>
		/// Calculation base paired with a number used for sorting; in
		/// GetSortedCalculationBaseOptions that number is the base's duration. Sorting uses only
		/// Diffrence, while equality and the hash also use the base.
		/// </summary>
		internal class CalcBaseWithPriority : IComparable
		{
			public CalculationBase CalcBaseValue { get; private set; }
			public double Diffrence { get; private set; }
			public CalcBaseWithPriority(CalculationBase calcBase, double diffrence)
			{
				this.CalcBaseValue = calcBase;
				this.Diffrence = diffrence;
			}
			public override bool Equals(object obj)
			{
				
				CalcBaseWithPriority other = obj as CalcBaseWithPriority;
				if (other == null)
				{
					return false;
				}
				if (!this.Diffrence.Equals(other.Diffrence))
				{
					return false;
				}
				
				if (!this.CalcBaseValue.Equals(other.CalcBaseValue))
				{
					return false;
				}
				return true;
			}
			
			public override int GetHashCode()
			{
				return this.Diffrence.GetHashCode() ^ this.CalcBaseValue.GetHashCode();
			}
			
			public int CompareTo(object obj)
			{
				CalcBaseWithPriority other = obj as CalcBaseWithPriority;
				// The compared object has to be a CalcBaseWithPriority.
				return this.Diffrence.CompareTo(other.Diffrence);
			}
		}
		
		/// <summary>
		/// Sync interval paired with its distance from the requested sync. Sort order uses only
		/// Diffrence, while equality and the hash also use the interval.
		/// </summary>
		internal class InternalSyncClass : IComparable
		{
			public SyncInterval SyncIntervalValue { get; private set; }
			public double Diffrence { get; private set; }
			public InternalSyncClass(SyncInterval syncInterval, double diffrence)
			{
				this.SyncIntervalValue = syncInterval;
				this.Diffrence = diffrence;
			}
			public override bool Equals(object obj)
			{
				
				InternalSyncClass other = obj as InternalSyncClass;
				if (other == null)
				{
					return false;
				}
				if (!this.Diffrence.Equals(other.Diffrence))
				{
					return false;
				}
				
				if (!this.SyncIntervalValue.Equals(other.SyncIntervalValue))
				{
					return false;
				}
				return true;
			}
			
			public override int GetHashCode()
			{
				return this.Diffrence.GetHashCode() ^ this.SyncIntervalValue.GetHashCode();
			}
			
			public int CompareTo(object obj)
			{
				InternalSyncClass other = obj as InternalSyncClass;
				// The compared object has to be an InternalSyncClass.
				return this.Diffrence.CompareTo(other.Diffrence);
			}
		}
		#endregion
	}
}
