/*
 * Loads energy data for a set of selected feeders and answers billing, cost and measurement-series
 * queries from it, fetching from the energy service only parameters not yet loaded.
 * InitEnergyObject must run first. It stores the request settings and fetches the billing map. It
 * then picks minute or hourly stamps from the length of the span and builds one request window per
 * feeder, widened to that feeder's billing dates. Last, it loads the initial non-PF measurements
 * and wraps the feeder objects in a MultiFeederEnergy held in _energyPresent. Each Get method
 * gathers the parameters it needs, loads the missing ones through GetMeasurements, which adds them
 * to _energyPresent, and then hands the calculation to _energyPresent.
 */
using FENROBEX.Client.EnergyModule.Data;
using FENROBEX.Client.EnergyModule.Data.Widgets;
using FENROBEX.Client.EnergyModule.Services;
using FENROBEX.Client.EnergyModule.Utils;
using FENROBEX.Client.EnergyModule.ViewModel.Wizard.Widgets;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.EnergyModule;
using FENROBEX.Data.EnergyModule.Utils;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.TOU;
using FENROBEX.Data.TOU.Item;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace FENROBEX.Client.EnergyModule
{
    public class EnergyProxy : IEnergyProxy
    {
        #region Props
        private IEnergyService _energyService;
        private IDataService _dataService;
        /// <summary>
        /// Settings passed to InitEnergyObject; GetMeasurements reuses its Start and End to split
        /// PF requests at billing dates.
        /// </summary>
        private EnergyRequestSettings _resolutionRequestSettings;
        /// <summary>
        /// Set in InitEnergyObject to 1 minute or 1 hour; it gives the SyncInterval of
        /// charge-derived parameters and the step in seconds of every EnergyTimeObject.
        /// </summary>
        private IntervalSynchronized _stampsInrerval;
        private EnergyIntervalEnum _energyInterval;

        /// <summary>
        /// Parameters already fetched and added to _energyPresent; IsParameterAlreadyExist compares
        /// against it so repeated queries skip the service.
        /// </summary>
        private List<MeasurementParameterBase> _alreadyCalculatedParameters = new List<MeasurementParameterBase>();
        /// <summary>
        /// Server key, which becomes Item1 of billing keys, mapped to its (component Guid, feeder
        /// number) pairs.
        /// </summary>
        private Dictionary<string, List<Tuple<Guid, uint>>> _selectedComponents = new Dictionary<string, List<Tuple<Guid, uint>>>();
        /// <summary>
        /// Keyed by (server, component, feeder); a feeder without billing configuration has no
        /// entry.
        /// </summary>
        private Dictionary<Tuple<string,Guid,uint>, TOUConfigurationData> _billingMap = new Dictionary<Tuple<string, Guid, uint>, TOUConfigurationData>();
        /// <summary>
        /// Request windows per (component, feeder); InitEnergyObject stores one window each and
        /// later non-PF fetches reuse them.
        /// </summary>
        private Dictionary<Tuple<Guid, uint>, List<EnergyRequestSettings>> _requestPerFeeder = new Dictionary<Tuple<Guid, uint>, List<EnergyRequestSettings>>();
        /// <summary>
        /// Stays null until InitEnergyObject reaches its end, and every Get method dereferences it,
        /// so initialization must succeed first.
        /// </summary>
        private IEnergyObject _energyPresent;

        #endregion

        #region C'Tor

        public EnergyProxy(IEnergyService energyService, IDataService dataService)
        {
            _energyService = energyService;
            _dataService = dataService;
        }

        #endregion

        #region Public

        /// <summary>
        /// Returns Cancel at any cancellation checkpoint, the service status on a failed fetch, and
        /// OK otherwise. A failed billing fetch returns after _selectedComponents and the loaded
        /// list have changed, but before _billingMap and _energyPresent are replaced.
        /// </summary>
        public async Task<PQZStatus> InitEnergyObject(Dictionary<string, List<Tuple<Guid, uint>>> selectedComponents, List<MeasurementParameterBase> parameters, EnergyRequestSettings requestSettings, CancellationToken token)
        {
            _resolutionRequestSettings = requestSettings;
            var billingsStatus = await _energyService.GetBillingMap(selectedComponents);
            if (token.IsCancellationRequested)
            {
                return PQZStatus.Cancel;
            }
            _selectedComponents = selectedComponents;
            _alreadyCalculatedParameters.Clear();
            if (billingsStatus.ResponseStatus != PQZStatus.OK)
            {
                return billingsStatus.ResponseStatus;
            }

            _billingMap = billingsStatus.Response;

            // The overall span starts as the request and only grows, so it covers every feeder's
            // billing window.
            PQZDateTime minBillingDate = requestSettings.Start;
            PQZDateTime maxBillingDate = requestSettings.End;

            IntervalSynchronized intervalSync = requestSettings.GetIntervalSync();
            // The length in days of End minus Start picks the resolution: when
            // IsMinutesCalculation accepts it, stamps are one minute, otherwise one hour.
            if (EnergyTimeUtils.IsMinutesCalculation((requestSettings.End - requestSettings.Start).TotalDays))
            {
                _energyInterval = EnergyIntervalEnum.Minute1;
                _stampsInrerval = IntervalSynchronized.IS1MIN;
            }
            else
            {
                _energyInterval = EnergyIntervalEnum.Hour1;
                _stampsInrerval = IntervalSynchronized.IS1HOUR;
            }

            foreach (var feeder in selectedComponents.Values.SelectMany(x => x))
            {
                // The match ignores the server part of the key, so the first key with the same
                // component and feeder number is used.
                var billingObj = _billingMap.Keys.FirstOrDefault(x => x.Item2 == feeder.Item1 && x.Item3 == feeder.Item2);
                Tuple<PQZDateTime, PQZDateTime> actualTime;
                if (billingObj != null)
                {
                    // The first and last billing dates become this feeder's window and push the
                    // overall min and max outward when they lie beyond them.
                    List<PQZDateTime> datesInnerDays = EnergyDateTimeUtils.CalculateBillingDate(requestSettings.Start, requestSettings.End, _billingMap[billingObj]);
                    if (minBillingDate > datesInnerDays.First())
                    {
                        minBillingDate = datesInnerDays.First();
                    }
                    if (maxBillingDate < datesInnerDays.Last())
                    {
                        maxBillingDate = datesInnerDays.Last();
                    }
                    actualTime = new Tuple<PQZDateTime, PQZDateTime>(datesInnerDays.First(), datesInnerDays.Last());
                }
                else
                {
                    actualTime = new Tuple<PQZDateTime, PQZDateTime>(requestSettings.Start, requestSettings.End);
                }
                // Assignment replaces any window this feeder had from an earlier call; the
                // interval is the one chosen above, not the caller's.
                _requestPerFeeder[feeder] = new List<EnergyRequestSettings> { new EnergyRequestSettings { Start = actualTime.Item1, End = actualTime.Item2, WhishedPoints = requestSettings.WhishedPoints, Resolution = requestSettings.Resolution, SubResolution = requestSettings.SubResolution, Interval = _energyInterval } };
                if (token.IsCancellationRequested)
                {
                    return PQZStatus.Cancel;
                }
            }

            List<FeederEnergyObject> energyFeeeders = new List<FeederEnergyObject>();

            // With parameters, one feeder object is built per entry of the measurement response;
            // without them, empty feeder objects are built only for feeders that have billing
            // configuration.
            if (parameters != null && parameters.Count > 0)
            {
                // PF-group parameters are left out here; GetMeasurements fetches them later, split
                // per billing period.
                List<MeasurementParameterBase> paramsNoPF = parameters.Where(x => ((x as NetworkFeederMeasurementParameter).Group != Group.PF)).ToList();
                
                var measurementsDataStatus = await _energyService.GetEnergyMeasurements(selectedComponents, paramsNoPF, _requestPerFeeder, token);

                if (measurementsDataStatus.ResponseStatus != PQZStatus.OK)
                {
                    return measurementsDataStatus.ResponseStatus;
                }

                // The loaded list is replaced only after the service succeeded.
                _alreadyCalculatedParameters = new List<MeasurementParameterBase>(paramsNoPF);
                if (token.IsCancellationRequested)
                {
                    return PQZStatus.Cancel;
                }
                
                foreach (var feederData in measurementsDataStatus.Response)
                {
                    TOUConfigurationData billings;

                    // The billing key is rebuilt from the response's feeder; when there is no
                    // configuration, TryGetValue leaves billings null and the feeder object is
                    // still created.
                    Tuple<string, Guid, uint> key = new Tuple<string, Guid, uint>(feederData.Key.ServerURL, feederData.Key.ComponentID, feederData.Key.FeederID);
                    _billingMap.TryGetValue(key, out billings);
                    // Every feeder gets the same overall min/max span, not its own window, with a
                    // step given in seconds of _stampsInrerval.
                    EnergyTimeObject timeObj = new EnergyTimeObject(minBillingDate, maxBillingDate, requestSettings.Start, requestSettings.End, (int)FENROBEX.Data.Measurements.Utils.IntervalSynchronizedUtils.GetTimeIntervalSecondsFromResolution(_stampsInrerval), intervalSync);
                    FeederEnergyObject feederEnergyObj = new FeederEnergyObject(feederData.Key, billings, feederData.Value, timeObj);
                    energyFeeeders.Add(feederEnergyObj);
                    if (token.IsCancellationRequested)
                    {
                        return PQZStatus.Cancel;
                    }
                }
            }
            else
            {
                foreach (var feeder in selectedComponents)
                {
                    foreach (var feederNumber in feeder.Value)
                    {
                        var bill = new Tuple<string, Guid, uint>(feeder.Key, feederNumber.Item1, feederNumber.Item2);
                        TOUConfigurationData billings;
                        _billingMap.TryGetValue(bill, out billings);
                        // Feeders without billing configuration are skipped in this branch.
                        if (billings != null)
                        {
                            EnergyDateTimeUtils.CalculateBillingStartDate(requestSettings.Start, _billingMap[bill]);
                            EnergyDateTimeUtils.CalculateBillingDate(requestSettings.Start, requestSettings.End, _billingMap[bill]);

                            EnergyTimeObject timeObj = new EnergyTimeObject(minBillingDate, maxBillingDate, requestSettings.Start, requestSettings.End, (int)FENROBEX.Data.Measurements.Utils.IntervalSynchronizedUtils.GetTimeIntervalSecondsFromResolution(_stampsInrerval), intervalSync);
                            // The feeder object comes from CreateFeederObj with an empty
                            // measurement list; data arrives later through AddParameters.
                            FeederEnergyObject feederEnergyObj = new FeederEnergyObject(EnergyServiceUtils.CreateFeederObj(_dataService, bill), billings, new List<EnergyMeasurementParameterAndValues>(), timeObj);
                            energyFeeeders.Add(feederEnergyObj);
                        }

                        if (token.IsCancellationRequested)
                        {
                            return PQZStatus.Cancel;
                        }
                    }
                }
            }
            // Replaces the previous energy object as a whole.
            _energyPresent = new MultiFeederEnergy(energyFeeeders);

            return PQZStatus.OK;
        }

        /// <summary>
        /// Each pair is (TOU configuration ID, charge ID). The configuration is the first map value
        /// with that ID, and the charge's parameter is queued when new. Pairs whose configuration
        /// is not found are still passed to _energyPresent.GetBilling. The status is OK regardless
        /// of what GetMeasurements loaded.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<List<EnergyBillingObject>>> GetBilling(List<Tuple<Guid, int>> chargeIDs)
        {
            List<EnergyBillingObject> ret = new List<EnergyBillingObject>();

            List<MeasurementParameterBase> newParams = new List<MeasurementParameterBase>();

            foreach (var chargeId in chargeIDs)
            {
                var billing = _billingMap.Values.FirstOrDefault(x => x.TouConfigurationID == chargeId.Item1);

                if (billing != null)
                {
                    PlanChargeData charge = billing.ChargeCollection.GetChargeByID(chargeId.Item2);
                    // The parameter is built at the current stamp interval, with 0 as its second
                    // argument.
                    var param = EnergyUtils.CreateParameterByCharge(new SyncInterval(_stampsInrerval), 0, charge);
                    // Checking both the loaded list and the pending list makes a parameter that
                    // several charges share get requested once.
                    if (!IsParameterAlreadyExist(param) && !IsParameterAlreadyExist(param, newParams))
                    {
                        newParams.Add(param);
                    }
                    
                }
            }

            await GetMeasurements(newParams);

           ret = _energyPresent.GetBilling(chargeIDs);
  
            return new FENROBEXResultStatusPair<List<EnergyBillingObject>>(ret, PQZStatus.OK);
        }

        public async Task<FENROBEXResultStatusPair<List<SeriesBase>>> GetEnergyCostSeries(GroupingType groupBy, GroupingType pivotBy,
            List<SelectedParametersData> parametersData = null, bool forceHourlyCalculation = false)
        {
            List<SeriesBase> ret = new List<SeriesBase>();
            List<MeasurementParameterBase> newParams = new List<MeasurementParameterBase>();
            List<Tuple<Guid, int>> chargesToCalc = new List<Tuple<Guid, int>>();
            // With widget selections only those charges are calculated; without them every charge
            // of every billing configuration is.
            if (parametersData != null)
            {
                foreach (var widgetParam in parametersData)
                {
                    // Entries whose PhaseCharge is not a ChargeViewModel are ignored entirely,
                    // including their parameter.
                    if (widgetParam.PhaseCharge is ChargeViewModel)
                    {
                        ChargeViewModel chargeViewModel = widgetParam.PhaseCharge as ChargeViewModel;
                        if (widgetParam.MeasurementParameter != null && !IsParameterAlreadyExist(widgetParam.MeasurementParameter) && !IsParameterAlreadyExist(widgetParam.MeasurementParameter, newParams))
                        {
                            newParams.Add(widgetParam.MeasurementParameter);
                        }
                        // The charge is queued for calculation even when its parameter is null or
                        // already loaded.
                        chargesToCalc.Add(new Tuple<Guid, int>(chargeViewModel.Billing.Item1, chargeViewModel.ChargeIdAndName.Item1));
                    }
                }
            }
            else
            { 
                foreach (var bill in _billingMap.Values)
                {
                    foreach (var charge in bill.ChargeCollection.Items)
                    {
                        NetworkFeederMeasurementParameter parameter = EnergyUtils.CreateParameterByUnits(charge.GetUnits(), 0, new SyncInterval(_stampsInrerval));
                        // In this branch only parameters of the PF group are queued for fetching;
                        // parameters of any other group derived from the units are not added.
                        if (parameter == null || parameter.Group == Group.PF)
                        {
                            if (parameter != null && !IsParameterAlreadyExist(parameter) && !IsParameterAlreadyExist(parameter, newParams))
                            {
                                newParams.Add(parameter);
                            }
                        }
                        // Every charge is queued, whether or not a parameter was derived for it.
                        chargesToCalc.Add(new Tuple<Guid, int>(bill.TouConfigurationID, charge.ID));
                    }
                }
            }

            await GetMeasurements(newParams);
            
            ret = _energyPresent.GetEnergyCostSeries(groupBy, pivotBy, chargesToCalc, forceHourlyCalculation);
            
            return new FENROBEXResultStatusPair<List<SeriesBase>>(ret, PQZStatus.OK);
        }

        public async Task<FENROBEXResultStatusPair<List<SeriesBase>>> GetEnergyMeasurementSeries(GroupingType groupBy, GroupingType pivotBy,
            List<MeasurementParameterBase> parametersData, bool forceHourlyCalculation = false)
        {
            List<SeriesBase> ret = new List<SeriesBase>();
            List<MeasurementParameterBase> newParams = new List<MeasurementParameterBase>();
            List<MeasurementParameterBase> paramToCalc = new List<MeasurementParameterBase>();
            // parametersData must not be null. Only the fetch list is deduplicated; paramToCalc
            // keeps every entry, loaded or repeated, in caller order.
            foreach (var param in parametersData)
            {
                if (!IsParameterAlreadyExist(param) && !IsParameterAlreadyExist(param, newParams))
                {
                    newParams.Add(param);
                }
                paramToCalc.Add(param);
            }

            await GetMeasurements(newParams);
            ret = _energyPresent.GetEnergyMeasurementSeries(groupBy, pivotBy, paramToCalc, forceHourlyCalculation);

            return new FENROBEXResultStatusPair<List<SeriesBase>>(ret, PQZStatus.OK);
        }

        /// <summary>
        /// A shallow copy: callers may add or remove entries without touching _billingMap, but keys
        /// and TOUConfigurationData objects are shared.
        /// </summary>
        public Dictionary<Tuple<string, Guid, uint>, TOUConfigurationData> GetBillingMap()
        {
            return new Dictionary<Tuple<string, Guid, uint>, TOUConfigurationData>(_billingMap);
        }

        #endregion

        #region Private

        /// <summary>
        /// Non-PF parameters go in one call with the windows stored at initialization; the first PF
        /// parameter goes in a second call with windows split at billing dates. Failures are not
        /// reported to the caller; a failed parameter stays out of the loaded list and is requested
        /// again when next asked for.
        /// </summary>
        private async Task GetMeasurements(List<MeasurementParameterBase> newParams)
        {
            if (newParams.Count > 0)
            {
                List<MeasurementParameterBase> paramsNoPF = newParams.Where(x => ((x as NetworkFeederMeasurementParameter).Group != Group.PF)).ToList();
                if (paramsNoPF != null && paramsNoPF.Count > 0)
                {
                    var measurementsData = await _energyService.GetEnergyMeasurements(_selectedComponents, paramsNoPF, _requestPerFeeder, CancellationToken.None);

                    if (measurementsData.ResponseStatus != PQZStatus.OK)
                    {
                        FENROBEXResultStatusPair<List<SeriesBase>> ret = new FENROBEXResultStatusPair<List<SeriesBase>>(null, measurementsData.ResponseStatus);
                    }

                    // Parameters are marked loaded only on an OK, non-empty response, so an empty
                    // OK response leaves them to be requested again.
                    if (measurementsData.ResponseStatus == PQZStatus.OK && measurementsData.Response != null && measurementsData.Response.Count > 0)
                    {
                        _energyPresent.AddParameters(measurementsData.Response);
                        _alreadyCalculatedParameters.AddRange(paramsNoPF);
                    }
                }

                // Only the first PF parameter in the list is fetched in this call.
                MeasurementParameterBase pfParam = newParams.FirstOrDefault(x => (x as NetworkFeederMeasurementParameter).Group == Group.PF);
                if (pfParam != null)
                {
                    Dictionary<Tuple<Guid, uint>, List<EnergyRequestSettings>> newRequest = new Dictionary<Tuple<Guid, uint>, List<EnergyRequestSettings>>();
                    foreach (var feeder in _selectedComponents.Values.SelectMany(x => x))
                    {
                        var billingObj = _billingMap.Keys.FirstOrDefault(x => x.Item2 == feeder.Item1 && x.Item3 == feeder.Item2);
                        if (billingObj != null)
                        {
                            List<PQZDateTime> datesInnerDays = EnergyDateTimeUtils.CalculateBillingDate(_resolutionRequestSettings.Start, _resolutionRequestSettings.End, _billingMap[billingObj]);
                            PQZDateTime start = _resolutionRequestSettings.Start;
                            // A feeder without billing configuration, or with fewer than two
                            // billing dates, gets no entry in newRequest.
                            if (datesInnerDays.Count > 1)
                            {
                                newRequest[feeder] = new List<EnergyRequestSettings>();
                                // Each billing date after the first ends a window, and the last
                                // window ends at the request End. For dates [d0, d1, d2] this
                                // yields Start–d1 and d1–End; d0 is never a bound.
                                for (int i = 1; i < datesInnerDays.Count; i++)
                                {
                                    PQZDateTime end = datesInnerDays[i];
                                    if (datesInnerDays.Count-1 == i)
                                    {
                                        end = _resolutionRequestSettings.End;
                                    }
                                    // These windows carry only Start and End; other request
                                    // settings keep their defaults.
                                    EnergyRequestSettings req = new EnergyRequestSettings { Start = start, End = end };
                                    start = datesInnerDays[i];
                                    newRequest[feeder].Add(req);
                                }
                            }
                        }
                    }

                    var measurementsData = await _energyService.GetEnergyMeasurements(_selectedComponents, new List<MeasurementParameterBase> { pfParam }, newRequest, CancellationToken.None);
                    if (measurementsData.ResponseStatus == PQZStatus.OK && measurementsData.Response != null)
                    {
                        _energyPresent.AddParameters(measurementsData.Response);
                        // Marked as loaded only when the service succeeded, so it is not requested
                        // again in this session.
                        _alreadyCalculatedParameters.Add(pfParam);
                    }
                }
            }
          }

        public SyncInterval GetSyncInterval()
        {
            // The SyncInterval follows the stamp interval chosen in InitEnergyObject.
            return new SyncInterval(_stampsInrerval);
        }

        /// <summary>
        /// Two parameters match when phase, group, quantity, sync interval (by Equals), calculation
        /// base and average type are equal; no other property counts. The search defaults to the
        /// loaded list. A parameter that is not a NetworkFeederMeasurementParameter never matches,
        /// so it is always treated as new.
        /// </summary>
        private bool IsParameterAlreadyExist(MeasurementParameterBase param, List<MeasurementParameterBase> inList = null)
        {
            NetworkFeederMeasurementParameter netParam = (param as NetworkFeederMeasurementParameter);

            if (inList == null)
            {
                inList = _alreadyCalculatedParameters;
            }
            return netParam != null && inList.Any(x =>
                {
                    NetworkFeederMeasurementParameter xNet = (x as NetworkFeederMeasurementParameter);
                    if (xNet.Phase != netParam.Phase)
                    {
                        return false;
                    }
                    if (xNet.Group != netParam.Group)
                    {
                        return false;
                    }
                    if (xNet.Quantity != netParam.Quantity)
                    {
                        return false;
                    }
                    if (!xNet.SyncInterval.Equals(netParam.SyncInterval))
                    {
                        return false;
                    }
                    if (xNet.CalcultionBase != netParam.CalcultionBase)
                    {
                        return false;
                    }
                    if (xNet.AvgType != netParam.AvgType)
                    {
                        return false;
                    }
                    return true;
                });
        }

        #endregion
    }
}
