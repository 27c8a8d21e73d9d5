/*
 * Static helpers for the investigation screens: unit-label cleanup, per-chart-type feature
 * switches, turning a view into a template topology, and building a whole event investigation
 * view. The event path reads an electrical map with ParseElectricalMap, then looks up the event's
 * parameter template. It resolves feeders and their topologies, creates chart data sources, and
 * sizes the time window with CalculateEventViewStartTimeAndEndTime. Angle formatting, angle
 * conversion and legend naming read the global investigation settings on every call and keep no
 * state of their own, so a change of angle or calculation-base mode applies from the next call.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.CommonUI;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Enums.Investigation;
using FENROBEX.CommonUI.Template;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace FENROBEX.Client.Investigation.Utils
{
    public static class CommonInvestigationUtils
    {
        #region Public Methods
        /// <summary>
        /// Spells out percent, degree, slash and space in a unit label; null or empty input yields
        /// "NONE". For example "m/s" becomes "mSLASHs" and "°C" becomes "DEGREEC". No replacement
        /// text contains any of the four characters, so the order of the replacements does not
        /// change the result.
        /// </summary>
        public static string ReplaceSpecialCharsInUnitsSTR(string unitsSTR)
        {
            string returnedValue = unitsSTR;
            if (string.IsNullOrEmpty(unitsSTR))
            {
                returnedValue = "NONE";
            }

            else
            {
                // Each Contains test checks the original input while each Replace works on the
                // running result, so several different characters can be replaced in one call.
                if (unitsSTR.Contains(@"%"))
                {
                    returnedValue = returnedValue.Replace(@"%", "PERCENT");
                }
                if (unitsSTR.Contains(@"°"))
                {
                    returnedValue = returnedValue.Replace(@"°", "DEGREE");
                }
                if (unitsSTR.Contains(@"/"))
                {
                    returnedValue = returnedValue.Replace(@"/", "SLASH");
                }
                if (unitsSTR.Contains(@" "))
                {
                    returnedValue = returnedValue.Replace(@" ", "SPACE");
                }
            }
            return returnedValue;
        }

        #region chart dependent EDIT contextual menu features

        /// <summary>
        /// Drill-in is offered for normal, statistics and energy-parameter charts; every other
        /// chart type returns false.
        /// </summary>
        public static bool IsCanDrillIn(ChartDisplayType chartType)
        {
            switch (chartType)
            {
                case ChartDisplayType.NormalChart:
                case ChartDisplayType.Statistics:
                case ChartDisplayType.EnergyParameters:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Only a normal chart can be cloned into another view.
        /// </summary>
        public static bool IsCanCloneView(ChartDisplayType chartType)
        {
            switch (chartType)
            {
                case ChartDisplayType.NormalChart:
                    return true;
                default:
                    return false;
            }
        }
        #endregion

        #region chart dependent EDIT options features

        /// <summary>
        /// Drag and drop is allowed for the seven listed types; any type not listed, FFT included,
        /// returns false.
        /// </summary>
        public static bool IsCanDragAndDrop(ChartDisplayType chartType)
        {
            switch (chartType)
            {
                case ChartDisplayType.NormalChart:
                case ChartDisplayType.Polar:
                case ChartDisplayType.Scatter:
                case ChartDisplayType.Table:
                case ChartDisplayType.Statistics:
                case ChartDisplayType.Events:
                case ChartDisplayType.EnergyParameters:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Unlike drag and drop, splitting includes FFT but excludes Events charts.
        /// </summary>
        public static bool IsCanBeSplitted(ChartDisplayType chartType)
        {
            switch (chartType)
            {
                case ChartDisplayType.NormalChart:
                case ChartDisplayType.FFT:
                case ChartDisplayType.Polar:
                case ChartDisplayType.Scatter:
                case ChartDisplayType.Statistics:
                case ChartDisplayType.Table:
                case ChartDisplayType.EnergyParameters:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Only normal and energy-parameter charts take part in synchronising with other charts.
        /// </summary>
        public static bool IsCanSyncWithOtherCharts(ChartDisplayType chartType)
        {
            switch (chartType)
            {
                case ChartDisplayType.NormalChart:
                case ChartDisplayType.EnergyParameters:
                    return true;
                default:
                    return false;
            }
        }

        #endregion

        #region chart dependent EDIT features

        /// <summary>
        /// Min/max lines are offered only on normal and FFT charts.
        /// </summary>
        public static bool IsMinMaxLinesFeatureEnabled(ChartDisplayType chartType)
        {
            switch (chartType)
            {
                case ChartDisplayType.NormalChart:
                case ChartDisplayType.FFT:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Y-axis settings apply only to normal and scatter charts.
        /// </summary>
        public static bool IsAxisYSettingsFeatureSupported(ChartDisplayType chartType)
        {
            if (chartType == ChartDisplayType.NormalChart || chartType == ChartDisplayType.Scatter)
            {
                return true;
            }
            return false;

        }

        #endregion chart dependent EDIT features

        #region Conversion investigation view <=> template

        /// <summary>
        /// Adds one topology section, built from a view, to a template. Each chart becomes a
        /// TemplateChart named by its ChartType enum member, and its parameters are reduced to keys
        /// for the template's type. CreateInvestigationViewDataSourceFromEvent later reads that
        /// name back with Enum.TryParse, so renaming a ChartDisplayType member stops stored
        /// templates from resolving that chart. The optional events list is passed unchanged into
        /// the topology container.
        /// </summary>
        public static void ConvertInvestigationViewDataSourceToTemplate(TemplateBase template, InvestigationViewDataSource viewDataSource, TemplateTopologyEnum topology, IEnumerable<FENROBEX.Data.Events.Enums.EventClass> events = null)
        {
            var templateChartsCollection = new List<TemplateChart>();

            foreach (var chartDS in viewDataSource.ChartsContainer)
            {
                var templateChart = new TemplateChart(chartDS.ChartType.ToString());

                var energyChartDS = chartDS as EnergyParametersChartDataSource;
                // The layout is stored only when the type is EnergyParameters and the data source
                // really is an EnergyParametersChartDataSource; otherwise ChartLayout is left
                // unset.
                if (chartDS.ChartType == ChartDisplayType.EnergyParameters)
                {
                    if (energyChartDS != null)
                    {
                        templateChart.ChartLayout = energyChartDS.EnergyChartLayout.ToString();

                    }
                }
                templateChart.Parameters = MeasurementParametersChartCommonUtils.ConvertChartDataSourceToListOfParametersKeys(chartDS, template.TemplateType);
                templateChartsCollection.Add(templateChart);
            }


            var topologyContainer = new TemplateTopologyContainer(topology, templateChartsCollection, events);
            // The same topology value goes both into the container and to AddTopology, exactly as
            // the caller gave it.
            template.AddTopology(topologyContainer, topology);
        }
        #endregion

        /// <summary>
        /// Reads the electrical-mapping string from the configuration entry that Last() yields in
        /// the component's time-to-configuration dictionary, then parses it into a
        /// SystemElectricalMap. A null or empty string gives null, so callers must allow for a
        /// missing map. The result of the as cast is used at once, so a Configuration of another
        /// type throws NullReferenceException. An empty dictionary makes Last() throw
        /// InvalidOperationException.
        /// </summary>
        public static SystemElectricalMap ParseElectricalMap(ObjectConfigurationContainer<Guid, IComponentData> compConFiguration)
        {
            SystemElectricalMap systemElectricalMap = null;
            string systemElectricalMapSTR = (compConFiguration.Configuration as ComponentBaseConfigurationData).TimeToConfigurationContainerDictionary.Last().Value.GetConfigurationValue<string>(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.ELECTRICAL_MAPPING);
            if (!string.IsNullOrEmpty(systemElectricalMapSTR))
            {
                systemElectricalMap = new SystemElectricalMap(systemElectricalMapSTR);
            }
            return systemElectricalMap;
        }

        /// <summary>
        /// Builds a complete investigation view for one power-quality event. It finds the event's
        /// parameter template by class and user tag and gathers feeders. For each feeder with a
        /// known topology it creates one chart data source per template chart; when no feeder is
        /// found it falls back to the FEEDER topology charts. It then sizes the time window around
        /// the event and links every chart to the new view. The map is used without a null check,
        /// so it must be non-null whenever the event lists networks or feeders.
        /// </summary>
        public static InvestigationViewDataSource CreateInvestigationViewDataSourceFromEvent(EventDataSource eventDataSource, SystemElectricalMap lastSystemElectricalMap, PQEvent pqEvent, HashSet<MeasurementParameterBase> supportedParameters)
        {
            InvestigationViewDataSource eventInvestigationViewDataSource = null;

            // Look for relevant Parameters Template
            FENROBEX.CommonUI.Template.EventParametersTemplate eventTemplate;
            // A missing template is logged and raised as an ErrorException with
            // EVENTS_TEMPLATE_IS_NOT_FOUND, and nothing is built.
            if (!FENROBEX.Client.Investigation.Data.ParametersTemplatesManager.Instance.TemplatesMap.TryGetEventParameters(new FENROBEX.CommonUI.Template.EventTemplateKey(pqEvent.Class, pqEvent.UserTag), out eventTemplate))
            {
                UILoggerUtils.LogError("Topology template was not found Event Class = " + pqEvent.Class);
                throw new ErrorException(FENROBEX.Data.Common.PQZStatus.EVENTS_TEMPLATE_IS_NOT_FOUND, "Event template not found.");
            }
            List<ChartDataSourceBase> eventChartDataSources = new List<ChartDataSourceBase>();
            HashSet<uint> feeders = pqEvent.Feeders;
            // When the event names no feeders, they are gathered from each of the event's networks
            // that the map knows; unknown networks add nothing. A null set is first replaced by a
            // new one so the later Count check does not throw.
            if (feeders == null || feeders.Count == 0)
            {
                if (feeders == null)
                {
                    feeders = new HashSet<uint>();
                }
                List<uint> feedersUnderNetwork = null;
                foreach (var network in pqEvent.Networks)
                {
                    if (lastSystemElectricalMap.TryGetFeeders(network, out feedersUnderNetwork))
                    {
                        foreach (var feeder in feedersUnderNetwork)
                        {
                            feeders.Add(feeder);
                        }
                    }
                }
            }

            // Feeders whose topology the map cannot resolve are skipped, and template charts whose
            // ChartType string does not parse are skipped silently. Two feeders of the same
            // topology each get their own copy of that topology's charts.
            TopologyEnum topology = default(TopologyEnum);
            foreach (var feeder in feeders)
            {
                if (lastSystemElectricalMap.TryGetTopologyByFeeder(feeder, out topology))
                {
                    TemplateTopologyEnum templatesTopology = TemplateTopologyUtility.ConvertToTemplateTopologyEnum(topology);
                    var eventTemplateTopContainer = eventTemplate.GetCharts(templatesTopology);
                    if (!eventTemplateTopContainer.IsEmpty)
                    {
                        foreach (var chart in eventTemplateTopContainer.Charts)
                        {
                            ChartDisplayType chartDisplayType = ChartDisplayType.NormalChart;
                            if (Enum.TryParse<FENROBEX.CommonUI.Enums.ChartDisplayType>(chart.ChartType, out chartDisplayType))
                            {
                                // Create each chart
                                ChartDataSourceBase eventChartDataSource = MeasurementParametersChartUtils.CreateDataSouceFromTemplate(eventDataSource.ComponentID, eventDataSource.ServerURL, lastSystemElectricalMap, pqEvent.Channels, feeder, templatesTopology, chart, chartDisplayType, supportedParameters);
                                eventChartDataSources.Add(eventChartDataSource);
                            }
                        }
                    }
                }
            }
            // No feeder was found - create default by template for events
            if (feeders.Count == 0)
            {
                // This fallback runs only when no feeder was gathered at all. If feeders were
                // found but none had a known topology, the view gets no charts from this method.
                var feederTopTemplates = eventTemplate.GetCharts(TemplateTopologyEnum.FEEDER);
                if (!feederTopTemplates.IsEmpty)
                {
                    foreach (var chart in feederTopTemplates.Charts)
                    {
                        ChartDisplayType chartDisplayType = ChartDisplayType.NormalChart;
                        if (Enum.TryParse<FENROBEX.CommonUI.Enums.ChartDisplayType>(chart.ChartType, out chartDisplayType))
                        {
                            // The three event-list chart types need no parameters. Every other
                            // type gets parameters matched by the event's channels alone, because
                            // this branch has no feeder.
                            if (chartDisplayType == ChartDisplayType.Events || chartDisplayType == ChartDisplayType.Events2 || chartDisplayType == ChartDisplayType.FlickerEvents)
                            {
                                EventsChartDataSource eventChartDataSource = MeasurementParametersChartUtils.CreateEventDataSource(chart, chartDisplayType);
                                eventChartDataSources.Add(eventChartDataSource);
                            }
                            else
                            {
                                List<MeasurementParamBaseWithQuantity> parametersWithQuantity = MeasurementParametersChartCommonUtils.GetTemplateParametersByChannelOnly(chart.Parameters, lastSystemElectricalMap, pqEvent.Channels, supportedParameters);
                                MeasurementParametersChartDataSource eventChartDataSource = MeasurementParametersChartUtils.CreateChartDataSource(eventDataSource.ServerURL, eventDataSource.ComponentID, lastSystemElectricalMap, parametersWithQuantity, chartDisplayType);
                                eventChartDataSources.Add(eventChartDataSource);
                            }
                        }
                    }
                }
            }

            TelroLor.PQZDateTime startTime;
            TelroLor.PQZDateTime endTime;
            // The window pads the event on both sides, and the sync interval divides the window's
            // length by the wished number of points. For a 0.1 s event the padding is raised to
            // 200 ms and the window is 0.5 s; with 1000 wished points each point covers 0.0005 s.
            CalculateEventViewStartTimeAndEndTime(eventDataSource, out startTime, out endTime);

            TelroLor.PQZTimeSpan last2Sec = endTime - startTime;
            int wishesPoints = Globals.GetWishedNumOfPoints();
            double res = last2Sec.TotalSeconds / wishesPoints;
            eventInvestigationViewDataSource = new InvestigationViewDataSource(ViewDisplayType.Investigation, startTime, endTime, new SyncInterval(res));
            // The display name is the event class's description, a space, then the event's system
            // index.
            eventInvestigationViewDataSource.DisplayName = EnumHelper.Description(eventDataSource.Event.Class) + " " + eventDataSource.Event.SystemIndex;
            foreach (var eventChartDataSource in eventChartDataSources)
            {
                // Each chart is pointed at the new view before it is added. Resolution is set
                // last, once the charts and their parent links are in place.
                eventChartDataSource.ParentViewDataSource = eventInvestigationViewDataSource;
            }
            eventInvestigationViewDataSource.ChartsContainer.AddRange(eventChartDataSources);

            // Set Resolution
            eventInvestigationViewDataSource.SetResolutionToAllParameters();

            return eventInvestigationViewDataSource;
        }

        /// <summary>
        /// Pads the event by the same amount before its start and after its end. A zero-length
        /// event gets one minute on each side, giving a two-minute window. An event shorter than 30
        /// seconds gets padding equal to its length, at least 200 ms. A longer event gets half its
        /// length. For example, a 10 s event yields a 30 s window and a 2-minute event a 4-minute
        /// window.
        /// </summary>
        public static void CalculateEventViewStartTimeAndEndTime(EventDataSource eventDataSource, out TelroLor.PQZDateTime startTime, out TelroLor.PQZDateTime endTime)
        {
            TelroLor.PQZTimeSpan before;
            var duration = (eventDataSource.Event.EndTime - eventDataSource.Event.StartTime);
            if (duration.TicksTelroLor == 0)
            {
                before = TelroLor.PQZTimeSpan.FromMinutes(1);
            }
            else if (duration < TelroLor.PQZTimeSpan.FromMinutes(0.5))
            {
                // Raising duration only widens the padding; the event's own start and end are
                // still used as they are below.
                if (duration < TelroLor.PQZTimeSpan.FromMilliseconds(200))
                {
                    duration = TelroLor.PQZTimeSpan.FromMilliseconds(200);
                }
                before = duration;
            }
            else
            {
                before = TelroLor.PQZTimeSpan.FromPQZTicks(duration.TicksTelroLor / 2);
            }


            // Take before
            startTime = eventDataSource.Event.StartTime - before;

            // Take after
            endTime = eventDataSource.Event.EndTime + before;
        }
        #endregion

        #region Angle

        /// <summary>
        /// Degrees per radian, about 57.2958; GetAnglePoints uses it to turn radian Y values into
        /// degrees.
        /// </summary>
        private static double RAD_TO_DEGREE_CONVERTER = (180.0 / Math.PI);
        /// <summary>
        /// Formats an angle given in degrees for the current angle mode; precisionFormat must be a
        /// composite format such as "{0:0.00}", since it goes to string.Format. In the radian
        /// modes, a whole-degree value from the table prints as a fraction of π; any other value is
        /// divided by 180, formatted and suffixed with π, so 75 gives "0.42π". The degree modes
        /// print whole numbers as they are. The Abs modes shift values above 180 down by 360. Any
        /// other mode returns an empty string.
        /// </summary>
        public static string ConvertAngleToPiStringAccordingAngeMode(double valueDouble, string precisionFormat)
        {
            string valueString = string.Empty;
            var angleMode = FENROBEXClientWorkspace.Instance.InvestigationSettings.AngleMode;
            switch (angleMode)
            {
                case AngleModeEnum.RadOnly:
                    // The table is matched on the default ToString text, so 90 and 90.0 (both
                    // "90") hit it, while 90.5 or a negative angle falls to the default branch.
                    switch (valueDouble.ToString())
                    {
                        case "0": valueString = "0"; break;
                        case "10": valueString = "π/18"; break;
                        case "15": valueString = "π/12"; break;
                        case "20": valueString = "π/9"; break;
                        case "30": valueString = "π/6"; break;
                        case "40": valueString = "2π/9"; break;
                        case "45": valueString = "π/4"; break;
                        case "50": valueString = "5π/18"; break;
                        case "60": valueString = "π/3"; break;
                        case "70": valueString = "7π/18"; break;
                        case "80": valueString = "4π/9"; break;
                        case "90": valueString = "π/2"; break;
                        case "100": valueString = "10π/18"; break;
                        case "110": valueString = "11π/18"; break;
                        case "120": valueString = "2π/3"; break;
                        case "130": valueString = "13π/18"; break;
                        case "140": valueString = "7π/9"; break;
                        case "150": valueString = "5π/6"; break;
                        case "160": valueString = "8π/9"; break;
                        case "170": valueString = "17π/18"; break;
                        case "180": valueString = "π"; break;
                        case "190": valueString = "19π/18"; break;
                        case "200": valueString = "10π/9"; break;
                        case "210": valueString = "7π/6"; break;
                        case "220": valueString = "11π/9"; break;
                        case "230": valueString = "23π/18"; break;
                        case "240": valueString = "4π/3"; break;
                        case "250": valueString = "25π/18"; break;
                        case "260": valueString = "26π/18"; break;
                        case "270": valueString = "3π/2"; break;
                        case "280": valueString = "14π/9"; break;
                        case "290": valueString = "29π/18"; break;
                        case "300": valueString = "5π/3"; break;
                        case "310": valueString = "31π/18"; break;
                        case "320": valueString = "16π/9"; break;
                        case "330": valueString = "11π/6"; break;
                        case "340": valueString = "17π/9"; break;
                        case "350": valueString = "35π/18"; break;
                        case "360": valueString = "2π"; break;
                        default:
                            {
                                // The input is in degrees, so dividing by 180 gives the multiple
                                // of π; 225 gives 1.25 before formatting.
                                valueDouble /= 180;
                                valueString = string.Format(precisionFormat, valueDouble) + "π";
                            }
                            break;
                    }
                    break;
                case AngleModeEnum.AbsRadOnly:
                    // Same lookup as RadOnly, but angles above 180 are listed as the equivalent
                    // negative fraction, e.g. 270 as -π/2, and 360 maps to 0.
                    switch (valueDouble.ToString())
                    {
                        case "0": valueString = "0"; break;
                        case "10": valueString = "π/18"; break;
                        case "15": valueString = "π/12"; break;
                        case "20": valueString = "π/9"; break;
                        case "30": valueString = "π/6"; break;
                        case "40": valueString = "2π/9"; break;
                        case "45": valueString = "π/4"; break;
                        case "50": valueString = "5π/18"; break;
                        case "60": valueString = "π/3"; break;
                        case "70": valueString = "7π/18"; break;
                        case "80": valueString = "4π/9"; break;
                        case "90": valueString = "π/2"; break;
                        case "100": valueString = "10π/18"; break;
                        case "110": valueString = "11π/18"; break;
                        case "120": valueString = "2π/3"; break;
                        case "130": valueString = "13π/18"; break;
                        case "140": valueString = "7π/9"; break;
                        case "150": valueString = "5π/6"; break;
                        case "160": valueString = "8π/9"; break;
                        case "170": valueString = "17π/18"; break;
                        case "180": valueString = "π"; break;
                        case "190": valueString = "-17π/18"; break;
                        case "200": valueString = "-8π/9"; break;
                        case "210": valueString = "-5π/6"; break;
                        case "220": valueString = "-7π/9"; break;
                        case "230": valueString = "-13π/18"; break;
                        case "240": valueString = "-2π/3"; break;
                        case "250": valueString = "-11π/18"; break;
                        case "260": valueString = "-10π/18"; break;
                        case "270": valueString = "-π/2"; break;
                        case "280": valueString = "-4π/9"; break;
                        case "290": valueString = "-7π/18"; break;
                        case "300": valueString = "-π/3"; break;
                        case "310": valueString = "-5π/18"; break;
                        case "315": valueString = "-π/4"; break;
                        case "320": valueString = "-2π/9"; break;
                        case "330": valueString = "-π/6"; break;
                        case "340": valueString = "-π/9"; break;
                        case "345": valueString = "-π/12"; break;
                        case "350": valueString = "-π/18"; break;
                        case "360": valueString = "0"; break;
                        default:
                            {
                                // Same shift as the table: 300.5 becomes -59.5, then -0.3305…
                                // before formatting.
                                if (valueDouble > 180)
                                {
                                    valueDouble = valueDouble - 360;
                                }
                                valueDouble /= 180;
                                valueString = string.Format(precisionFormat, valueDouble) + "π";
                            }
                            break;
                    }

                    break;
                case AngleModeEnum.DegOnly:
                    {
                        // IsInteger decides the branch: 45 prints as "45" with no format applied,
                        // while 45.25 goes through precisionFormat.
                        if (!valueDouble.IsInteger())
                        {
                            valueString = string.Format(precisionFormat, valueDouble);
                        }
                        else
                        {
                            valueString = valueDouble.ToString();
                        }
                    }
                    break;
                case AngleModeEnum.AbsDegOnly:
                    {
                        // Values above 180 move down by 360, so 190 prints as -170; values at or
                        // below 180, negatives included, are left alone.
                        if (valueDouble > 180)
                        {
                            valueDouble = valueDouble - 360;
                        }
                        if (!valueDouble.IsInteger())
                        {
                            valueString = string.Format(precisionFormat, valueDouble);
                        }
                        else
                        {
                            valueString = valueDouble.ToString();
                        }
                    }
                    break;
            }
            return valueString;
        }

        /// <summary>
        /// Converts the Y values of points, taken as radians, into the unit of the current angle
        /// mode and keeps their order. With ignoreConvertion set, or in RadOnly mode, the raw Y
        /// values come back. AbsRadOnly subtracts 2π from values above π. The degree modes multiply
        /// by 180/π, and AbsDegOnly then subtracts 360 from values above 180. Any other mode
        /// returns an empty list.
        /// </summary>
        public static List<float> GetAnglePoints(List<FENROBEX.CommonUI.Data.Point> points, bool ignoreConvertion = false)
        {
            var angles = new List<float>();
            // This check comes before the settings lookup, so callers passing true get raw values
            // in every mode.
            if (ignoreConvertion)
            {
                foreach (var point in points)
                {
                    angles.Add(point.Y);
                }
                return angles;
            }

            var angleMode = FENROBEXClientWorkspace.Instance.InvestigationSettings.AngleMode;
            switch (angleMode)
            {

                case AngleModeEnum.RadOnly:
                    {
                        foreach (var point in points)
                        {
                            angles.Add(point.Y);
                        }
                    }
                    break;
                case AngleModeEnum.AbsRadOnly:
                    {
                        foreach (var point in points)
                        {
                            float pointY = point.Y;
                            // Example: 4.0 rad is above π and becomes about -2.283 rad.
                            if (pointY > Math.PI)
                            {
                                pointY = pointY - (float)(2 * Math.PI);
                            }
                            angles.Add(pointY);
                        }
                    }
                    break;
                case AngleModeEnum.DegOnly:
                    {
                        foreach (var point in points)
                        {
                            // Example: π/2 rad becomes 90; the product is cast to float, so small
                            // rounding differences can appear.
                            float pointY = (float)(point.Y * RAD_TO_DEGREE_CONVERTER);
                            angles.Add(pointY);
                        }
                    }
                    break;
                case AngleModeEnum.AbsDegOnly:
                    {
                        foreach (var point in points)
                        {
                            float pointY = (float)(point.Y * RAD_TO_DEGREE_CONVERTER);
                            // Example: 4.0 rad becomes about 229.18 degrees and then about
                            // -130.82.
                            if (pointY > 180)
                            {
                                pointY = pointY - 360;
                            }
                            angles.Add(pointY);
                        }
                    }
                    break;
            }
            return angles;
        }
        #endregion
        #region Chart

        #region scatter

        /// <summary>
        /// When the global calculation-base mode is Off, the calculation base is hidden whatever
        /// the caller passed; in any other mode the caller's flag is used.
        /// </summary>
        public static string CreateParameterLegendName(ChartDataSourceBase chartDataSource, FENROBEX.CommonUI.Data.MeasurementParameterDataSource paramDS, bool displayComponentName = true, bool displayPhase = true, bool displayCalcBase = true, bool displayQuantity = true)
        {
            if (FENROBEXClientWorkspace.Instance.InvestigationSettings.CalculationBaseMode == CalculationBaseMode.Off)
            {
                displayCalcBase = false;
            }
            return CommonChartUtils.CreateParameterLegendName(chartDataSource, paramDS, displayComponentName, displayPhase, displayCalcBase, displayQuantity);
        }

        /// <summary>
        /// Builds the legend for an X/Y pair as "X, Y", adding component names where it can. The
        /// calculation base is always left out, whatever the argument, and both parameter names are
        /// built without a component name so it can be added here. A name is added only when
        /// displayComponentName is true, the chart holds more than one component ID, and
        /// ComponentsNamesMap has the name. One shared component gives "X, Y, Name"; two give "X,
        /// NameX, Y, NameY", and a name that is not found is just dropped.
        /// </summary>
        public static string CreateScatterParameterLegendName(ChartDataSourceBase chartDataSource, FENROBEX.CommonUI.Data.MeasurementParametersXYDataSource xyDS, bool displayComponentName = true, bool displayPhase = true, bool displayCalcBase = true, bool displayQuantity = true)
        {
            string componentName = string.Empty;
            string parameterName = string.Empty;
            displayCalcBase = false;
            string xParameterName = (CommonChartUtils.CreateParameterLegendName(chartDataSource, xyDS.XDataSource, false, displayPhase, displayCalcBase, displayQuantity));
            string yParameterName = (CommonChartUtils.CreateParameterLegendName(chartDataSource, xyDS.YDataSource, false, displayPhase, displayCalcBase, displayQuantity));
            bool areSameComponent = false;
            // Count() enumerates every component ID of the chart; areSameComponent is true only
            // when there are at least two.
            if (chartDataSource.GetAllComponentsIDs().Count() > 1)
            {
                areSameComponent = true;
            }

            if (xyDS.XDataSource.ComponentID == xyDS.YDataSource.ComponentID)
            {
                // Short-circuit && reaches the ParentViewDataSource and
                // ParentInvestigationDataSource chain only when the first two conditions hold, so
                // charts with a single component never touch it.
                if (displayComponentName && areSameComponent && chartDataSource.ParentViewDataSource.ParentInvestigationDataSource.ComponentsNamesMap.TryGetValue(xyDS.XDataSource.ComponentID, out componentName))
                {
                    parameterName = xParameterName + ", " + yParameterName + ", " + componentName;
                }
                else
                {
                    parameterName = xParameterName + ", " + yParameterName;
                }
            }
            else
            {
                if (displayComponentName && areSameComponent && chartDataSource.ParentViewDataSource.ParentInvestigationDataSource.ComponentsNamesMap.TryGetValue(xyDS.XDataSource.ComponentID, out componentName))
                {
                    parameterName = xParameterName + ", " + componentName;
                }
                else
                {
                    parameterName = xParameterName;
                }
                // componentName is reused, so a failed lookup for Y leaves the Y part without a
                // name even when X had one.
                if (displayComponentName && areSameComponent && chartDataSource.ParentViewDataSource.ParentInvestigationDataSource.ComponentsNamesMap.TryGetValue(xyDS.YDataSource.ComponentID, out componentName))
                {
                    parameterName = parameterName + ", " + yParameterName + ", " + componentName;
                }
                else
                {
                    parameterName = parameterName + ", " + yParameterName;
                }
            }
            return parameterName;
        }
        #endregion
        #endregion

        #region Limits

        /// <summary>
        /// Calculate margin according to given min,max
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public static float CalculateMargin(float min, float max)
        {
            // Returns 0 for NaN or infinite bounds, and when min is float.MaxValue or max is
            // float.MinValue. Otherwise the margin is a share of the range that shrinks as the
            // range grows: 10% below 100, 5% below 10000, 2.5% above that. Min 10 and max 60 give
            // 5; a range of 500 gives 25; a range of 20000 gives 500. The bands make the margin
            // jump at a boundary: a range of 99 gives 9.9, but 100 gives 5.
            if (float.IsNaN(min) || float.IsNaN(max) || float.IsInfinity(min) || float.IsInfinity(max) || min == float.MaxValue || max == float.MinValue)
            {
                return 0;
            }
            float difference = max - min;
            if (difference < 100)
            {
                return difference * 0.1f;
            }
            if (difference < 10000)
            {
                return difference * 0.05f;
            }
            return difference * 0.025f;
        }

        #endregion

        #region Resolution

        /// <summary>
        /// Calculate the time interval for refresh according to resolution
        /// </summary>
        /// <param name="syncResolution"></param>
        /// <returns></returns>
        public static TimeSpan GetRefreshTimeAccordingResolution(IntervalSynchronized? syncResolution)
        {
            // Null, or any resolution not listed, keeps the one-second default. Each listed
            // resolution refreshes a little more slowly than the step GetStepFromResolution gives
            // it: 11 s against 10, 6 against 5, 4 against 3, 1.8 against 1. The exception is
            // REALTIME, which refreshes every second while stepping 0.1 s. The two methods list
            // the same cases, so a new resolution belongs in both.
            var refreshTime = TimeSpan.FromSeconds(1);
            if (syncResolution != null)
            {
                switch (syncResolution)
                {
                    case IntervalSynchronized.SEC_10_AG: // 10"
                        {
                            refreshTime = TimeSpan.FromSeconds(11);
                        }
                        break;
                    case IntervalSynchronized.HALF_MIN_AG:
                        {
                            refreshTime = TimeSpan.FromSeconds(6);
                        }
                        break;
                    case IntervalSynchronized.HALF_CYCLE_AG:
                        {
                            refreshTime = TimeSpan.FromSeconds(4);

                        }
                        break;
                    case IntervalSynchronized.SEC_1:
                        {
                            refreshTime = TimeSpan.FromSeconds(1.8);
                        }
                        break;
                    case IntervalSynchronized.REALTIME:
                        {
                            refreshTime = TimeSpan.FromSeconds(1);
                        }
                        break;
                    default:
                        break;
                }
            }
            return refreshTime;
        }
        #region Step Calculations

        /// <summary>
        /// Calculate the time step according to resolution
        /// </summary>
        /// <param name="syncResolution"></param>
        /// <returns></returns>
        public static TelroLor.PQZTimeSpan GetStepFromResolution(IntervalSynchronized? syncResolution)
        {
            // Returns a PQZTimeSpan rather than a TimeSpan; null and unlisted values give one
            // second, the same as SEC_1.
            var refreshTime = TelroLor.PQZTimeSpan.FromSeconds(1);
            if (syncResolution != null)
            {
                switch (syncResolution)
                {
                    case IntervalSynchronized.SEC_10_AG: // 10"
                        {
                            refreshTime = TelroLor.PQZTimeSpan.FromSeconds(10);
                        }
                        break;
                    case IntervalSynchronized.HALF_MIN_AG:
                        {
                            refreshTime = TelroLor.PQZTimeSpan.FromSeconds(5);
                        }
                        break;
                    case IntervalSynchronized.HALF_CYCLE_AG:
                        {
                            refreshTime = TelroLor.PQZTimeSpan.FromSeconds(3);
                        }
                        break;
                    case IntervalSynchronized.SEC_1:
                        {
                            refreshTime = TelroLor.PQZTimeSpan.FromSeconds(1);
                        }
                        break;
                    case IntervalSynchronized.REALTIME:
                        {
                            refreshTime = TelroLor.PQZTimeSpan.FromSeconds(0.1);
                        }
                        break;
                    default:
                        break;

                }
            }
            return refreshTime;
        }

        #endregion



        /// <summary> Calculate Real Time Resolution </summary>
        public static SyncInterval CalculateRealTimeResolution(IntervalSynchronized syncResolution)
        {
            // For REALTIME the interval is a fixed 200-second span divided by the wished number of
            // points for the primary screen width; if that number were 1000, each point would
            // cover 0.2 s. Any other resolution is passed to SyncInterval as it is.
            SyncInterval syncInterval = null;
            if (syncResolution == IntervalSynchronized.REALTIME)
            {
                var maximumTime = TelroLor.PQZTimeSpan.FromSeconds(200/*must be align with track bar*/);
                int wishesPoints = Globals.GetWishedNumOfPoints(SystemParameters.PrimaryScreenWidth);
                syncInterval = new SyncInterval(maximumTime.TotalSeconds / wishesPoints);
            }
            else
            {
                syncInterval = new SyncInterval(syncResolution);
            }
            return syncInterval;
        }

        #endregion
    }
}
