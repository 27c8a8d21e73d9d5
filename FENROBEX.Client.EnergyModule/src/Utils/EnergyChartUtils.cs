/*
 * Turns energy measurements and time-of-use aggregations into chart series, names and formatted
 * text for dashboard widgets. Feeders are identified by (server URL, component Guid, feeder
 * number) tuples, which are resolved through the IDataService taken from ServiceLocator. The TOU
 * builders produce SeriesData with one point per aggregation object, and
 * CreateEnergySeriesByRsolutionAggregation wraps SeriesData into EnergySeries. GetEnergyCostSeries
 * fills a caller-owned CostEnergyObject, through UpdateConsumptionCostObj or
 * CalculateDemandCostPerPoint, before each TOUCostUtils.CalculateChargeCost call reads it, so that
 * fill-then-calculate order must hold. Number and date formatting read the shared
 * LocalizationSettings.Instance.
 */
using DevExpress.Xpf.Charts;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.EnergyModule.Data;
using FENROBEX.Client.EnergyModule.Data.Chart;
using FENROBEX.Client.EnergyModule.Data.Enums;
using FENROBEX.Client.EnergyModule.Data.Widgets;
using FENROBEX.Client.EnergyModule.ViewModel;
using FENROBEX.Client.EnergyModule.ViewModel.Wizard.Widgets;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.EnergyModule;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.TOU;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Item;
using FENROBEX.Data.TOU.Utils;
using FENROBEX.Translator;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace FENROBEX.Client.EnergyModule.Utils
{
    /// <summary>
    /// Holds no state of its own; the only data changed across calls is what callers pass in, such
    /// as the cost object, the tax charge set and the title collection.
    /// </summary>
    internal static class EnergyChartUtils
    {
        #region #Format

        /// <summary>
        /// Picks a unit caption from the series' units and formats the value with the localized
        /// culture and decimal places. A null series formats the bare value with no units. Unlike
        /// FormatEnergyValue, this passes false as the last formatting flag.
        /// </summary>
        public static string FormatValue(double value2, EnergySeries trendSeries)
        {
            string unitsTransaleted = string.Empty;
            if (trendSeries != null)
            {
                // Order of checks: ordinary units use the enum description, power factor gets its
                // unit and value from the ChartUtils PF helpers, and only currency falls through
                // to the series' own UnitsCaption.
                if (trendSeries.SeriesUnits != UnitsEnum.Currency && trendSeries.SeriesUnits != UnitsEnum.Ratio_PF)
                {
                    unitsTransaleted = trendSeries.SeriesUnits.Description();
                }
                else if (trendSeries.SeriesUnits == UnitsEnum.Ratio_PF)
                {
                    // The PF unit is read from the raw value before the next line overwrites
                    // value2, so swapping these two lines would base the unit on the converted
                    // value.
                    unitsTransaleted = ChartUtils.GetPFPointUnits(value2);
                    value2 = ChartUtils.CalculatePFPoint(value2);
                }
                else
                {
                    unitsTransaleted = trendSeries.UnitsCaption;
                }

            }
            else
            {
                unitsTransaleted = "";
            }

            // Description or UnitsCaption may yield null, and Contains below would throw on it.
            unitsTransaleted = unitsTransaleted ?? string.Empty;
            // A caption containing "%" uses the percentage decimal places; every other caption,
            // including empty, uses the general number decimal places.
            ushort significantNumbers = unitsTransaleted.Contains("%") ? LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces : LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;

            var numberFormatter = NumericFormatUtils.Format(value2, unitsTransaleted, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), significantNumbers, null, false);


            return numberFormatter;
        }

        /// <summary>
        /// Extension form for callers that have only a unit string. Power factor is detected by
        /// comparing that string with the Ratio_PF description, after which the unit and value are
        /// replaced in the same order as in FormatValue.
        /// </summary>
        public static string FormatEnergyValue(this double value2, string units)
        {
            units = units ?? string.Empty;
            if (units == UnitsEnum.Ratio_PF.Description())
            {
                units = ChartUtils.GetPFPointUnits(value2);
                value2 = ChartUtils.CalculatePFPoint(value2);
            }
            ushort significantNumbers = units.Contains("%") ? LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces : LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;
            var numberFormatter = NumericFormatUtils.Format(value2, units, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), significantNumbers, null, true);
            return numberFormatter;
        }
        #endregion #Format

        #region #Serialization And Parsing

        /// <summary>
        /// Serializes a series' y-values as formatted strings joined by '#', so two points give
        /// "a#b". Values is preferred over ValuesByName. If both are null, or the series is null,
        /// the result is empty.
        /// </summary>
        public static string GetValuesAsString(this EnergySeries series)
        {
            string valsString = string.Empty;
            if (series != null)
            {
                StringBuilder sb = new StringBuilder();
                IEnumerable<double> vals = new List<double>();
                if (series.Values != null)
                {
                    vals = series.Values.Select(x => x.Item1);
                }
                else if (series.ValuesByName != null)
                {
                    vals = series.ValuesByName.Select(x => x.Item1);
                }
                foreach (var val in vals)
                {
                    sb.Append(FormatValue(val, series));
                    sb.Append('#');
                }
                if (sb.Length > 0)
                {
                    // Drops the trailing '#' appended after the last value; an empty builder is
                    // left alone.
                    sb.Remove(sb.Length - 1, 1);
                }
                valsString = sb.ToString();
            }
            return valsString;
        }


        /// <summary>
        /// SeriesBase overload that formats each value with the series' Units string through
        /// FormatEnergyValue. Values is enumerated without a null check, so it must be set.
        /// </summary>
        public static string GetValuesAsString(this SeriesBase series)
        {
            string valsString = string.Empty;
            if (series != null)
            {
                StringBuilder sb = new StringBuilder();

                foreach (var val in series.Values)
                {
                    sb.Append(FormatEnergyValue(val, series.Units));
                    sb.Append('#');

                }
                if (sb.Length > 0)
                {
                    sb.Remove(sb.Length - 1, 1);
                }
                valsString = sb.ToString();
            }
            return valsString;
        }
        #endregion #Serialization And Parsing

        #region #Names

        /// <summary>
        /// Builds "component virtual name - feeder name" for a feeder tuple. Returns empty text
        /// when the server URL or the component Guid cannot be resolved.
        /// </summary>
        public static string GetFeederName(Tuple<string, Guid, uint> feeder)
        {
            var server = ServiceLocator.Current.GetInstance<IDataService>().GetRootServerByURL(feeder.Item1);
            string seriesName = string.Empty;
            if (server == null)
            {
                return seriesName;
            }
            Component component;
            if (!server.TryGetComponent(feeder.Item2, out component))
            {
                return seriesName;
            }
            string feederName;
            var feeders = component.GetFeedersAndNames();
            if (feeders != null)
            {
                // If the map lacks the feeder number, TryGetValue sets feederName to null, and
                // string.Format writes that as empty text.
                feeders.TryGetValue(feeder.Item3, out feederName);
            }
            else
            {
                // Without a name map, the number is used directly, so feeder 3 becomes "Feeder 3".
                feederName = "Feeder " + feeder.Item3;
            }

            seriesName = string.Format("{0} - {1}", component.GetVirtualName(), feederName);

            return seriesName;
        }

        /// <summary>
        /// Builds a legend name from the parameter display name, optionally followed by feeder and
        /// component names. Unlike GetFeederName, an unknown component does not end the method; it
        /// only suppresses the component part. With both flags set the result looks like "Group,
        /// Comp - Feeder 2"; with showFeeder only, "Group, Feeder 2"; otherwise just the parameter
        /// name.
        /// </summary>
        public static string CreateSeriesName(Tuple<string, Guid, uint> feeder, MeasurementParameterBase param, bool showPhase, bool showFeeder, bool showVirtualComponentName)
        {
            var server = ServiceLocator.Current.GetInstance<IDataService>().GetRootServerByURL(feeder.Item1);
            string seriesName = string.Empty;
            if (server == null)
            {
                return seriesName;
            }
            Component component;
            if (!server.TryGetComponent(feeder.Item2, out component))
            {
                // Clearing the flag keeps the first format branch, which calls
                // component.GetVirtualName(), from running while component is null.
                showVirtualComponentName = false;
            }
            string feederName;
            // component is null when the lookup failed, and the "Feeder N" fallback is used in
            // that case.
            var feeders = component != null ? component.GetFeedersAndNames() : null;
            if (feeders != null)
            {
                feeders.TryGetValue(feeder.Item3, out feederName);
            }
            else
            {
                feederName = "Feeder " + feeder.Item3;
            }
            string paramName = GetParameterDisplayName(param, showPhase);

            if (showFeeder & showVirtualComponentName)
            {
                seriesName = string.Format("{0}, {1} - {2}", paramName, component.GetVirtualName(), feederName);
            }
            else if (showFeeder)
            {
                seriesName = string.Format("{0}, {1}", paramName, feederName);
            }
            else
            {
                seriesName = string.Format("{0}", paramName);
            }
            return seriesName;
        }

        /// <summary>
        /// Only NetworkFeederMeasurementParameter gets a real name: its group description, followed
        /// by the phase description when showPhase is set. Any other type, and a null param, yields
        /// "N/A".
        /// </summary>
        public static string GetParameterDisplayName(MeasurementParameterBase param, bool showPhase = false)
        {
            string displayName = string.Empty;
            if (param is NetworkFeederMeasurementParameter)
            {
                var networkFeederParam = param as NetworkFeederMeasurementParameter;
                displayName += networkFeederParam.Group.Description();
                if (showPhase)
                {
                    displayName += " " + networkFeederParam.Phase.Description();
                }
            }
            else displayName = "N/A";

            return displayName;
        }
        #endregion #Names

        #region #TOUAggregations

        /// <summary>
        /// Turns time-stamped TOU aggregations into one SeriesData per distinct aggregation key,
        /// with one point per aggregation object. The name is the calendar name plus key.Item3, or
        /// key.Item3 alone when no configuration matches. Series whose points are all zero are
        /// dropped. An empty input list gives an empty result. colorMap is used without a null
        /// check here, unlike BuildSeriesDataByName.
        /// </summary>
        public static List<SeriesData> BuildSeriesDataByTimestamp(CustomDashboardDatasource dashData, List<TOUggregationObject> aggregatedBy, Dictionary<Tuple<Guid, int, string>, string> colorMap, string displayDisplay = null)
        {
            List<SeriesData> seriesList = new List<SeriesData>();
            if (aggregatedBy.Count > 0)
            {
                // Tuple equality is structural, so a key present in many aggregation objects is
                // collected once. Output order follows the set's enumeration.
                HashSet<Tuple<Guid, int, string>> shiftTariffId = new HashSet<Tuple<Guid, int, string>>();
                foreach (var item in aggregatedBy)
                {
                    foreach (var agg in item.Aggregations)
                    {
                        shiftTariffId.Add(agg.Key);
                    }
                }

                foreach (Tuple<Guid, int, string> key in shiftTariffId)
                {
                    SeriesData series = new SeriesData();
                    if (!string.IsNullOrEmpty(displayDisplay))
                    {
                        series.Units = displayDisplay;
                    }

                    TOUConfigurationData tOUConfigurationData = dashData.TOUConfigurationsMap.Values.FirstOrDefault(t => t.TouConfigurationID == key.Item1);
                    if (tOUConfigurationData == null)
                    {
                        // Fallback when no configuration carries this Guid as its own ID: find a
                        // map key whose Item2 equals the Guid and whose Item3, cast to int, equals
                        // key.Item2, then take that key's configuration.
                        var feeder = dashData.TOUConfigurationsMap.Keys.FirstOrDefault(t => t.Item2 == key.Item1 && key.Item2 == (int)t.Item3);
                        if (dashData.TOUConfigurationsMap.TryGetValue(feeder, out tOUConfigurationData))
                        {
                            series.Name = tOUConfigurationData.ConfigurationCollection.CalendarName + ": " + key.Item3;
                        }
                        else
                        {
                            series.Name = key.Item3;
                        }
                    }
                    else
                    {
                        series.Name = tOUConfigurationData.ConfigurationCollection.CalendarName + ": " + key.Item3;
                    }

                    List<Tuple<double, DateTime>> values = new List<Tuple<double, DateTime>>();

                    foreach (TOUggregationObject item in aggregatedBy)
                    {
                        // A key missing from an object contributes 0, so every series has exactly
                        // one point per aggregation object and all series share the same
                        // timestamps.
                        double val = 0;
                        if (item.Aggregations.ContainsKey(key))
                        {
                            val = item.Aggregations[key];
                        }
                        values.Add(new Tuple<double, DateTime>(val, item.TimeStamp.DateTime));

                        // When any object holds currency aggregations, the configuration's
                        // currency replaces displayDisplay as the unit. This includes a
                        // configuration found through the fallback lookup above.
                        if (item.IsCurrencyAggregations && tOUConfigurationData != null)
                        {
                            series.Units = tOUConfigurationData.ConfigurationCollection.Currency;
                        }
                    }

                    //avoid empty series
                    if (values.All(x => x.Item1 == 0))
                    {
                        continue;
                    }
                    series.Values = values;
                    // Keys without a mapped color keep the SeriesData default color.
                    if (colorMap.ContainsKey(key))
                    {
                        series.Color = colorMap[key];
                    }
                    seriesList.Add(series);
                }
            }
            return seriesList;
        }

        /// <summary>
        /// Same key collection and zero-filling as BuildSeriesDataByTimestamp, but each point is
        /// labeled with item.GroupedBy.Item3 and stored in ValuesByShifts. Without a direct
        /// configuration match, the name is key.Item3 alone. The feeder-based lookup is used only
        /// to find a currency, and colorMap may be null.
        /// </summary>
        public static List<SeriesData> BuildSeriesDataByName(CustomDashboardDatasource dashData, List<TOUggregationObject> aggregatedBy, Dictionary<Tuple<Guid, int, string>, string> colorMap = null, string displayDisplay = null)
        {
            List<SeriesData> seriesList = new List<SeriesData>();

            if (aggregatedBy.Count > 0)
            {
                HashSet<Tuple<Guid, int, string>> shiftTariffId = new HashSet<Tuple<Guid, int, string>>();
                foreach (var item in aggregatedBy)
                {
                    foreach (var agg in item.Aggregations)
                    {
                        shiftTariffId.Add(agg.Key);
                    }
                }

                foreach (Tuple<Guid, int, string> key in shiftTariffId)
                {
                    SeriesData series = new SeriesData();
                    if (!string.IsNullOrEmpty(displayDisplay))
                    {
                        series.Units = displayDisplay;
                    }
                    TOUConfigurationData tOUConfigurationData = dashData.TOUConfigurationsMap.Values.FirstOrDefault(t => t.TouConfigurationID == key.Item1);
                    if (tOUConfigurationData == null)
                    {
                        series.Name = key.Item3;
                    }
                    else
                    {
                        series.Name = tOUConfigurationData.ConfigurationCollection.CalendarName + ": " + key.Item3;
                    }
                    List<Tuple<double, string>> values = new List<Tuple<double, string>>();

                    foreach (TOUggregationObject item in aggregatedBy)
                    {
                        double val = 0;
                        if (item.Aggregations.ContainsKey(key))
                        {
                            val = item.Aggregations[key];
                        }
                        values.Add(new Tuple<double, string>(val, item.GroupedBy.Item3));
                        if (item.IsCurrencyAggregations)
                        {
                            if (tOUConfigurationData != null)
                            {
                                series.Units = tOUConfigurationData.ConfigurationCollection.Currency;
                            }
                            else
                            {
                                // Matches on the map key's Guid and on its Item3, cast to long,
                                // against key.Item2. Once found, tOUConfigurationData stays set,
                                // so later items take the direct branch.
                                var feeder = dashData.TOUConfigurationsMap.Keys.FirstOrDefault(k => k.Item2 == key.Item1 && (long)k.Item3 == key.Item2);
                                dashData.TOUConfigurationsMap.TryGetValue(feeder, out tOUConfigurationData);
                                if (tOUConfigurationData != null)
                                {
                                    series.Units = tOUConfigurationData.ConfigurationCollection.Currency;
                                }
                            }
                        }
                    }
                    //avoid empty series
                    if (values.All(x => x.Item1 == 0))
                    {
                        continue;
                    }
                    series.ValuesByShifts = values;
                    if (colorMap != null && colorMap.ContainsKey(key))
                    {
                        series.Color = colorMap[key];
                    }
                    seriesList.Add(series);
                }
            }

            return seriesList;
        }
        #endregion #TOUAggregations

        #region #DrillDown

        /// <summary>
        /// Rebuilds the chart titles as one bold, left-aligned title per distinct parameter display
        /// name among the feeders in the list. Map entries whose feeder is not listed are skipped.
        /// Two feeders measuring the same group produce a single title, because an existing title
        /// with equal Content text is reused.
        /// </summary>
        internal static void CreateTitile(TitleCollection titles, List<Tuple<string, Guid, uint>> feeders, Dictionary<Tuple<string, Guid, uint>, List<MeasurementParameterAndValues>> feederParameterMap, bool showPhase = true)
        {
            titles.Clear();
            foreach (var feederParam in feederParameterMap)
            {
                if (!feeders.Contains(feederParam.Key))
                    continue;
                foreach (var paramValues in feederParam.Value)
                {
                    string titleName = GetParameterDisplayName(paramValues.MeasurementParameter);
                    if (titles.Any(t => (t.Content as string) == titleName))
                        continue;
                    var title = new Title();
                    title.Content = titleName;
                    title.HorizontalAlignment = HorizontalAlignment.Left;
                    title.FontSize = 12;
                    title.FontWeight = FontWeights.Bold;
                    title.Margin = new Thickness(30, 0, 0, 10);
                    title.VerticalAlignment = VerticalAlignment.Top;
                    titles.Add(title);

                }
            }
        }

        /// <summary>
        /// Legend below the plot, laid out horizontally, with the same 30-unit left margin that
        /// CreateTitile gives titles.
        /// </summary>
        public static Legend CreateLegend()
        {
            return new Legend()
            {
                VerticalPosition = VerticalPosition.BottomOutside,
                HorizontalPosition = DevExpress.Xpf.Charts.HorizontalPosition.Left,
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(30, 0, 0, 0),
            };
        }

        /// <summary>
        /// Returns the member name from a lambda such as () =&gt; vm.Total, which gives "Total".
        /// Throws ArgumentException when the body is not a member access, for example a method
        /// call.
        /// </summary>
        public static string GetPropertyName<T>(System.Linq.Expressions.Expression<Func<T>> propertyLambda)
        {
            var me = propertyLambda.Body as System.Linq.Expressions.MemberExpression;

            if (me == null)
            {
                throw new ArgumentException("You must pass a lambda of the form: '() => Class.Property' or '() => object.Property'");
            }

            return me.Member.Name;
        }
        #endregion #DrillDown

        #region #ChartSeries Collection

        /// <summary>
        /// Copies a SeriesData into an EnergySeries of the given type, sharing the same Values and
        /// ValuesByShifts list references. The caption prefers the series' own Units text and
        /// otherwise uses the enum description. SeriesUnits is always the given enum. A null input
        /// returns null.
        /// </summary>
        public static EnergySeries CreateEnergySeriesByRsolutionAggregation(SeriesData series, EnergySeriesType type, UnitsEnum units)
        {
            if (series == null)
            {
                return null;
            }
            EnergySeries energySeries = new EnergySeries();
            energySeries.Name = series.Name;
            energySeries.Color = series.Color;
            energySeries.SeriesType = type;
            energySeries.Values = series.Values;
            energySeries.ValuesByName = series.ValuesByShifts;
            if (!string.IsNullOrEmpty(series.Units))
            {
                energySeries.UnitsCaption = series.Units;
            }
            else
            {
                energySeries.UnitsCaption = units.Description();
            }
            energySeries.SeriesUnits = units;
            return energySeries;
        }

        /// <summary>
        /// Builds a currency trend series for the charge selected on a parameter, using either the
        /// regular or the compare-to maps. An empty EnergySeries is returned when there is no
        /// ChargeViewModel, when SetCharge leaves Charge null, or when the charge is not in the
        /// TOU's charge collection. tou must be non-null because BillingDay is read before these
        /// checks. Each computed cost is one amount; amounts are grouped onto the chart time vector
        /// at the end.
        /// </summary>
        public static EnergySeries GetEnergyCostSeries(Tuple<CustomDashboardDatasource, WidgetDataSource> widgetData, SeriesData existSeries, SelectedParametersData param, TOUConfigurationData tou, HashSet<PlanChargeData> taxCharges, CostEnergyObject costObj, bool isCompare)
        {
            EnergySeries chargeCostSeriesData = new EnergySeries();
            var billingParamValuesMap = widgetData.Item2.FeederParameterBillingToDateMap;
            var paramValuesMap = widgetData.Item2.FeederParameterMap;

            if (isCompare)
            {
                billingParamValuesMap = widgetData.Item2.CompareToFeederParameterBillingToDateMap;
                paramValuesMap = widgetData.Item2.CompareToFeederParameterMap;
            }
            var chargeVM = param.PhaseCharge as ChargeViewModel;
            int billDay = tou.ConfigurationCollection.BillingDay;
            if (chargeVM == null)
            {
                return chargeCostSeriesData;
            }

            chargeVM.SetCharge(tou);
            if (chargeVM.Charge == null)
            {
                return chargeCostSeriesData;
            }

            if (!tou.ChargeCollection.IsExist(chargeVM.Charge))
            {
                return chargeCostSeriesData;
            }
            List<Tuple<double, DateTime>> values = new List<Tuple<double, DateTime>>();
            List<double> amount = new List<double>();
            // Running consumption total since the billing date, scaled down by 1000.
            // UpdateConsumptionCostObj advances it by ref point by point.
            double aggregatedSum = EnergyUtils.GetBillngDateAggregatedSum(param.MeasurementParameter, billingParamValuesMap) / 1000;

            List<Tuple<DateTime, double>> vals = new List<Tuple<DateTime, double>>();
            var series = EnergyUtils.ConvertSeriesFormat(existSeries.Values);
            if (series != null)
            {
                vals = series as List<Tuple<DateTime, double>>;
            }

            List<Tuple<DateTime, double>> valsNewDate = new List<Tuple<DateTime, double>>();
            foreach (var item in vals)
            {
                // Timestamps are converted out of UTC before grouping, so billing-day boundaries
                // are judged on the converted times.
                valsNewDate.Add(new Tuple<DateTime, double>(LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(item.Item1), item.Item2));
            }

            // Null for non-penalty charges. It is dereferenced below only after the ChargeType ==
            // Penalties test, whose short-circuit keeps that safe.
            var paneltyData = chargeVM.Charge.ChargeData as ChargePenaltiesData;
            if (chargeVM.Charge.ChargeType == ChargeTypeEnum.Demand)
            {
                // Demand charges are costed per chart time point from billing-period demand, not
                // per measured value.
                amount = CalculateDemandCostPerPoint(widgetData.Item2, param, tou, costObj, billingParamValuesMap, paramValuesMap, chargeVM, isCompare);
            }

            else if (chargeVM.Charge.ChargeType == ChargeTypeEnum.Penalties &&
                (paneltyData.PenaltyParamenterData.Unit == ChargeUnitsEnum.KW ||
                paneltyData.PenaltyParamenterData.Unit == ChargeUnitsEnum.KVAr ||
                paneltyData.PenaltyParamenterData.Unit == ChargeUnitsEnum.KVA))
            {
                amount = CalculateDemandCostPerPoint(widgetData.Item2, param, tou, costObj, billingParamValuesMap, paramValuesMap, chargeVM, isCompare);
            }
            else
            {
                // Handles consumption, direct, tax and energy-unit penalty charges by walking the
                // converted values grouped per billing day.
                foreach (var dates in EnergyUtils.GetValuesPerBillingDay(valsNewDate, billDay))
                {
                    // Stays 0, so each CalculateChargeCost call starts from a zero base cost.
                    double cost = 0;
                    foreach (Tuple<DateTime, double> item in dates.Value)
                    {
                        switch (chargeVM.Charge.ChargeType)
                        {
                            case ChargeTypeEnum.Consumption:
                                ChargeConsumptionData chargeData = chargeVM.Charge.ChargeData as ChargeConsumptionData;
                                if (chargeData == null)
                                {
                                    // This continue applies to the inner foreach, so the point is
                                    // skipped and adds no amount.
                                    continue;
                                }
                                UpdateConsumptionCostObj(tou, costObj, ref aggregatedSum, item, chargeData.Unit);
                                break;
                            case ChargeTypeEnum.Direct:
                                // Period length for a direct charge: by default one hour. If the
                                // point's timestamp is found in existSeries and is not the last,
                                // the gap to the next point is used, so points 10:00 and 11:00
                                // give one hour for 10:00. Otherwise the span runs to the end of
                                // the widget's time range.
                                PQZTimeSpan tp = PQZTimeSpan.FromHours(1);
                                PQZDateTime utcEndTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(widgetData.Item1.Resolution.GetUTCTimeRange().Item2);
                                int itemIndex = existSeries.Values.FindIndex(x => x.Item2 == item.Item1);
                                if (itemIndex < existSeries.Values.Count - 1 && itemIndex > -1)
                                {
                                    tp = new PQZDateTime(existSeries.Values[itemIndex + 1].Item2) - new PQZDateTime(item.Item1);
                                }
                                else
                                {
                                    tp = new PQZTimeSpan((utcEndTime.DateTime - item.Item1).Ticks);
                                }
                                costObj.StartTime = item.Item1;
                                costObj.EndTime = new PQZDateTime(item.Item1).Add(tp).DateTime;
                                break;
                            case ChargeTypeEnum.Tax:
                                // Tax charges are only collected into the caller's set. Because
                                // the same Charge instance is added at every point, the set holds
                                // it once.
                                taxCharges.Add(chargeVM.Charge);
                                break;
                            case ChargeTypeEnum.Penalties:
                                ChargePenaltiesData penalties = chargeVM.Charge.ChargeData as ChargePenaltiesData;
                                if (penalties == null || penalties.PenaltyParamenterData == null)
                                {
                                    // As above, this skips the point without adding an amount.
                                    continue;
                                }

                                var numOfFactor = penalties.PenaltyParamenterData.Unit;

                                // Only energy-unit penalties update the cost object here. Any
                                // other unit leaves costObj as the previous point left it before
                                // the cost is calculated.
                                switch (penalties.PenaltyParamenterData.Unit)
                                {
                                    case ChargeUnitsEnum.KWh:
                                    case ChargeUnitsEnum.KVArh:
                                    case ChargeUnitsEnum.KVAh:
                                        UpdateConsumptionCostObj(tou, costObj, ref aggregatedSum, item, numOfFactor);
                                        break;
                                    default:
                                        break;

                                }


                                break;

                            default:
                                break;
                        }
                        // The cost is read from costObj as updated for this point and appended,
                        // giving one amount per processed point.
                        double localcost = TOUCostUtils.CalculateChargeCost(chargeVM.Charge, costObj, cost, tou.ConfigurationCollection.BillingDay);
                        amount.Add(localcost);
                    }
                }
            }


            // Maps the per-point amounts onto the widget's chart time vector, passing false for
            // hourly resolution; the charge is passed in as well.
            var groupedValues = EnergyUtils.GroupByResolutionVector(widgetData.Item2, amount, widgetData.Item2.ChartTimeVector, false, chargeVM.Charge);

            foreach (var item in groupedValues)
            {
                values.Add(new Tuple<double, DateTime>(item.Item2, item.Item1.DateTime));
            }
            UnitsEnum units2 = UnitsUtility.GetUnitsFromGroupAndPhase(param.MeasurementParameter.Group, param.MeasurementParameter.CalcultionBase, param.MeasurementParameter.Phase);
            // Starting from existSeries carries over its color and ValuesByName. Name, units,
            // caption and Values are then replaced, for example " Energy: Calendar, Peak" with a
            // leading space.
            chargeCostSeriesData = EnergyChartUtils.CreateEnergySeriesByRsolutionAggregation(existSeries, EnergySeriesType.Trend, units2);
            chargeCostSeriesData.Name = " " + param.ParameterGroup.Description() + ": " + tou.ConfigurationCollection.CalendarName + ", " + chargeVM.Charge.Name;
            chargeCostSeriesData.SeriesUnits = UnitsEnum.Currency;
            chargeCostSeriesData.UnitsCaption = tou.ConfigurationCollection.Currency;
            chargeCostSeriesData.Values = values;


            return chargeCostSeriesData;

        }


        /// <summary>
        /// Builds a feeder-named series from only the first parameter entry of the map item, which
        /// must not be empty. Values that are not float FENROBEXValue, or are NaN, become 0. The
        /// time for index i comes from the vector at the same index, so the vector needs at least
        /// as many entries as there are values.
        /// </summary>
        public static SeriesData CreateSingleChartSeries(List<PQZDateTime> chartTimeResolutionVector, KeyValuePair<Tuple<string, Guid, uint>, List<MeasurementParameterAndValues>> item, UnitsEnum units)
        {
            SeriesData series = new SeriesData();
            series.Units = units.Description();

            string feederNameAndId = GetFeederName(item.Key);

            var first = item.Value.First();
            List<Tuple<double, DateTime>> measurements = new List<Tuple<double, DateTime>>();
            for (int i = 0; i < first.MeasurementValues.Count; i++)
            {
                double value = 0;
                var val = first.MeasurementValues[i] as FENROBEXValue<float>;
                if (val != null && !float.IsNaN(val.Value))
                {
                    value = val.Value;
                }
                measurements.Add(new Tuple<double, DateTime>(value, chartTimeResolutionVector[i].DateTime));
            }

            series.Name = feederNameAndId;
            series.Values = measurements;
            return series;
        }


        /// <summary>
        /// Builds one series per measurement parameter and adds together the same parameter
        /// measured on different feeders. Entries whose status is not OK, and series that come back
        /// with no values, are skipped. NaN readings are charted as 0.
        /// </summary>
        public static Dictionary<MeasurementParameterBase, SeriesData> CreateMeasurementSeriesData(WidgetDataSource widgetData, Dictionary<Tuple<string, Guid, uint>, List<MeasurementParameterAndValues>> feederParameterMap, bool hourRes, bool showPhaseName, bool showFeederName, bool showVirtualComponentName)
        {
            Dictionary<MeasurementParameterBase, SeriesData> tempDic = new Dictionary<MeasurementParameterBase, SeriesData>();
            foreach (var keyValueDicItem in feederParameterMap)
            {
                foreach (var paramValuesItem in keyValueDicItem.Value)
                {
                    if (paramValuesItem.Status != PQZStatus.OK)
                    {
                        continue;
                    }
                    List<double> values = new List<double>();
                    foreach (BaseValue item in paramValuesItem.MeasurementValues)
                    {
                        double value = EnergyUtils.GetFENROBEXValue(item);
                        if (double.IsNaN(value))
                        {
                            value = 0;
                        }
                        values.Add(value);
                    }

                    SeriesData series = CreateSeriesFromParamValues(widgetData, keyValueDicItem.Key, paramValuesItem.MeasurementParameter, values, hourRes, showPhaseName, showFeederName, showVirtualComponentName);
                    if (series.Values == null || series.Values.Count == 0)
                    {
                        continue;
                    }
                    // Zeroing FeederNumber on a clone makes the key ignore the feeder without
                    // changing the original parameter. Keys are compared by the parameter type's
                    // Equals and GetHashCode. The clone must be a
                    // NetworkFeederMeasurementParameter.
                    var temp = paramValuesItem.MeasurementParameter.Clone() as NetworkFeederMeasurementParameter;
                    temp.FeederNumber = 0;
                    if (tempDic.ContainsKey(temp))
                    {
                        // The merged series takes its name from the series just built, because it
                        // is passed first to SumValuesOfTwoSeries.
                        tempDic[temp] = SumValuesOfTwoSeries(series, tempDic[temp], widgetData.ChartTimeVector);
                    }
                    else
                    {
                        tempDic[temp] = series;
                    }
                }
            }
            return tempDic;
        }

        /// <summary>
        /// Builds a named series by grouping raw points onto the chart time axis and taking units
        /// from the parameter. A null points list returns an unnamed series with no values.
        /// </summary>
        public static SeriesData CreateSeriesFromParamValues(WidgetDataSource widgetData, Tuple<string, Guid, uint> key, MeasurementParameterBase param, List<double> points, bool hourRes, bool showPhaseName, bool showFeederName, bool showVirtualComponentName)
        {
            SeriesData series = new SeriesData();

            if (points == null)
            {
                return series;
            }

            series.Name = CreateSeriesName(key, param, showPhaseName, showFeederName, showVirtualComponentName);
            List<PQZDateTime> vector = widgetData.ChartTimeVector;
            if (!hourRes)
            {
                // Outside hourly resolution, the hourly chart vector is rebuilt to match the
                // widget's resolution before grouping.
                vector = EnergyDateTimeUtils.CreateChartTimeVector(widgetData.Resolution, widgetData.ChartTimeVector);
            }
            var resultData = EnergyUtils.GroupByResolutionVector(widgetData, points, vector, hourRes);
            List<Tuple<double, DateTime>> values = new List<Tuple<double, DateTime>>();

            foreach (var item in resultData)
            {
                values.Add(new Tuple<double, DateTime>(item.Item2, item.Item1.DateTime));
            }

            series.Values = values;
            series.Units = param.GetUnits();
            return series;
        }


        /// <summary>
        /// Returns the localized date/time pattern for a resolution, or empty text for null. The
        /// option is chosen by SetDateFormat and the pattern by TimeFormatProvider with true as its
        /// second argument.
        /// </summary>
        public static string GetDateTimeFormat(ResolutionObject resObject)
        {
            if (resObject == null)
            {
                return string.Empty;
            }

            DateTimeFormatOptionEnum dateFormatOption = SetDateFormat(resObject);

            var dateFormat = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(dateFormatOption, true);
            return dateFormat;
        }

        /// <summary>
        /// Custom resolution is first resolved to a concrete one. Minute gives LongTime. For Hour,
        /// Day and Month, the interval from the UTC time range decides: Hour1 and Day1 give
        /// ShortDateTime, Month1 and Year give MonthYearDate, and Type gives TimeOnly. Every other
        /// case keeps ShortDate, so Day resolution with a Month1 interval yields MonthYearDate.
        /// </summary>
        private static DateTimeFormatOptionEnum SetDateFormat(ResolutionObject resObject)
        {
            Resolution resolution = resObject.Resolution;
            if (resObject.Resolution == Resolution.Custom)
            {
                resolution = resObject.GetCustomRangeResolution();
            }

            DateTimeFormatOptionEnum dateFormatOption = DateTimeFormatOptionEnum.ShortDate;

            switch (resolution)
            {
                case Resolution.Minute:
                    dateFormatOption = DateTimeFormatOptionEnum.LongTime;
                    break;
                case Resolution.Hour:
                case Resolution.Day:
                case Resolution.Month:
                    switch (resObject.GetUTCTimeRange().Item4)
                    {
                        case EnergyIntervalEnum.Hour1:
                        case EnergyIntervalEnum.Day1:
                            dateFormatOption = DateTimeFormatOptionEnum.ShortDateTime;
                            break;
                        case EnergyIntervalEnum.Month1:
                        case EnergyIntervalEnum.Year:
                            dateFormatOption = DateTimeFormatOptionEnum.MonthYearDate;
                            break;
                        case EnergyIntervalEnum.Type:
                            dateFormatOption = DateTimeFormatOptionEnum.TimeOnly;
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }

            return dateFormatOption;
        }
        #endregion #ChartSeries Collection

        #region #Private Functions

        /// <summary>
        /// Adds two series point by point up to the shorter length, using series1's timestamps,
        /// then appends the remainder of the longer series unchanged. [1,2,3] plus [10,20] gives
        /// [11,22,3]. Both Values lists must be non-null. The chart vector only sets the initial
        /// list capacity.
        /// </summary>
        private static SeriesData SumValuesOfTwoSeries(SeriesData series1, SeriesData series2, List<PQZDateTime> chartTimeVector)
        {
            SeriesData series = new SeriesData();
            series.Name = series1.Name;
            List<Tuple<double, DateTime>> newValues = new List<Tuple<double, DateTime>>(chartTimeVector.Count);
            var length = series1.Values.Count < series2.Values.Count ? series1.Values.Count : series2.Values.Count;
            for (int i = 0; i < length; i++)
            {
                var newVal = series1.Values[i].Item1 + series2.Values[i].Item1;
                newValues.Add(new Tuple<double, DateTime>(newVal, series1.Values[i].Item2));
            }

            for (int i = length; i < series1.Values.Count; i++)
            {
                newValues.Add(new Tuple<double, DateTime>(series1.Values[i].Item1, series1.Values[i].Item2));
            }
            for (int i = length; i < series2.Values.Count; i++)
            {
                newValues.Add(new Tuple<double, DateTime>(series2.Values[i].Item1, series2.Values[i].Item2));
            }

            series.Values = newValues;
            return series;
        }


        /// <summary>
        /// Returns one demand-based cost per ChartTimeVector point. It gathers billing-to-date and
        /// period values for the parameter and derives per-billing-day demand from them. It then
        /// sets the cost window and, for each point, updates costObj and calculates the charge from
        /// a zero base. ChartTimeVector must be non-empty, since First and Last are read.
        /// </summary>
        private static List<double> CalculateDemandCostPerPoint(WidgetDataSource dataSource, SelectedParametersData param, TOUConfigurationData tou, CostEnergyObject costObj, Dictionary<Tuple<string, Guid, uint>, List<MeasurementParameterAndValues>> billingParamValuesMap, Dictionary<Tuple<string, Guid, uint>, List<MeasurementParameterAndValues>> paramValuesMap, ChargeViewModel chargeVM, bool isCompare)
        {
            List<Tuple<DateTime, double>> maxValues = new List<Tuple<DateTime, double>>();
            int oneSecondRes = 1;
            if (dataSource.ChartTimeVectorByBillingDate != null)
            {
                maxValues.AddRange(EnergyUtils.GetValuesByParamenter(param.MeasurementParameter, billingParamValuesMap, dataSource.ChartTimeVectorByBillingDate, out oneSecondRes));
            }
            if (dataSource.ChartTimeVector != null)
            {
                maxValues.AddRange(EnergyUtils.GetValuesByParamenter(param.MeasurementParameter, paramValuesMap, dataSource.ChartTimeVector, out oneSecondRes));
            }

            if (isCompare)
            {
                List<Tuple<DateTime, double>> tempCompareValues = new List<Tuple<DateTime, double>>();
                foreach (var item in maxValues)
                {
                    // Compare values are moved back by CompareOffset ticks so they fall on the
                    // compare period's timeline.
                    tempCompareValues.Add(new Tuple<DateTime, double>(new DateTime(item.Item1.Ticks - dataSource.CompareOffset.TicksDateTimeFormat), item.Item2));
                }
                maxValues = tempCompareValues;
            }

            var billingTimePeriodMaxAvgValue = EnergyUtils.CalculateDemandPerBillingDay(maxValues, tou.ConfigurationCollection.BillingDay);
            var utcStartUpdatedTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(dataSource.ChartTimeVector.First().DateTime);
            var startUpdatedTime = utcStartUpdatedTime;
            costObj.StartTime = startUpdatedTime;
            // The window ends one hour after the last chart point, so that point's own hour is
            // included.
            var utcEndUpdatedTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(dataSource.ChartTimeVector.Last().DateTime.AddHours(1));
            var endUpdatedTime = utcEndUpdatedTime;
            costObj.EndTime = endUpdatedTime;
            costObj.Billing = tou;

            if (isCompare)
            {
                // In compare mode, the window is replaced by the compare range from the resolution
                // object.
                var compareTimeRange = dataSource.ResolutionObject.GetUTCTimeRange(true);
                var startCompareUpdatedTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(compareTimeRange.Item1).DateTime;
                costObj.StartTime = startCompareUpdatedTime;
                startUpdatedTime = startCompareUpdatedTime;
                var endCompareUpdatedTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(compareTimeRange.Item2).DateTime;
                costObj.EndTime = endCompareUpdatedTime;
                endUpdatedTime = endCompareUpdatedTime;
            }

            // The unit defaults to KWh when the charge data is neither measurement nor penalty
            // data.
            ChargeUnitsEnum chargeUnit = ChargeUnitsEnum.KWh;
            var chargeMeasurmentData = chargeVM.Charge.ChargeData as ChargeMeasurementData;
            if (chargeMeasurmentData != null)
            {
                chargeUnit = chargeMeasurmentData.Unit;
            }
            else if (chargeVM.Charge.ChargeData is ChargePenaltiesData)
            {
                chargeUnit = (chargeVM.Charge.ChargeData as ChargePenaltiesData).PenaltyParamenterData.Unit;
            }
            List<double> amount = new List<double>();

            foreach (PQZDateTime point in dataSource.ChartTimeVector)
            {
                var pointUTCTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(point.DateTime);
                if (isCompare)
                {
                    // Compare points are shifted back by the offset, while regular points use the
                    // converted time computed above.
                    EnergyUtils.UpdateBillingDemandCostObject(startUpdatedTime, endUpdatedTime, billingTimePeriodMaxAvgValue, chargeUnit, costObj, new DateTime(point.DateTime.Ticks - dataSource.CompareOffset.TicksDateTimeFormat), 1);
                }
                else
                {
                    EnergyUtils.UpdateBillingDemandCostObject(startUpdatedTime, endUpdatedTime, billingTimePeriodMaxAvgValue, chargeUnit, costObj, pointUTCTime, 1);
                }

                double localcost = TOUCostUtils.CalculateChargeCost(chargeVM.Charge, costObj, 0, tou.ConfigurationCollection.BillingDay);
                amount.Add(localcost);
            }
            return amount;
        }

        /// <summary>
        /// Feeds one consumption point into costObj. The running sum is reset to 0 when the point
        /// falls on a billing date. costObj receives the sum before this point, and then the sum
        /// grows, so a sum of 5 and a value of 2 give costObj 5 and a new sum of 7. The point is
        /// stored as a one-element list under the matching energy unit; any other unit stores none.
        /// </summary>
        private static void UpdateConsumptionCostObj(TOUConfigurationData tou, CostEnergyObject costObj, ref double aggregatedSum,Tuple<DateTime, double> item ,ChargeUnitsEnum chargeUnit)
        {
            if (TOUCostUtils.IsBillingDate(item.Item1, tou.ConfigurationCollection.BillingDay))
            {
                aggregatedSum = 0;
            }
            double val = item.Item2;
            double k = aggregatedSum;
            aggregatedSum += val;
            costObj.AggregatedSumOfValuesFromBillingDate = k;
            costObj.StartTime = item.Item1;
            costObj.Billing = tou;

            switch (chargeUnit)
            {
                case ChargeUnitsEnum.KWh:
                    costObj.ConsumptionAct = new List<Tuple<DateTime, double>>() { new Tuple<DateTime, double>(item.Item1, val) };
                    break;
                case ChargeUnitsEnum.KVAh:
                    costObj.ConsumptionApp = new List<Tuple<DateTime, double>>() { new Tuple<DateTime, double>(item.Item1, val) };
                    break;
                case ChargeUnitsEnum.KVArh:
                    costObj.ConsumptionReact = new List<Tuple<DateTime, double>>() { new Tuple<DateTime, double>(item.Item1, val) };
                    break;
            }
        }


        #endregion #Private Functions
    }
}
