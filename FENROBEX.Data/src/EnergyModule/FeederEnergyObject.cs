/*
 * Holds one feeder's measured parameter series together with its attached time-of-use billing
 * plan, and turns them into grouped chart series and cost figures. Incoming series are merged into
 * ParameterValuesMap by parameter, while the reporting window and time slots come from the shared
 * EnergyTimeObject. A measurement request looks up each stored series and then branches on the
 * grouping type and pivot type. It either fills per-slot, per-shift or per-feeder categories of an
 * EnergyGroupingObject, or hands the work to charge objects for tariff and charge views. A cost
 * request first builds _energyChargesMap from the selected plan charges, runs the consumption,
 * demand, fixed and penalty charges, and then runs the tax charges. CreateKeys supplies the
 * category list that EnergyCommonUtils.BuildSeries combines with the filled grouping to produce
 * series.
 */
using FENROBEX.Data.EnergyModule.Charges;
using FENROBEX.Data.EnergyModule.Enums;
using FENROBEX.Data.EnergyModule.Utils;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.TOU;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Item;
using FENROBEX.Logging;
using FENROBEX.Translator;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Data.EnergyModule
{
    /// <summary>
    /// Energy source for a single feeder. Each category it creates is tagged either with the
    /// attached plan's TouConfigurationID or with the feeder's ComponentID and FeederID.
    /// </summary>
    public class FeederEnergyObject : IEnergyObject, IGrouping
    {

        #region Memebers
        /// <summary>
        /// Key for charge type as charge type and dictionary with key as charge id and value as the charge object.
        /// </summary>
        private Dictionary<ChargeTypeEnum, Dictionary<int, EnergyCharge>> _energyChargesMap;
        #endregion//Memebers

        #region Properties
        /// <summary>
        /// Measured series for this feeder, keyed by parameter. A parameter that arrives again has
        /// its values and timestamps appended to the existing entry, so each parameter has one
        /// entry. Charge creation and all measurement pivots read their data from here.
        /// </summary>
        internal Dictionary<MeasurementParameterBase, EnergyMeasurementParameterAndValues> ParameterValuesMap { get; private set; } = new Dictionary<MeasurementParameterBase, EnergyMeasurementParameterAndValues>();
        #endregion//Properties

        #region Constructor
        /// <summary>
        /// AddParametes only touches ParameterValuesMap and does not need TimeObject. Assigning
        /// TimeObject after the merge therefore has no effect on the merge.
        /// </summary>
        public FeederEnergyObject(FeederIdObject feeder, TOUConfigurationData attachedBilling, List<EnergyMeasurementParameterAndValues> parametersValues, EnergyTimeObject timeObj)
        {
            this.Feeder = feeder;
            this.AttachedBilling = attachedBilling;
            AddParametes(parametersValues);
            this.TimeObject = timeObj;
        }

        /// <summary>
        /// Builds the charge map from every charge of the attached plan. Without a plan, the map
        /// keeps its previous value.
        /// </summary>
        private void InitData()
        {
            if (AttachedBilling != null)
            {
                _energyChargesMap = CreateEnergyChargesMap(AttachedBilling.ChargeCollection.Items);
            }
        }
        #endregion//Constructor

        #region Internal Utils
        internal EnergyTimeObject TimeObject { get; set; }

        /// <summary>
        /// Returns the start time of each grouping slot. When hourly grouping is forced,
        /// IntervalSynchronized.IS1HOUR is passed so the slots are one hour wide whatever the time
        /// object's own resolution is.
        /// </summary>
        internal List<PQZDateTime> GetTimeUTCGroupVector(bool foceHourlyGrouping = false)
        {
            if (foceHourlyGrouping)
            {
                return TimeObject.GetTimeUTCGroupVector(IntervalSynchronized.IS1HOUR);
            }
            else
            {
                return TimeObject.GetTimeUTCGroupVector();
            }
        }

        /// <summary>
        /// Start of the reporting window, read on every access from TimeObject. A TimeObject
        /// replaced through its setter is picked up at once.
        /// </summary>
        internal PQZDateTime StartTimeUTC
        {
            get
            {
                return TimeObject.StartTimeUTC;
            }
        }

        internal PQZDateTime EndTimeUTC
        {
            get
            {
                return TimeObject.EndTimeUTC;
            }
        }

        internal FeederIdObject Feeder { get; private set; }
        internal TOUConfigurationData AttachedBilling { get; private set; }
        #endregion// Internal utils

        #region IEnergyParameters
        /// <summary>
        /// Builds one empty group per category of the chosen dimension: each time slot, each plan
        /// tariff, each plan shift, this feeder alone, or each plan charge. Tariff, shift and
        /// charge groups need a plan, so without one they produce an empty list. The same happens
        /// for any grouping type not listed here.
        /// </summary>
        public List<GroupingBaseObject> CreateGroups(GroupingType groupBy, bool forceHourlyCalcGroup)
        {
            List<GroupingBaseObject> group = new List<GroupingBaseObject>();
            switch (groupBy)
            {
                case GroupingType.Time:
                    {
                        List<PQZDateTime> timeVector = GetTimeUTCGroupVector(forceHourlyCalcGroup);
                        foreach (PQZDateTime dateTime in timeVector)
                        {
                            TimeGroupingObject group4Time = new TimeGroupingObject(dateTime);
                            if (group4Time != null)
                            {
                                group.Add(group4Time);
                            }
                        }
                    }
                    break;
                case GroupingType.Tariff:
                    {
                        if (AttachedBilling != null)
                        {
                            foreach (var tariff in AttachedBilling.TariffCollection.Items)
                            {
                                // Tariff, shift and charge groups share the key shape (plan id,
                                // item id, name). GetGroupIndex later looks groups up by this same
                                // tuple shape.
                                CategoryGroupingObject categories = new CategoryGroupingObject(new Tuple<Guid, int, string>(AttachedBilling.TouConfigurationID, tariff.ID, tariff.Name));
                                group.Add(categories);
                            }
                        }
                    }
                    break;
                case GroupingType.Shifts:
                    {
                        if (AttachedBilling != null)
                        {
                            foreach (var shift in AttachedBilling.Shifts.Items)
                            {
                                CategoryGroupingObject categories = new CategoryGroupingObject(new Tuple<Guid, int, string>(AttachedBilling.TouConfigurationID, shift.ID, shift.Name));
                                group.Add(categories);
                            }
                        }
                    }
                    break;
                case GroupingType.Feeder:
                    // The feeder group uses the feeder's component id in the Guid slot instead of
                    // a plan id. This lets it match the tuple built for shift pivoting in
                    // PivotMeasurementPointsGroupedByFeeder.
                    CategoryGroupingObject category = new CategoryGroupingObject(new Tuple<Guid, int, string>(Feeder.ComponentID, (int)Feeder.FeederID, Feeder.GetFeederName()));
                    group.Add(category);
                    break;
                case GroupingType.Charge:
                    if (AttachedBilling != null)
                    {
                        foreach (var charge in AttachedBilling.ChargeCollection.Items)
                        {
                            CategoryGroupingObject categories = new CategoryGroupingObject(new Tuple<Guid, int, string>(AttachedBilling.TouConfigurationID, charge.ID, charge.Name));
                            group.Add(categories);
                        }
                    }
                    break;
            }

            return group;
        }

        /// <summary>
        /// Fills a grouping with the requested parameters. It then derives one unit string per
        /// distinct standard parameter and builds the category keys for each unit. For example, two
        /// parameters whose group and calculation base give the same unit produce one unit, so keys
        /// are built once. Parameters that are not StandardMeasurementParameter add no unit.
        /// </summary>
        public List<SeriesBase> GetEnergyMeasurementSeries(GroupingType groupBy, GroupingType pivotBy, List<MeasurementParameterBase> parameters, bool forceHourlyCalculation = false)
        {
            EnergyGroupingObject groupingObj = CalculateMeasurementAggregations(groupBy, pivotBy, parameters, forceHourlyCalculation);
            HashSet<string> unitsList = new HashSet<string>();
            foreach (var parameter in parameters)
            {
                if (parameter is StandardMeasurementParameter standard)
                {
                    string unit = EnumHelper.Description(UnitsUtility.GetUnitsFromGroupAndPhase(standard.Group, standard.CalcultionBase));
                    unitsList.Add(unit);
                }
            }
            // Passing isCost as false leaves percentage tariffs out of the tariff keys, because
            // only cost series carry them.
            List<CategoryBase> categories = CreateKeys(groupingObj, unitsList.ToList(), false);
            return EnergyCommonUtils.BuildSeries(groupingObj, categories);
        }

        /// <summary>
        /// Cost series use the plan currency as their only unit. With no plan, or an empty
        /// currency, the unit list is empty, so CreateKeys returns no categories and the series are
        /// built without keys.
        /// </summary>
        public List<SeriesBase> GetEnergyCostSeries(GroupingType groupBy, GroupingType pivotBy, List<Tuple<Guid, int>> chargeID, bool forceHourlyCalculation = false)
        {
            EnergyGroupingObject groupingObj = this.CalculateCostAggregations(groupBy, pivotBy, chargeID, forceHourlyCalculation);
            HashSet<string> unitsList = new HashSet<string>();
            var currency = AttachedBilling?.ConfigurationCollection.Currency;
            if (!string.IsNullOrEmpty(currency))
            {
                unitsList.Add(currency);
            }

            //Create keys
            List<CategoryBase> categories = CreateKeys(groupingObj, unitsList.ToList(), true);
            return EnergyCommonUtils.BuildSeries(groupingObj, categories);
        }

        /// <summary>
        /// Rebuilds the charge map from the requested ids. It then keeps only the ids that belong
        /// to this feeder's plan and wraps this feeder alone in one EnergyBillingObject, so the
        /// returned list holds exactly one billing.
        /// </summary>
        public List<EnergyBillingObject> GetBilling(List<Tuple<Guid, int>> chargeIDs)
        {
            CreateChargeMap(chargeIDs);
            List<EnergyBillingObject> billings = new List<EnergyBillingObject>();
            var costIds = chargeIDs.Where(x => x.Item1 == this.AttachedBilling.TouConfigurationID);
            EnergyBillingObject billing = new EnergyBillingObject(new List<FeederEnergyObject>() { this }, costIds);
            billings.Add(billing);
            return billings;
        }

        #endregion//IEnergyParameters

        #region Get Aggregations
        /// <summary>
        /// For each requested parameter, finds the stored series by matching only Phase and Group,
        /// not by key equality. A request with the same group and phase but other differing fields
        /// still finds the data. Requested parameters with no stored match add nothing to the
        /// grouping.
        /// </summary>
        public EnergyGroupingObject CalculateMeasurementAggregations(GroupingType groupBy, GroupingType pivotBy, List<MeasurementParameterBase> parameters, bool forceHourlyCalculation)
        {
            EnergyGroupingObject groupingObject = new EnergyGroupingObject(groupBy, pivotBy, this, forceHourlyCalculation);
            foreach (var parameter in parameters)
            {
                EnergyMeasurementParameterAndValues parameterValues = null;
                NetworkFeederMeasurementParameter netParameter = parameter as NetworkFeederMeasurementParameter;
                MeasurementParameterBase key = this.ParameterValuesMap.Keys.FirstOrDefault(x =>
                {
                    var param = x as NetworkFeederMeasurementParameter;
                    if (param.Phase == netParameter.Phase && param.Group == netParameter.Group)
                    {
                        return true;
                    }

                    return false;
                });


                if (key != null)
                {
                    parameterValues = ParameterValuesMap[key];
                    // Tariff and Charge groupings do not slice points themselves. They go straight
                    // to the charge objects, which cover the whole window from StartTimeUTC to
                    // EndTimeUTC.
                    switch (groupBy)
                    {
                        case GroupingType.Time:
                            PivotMeasurementPointsGroupedByTime(ref groupingObject, parameterValues, forceHourlyCalculation);
                            break;
                        case GroupingType.Shifts:
                            PivotMeasurementPointsGroupedByShift(ref groupingObject, parameterValues);
                            break;
                        case GroupingType.Feeder:
                            PivotMeasurementPointsGroupedByFeeder(ref groupingObject, parameterValues);
                            break;
                        case GroupingType.Tariff:
                        case GroupingType.Charge:
                            CalculateMeasurementEnergyCharges(ref groupingObject, StartTimeUTC, EndTimeUTC, parameterValues);
                            break;
                    }
                }
            }



            return groupingObject;
        }

        /// <summary>
        /// Fills a fixed Charge-by-Tariff grouping for one charge type over an explicit time range.
        /// It relies on _energyChargesMap having been built beforehand, because this path does not
        /// create charges.
        /// </summary>
        public EnergyGroupingObject CalculateBillingMeasurement(PQZDateTime startUTCTime, PQZDateTime endUTCTime, ChargeTypeEnum chargeType)
        {
            EnergyGroupingObject groupingObject = new EnergyGroupingObject(GroupingType.Charge, GroupingType.Tariff, this, false);
            CalculateBillingMeasurementEnergyCharges(ref groupingObject, startUTCTime, endUTCTime, chargeType);
            return groupingObject;
        }

        /// <summary>
        /// Cost for a billing period over an explicit range, with tariff prices included. Unlike
        /// CalculateCostAggregations, it does not call CreateChargeMap, so it uses whatever charges
        /// the map already holds.
        /// </summary>
        internal EnergyGroupingObject CalculateBillingCost(PQZDateTime startUTCTime, PQZDateTime endUTCTime, List<Tuple<Guid, int>> chargeIDs)
        {
            EnergyGroupingObject groupingObject = new EnergyGroupingObject(GroupingType.Charge, GroupingType.Tariff, this, false);
            CalculateCostAggregation(ref groupingObject, chargeIDs, startUTCTime, endUTCTime, true);
            return groupingObject;
        }

        /// <summary>
        /// CreateChargeMap must run before CalculateCostAggregation. The aggregation only uses
        /// charges it finds in _energyChargesMap, so without the rebuild, charges selected now but
        /// missing from the map would be skipped.
        /// </summary>
        public EnergyGroupingObject CalculateCostAggregations(GroupingType groupBy, GroupingType pivotBy, List<Tuple<Guid, int>> chargeIDs, bool forceHourlyCalculation)
        {
            EnergyGroupingObject groupingObject = new EnergyGroupingObject(groupBy, pivotBy, this, forceHourlyCalculation);
            CreateChargeMap(chargeIDs);
            CalculateCostAggregation(ref groupingObject, chargeIDs, StartTimeUTC, EndTimeUTC);
            return groupingObject;
        }
        #endregion// Get Aggregation

        #region Update Data
        /// <summary>
        /// Merges new series for this feeder only. The matching key is found by Equals against
        /// Feeder, and data for other feeders in the map is ignored.
        /// </summary>
        public void AddParameters(Dictionary<FeederIdObject, List<EnergyMeasurementParameterAndValues>> energyParametersMap)
        {
            var key = energyParametersMap.Keys.FirstOrDefault(x => x.Equals(Feeder));
            if (key != null)
            {
                AddParametes(energyParametersMap[key]);
            }
        }
        #endregion// Update Data

        #region Internal Methods
        /// <summary>
        /// Flattens every charge currently in _energyChargesMap across all charge types. When the
        /// map has not been built yet, the result is an empty list.
        /// </summary>
        internal List<EnergyCharge> GetEnergyCharges(IEnumerable<Tuple<Guid, int>> chargeIDs)
        {
            List<EnergyCharge> charges = new List<EnergyCharge>();

            foreach (var value in _energyChargesMap?.Values.ToList() ?? new List<Dictionary<int, EnergyCharge>>())
            {
                charges.AddRange(value.Values.ToList());
            }

            return charges;
        }

        /// <summary>
        /// Resolves each selected id that belongs to this plan to its EnergyCharge in the map. Ids
        /// of other plans, ids missing from the plan and charges that were never created are
        /// skipped. Charges not yet initialized are initialized lazily.
        /// </summary>
        private void CalculateCostAggregation(ref EnergyGroupingObject grouping, List<Tuple<Guid, int>> chargeIDs, PQZDateTime startUtcTime, PQZDateTime endUtcTIme, bool includeTariffPrice = false)
        {
            List<EnergyCharge> charges = new List<EnergyCharge>();
            foreach (var id in chargeIDs)
            {
                if (AttachedBilling != null && AttachedBilling.TouConfigurationID == id.Item1)
                {
                    var currCharge = AttachedBilling.ChargeCollection.GetChargeByID(id.Item2);
                    if (currCharge == null)
                    {
                        continue;
                    }

                    ChargeTypeEnum type = currCharge.ChargeType;

                    EnergyCharge charge = null;
                    if (_energyChargesMap.TryGetValue(type, out var listOfCaharges))
                    {
                        if (listOfCaharges.TryGetValue(currCharge.ID, out charge))
                        {
                            if (charge != null)
                            {
                                if (!charge.IsInitialized)
                                {
                                    charge.InitData();
                                }

                                charges.Add(charge);
                            }
                        }
                    }
                }
            }

            // Taxes are set aside so they run only after every consumption, demand, fixed and
            // penalty charge has written into the grouping. Custom charges match no case and
            // contribute nothing.
            List<EnergyCharge> taxCharge = new List<EnergyCharge>();

            foreach (var charge in charges)
            {
                switch (charge.Type)
                {
                    case ChargeTypeEnum.Consumption:
                    case ChargeTypeEnum.Demand:
                    case ChargeTypeEnum.Fix:
                    case ChargeTypeEnum.Penalties:
                        {
                            charge.CaculateCostAggregation(ref grouping, startUtcTime, endUtcTIme, includeTariffPrice);
                        }
                        break;
                    case ChargeTypeEnum.Tax:
                        taxCharge.Add(charge);
                        break;
                }
            }

            foreach (var charge in taxCharge)
            {
                // Only tax charges created as EnergyChargeTax are run; any other object filed
                // under the Tax type is passed over.
                if (charge is EnergyChargeTax tax)
                {
                    tax.CaculateCostAggregation(ref grouping, startUtcTime, endUtcTIme, includeTariffPrice);
                }
            }
        }

        /// <summary>
        /// Replaces _energyChargesMap with charges built only from the ids that belong to this
        /// plan. Without a plan, the map is left unchanged.
        /// </summary>
        internal void CreateChargeMap(IEnumerable<Tuple<Guid, int>> chargeIDs)
        {
            if (AttachedBilling != null)
            {
                List<PlanChargeData> charges = new List<PlanChargeData>();
                foreach (var id in chargeIDs)
                {
                    if (AttachedBilling != null && AttachedBilling.TouConfigurationID == id.Item1)
                    {
                        PlanChargeData charge = AttachedBilling.ChargeCollection.GetChargeByID(id.Item2);
                        charges.Add(charge);
                    }
                }

                _energyChargesMap = CreateEnergyChargesMap(charges);
            }
        }

        /// <summary>
        /// Builds charges in three dependent passes. First come the given charges, then penalty
        /// charges, then tax charges. Each created charge is filed by type and id and initialized
        /// immediately. The penalty and tax passes take their plans from the whole plan charge
        /// collection, not from the given list.
        /// </summary>
        private Dictionary<ChargeTypeEnum, Dictionary<int, EnergyCharge>> CreateEnergyChargesMap(List<PlanChargeData> charges)
        {
            Dictionary<ChargeTypeEnum, Dictionary<int, EnergyCharge>> energyChargesMap = new Dictionary<ChargeTypeEnum, Dictionary<int, EnergyCharge>>();
            //this loop creates the non percentage energy charge
            EnergyCharge charge = null;
            List<EnergyCharge> createdMeasurementCharge = new List<EnergyCharge>();

            // These lists are queried from AttachedBilling directly, so this method is only called
            // when a plan is attached.
            var taxCharges = AttachedBilling.ChargeCollection.Items.Where(x => x.ChargeType == ChargeTypeEnum.Tax);
            var penaltyCharges = AttachedBilling.ChargeCollection.Items.Where(x => x.ChargeType == ChargeTypeEnum.Penalties);

            foreach (var plan in charges)
            {
                var assumedEnergyMeasurementParam = GetEnergyMeasurementParameterAndValues(plan);
                // Consumption and demand charges are skipped when this feeder has no matching
                // UP123 series, because they cannot be priced without data. Other types are
                // created even with a null parameter.
                if ((plan.ChargeType == ChargeTypeEnum.Consumption || plan.ChargeType == ChargeTypeEnum.Demand)
                            && assumedEnergyMeasurementParam == null)
                {
                    continue;
                }

                // The factory may return null, and such a plan adds nothing. Each created charge
                // also goes into createdMeasurementCharge, which the later percentage charges are
                // built on.
                charge = EnergyCharge.Factory.CreateMeasurementEnergyCharge(new EnergyChargeData(assumedEnergyMeasurementParam, TimeObject, Feeder, AttachedBilling, plan));
                if (charge != null)
                {
                    if (energyChargesMap.ContainsKey(charge.Type))
                    {
                        if (!energyChargesMap[plan.ChargeType].ContainsKey(charge.ID))
                        {
                            energyChargesMap[plan.ChargeType].Add(charge.ID, charge);
                        }
                    }
                    else
                    {
                        energyChargesMap[plan.ChargeType] = new Dictionary<int, EnergyCharge>() { { charge.ID, charge } };
                    }

                    createdMeasurementCharge.Add(charge);
                    charge.InitData();
                }
            }

            //create dependent percentage charge
            foreach (var plan in penaltyCharges)
            {
                var assumedEnergyMeasurementParam = GetEnergyMeasurementParameterAndValues(plan);
                if (assumedEnergyMeasurementParam != null && this.ParameterValuesMap.ContainsKey(assumedEnergyMeasurementParam.MeasurementParameter))
                {
                    charge = EnergyCharge.Factory.CreatePrecentageEnergyCharge(new EnergyChargeData(assumedEnergyMeasurementParam, TimeObject, Feeder, AttachedBilling, plan), createdMeasurementCharge);
                    if (energyChargesMap.ContainsKey(charge.Type))
                    {
                        energyChargesMap[plan.ChargeType].Add(charge.ID, charge);
                    }
                    else
                    {
                        energyChargesMap[plan.ChargeType] = new Dictionary<int, EnergyCharge>() { { charge.ID, charge } };
                    }

                    createdMeasurementCharge.Add(charge);
                    charge.InitData();
                }
            }

            //this loop creates the percentage,tax energy charge
            if (createdMeasurementCharge.Count > 0)
            {
                foreach (var plan in taxCharges)
                {
                    // A tax charge gets no measurement parameter, because it is based only on the
                    // charges already created.
                    charge = EnergyCharge.Factory.CreatePrecentageEnergyCharge(
                          new EnergyChargeData(null, TimeObject, Feeder, AttachedBilling, plan), createdMeasurementCharge);
                    if (energyChargesMap.ContainsKey(charge.Type))
                    {
                        energyChargesMap[plan.ChargeType].Add(charge.ID, charge);
                    }
                    else
                    {
                        energyChargesMap[plan.ChargeType] = new Dictionary<int, EnergyCharge>() { { charge.ID, charge } };
                    }

                    charge.InitData();
                }
            }
            return energyChargesMap;
        }

        /// <summary>
        /// Finds the stored series that a charge is priced on. The charge's unit is read according
        /// to its type and converted to a measurement group, and the first network feeder series
        /// with that group and the combined UP123 phase is returned. Fixed, tax and custom charges,
        /// or charge data of an unexpected type, leave the unit null and return null.
        /// </summary>
        private EnergyMeasurementParameterAndValues GetEnergyMeasurementParameterAndValues(PlanChargeData charge)
        {
            ChargeUnitsEnum? chargeUnits = null;
            switch (charge.ChargeType)
            {
                case ChargeTypeEnum.Consumption:
                    if (charge.ChargeData is ChargeConsumptionData chargeConsumption)
                    {
                        chargeUnits = chargeConsumption.Unit;
                    }

                    break;
                case ChargeTypeEnum.Demand:
                    if (charge.ChargeData is ChargeDemandData chargeDemand)
                    {
                        chargeUnits = chargeDemand.Unit;
                    }
                    break;
                case ChargeTypeEnum.Penalties:
                    if (charge.ChargeData is ChargePenaltiesData chargePenalty)
                    {
                        chargeUnits = chargePenalty.PenaltyParamenterData.Unit;
                    }
                    break;
                case ChargeTypeEnum.Custom:

                    break;
            }

            if (chargeUnits == null)
            {
                return null;
            }

            Group paramGroup = EnergyCommonUtils.ConvertEnergyUnitToMeasurementGroupParam((ChargeUnitsEnum)chargeUnits);
            var found = this.ParameterValuesMap.Values.FirstOrDefault(x =>
            {
                NetworkFeederMeasurementParameter param = x.MeasurementParameter as NetworkFeederMeasurementParameter;
                if (param == null)
                {
                    return false;
                }

                // Only the UP123 phase is accepted, so per-phase series of the same group never
                // drive a charge.
                if (param.Group == paramGroup && param.Phase == PhaseMeasurementEnum.UP123)
                {
                    return true;
                }

                return false;
            });

            return found;
        }
        #endregion// Internal Methods

        #region Private Methods


        /// <summary>
        /// Chooses how values falling in the same category are combined. Demand and maximum groups
        /// (AvgDemand, MaxVA, MaxVI, MaxW, MaxVAR) use MaxValue, and every other group uses Sum.
        /// </summary>
        private AggregationSetType GetSetType(Group group)
        {
            switch (group)
            {
                case Group.AvgDemand:
                case Group.MaxVA:
                case Group.MaxVI:
                case Group.MaxW:
                case Group.MaxVAR:
                    {
                        return AggregationSetType.MaxValue;
                    }
                default:
                    {
                        return AggregationSetType.Sum;
                    }
            }
        }

        /// <summary>
        /// A null list is ignored. For a parameter already stored, the values and timestamps are
        /// appended to the stored entry, keeping the two vectors the same length when the input
        /// vectors match. A new parameter stores the given entry as is.
        /// </summary>
        private void AddParametes(List<EnergyMeasurementParameterAndValues> parametersValues)
        {
            if (parametersValues != null)
            {
                foreach (var param in parametersValues)
                {
                    if (ParameterValuesMap.ContainsKey(param.MeasurementParameter))
                    {
                        ParameterValuesMap[param.MeasurementParameter].Values.AddRange(param.Values);
                        ParameterValuesMap[param.MeasurementParameter].TimeUTCVector.AddRange(param.TimeUTCVector);
                    }
                    else
                    {
                        ParameterValuesMap[param.MeasurementParameter] = param;

                    }
                }
            }
        }

        #region Group By Feeder
        /// <summary>
        /// Pivots the feeder-level grouping. A Tariff pivot goes to the charges. A Shifts pivot
        /// places each point of the window into the feeder group under the shift its local time
        /// falls in. Any other pivot leaves the grouping unchanged.
        /// </summary>
        private void PivotMeasurementPointsGroupedByFeeder(ref EnergyGroupingObject grouping, EnergyMeasurementParameterAndValues energyParam)
        {
            var standartdParam = energyParam.MeasurementParameter as StandardMeasurementParameter;
            string units = EnumHelper.Description(UnitsUtility.GetUnitsFromGroupAndPhase(standartdParam.Group, standartdParam.CalcultionBase));
            // Maps the window to sample indexes using the time object's current interval. These
            // indexes are used directly on the values list.
            TimeObject.GetStartEndResolutionIndex(out int startIndex, out int endIndex, StartTimeUTC, EndTimeUTC);
            List<double> values = (List<double>)energyParam.Values;

            CategoryBase category = null;
            switch (grouping.PivotBy)
            {
                case GroupingType.Tariff:
                    {
                        CalculateMeasurementEnergyCharges(ref grouping, StartTimeUTC, EndTimeUTC, energyParam);
                        break;
                    }

                case GroupingType.Shifts:
                    {
                        // The lookup tuple matches the one CreateGroups builds for
                        // GroupingType.Feeder, so the index points at this feeder's single group.
                        int indxGrouping = grouping.GetGroupIndex(new Tuple<Guid, int, string>(this.Feeder.ComponentID, (int)this.Feeder.FeederID, Feeder.GetFeederName()));
                        for (int i = startIndex; i < endIndex; i++)
                        {
                            PQZDateTime time = TimeObject.GetTime(i);
                            category = null;
                            // Shifts are defined in local time, so each UTC sample time is
                            // converted with the configured offset before the shift lookup.
                            PQZDateTime timeInLocaliztaion = LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(time); ;
                            ShiftData shift = null;
                            if (AttachedBilling.Shifts.TryGetShift(timeInLocaliztaion, out shift))
                            {
                                category = new AggregationByShift(AttachedBilling.TouConfigurationID, shift.ID, shift.Name, units);
                                // Samples outside every shift are dropped. Shift pivots always sum
                                // here, whatever the parameter's group.
                                grouping.Groups[indxGrouping].SetValue(category, values[i], AggregationSetType.Sum);
                                grouping.AddColorToCategory(category, shift.Color);
                            }
                        }
                        break;
                    }
            }
        }
        #endregion// Group By Feeder
        #region Group By Time
        /// <summary>
        /// Slices a series into time-slot groups and pivots each slot by feeder, by feeder and
        /// parameter, or by shift, or hands Tariff and Charge pivots to the charges. Pivots not
        /// listed here add nothing.
        /// </summary>
        private void PivotMeasurementPointsGroupedByTime(ref EnergyGroupingObject groupingObject, EnergyMeasurementParameterAndValues parameter, bool forceHourlyCalculation)
        {
            var standardParam = parameter.MeasurementParameter as StandardMeasurementParameter;
            string units = EnumHelper.Description(UnitsUtility.GetUnitsFromGroupAndPhase(standardParam.Group, standardParam.CalcultionBase));
            AggregationSetType setType = GetSetType(standardParam.Group);
            List<double> values = (List<double>)parameter.Values;
            var timeIntervalSeconds = 0;
            // The sample interval is the billing period divided by the number of samples. For
            // example, a 30-day period of 2,592,000 seconds with 2,880 values gives 900 seconds.
            // It is written back to TimeObject, so later index lookups on the same time object use
            // it too. With no values it stays 0.
            if (values.Count > 0)
            {
                timeIntervalSeconds = (int)((TimeObject.BillingsEndPeriodTime - TimeObject.BillingsStartPeriodTime).TotalSeconds / values.Count);
                TimeObject.TimeIntervalSeconds = timeIntervalSeconds;
            }

            TimeObject.GetStartEndResolutionIndex(out int startIndex, out int endIndex, StartTimeUTC, EndTimeUTC, timeIntervalSeconds);
            CategoryBase category = null;
            switch (groupingObject.PivotBy)
            {
                case GroupingType.Feeder:
                    {
                        category = new AggregationByFeeder(this.Feeder, units);
                        for (int i = startIndex; i < endIndex; i++)
                        {
                            // Indexes past the end of the data stop the loop, and zero samples are
                            // skipped, so slots holding only zeros receive no value for this
                            // feeder.
                            if (i >= values.Count)
                            {
                                break;
                            }

                            if (values[i] != 0)
                            {
                                PQZDateTime measTime = TimeObject.GetTime(i);
                                int indexInGrouing = groupingObject.GetGroupIndex(measTime);

                                double measValue = 0;
                                if (i < values.Count)
                                {
                                    measValue = values[i];
                                }

                                groupingObject.Groups[indexInGrouing].SetValue(category, measValue, setType);
                            }
                        }
                    }
                    break;
                case GroupingType.FeederWithPrameter:
                    {
                        category = new AggregationByFeederParameter(Feeder, standardParam, units);
                        // Unlike the Feeder pivot, every index in the window is visited. Indexes
                        // beyond the data contribute 0, and zero samples are still written.
                        for (int i = startIndex; i < endIndex; i++)
                        {
                            PQZDateTime measTime = TimeObject.GetTime(i);
                            int indexInGrouing = groupingObject.GetGroupIndex(measTime);
                            double measValue = 0;
                            if (i < values.Count)
                            {
                                measValue = values[i];
                            }

                            groupingObject.Groups[indexInGrouing].SetValue(category, measValue, setType);

                        }
                    }
                    break;
                case GroupingType.Tariff:
                case GroupingType.Charge:
                    {
                        CalculateMeasurementEnergyCharges(ref groupingObject, StartTimeUTC, EndTimeUTC, parameter);

                    }
                    break;
                case GroupingType.Shifts:
                    {
                        // Each sample's slot is found from its UTC time, while its shift is found
                        // from its local time. A slot can therefore receive values under several
                        // shift categories.
                        for (int i = startIndex; i < endIndex; i++)
                        {
                            PQZDateTime measTime = TimeObject.GetTime(i);
                            int groupingIndex = groupingObject.GetGroupIndex(measTime);
                            PQZDateTime timeInLocaliztaion = LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(measTime);
                            ShiftData shift = null;
                            if (AttachedBilling.Shifts.TryGetShift(timeInLocaliztaion, out shift))
                            {
                                category = new AggregationByShift(AttachedBilling.TouConfigurationID, shift.ID, shift.Name, units);
                                groupingObject.Groups[groupingIndex].SetValue(category, values[i], setType);
                                groupingObject.AddColorToCategory(category, shift.Color);
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        #endregion//Group By Time
        #region Charges
        /// <summary>
        /// Rebuilds _energyChargesMap from every charge of the plan on each call, replacing any map
        /// built from selected ids. It then runs the consumption or demand charges that match the
        /// parameter's group. Groups that convert to no charge type, or to another type, add
        /// nothing.
        /// </summary>
        private void CalculateMeasurementEnergyCharges(ref EnergyGroupingObject groupingObject, PQZDateTime startUTCTime, PQZDateTime endUTCTime, EnergyMeasurementParameterAndValues parameter, bool includeTariffPrice = false)
        {
            var type = EnergyCommonUtils.ConvertParameterToChargeType((parameter.MeasurementParameter as NetworkFeederMeasurementParameter).Group);
            if (type != null && AttachedBilling != null)
            {
                Dictionary<int, EnergyCharge> energyChargeMap = null;
                _energyChargesMap = CreateEnergyChargesMap(AttachedBilling.ChargeCollection.Items);
                if (_energyChargesMap.TryGetValue((ChargeTypeEnum)type, out energyChargeMap))
                {
                    switch (type)
                    {
                        case ChargeTypeEnum.Consumption:
                        case ChargeTypeEnum.Demand:
                            {
                                foreach (var item in energyChargeMap.Values)
                                {
                                    if (!item.IsInitialized)
                                    {
                                        item.InitData();
                                    }

                                    // Every charge of the matching type is run over the given
                                    // range, so two consumption charges both add their categories
                                    // to the grouping.
                                    item.CaculateMeasurementAggregation(ref groupingObject, startUTCTime, endUTCTime, includeTariffPrice);
                                }
                            }
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Runs every stored charge of one type with tariff prices included. A null type, or a type
        /// with no entry in the map, adds nothing, and tax and custom types are ignored. Charges
        /// are not initialized here because CreateEnergyChargesMap already initialized each one it
        /// created.
        /// </summary>
        private void CalculateBillingMeasurementEnergyCharges(ref EnergyGroupingObject groupingObject, PQZDateTime startUTCTime, PQZDateTime endUTCTime, ChargeTypeEnum? chargeType)
        {
            if (chargeType != null)
            {
                Dictionary<int, EnergyCharge> energyChargeMap = null;
                if (_energyChargesMap.TryGetValue((ChargeTypeEnum)chargeType, out energyChargeMap))
                {
                    switch (chargeType)
                    {
                        case ChargeTypeEnum.Fix:
                        case ChargeTypeEnum.Demand:
                        case ChargeTypeEnum.Consumption:
                        case ChargeTypeEnum.Penalties:
                            {
                                foreach (var item in energyChargeMap.Values)
                                {
                                    item.CaculateMeasurementAggregation(ref groupingObject, startUTCTime, endUTCTime, true);
                                }
                            }
                            break;
                    }
                }
            }
        }
        #endregion//Charges

        #region Group By Shift
        /// <summary>
        /// Fills shift groups with this feeder's samples, or hands a Tariff pivot to the charges.
        /// Each sample's local time selects a shift, and its value is summed under a feeder
        /// category in that shift's group.
        /// </summary>
        private void PivotMeasurementPointsGroupedByShift(ref EnergyGroupingObject groupingObject, EnergyMeasurementParameterAndValues parameter)
        {
            var standartdParam = parameter.MeasurementParameter as StandardMeasurementParameter;
            string units = EnumHelper.Description(UnitsUtility.GetUnitsFromGroupAndPhase(standartdParam.Group, standartdParam.CalcultionBase));
            List<double> values = (List<double>)parameter.Values;

            TimeObject.GetStartEndResolutionIndex(out int startIndex, out int endIndex, StartTimeUTC, EndTimeUTC);
            switch (groupingObject.PivotBy)
            {
                case GroupingType.Tariff:
                    CalculateMeasurementEnergyCharges(ref groupingObject, StartTimeUTC, EndTimeUTC, parameter);
                    break;
                case GroupingType.Feeder:
                    {
                        for (int i = startIndex; i < endIndex; i++)
                        {
                            PQZDateTime time = TimeObject.GetTime(i);
                            PQZDateTime timeInLocaliztaion = LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(time);
                            ShiftData shift = null;
                            // The first sample that falls outside every shift, or whose shift has
                            // no group, ends the whole method. Samples after it in the window are
                            // then not added.
                            if (!AttachedBilling.Shifts.TryGetShift(timeInLocaliztaion, out shift))
                            {
                                return;
                            }

                            Tuple<Guid, int, string> shiftCategory = new Tuple<Guid, int, string>(AttachedBilling.TouConfigurationID, shift.ID, shift.Name);
                            int index = groupingObject.GetGroupIndex(shiftCategory);
                            if (index == -1)
                            {
                                return;
                            }

                            CategoryBase category;
                            string colorData = string.Empty;
                            category = new AggregationByFeeder(Feeder, units);
                            groupingObject.Groups[index].SetValue(category, values[i], AggregationSetType.Sum);

                            // The feeder category is registered with an empty color string, while
                            // shift categories use the shift's own color.
                            groupingObject.AddColorToCategory(category, colorData);
                        }
                    }
                    break;
            }
        }

        #endregion//Group By Shift
        #endregion// Private Methods

        #region Create Keys 
        /// <summary>
        /// Builds the category keys that EnergyCommonUtils.BuildSeries lays out. One set of keys is
        /// built per unit, for the grouping's pivot type. With several units the same tariff, shift
        /// or charge appears once per unit. A pivot not listed here yields no keys.
        /// </summary>
        private List<CategoryBase> CreateKeys(EnergyGroupingObject grouping, List<string> unitsList, bool isCost)
        {
            List<CategoryBase> keys = new List<CategoryBase>();
            CategoryBase key = null;
            foreach (var unit in unitsList)
            {
                switch (grouping.PivotBy)
                {
                    case GroupingType.Tariff:
                        List<TariffData> withOutPercentage = new List<TariffData>();
                        foreach (var tariff in this.AttachedBilling.TariffCollection.Items)
                        {
                            // Percentage tariffs are collected apart. They are added after all
                            // other tariffs, and only for cost series. Keys of both kinds are
                            // added only when keys does not already contain an equal key.
                            if (tariff.Unit == TariffUnitType.Percentage)
                            {
                                withOutPercentage.Add(tariff);
                            }
                            else
                            {
                                key = new AggregationByTariff(AttachedBilling.TouConfigurationID, tariff, default, unit);
                                if (!keys.Contains(key))
                                {
                                    keys.Add(key);
                                }
                            }
                        }

                        if (isCost)
                        {
                            foreach (var tariff in withOutPercentage)
                            {
                                key = new AggregationByTariff(AttachedBilling.TouConfigurationID, tariff, default, unit);
                                if (!keys.Contains(key))
                                {
                                    keys.Add(key);
                                }
                            }
                        }

                        break;
                    case GroupingType.Shifts:
                        foreach (var shift in this.AttachedBilling.Shifts.Items)
                        {
                            key = new AggregationByShift(AttachedBilling.TouConfigurationID, shift.ID, shift.Name, unit);
                            keys.Add(key);
                        }
                        break;
                    case GroupingType.Feeder:
                        key = new AggregationByFeeder(this.Feeder, unit);
                        keys.Add(key);
                        break;
                    // Only network feeder parameters whose unit, including phase, equals the
                    // current unit get a key. Parameters of other units are keyed in their own
                    // pass of the outer loop.
                    case GroupingType.FeederWithPrameter:
                        foreach (var param in ParameterValuesMap)
                        {
                            NetworkFeederMeasurementParameter feederParam = param.Key as NetworkFeederMeasurementParameter;
                            if (feederParam != null)
                            {
                                var paramUnits = EnumHelper.Description(UnitsUtility.GetUnitsFromGroupAndPhase(feederParam.Group, feederParam.CalcultionBase, feederParam.Phase));
                                if (unit == paramUnits)
                                {
                                    key = new AggregationByFeederParameter(this.Feeder, param.Key, unit);
                                    if (!keys.Contains(key))
                                    {
                                        keys.Add(key);
                                    }
                                }
                            }
                        }
                        break;
                    // Charge keys are ordered with ordinary charges first, then penalties, then
                    // taxes. This is the same order in which CalculateCostAggregation runs them.
                    // Unlike tariff keys, these are added without a duplicate check.
                    case GroupingType.Charge:
                        List<PlanChargeData> taxCharges = new List<PlanChargeData>();
                        List<PlanChargeData> penaltyCharges = new List<PlanChargeData>();
                        foreach (var charge in this.AttachedBilling.ChargeCollection.Items)
                        {
                            switch (charge.ChargeType)
                            {
                                case ChargeTypeEnum.Tax:
                                    taxCharges.Add(charge);
                                    break;
                                case ChargeTypeEnum.Penalties:
                                    penaltyCharges.Add(charge);
                                    break;
                                default:
                                    key = new AggregationByCharge(AttachedBilling.TouConfigurationID, charge.ID, charge.Name, unit);
                                    keys.Add(key);
                                    break;                                
                            }
                        }
                        foreach (var charge in penaltyCharges)
                        {
                            key = new AggregationByCharge(AttachedBilling.TouConfigurationID, charge.ID, charge.Name, unit);
                            keys.Add(key);
                        }

                        foreach (var charge in taxCharges)
                        {
                            key = new AggregationByCharge(AttachedBilling.TouConfigurationID, charge.ID, charge.Name, unit);
                            keys.Add(key);
                        }

                        break;
                }
            }

            return keys;
        }

        #endregion// Create Keys
    }
}
