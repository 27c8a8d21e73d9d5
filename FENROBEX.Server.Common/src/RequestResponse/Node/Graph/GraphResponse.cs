/*
 * Holds the result of a graph request and writes it as PQDIF-style XML. The public constructor
 * copies timing, point count and format options from a GraphRequest. Callers then fill in node
 * details, the shared TimeVector and the Graph list through the properties and AddGraph. ToXml
 * accepts only the PQDIFXML format and hands off to ToPQDIFXML, which writes a Container record, a
 * RecDataSource record with channel definitions, and a RecObservation record whose channel
 * instances point back to those definitions by GUID tag. The two passes share GUID dictionaries,
 * filled in the first and read in the second, and each pass sorts the Graph list in place before
 * it starts.
 */
namespace FENROBEX.Server.Common.RequestResponse.Node.Graph
{
    #region

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Runtime.Serialization;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Xml;
    using FENROBEX.Server.Common.Data;
    using FENROBEX.Server.Common.Data.Codes;
    using FENROBEX.Server.Common.Data.Enums;

    #endregion

    /// <summary>
    /// Only members marked DataMember take part in data-contract serialization; Duration is derived
    /// from the two times and is not carried.
    /// </summary>
    [DataContract]
    public class GraphResponse : IResponse, IXmlResponse
    {
        #region Private Fields

        #region fields section

        /// <summary>
        /// Node details; each is written into RecDataSource only when set, meaning a non-empty
        /// string or a non-null version.
        /// </summary>
        private string _NodePhysicalName;
        private string _NodeVirtualName;
        private Version _NodeVersion;
        /// <summary>
        /// Start and end are written into RecObservation as raw tick counts of the stored values.
        /// </summary>
        private DateTime _StartTime;
        private DateTime _EndTime;
        /// <summary>
        /// Copied from the request and exposed through UTCTimeOffset; the XML writer does not apply
        /// it to the start or end ticks.
        /// </summary>
        private TimeSpan _UTCTimeOffset;

        /// <summary>
        /// Copied from the request; the writer does not read it, so the number of values written
        /// comes from the vectors themselves.
        /// </summary>
        private int _NumberOfPoints;
        /// <summary>
        /// Defaults to Wye in the private constructor and is written as the enum name in the
        /// NetworkTopology element.
        /// </summary>
        private NetworkTopology _Topology;
        /// <summary>
        /// Backs the CompressionType property, but the writer switches on
        /// _FormatParameters.CompressionType, so setting this property after construction does not
        /// change the output.
        /// </summary>
        private CompressionType _CompressionType;
        private ResponseFormatParameters _FormatParameters;
        /// <summary>
        /// Shared time axis, written once by the first non-statistics channel when
        /// GenerateTimeVector is on; it must then be non-null and non-empty, since
        /// WriteElementVector throws otherwise.
        /// </summary>
        private List<long> _TimeVector;

        /// <summary>
        /// Sorted in place by ToPQDIFXML, so callers see it reordered afterwards; List.Sort uses
        /// the default comparer, so Graph must support ordering.
        /// </summary>
        private List<Graph> _Graphs;

        #endregion

        #region ENUM

        /// <summary>
        /// Tracks how the next channel instance supplies its timestamp series: the full vector, a
        /// reference back to the channel that carries it, or nothing when time vectors are off.
        /// </summary>
        private enum IncludeTimeVector
        {
            IncludeFullTimeVector,

            /// <summary>
            /// Set after the first channel writes the full vector; every later channel writes
            /// SeriesShareChannelIdx and SeriesShareSeriesIdx 0 instead.
            /// </summary>
            IncludeTimeVectorIndex,

            DoNotIncludeTimeVector,
        }

        #endregion

        #region Constructor Section

        #region Constructor

        /// <summary>
        /// Sets the defaults both construction paths share: an empty graph list, a default format
        /// parameter object and a Wye topology.
        /// </summary>
        private GraphResponse()
        {
            this._Graphs = new List<Graph>();
            this._FormatParameters = new ResponseFormatParameters();
            this._Topology = NetworkTopology.Wye;
        }

        /// <summary>
        /// Request must not be null, since its members are read directly. CompressionType is stored
        /// twice, once in the field and once in FormatParameters, and the writer reads only the
        /// second copy.
        /// </summary>
        public GraphResponse(GraphRequest Request)
            : this()
        {
            this._StartTime = Request.StartTime;
            this._EndTime = Request.EndTime;
            this._UTCTimeOffset = Request.LocalUTCTimeOffset;
            this._NumberOfPoints = Request.NumberOfPoints;
            this._CompressionType = Request.CompressionType;
            // Replaces the instance the private constructor created, so none of its settings carry
            // over; only the four fields copied below are set.
            this._FormatParameters = new ResponseFormatParameters();
            this._FormatParameters.GraphFormat = Request.GraphFormat;
            this._FormatParameters.CompressionType = Request.CompressionType;
            this._FormatParameters.UseChannelOptimization = Request.UseChannelOptimization;
            this._FormatParameters.GenerateTimeVector = Request.GenerateTimeVector;
        }

        #endregion

        #endregion

        #endregion

        #region Public Properties

        [DataMember]
        public string NodePhysicalName
        {
            get
            {
                return this._NodePhysicalName;
            }
            set
            {
                this._NodePhysicalName = value;
            }
        }

        [DataMember]
        public string NodeVirtualName
        {
            get
            {
                return this._NodeVirtualName;
            }
            set
            {
                this._NodeVirtualName = value;
            }
        }

        [DataMember]
        public Version NodeVersion
        {
            get
            {
                return this._NodeVersion;
            }
            set
            {
                this._NodeVersion = value;
            }
        }

        [DataMember]
        public DateTime StartTime
        {
            get
            {
                return this._StartTime;
            }
            set
            {
                this._StartTime = value;
            }
        }

        [DataMember]
        public DateTime EndTime
        {
            get
            {
                return this._EndTime;
            }
            set
            {
                this._EndTime = value;
            }
        }

        [DataMember]
        public NetworkTopology Topology
        {
            get
            {
                return this._Topology;
            }
            set
            {
                this._Topology = value;
            }
        }

        /// <summary>
        /// Example: StartTime 10:00 and EndTime 10:15 give 15 minutes; an EndTime earlier than
        /// StartTime gives a negative span.
        /// </summary>
        public TimeSpan Duration
        {
            get
            {
                return this._EndTime.Subtract(this._StartTime);
            }
        }

        [DataMember]
        public TimeSpan UTCTimeOffset
        {
            get
            {
                return this._UTCTimeOffset;
            }
            set
            {
                this._UTCTimeOffset = value;
            }
        }

        [DataMember]
        public int NumberOfPoints
        {
            get
            {
                return this._NumberOfPoints;
            }
            set
            {
                this._NumberOfPoints = value;
            }
        }

        [DataMember]
        public CompressionType CompressionType
        {
            get
            {
                return this._CompressionType;
            }
            set
            {
                this._CompressionType = value;
            }
        }

        [DataMember]
        public List<long> TimeVector
        {
            get
            {
                return this._TimeVector;
            }
            set
            {
                this._TimeVector = value;
            }
        }

        /// <summary>
        /// The private setter keeps the list reference fixed for callers; graphs go in through
        /// AddGraph or by changing the returned list.
        /// </summary>
        [DataMember]
        public List<Graph> Graphs
        {
            get
            {
                return this._Graphs;
            }

            private set
            {
                this._Graphs = value;
            }
        }

        /// <summary>
        /// Appends as given, with no null or duplicate check. Order does not matter here because
        /// ToPQDIFXML sorts the list before each pass.
        /// </summary>
        public void AddGraph(Graph Data)
        {
            this._Graphs.Add(Data);
        }

        /// <summary>
        /// One minute is 600,000,000 ticks of 100 ns. It is the largest gap between one compliance
        /// window's end and the next one's start that still lets the two merge into a single entry.
        /// </summary>
        private readonly long ONE_MINUTE_IN_TICKS = TimeSpan.FromMinutes(1F).Ticks;

        /// <summary>
        /// Drives ToPQDIFXML: the format check, the timestamp series, channel sharing and
        /// compression all come from here, not from the top-level properties.
        /// </summary>
        [DataMember]
        public ResponseFormatParameters FormatParameters
        {
            get
            {
                return this._FormatParameters;
            }
            set
            {
                this._FormatParameters = value;
            }
        }

        /// <summary>
        /// Plain public fields with no initializers; both flags start false in a fresh instance.
        /// </summary>
        public class ResponseFormatParameters
        {
            /// <summary>
            /// ToXml accepts only PQDIFXML and throws NotSupportedException for anything else.
            /// </summary>
            public GraphFormat GraphFormat;
            /// <summary>
            /// When true, every channel definition starts with a timestamp series and the instances
            /// carry or reference the shared TimeVector.
            /// </summary>
            public bool GenerateTimeVector;
            /// <summary>
            /// When true, graphs with the same channel key share one definition and one GUID tag.
            /// </summary>
            public bool UseChannelOptimization;
            /// <summary>
            /// GZipBase64 and ZlibBase64 make the writer throw NotSupportedException; None and any
            /// other value write plain values.
            /// </summary>
            public CompressionType CompressionType;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Explicit interface implementation, so it is reachable only through an IXmlResponse
        /// reference; the format check happens before anything is written to the writer.
        /// </summary>
        void IXmlResponse.ToXml(XmlWriter Writer)
        {
            GraphFormat format = this._FormatParameters.GraphFormat;
            if (format != GraphFormat.PQDIFXML)
            {
                throw new NotSupportedException();
            }
            else
            {
                this.ToPQDIFXML(Writer);
                return;
            }
        }

        /// <summary>
        /// Writes a records element holding three children in order: Container, RecDataSource with
        /// one definition per graph or per distinct channel key, and RecObservation with one
        /// instance per graph. The writer must be positioned where an element may start.
        /// </summary>
        public void ToPQDIFXML(XmlWriter Writer)
        {
            // An empty list leaves the writer untouched, not even the records element is written,
            // so a caller expecting output must handle that case.
            if (this._Graphs.Count == 0)
                return;

            Writer.WriteStartElement("records");

            #region Container

            // Fixed identification fields; only Creation varies, holding the current UTC time as
            // ticks written with the invariant culture.
            Writer.WriteStartElement("Container");
            Writer.WriteElementString("FileName", "PQSCADAGeneratedData");
            Writer.WriteElementString("Creation", DateTime.UtcNow.Ticks.ToString(CultureInfo.InvariantCulture));
            Writer.WriteElementString("VersionInfo", "1 5 1 5");
            Writer.WriteElementString("Language", "US English");
            Writer.WriteElementString("Title", "PQSCADA");
            Writer.WriteElementString("Application", "PQSCADA");
            Writer.WriteElementString("Author", "PQSCADA");
            Writer.WriteEndElement(); //<Container>

            #endregion

            #region RecDataSource

            // Exactly one of these dictionaries is created, chosen by UseChannelOptimization. The
            // definition pass stores a new GUID per definition, and the instance pass reads the
            // same GUID back as ChannelTag, which is how each instance is linked to its
            // definition.
            Dictionary<string, Guid> ChannelToGuid = null;
            Dictionary<Graph, Guid> GraphToGuid = null;

            if (this._FormatParameters.UseChannelOptimization)
            {
                ChannelToGuid = new Dictionary<string, Guid>();
            }
            else
            {
                GraphToGuid = new Dictionary<Graph, Guid>();
            }

            // The three type and equipment identifiers are fixed strings; serial number, version
            // and name are optional and written only when set.
            Writer.WriteStartElement("RecDataSource");
            Writer.WriteElementString("DataSourceTypeID", "ID_DS_TYPE_MANUAL");
            Writer.WriteElementString("VendorID", "ID_VENDOR_DORRATOR");
            Writer.WriteElementString("EquipmentID", "ID_EQUIP_DORRATOR_G4K");
            if (!string.IsNullOrEmpty(this._NodePhysicalName))
            {
                Writer.WriteElementString("SerialNumberDS", this._NodePhysicalName);
            }
            if (this._NodeVersion != null)
            {
                Writer.WriteElementString("VersionDS", this._NodeVersion.ToString());
            }
            if (!string.IsNullOrEmpty(this._NodeVirtualName))
            {
                Writer.WriteElementString("NameDS", this._NodeVirtualName);
            }
            Writer.WriteElementString("NetworkTopology", this._Topology.ToString());

            // Definitions are written in sorted order, which also decides which graph supplies the
            // definition of a shared channel when optimization is on.
            this._Graphs.Sort();

            #region ChannelDefns

            Writer.WriteStartElement("ChannelDefns");

            foreach (Graph current in this._Graphs)
            {
                // With optimization, a graph whose key is already in ChannelToGuid writes no
                // definition and later reuses the first graph's tag. Example: sorted graphs with
                // keys K1, K1, K2 give two definitions and three instances, the first two tagged
                // with the same GUID.
                string channelUniqueKey = null;
                if (this._FormatParameters.UseChannelOptimization)
                {
                    channelUniqueKey = current.GetChanelUniqueKey();
                    if (ChannelToGuid.ContainsKey(channelUniqueKey))
                    {
                        continue;
                    }
                }

                // A fresh GUID per definition, so tags differ on every call even for the same
                // data.
                Guid value = Guid.NewGuid();

                if (this._FormatParameters.UseChannelOptimization)
                {
                    ChannelToGuid.Add(channelUniqueKey, value);
                }
                else
                {
                    // Keyed by the Graph object itself, so two graphs equal under Graph's equality
                    // would make Dictionary.Add throw ArgumentException.
                    GraphToGuid.Add(current, value);
                }

                string str = current.PQSCADAParameterCode;
                // The code string may parse to several codes or to none. Only the first is used.
                // With none, parameterCode stays null, and the channel is labelled as having no
                // quantity, units or characteristic.
                List<ParameterCode> list = CodeFactory.GenerateNewCodeItem(str);
                ParameterCode parameterCode = null;
                if (list.Count > 0)
                {
                    parameterCode = list[0];
                }
                // Called even when parameterCode is null: none of the method's type tests match
                // null, so the phase stays None and ID_PHASE_NONE is written.
                string phaseId = this.ParameterCodeToPQDIFPhase(parameterCode);
                string quantityMeasured = "";

                // Null cannot go through the mapping because it reads Parameter.Group;
                // DataExistenceCode is also given ID_QM_NONE directly.
                if (parameterCode == null || parameterCode is DataExistenceCode)
                {
                    quantityMeasured = "ID_QM_NONE";
                }
                else
                {
                    quantityMeasured = this.ParameterCodeToPQDIFQuantityMeasured(parameterCode);
                }

                // Either nominal comes back as NaN when it does not apply, and NaN makes the
                // matching element below be left out rather than written as NaN.
                float channelNominalValue = GraphResponse.GetChannelNominalValue(parameterCode, current.NominalValues);
                float frequencyNominal = GraphResponse.GetFrequencyNominal(current.NominalValues);

                Writer.WriteStartElement("OneChannelDefn");
                // ChannelName is the raw code string, even when it parsed to no code at all.
                Writer.WriteElementString("ChannelName", str);
                Writer.WriteElementString("ChannelTag", value.ToString());
                Writer.WriteElementString("PhaseID", phaseId);
                Writer.WriteElementString("QuantityTypeID", "ID_QT_VALUELOG");
                Writer.WriteElementString("QuantityMeasuredID", quantityMeasured);
                Writer.WriteElementString("PrimarySeriesIdx", "NONE");

                if (!float.IsNaN(channelNominalValue))
                {
                    Writer.WriteElementString("ChannelNominal", channelNominalValue.ToString(CultureInfo.InvariantCulture));
                }

                if (!float.IsNaN(frequencyNominal))
                {
                    Writer.WriteElementString("FrequencyNominal", frequencyNominal.ToString(CultureInfo.InvariantCulture));
                }

                // Energy graphs add their time aggregation text only when it is non-empty.
                if (current is EnergyGraph)
                {
                    string timeAggregation = (current as EnergyGraph).TimeAggregation;
                    if (!string.IsNullOrEmpty(timeAggregation))
                    {
                        Writer.WriteElementString("TimeAggregation", timeAggregation);
                    }
                }

                // Standards, StartTime, EndTime and, when present, WindowTime are read at the same
                // index, so they must be at least as long as Standards. Consecutive indexes with
                // the same standard whose gaps are at most one minute become one StandardEntry
                // spanning the first start to the last end.
                if (current is ComplianceGraph)
                {
                    ComplianceGraph complianceGraph = current as ComplianceGraph;
                    Writer.WriteStartElement("ComplianceStandard");

                    // Example: standards A, A, B with windows 0 to 10, 10.5 to 20 and 20 to 30
                    // minutes. Index 1 starts 0.5 minutes after index 0 ends, so both merge into
                    // one A entry from 0 to 20; B gets its own entry from 20 to 30, i becomes 3
                    // and the loop ends.
                    int i = 0;
                    while (i < complianceGraph.Standards.Count)
                    {
                        CodeComplianceStandard complianceWindow = complianceGraph.Standards[i];
                        string standardName = this.ComplianceStandardToString(complianceWindow);
                        // j tracks the last merged index and supplies EndTimeTicks; windowIndex
                        // marks where the nested window scan starts for this run.
                        int j = i;
                        int windowIndex = i;
                        int nextIndex = i + 1;
                        Writer.WriteStartElement("StandardEntry");
                        Writer.WriteElementString("StartTimeTicks", complianceGraph.StartTime[j].ToString(CultureInfo.InvariantCulture));
                        // The last index has nothing after it to merge with, so it forms a
                        // one-window entry and i moves past the end.
                        if (nextIndex >= complianceGraph.Standards.Count)
                        {
                            i = nextIndex;
                        }
                        else
                        {
                            // The gap is measured from the end of the last merged window, so a
                            // chain of short gaps keeps merging. An overlap gives a negative gap,
                            // which also merges, while a change of standard stops the run even
                            // when the times touch.
                            while (nextIndex < complianceGraph.Standards.Count && complianceWindow == complianceGraph.Standards[nextIndex] && complianceGraph.StartTime[nextIndex] - complianceGraph.EndTime[j] <= this.ONE_MINUTE_IN_TICKS)
                            {
                                j++;
                                nextIndex++;
                            }
                            // Move i past the last merged index so the outer loop starts its next
                            // entry at the first index outside the run.
                            i = nextIndex;
                        }
                        Writer.WriteElementString("EndTimeTicks", complianceGraph.EndTime[j].ToString(CultureInfo.InvariantCulture));
                        Writer.WriteElementString("StandardName", standardName);
                        // Window entries are written only when WindowTime has items; it must then
                        // cover every index of this run.
                        if (complianceGraph.WindowTime.Count > 0)
                        {
                            Writer.WriteStartElement("ComplianceTimeWindow");
                            // Splits the standard run into sub-runs with equal window time codes
                            // using the same one-minute rule. Example: a run A, A, A with window
                            // codes W1, W1, W2 and short gaps gives two TimeWindowEntry elements,
                            // covering indexes 0 to 1 and index 2.
                            while (windowIndex < nextIndex)
                            {
                                ComplianceWindowTimeCode complianceWindowTimeCode = complianceGraph.WindowTime[windowIndex];
                                // The window code is written as a tick count, not as a name.
                                string windowTicks = this.ComplianceWindowTimeToTicksString(complianceWindowTimeCode);
                                int k = windowIndex;
                                int nextWindowIndex = windowIndex + 1;
                                Writer.WriteStartElement("TimeWindowEntry");
                                Writer.WriteElementString("StartTimeTicks", complianceGraph.StartTime[k].ToString(CultureInfo.InvariantCulture));
                                // The bound is nextIndex, so a window sub-run stays within the
                                // enclosing standard run.
                                while (nextWindowIndex < nextIndex && complianceWindowTimeCode == complianceGraph.WindowTime[nextWindowIndex] && complianceGraph.StartTime[nextWindowIndex] - complianceGraph.EndTime[k] <= this.ONE_MINUTE_IN_TICKS)
                                {
                                    k++;
                                    nextWindowIndex++;
                                }
                                Writer.WriteElementString("EndTimeTicks", complianceGraph.EndTime[k].ToString(CultureInfo.InvariantCulture));
                                Writer.WriteElementString("TimeWindowTicks", windowTicks);
                                Writer.WriteEndElement();//"TimeWindowEntry"
                                windowIndex = nextWindowIndex;
                            }
                            Writer.WriteEndElement();//"ComplianceTimeWindow"
                        }
                        Writer.WriteEndElement();//"StandardEntry"
                    }
                    Writer.WriteEndElement();//"ComplianceStandard"
                }

                #region SeriesDefns

                // Series definitions follow the order in which the instance pass writes values:
                // the optional timestamp series first, then one series per entry in
                // GraphAttributes.
                Writer.WriteStartElement("SeriesDefns");

                // This timestamp series sits at index 0, which is the series that
                // SeriesShareSeriesIdx 0 in later channel instances points to.
                if (this._FormatParameters.GenerateTimeVector)
                {
                    Writer.WriteStartElement("OneSeriesDefn");
                    Writer.WriteElementString("QuantityUnitsID", "ID_QU_TIMESTAMP");
                    Writer.WriteElementString("QuantityCharacteristicID", "ID_QC_NONE");
                    Writer.WriteElementString("ValueTypeID", "ID_SERIES_VALUE_TYPE_TIME");
                    Writer.WriteElementString("StorageMethodID", "ID_SERIES_METHOD_VALUES");
                    Writer.WriteEndElement();//OneSeriesDefn
                }

                // Series are matched to instance values by position, so GraphAttributes must give
                // the same names in the same order in both passes.
                foreach (string current2 in current.GraphAttributes)
                {
                    Writer.WriteStartElement("OneSeriesDefn");

                    // Units follow the same null and DataExistenceCode rule as the measured
                    // quantity above.
                    if (parameterCode == null || parameterCode is DataExistenceCode)
                    {
                        Writer.WriteElementString("QuantityUnitsID", "ID_QU_NONE");
                    }
                    else
                    {
                        Writer.WriteElementString("QuantityUnitsID", this.ParameterCodeToPQDIFQuantityUnit(parameterCode));
                    }

                    // Only the exact strings Max, Min and Avg get their own value type; any other
                    // attribute name, including a different letter case, is written as a plain
                    // value series.
                    switch (current2)
                    {
                        case "Max":
                            Writer.WriteElementString("ValueTypeID", "ID_SERIES_VALUE_TYPE_MAX");
                            break;
                        case "Min":
                            Writer.WriteElementString("ValueTypeID", "ID_SERIES_VALUE_TYPE_MIN");
                            break;
                        case "Avg":
                            Writer.WriteElementString("ValueTypeID", "ID_SERIES_VALUE_TYPE_AVG");
                            break;
                        default:
                            Writer.WriteElementString("ValueTypeID", "ID_SERIES_VALUE_TYPE_VAL");
                            break;
                    }
                    // Unlike units and measured quantity, a DataExistenceCode still goes through
                    // the group mapping here; only null is written as NONE.
                    string param = parameterCode == null ? "NONE" : this.ParameterCodeToPQDIFGroup(parameterCode);
                    Writer.WriteElementString("QuantityCharacteristicID", param);
                    Writer.WriteElementString("PQSCADACodeID", str);
                    Writer.WriteElementString("StorageMethodID", "ID_SERIES_METHOD_VALUES");
                    Writer.WriteEndElement();
                }
                Writer.WriteEndElement(); //"SeriesDefns"

                #endregion

                //</OneChannelDefn>

                Writer.WriteEndElement();
            }

            Writer.WriteEndElement(); //"ChannelDefns"

            #endregion

            //</RecDataSource>
            Writer.WriteEndElement();

            #endregion

            #region RecObservation

            // TimeCreate reads the clock again, so it can differ slightly from the Container's
            // Creation; TimeStart and TimeEnd are the stored times' ticks with no offset applied.
            Writer.WriteStartElement("RecObservation");
            Writer.WriteElementString("TimeCreate", DateTime.UtcNow.Ticks.ToString());
            Writer.WriteElementString("TimeTriggered", "NA");
            Writer.WriteElementString("TriggerMethodID", "ID_TRIGGER_METH_NONE");
            Writer.WriteElementString("TimeStart", this._StartTime.Ticks.ToString());
            Writer.WriteElementString("TimeEnd", this._EndTime.Ticks.ToString());

            #region ChannelInstances

            Writer.WriteStartElement("ChannelInstances");

            GraphResponse.IncludeTimeVector includeValues;

            // Starts as Full when time vectors are on; the first non-statistics channel writes the
            // vector and the state then drops to Index for all the rest.
            if (this._FormatParameters.GenerateTimeVector)
            {
                includeValues = IncludeTimeVector.IncludeFullTimeVector;
            }
            else
            {
                includeValues = IncludeTimeVector.DoNotIncludeTimeVector;
            }
            this._Graphs.Sort();

            // channelIdx is the zero-based position of the current instance; timeVectorChannelIdx
            // remembers the instance that wrote the full vector. Example: sorted graphs S with a
            // statistics code, then G1 and G2; S at 0 writes a table, G1 at 1 writes the vector
            // and sets the index to 1, G2 at 2 writes SeriesShareChannelIdx 1.
            int channelIdx = 0;
            int timeVectorChannelIdx = 0;

            foreach (Graph current in this._Graphs)
            {
                string paramCodeItem = current.PQSCADAParameterCode;
                // This pass reads the graph's own ParameterCode, while the definition pass parsed
                // PQSCADAParameterCode; the special cases below depend only on this one.
                ParameterCode graphParameterCode = current.ParameterCode;
                Writer.WriteStartElement("OneChannelInst");
                Guid guid = Guid.Empty;

                // Reads back the tag stored in the definition pass; the key or graph must match
                // what was stored there, or the dictionary indexer throws KeyNotFoundException.
                if (this._FormatParameters.UseChannelOptimization)
                {
                    guid = ChannelToGuid[current.GetChanelUniqueKey()];
                }
                else
                {
                    guid = GraphToGuid[current];
                }

                Writer.WriteElementString("ChannelTag", guid.ToString());

                #region Write SeriesInstance

                #region special cases

                // Single-harmonic channels also carry their harmonic number as ChannelGroupID.
                if (graphParameterCode is SingleHarmonicCode)
                {
                    Writer.WriteElementString("ChannelGroupID", ((SingleHarmonicCode)graphParameterCode).SingleHarmonicNumber.ToString());
                }

                // Statistics channels write a value and percentage table instead of series
                // instances. If the code is a statistics code but the graph is not a
                // StatisticGraph, the instance gets no series and no table.
                if (graphParameterCode is StatisticsCode)
                {
                    StatisticGraph statisticGraph = current as StatisticGraph;
                    if (statisticGraph != null)
                    {
                        SortedDictionary<int, StatisticDouble> dataMap = statisticGraph.DataMap;
                        // The step comes from the graph's step setting and is written as
                        // LinearStep; each row's value is then derived from its bin key and this
                        // step.
                        double stepValue = StatisticData.GetStepValue(statisticGraph.StatisticsValueStepEnum);
                        double existingDurationInPercentFromRequestDuraion = statisticGraph.ExistingDurationInPercentFromRequestDuraion;
                        Writer.WriteStartElement("StatisticData");
                        Writer.WriteStartElement("Definition");
                        Writer.WriteElementString("ParameterName", statisticGraph.ParameterCode.CodeName.ToString(CultureInfo.InvariantCulture));
                        Writer.WriteElementString("ExistingDataInPercentage", statisticGraph.ExistingDurationInPercentFromRequestDuraion.ToString(CultureInfo.InvariantCulture));
                        Writer.WriteStartElement("Values");
                        Writer.WriteElementString("LinearStep", stepValue.ToString(CultureInfo.InvariantCulture));
                        string units = this.ParameterCodeToPQDIFQuantityUnit(statisticGraph.ParameterCode);
                        Writer.WriteElementString("Units", units.ToString(CultureInfo.InvariantCulture));
                        Writer.WriteEndElement();
                        Writer.WriteEndElement();
                        Writer.WriteStartElement("Data");
                        Writer.WriteAttributeString("Format", "Value-Percentage");
                        Writer.WriteStartElement("Row");
                        float totalPercent = 0f;
                        // SortedDictionary yields keys in ascending order, so rows come out sorted
                        // by bin; value and percentage are narrowed to float and written with the
                        // invariant culture.
                        foreach (KeyValuePair<int, StatisticDouble> current2 in dataMap)
                        {
                            double valueInDouble = StatisticData.GetValueInDouble(current2.Key, stepValue);
                            double value = current2.Value.Value;
                            float rowValue = (float)valueInDouble;
                            float rowPercent = (float)value;
                            Writer.WriteStartElement("d");
                            Writer.WriteAttributeString("val", rowValue.ToString(CultureInfo.InvariantCulture));
                            Writer.WriteAttributeString("per", rowPercent.ToString(CultureInfo.InvariantCulture));
                            Writer.WriteEndElement();
                            totalPercent += rowPercent;
                        }
                        Writer.WriteEndElement();
                        Writer.WriteEndElement();
                        Writer.WriteEndElement();
                    }
                }
                else
                {
                    Writer.WriteStartElement("SeriesInstances");
                    // Full writes the shared vector itself and Index writes only a pointer to the
                    // channel that holds it; when time vectors are off, no timestamp series
                    // instance is written.
                    if (includeValues == IncludeTimeVector.IncludeFullTimeVector || includeValues == IncludeTimeVector.IncludeTimeVectorIndex)
                    {
                        Writer.WriteStartElement("OneSeriesInstance");
                        if (includeValues == IncludeTimeVector.IncludeFullTimeVector)
                        {
                            List<long> timeVector = this._TimeVector;
                            timeVectorChannelIdx = channelIdx;

                            // Only None and unlisted compression values produce output; both
                            // Base64 options throw NotSupportedException and leave the XML written
                            // so far in the writer.
                            switch (this._FormatParameters.CompressionType)
                            {
                                case CompressionType.GZipBase64:
                                    throw new NotSupportedException();
                                case CompressionType.ZlibBase64:
                                    throw new NotSupportedException();
                                case CompressionType.None:
                                default:
                                    GraphResponse.WriteElementVector(Writer, "SeriesValues", timeVector);
                                    break;
                            }
                        }
                        else
                        {
                            // Points back to the earlier channel's series 0, the timestamp series
                            // defined first in every channel definition.
                            Writer.WriteElementString("SeriesShareChannelIdx", timeVectorChannelIdx.ToString(CultureInfo.InvariantCulture));
                            Writer.WriteElementString("SeriesShareSeriesIdx", "0");
                        }
                        Writer.WriteEndElement();//"OneSeriesInstance"
                    }

                    // One instance per attribute, with values looked up in Vectors by attribute
                    // name in the same order the definitions were written.
                    foreach (string current3 in current.GraphAttributes)
                    {
                        Writer.WriteStartElement("OneSeriesInstance");

                        switch (this._FormatParameters.CompressionType)
                        {
                            case CompressionType.GZipBase64:
                                throw new NotSupportedException();
                            case CompressionType.ZlibBase64:
                                throw new NotSupportedException();
                            case CompressionType.None:
                            default:
                                GraphResponse.WriteElementVector(Writer, "SeriesValues", current.Vectors[current3]);
                                break;
                        }
                        Writer.WriteEndElement();
                    }
                    Writer.WriteEndElement();//"SeriesInstances"
                }

                #endregion

                #endregion

                Writer.WriteEndElement();

                // Only the first channel instance that writes series instances carries the full
                // time vector. Every later instance switches to an index pointing back at that
                // channel, series 0. This depends
                // on the Graphs order being identical in both passes, which is why the list is
                // sorted before each pass.
                if (includeValues == IncludeTimeVector.IncludeFullTimeVector && !(graphParameterCode is StatisticsCode))
                {
                    includeValues = IncludeTimeVector.IncludeTimeVectorIndex;
                }
                // Counts every graph, statistics ones included, so the remembered index matches
                // the instance's position within ChannelInstances.
                channelIdx++;
            }
            Writer.WriteEndElement(); //"ChannelInstances"

            #endregion

            //</RecObservation>
            Writer.WriteEndElement();

            #endregion
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Maps a voltage/current code and its phase to the matching nominal. Any other code, or an
        /// unknown phase or type, yields NaN, which makes the caller omit ChannelNominal.
        /// A missing NominalValues record also yields NaN.
        /// </summary>
        private static float GetChannelNominalValue(ParameterCode CodeItem, NominalRecord NominalValues)
        {
            float result;
            if (CodeItem is VoltageCurrentCode && NominalValues != null)
            {
                VoltageCurrentCode voltageCurrentCode = CodeItem as VoltageCurrentCode;
                // Waveform codes take the nominal frequency as their channel nominal, before
                // voltage or current type is checked.
                if (voltageCurrentCode.Group == CodesGroup.Wave)
                {
                    result = NominalValues.NominalFrequency;
                }
                else
                {
                    if (voltageCurrentCode.VoltageCurrentType == CodesVoltageCurrentType.Voltage)
                    {
                        CodesPhase phase = voltageCurrentCode.Phase;
                        switch (phase)
                        {
                            case CodesPhase.L1:
                                result = NominalValues.NominalV1;
                                return result;
                            case CodesPhase.L2:
                                result = NominalValues.NominalV2;
                                return result;
                            case CodesPhase.L3:
                                result = NominalValues.NominalV3;
                                return result;
                            case CodesPhase.LN:
                                result = NominalValues.NominalVN;
                                return result;
                            case CodesPhase.L12:
                                // Line-to-line nominals scale one phase's value by the square root
                                // of 3: L12 uses NominalV1, L23 NominalV2 and L31 NominalV3, so a
                                // NominalV1 of 230 gives about 398.37.
                                result = (float)((double)NominalValues.NominalV1 * Math.Sqrt(3.0));
                                return result;
                            case CodesPhase.L23:
                                result = (float)((double)NominalValues.NominalV2 * Math.Sqrt(3.0));
                                return result;
                            case CodesPhase.L31:
                                result = (float)((double)NominalValues.NominalV3 * Math.Sqrt(3.0));
                                return result;
                            default:
                                result = float.NaN;
                                return result;
                        }
                    }
                    // Current codes have no line-to-line cases; L5 has its own nominal, NominalI5.
                    if (voltageCurrentCode.VoltageCurrentType == CodesVoltageCurrentType.Current)
                    {
                        CodesPhase phase = voltageCurrentCode.Phase;
                        switch (phase)
                        {
                            case CodesPhase.L1:
                                result = NominalValues.NominalI1;
                                return result;
                            case CodesPhase.L2:
                                result = NominalValues.NominalI2;
                                return result;
                            case CodesPhase.L3:
                                result = NominalValues.NominalI3;
                                return result;
                            case CodesPhase.L5:
                                result = NominalValues.NominalI5;
                                return result;
                            case CodesPhase.LN:
                                result = NominalValues.NominalIN;
                                return result;
                            default:
                                result = float.NaN;
                                return result;
                        }
                    }
                    // Reached only when the type is neither voltage nor current.
                    result = float.NaN;
                }
                return result;
            }
            result = float.NaN;
            return result;
        }

        /// <summary>
        /// Returns the record's nominal frequency, or NaN without a record, so the caller leaves
        /// out FrequencyNominal.
        /// </summary>
        public static float GetFrequencyNominal(NominalRecord NominalValues)
        {
            float result;
            if (NominalValues != null)
            {
                result = NominalValues.NominalFrequency;
            }
            else
            {
                result = float.NaN;
            }

            return result;
        }

        /// <summary>
        /// Picks the QuantityCharacteristicID. Energy, compliance and temperature codes are
        /// recognized by type first, and everything else is mapped by Group, with NONE for unlisted
        /// groups; Parameter must not be null because the fallback reads Group.
        /// </summary>
        public string ParameterCodeToPQDIFGroup(ParameterCode Parameter)
        {
            string result;

            if (Parameter is EnergyCode)
            {
                EnergyCode energyCode = (EnergyCode)Parameter;
                switch (energyCode.EnergyType)
                {
                    case CodeEnergyType.P_IN:
                        result = "ID_QC_P_IVL_INTG_POS";
                        return result;
                    case CodeEnergyType.P_OUT:
                        result = "ID_QC_P_IVL_INTG_NEG";
                        return result;
                    case CodeEnergyType.Q_IN:
                        result = "ID_QC_Q_IVL_INTG_POS";
                        return result;
                    case CodeEnergyType.Q_OUT:
                        result = "ID_QC_Q_IVL_INTG_NEG";
                        return result;
                    case CodeEnergyType.S:
                        result = "ID_QC_S_IVL_INTG";
                        return result;
                    default:
                        result = "NONE";
                        return result;
                }
            }
            // Built from the code's parts: COMPLIANCE_, the standard name as it is, then the type,
            // time type and measured type upper-cased, joined by underscores.
            if (Parameter is ComplianceCode)
            {
                ComplianceCode complianceCode = (ComplianceCode)Parameter;
                StringBuilder stringBuffer = new StringBuilder();
                stringBuffer.Append("COMPLIANCE_");
                stringBuffer.Append(complianceCode.ComplianecStandard.ToString());
                stringBuffer.Append("_");
                stringBuffer.Append(complianceCode.ComplianceType.ToString().ToUpper());
                stringBuffer.Append("_");
                stringBuffer.Append(complianceCode.ComplianceTimeType.ToString().ToUpper());
                stringBuffer.Append("_");
                stringBuffer.Append(complianceCode.ComplianceMeasuredType.ToString().ToUpper());
                result = stringBuffer.ToString();
            }
            else
            {
                // Gives TEMPERATURE_ followed by the upper-cased temperature type name.
                if (Parameter is TemperatureCode)
                {
                    TemperatureCode temperatureCode = (TemperatureCode)Parameter;
                    StringBuilder stringBuilder = new StringBuilder();
                    stringBuilder.Append("TEMPERATURE_");
                    stringBuilder.Append(temperatureCode.TemperatureType.ToString().ToUpper());
                    result = stringBuilder.ToString();
                }
                else
                {
                    switch (Parameter.Group)
                    {
                        case CodesGroup.Frequency:
                            result = "ID_QC_FREQUENCY";
                            break;
                        // Peak and Wave both map to the instantaneous characteristic.
                        case CodesGroup.Peak:
                        case CodesGroup.Wave:
                            result = "ID_QC_INSTANTANEOUS";
                            break;
                        case CodesGroup.RMS:
                            result = "ID_QC_RMS";
                            break;
                        case CodesGroup.HarmonicRMS:
                            result = "ID_QC_HRMS";
                            break;
                        case CodesGroup.RMSHarmonic:
                        case CodesGroup.RMSHarmonicGroup:
                        case CodesGroup.RMSHarmonicSubGroup:
                            result = "ID_QC_SPECTRA_HGROUP";
                            break;
                        case CodesGroup.RMSHarmonicPercent:
                        case CodesGroup.RMSHarmonicPercentGroup:
                        case CodesGroup.RMSHarmonicPercentSubGroup:
                            result = "ID_QC_SPECTRAPERCENT_HGROUP";
                            break;
                        case CodesGroup.THD:
                            result = "ID_QC_TOTAL_THD";
                            break;
                        case CodesGroup.Crest:
                            result = "ID_QC_CREST_FACTOR";
                            break;
                        case CodesGroup.KFactor:
                            result = "ID_QC_K_FACTOR";
                            break;
                        case CodesGroup.Negative_Unbalance:
                            result = "ID_QC_S2S1";
                            break;
                        case CodesGroup.Positive_Sequence:
                            result = "ID_QC_SPOS";
                            break;
                        case CodesGroup.Negative_Sequence:
                            result = "ID_QC_SNEG";
                            break;
                        case CodesGroup.Zero_Sequence:
                            result = "ID_QC_SZERO";
                            break;
                        case CodesGroup.ActivePower:
                            result = "ID_QC_P";
                            break;
                        case CodesGroup.ActivePowerHarmonic:
                            result = "ID_QC_P_HARMONIC";
                            break;
                        case CodesGroup.ReactivePower:
                            result = "ID_QC_Q";
                            break;
                        case CodesGroup.ReactivePowerHarmonic:
                            result = "ID_QC_Q_HARMONIC";
                            break;
                        case CodesGroup.ApparentPower:
                            result = "ID_QC_S";
                            break;
                        case CodesGroup.PowerFactor:
                            result = "ID_QC_PF";
                            break;
                        case CodesGroup.Tolerance:
                            result = "ID_QC_TOLERANCE";
                            break;
                        case CodesGroup.Flickering_PST:
                            result = "ID_QC_FLKR_PST";
                            break;
                        case CodesGroup.Flickering_PLT:
                            result = "ID_QC_FLKR_PLT";
                            break;
                        case CodesGroup.InterHarmonicAmplitude:
                            result = "ID_QC_INTERHARMONIC";
                            break;
                        case CodesGroup.UnderDeviation:
                            result = "ID_QC_UNDERDEVIATION";
                            break;
                        case CodesGroup.OverDeviation:
                            result = "ID_QC_OVERDEVIATION";
                            break;
                        case CodesGroup.DigitalInput:
                        case CodesGroup.DigitalOutput:
                        case CodesGroup.Relay:
                        case CodesGroup.AnalogueInput:
                        case CodesGroup.AnalogueOutput:
                            result = "ID_QC_IO";
                            break;
                        default:
                            result = "NONE";
                            break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Chooses PhaseID. Only voltage/current, tolerance and flickering codes carry a phase; any
        /// other code, or null, keeps None. A Wave code with ten-second aggregation returns
        /// ID_PHASE_NONE whatever its phase is.
        /// </summary>
        public string ParameterCodeToPQDIFPhase(ParameterCode Parameter)
        {
            CodesPhase phase = CodesPhase.None;
            if (Parameter is VoltageCurrentCode)
            {
                phase = ((VoltageCurrentCode)Parameter).Phase;
                if (Parameter.Group == CodesGroup.Wave)
                {
                    if (((VoltageCurrentCode)Parameter).AggregationType == CodesAggregationType.TenSeconds)
                    {
                        return "ID_PHASE_NONE";
                    }
                }
            }
            if (Parameter is ToleranceCode)
            {
                phase = ((ToleranceCode)Parameter).Phase;
            }
            if (Parameter is FlickeringCode)
            {
                phase = ((FlickeringCode)Parameter).Phase;
            }

            // All three L123 variants map to the total phase, and unlisted phases fall back to
            // none.
            switch (phase)
            {
                case CodesPhase.None:
                    return "ID_PHASE_NONE";
                case CodesPhase.L1:
                    return "ID_PHASE_AN";
                case CodesPhase.L2:
                    return "ID_PHASE_BN";
                case CodesPhase.L3:
                    return "ID_PHASE_CN";
                case CodesPhase.LN:
                    return "ID_PHASE_NG";
                case CodesPhase.L12:
                    return "ID_PHASE_AB";
                case CodesPhase.L23:
                    return "ID_PHASE_BC";
                case CodesPhase.L31:
                    return "ID_PHASE_CA";
                case CodesPhase.L123:
                    return "ID_PHASE_TOTAL";
                case CodesPhase.L123Delta:
                    return "ID_PHASE_TOTAL";
                case CodesPhase.L123TopologyDependent:
                    return "ID_PHASE_TOTAL";
                default:
                    return "ID_PHASE_NONE";
            }
        }


        /// <summary>
        /// Chooses QuantityMeasuredID from Group. The voltage/current groups cast Parameter to
        /// VoltageCurrentCode and tell voltage from current, throwing for any other type; a group
        /// not listed throws Exception, which ends ToPQDIFXML with partial output.
        /// </summary>
        public string ParameterCodeToPQDIFQuantityMeasured(ParameterCode Parameter)
        {
            switch (Parameter.Group)
            {
                case CodesGroup.Peak:
                case CodesGroup.Wave:
                case CodesGroup.WaveFundamental:
                case CodesGroup.WaveBase:
                case CodesGroup.WaveWithFilter:
                case CodesGroup.WaveWithDigitalFilter:
                case CodesGroup.WaveWithOverlapingFFTFilter:
                case CodesGroup.WaveSeparator:
                case CodesGroup.RMS:
                case CodesGroup.TrueRMS:
                case CodesGroup.HarmonicRMS:
                case CodesGroup.RMSHarmonic:
                case CodesGroup.RMSHarmonicGroup:
                case CodesGroup.RMSHarmonicSubGroup:
                case CodesGroup.RMSHarmonicPercent:
                case CodesGroup.RMSHarmonicPercentGroup:
                case CodesGroup.RMSHarmonicPercentSubGroup:
                case CodesGroup.THD:
                case CodesGroup.Crest:
                case CodesGroup.KFactor:
                case CodesGroup.Negative_Unbalance:
                case CodesGroup.Zero_Unbalance:
                case CodesGroup.UnderDeviation:
                case CodesGroup.OverDeviation:
                case CodesGroup.InterHarmonicAmplitude:
                case CodesGroup.InterHarmonicGroup:
                case CodesGroup.InterHarmonicSubGroup:
                    if (((VoltageCurrentCode)Parameter).VoltageCurrentType == CodesVoltageCurrentType.Voltage)
                    {
                        return "ID_QM_VOLTAGE";
                    }
                    if (((VoltageCurrentCode)Parameter).VoltageCurrentType == CodesVoltageCurrentType.Current)
                    {
                        return "ID_QM_CURRENT";
                    }
                    throw new Exception("Illegal VoltageCurrentType");
                case CodesGroup.ActivePower:
                case CodesGroup.ActivePowerHarmonic:
                case CodesGroup.ReactivePower:
                case CodesGroup.ReactivePowerHarmonic:
                case CodesGroup.ApparentPower:
                case CodesGroup.PowerFactor:
                    return "ID_QM_POWER";
                // Flicker and Vdc groups are reported as voltage measurements.
                case CodesGroup.Flickering_PST:
                case CodesGroup.Flickering_PLT:
                    return "ID_QM_VOLTAGE";
                case CodesGroup.Energy:
                    return "ID_QM_ENERGY";
                case CodesGroup.Temperature:
                    return "ID_QM_TEMPERATURE";
                case CodesGroup.Frequency:
                case CodesGroup.FrequencyWithFilter:
                case CodesGroup.FrequencyWithFIRFilter:
                case CodesGroup.FrequencyWithFFTFilter:
                case CodesGroup.Positive_Sequence:
                case CodesGroup.Negative_Sequence:
                case CodesGroup.Zero_Sequence:
                case CodesGroup.Tolerance:
                case CodesGroup.Compliance:
                case CodesGroup.DigitalInput:
                case CodesGroup.DigitalOutput:
                case CodesGroup.Relay:
                case CodesGroup.AnalogueInput:
                case CodesGroup.AnalogueOutput:
                case CodesGroup.UserValues:
                case CodesGroup.Flagging:
                    return "ID_QM_NONE";
                case CodesGroup.Vdc:
                    return "ID_QM_VOLTAGE";
                // The three angle groups share one identifier.
                case CodesGroup.InterHarmonicAngle:
                case CodesGroup.InterHarmonicPhasorsAngle:
                case CodesGroup.FundamentalPhasorAngle:
                    return "ID_QM_RADIANCE";
                default:
                    throw new Exception("Illegal Type");
            }
        }

        /// <summary>
        /// Maps the code's QuantityUnit to a units identifier. Unlisted units fall back to
        /// ID_QU_NONE rather than throwing, unlike the measured-quantity mapping.
        /// </summary>
        public string ParameterCodeToPQDIFQuantityUnit(ParameterCode Parameter)
        {
            switch (Parameter.QuantityUnit)
            {
                case CodesQuantityUnit.Volt:
                    return "ID_QU_VOLTS";
                case CodesQuantityUnit.Ampere:
                    return "ID_QU_AMPS";
                case CodesQuantityUnit.Celsius:
                    return "ID_QU_CELCIUS";
                case CodesQuantityUnit.Percent:
                    return "ID_QU_PERCENT";
                case CodesQuantityUnit.VA:
                    return "ID_QU_VA";
                case CodesQuantityUnit.VAr:
                    return "ID_QU_VARS";
                case CodesQuantityUnit.Watt:
                    return "ID_QU_WATTS";
                case CodesQuantityUnit.VAHour:
                    return "ID_QU_VAHOURS";
                case CodesQuantityUnit.VArHour:
                    return "ID_QU_VARHOURS";
                case CodesQuantityUnit.WattHour:
                    return "ID_QU_WATTHOURS";
                case CodesQuantityUnit.Hertz:
                    return "ID_QU_HERTZ";
                case CodesQuantityUnit.PF:
                    return "ID_QU_PF";
                case CodesQuantityUnit.PerUnit:
                    return "ID_QU_PERUNIT";
                case CodesQuantityUnit.Analog:
                    return "ID_QU_ANALOG";
                case CodesQuantityUnit.Radians:
                    return "ID_QU_RADIANCE";
                default:
                    return "ID_QU_NONE";
            }
        }

        /// <summary>
        /// Gives the name written as StandardName; Ignore and any unlisted value both give Ignore.
        /// </summary>
        private string ComplianceStandardToString(CodeComplianceStandard Standard)
        {
            switch (Standard)
            {
                case CodeComplianceStandard.UserConfiguration:
                    return "UserConfiguration";
                case CodeComplianceStandard.EN50160:
                    return "EN50160";
                case CodeComplianceStandard.NVE:
                    return "NVE";
                case CodeComplianceStandard.EN50160_ASYNC:
                    return "EN50160_ASYNC";
                case CodeComplianceStandard.ID4:
                    return "ID4";
                case CodeComplianceStandard.ID5:
                    return "ID5";
                case CodeComplianceStandard.ID6:
                    return "ID6";
                case CodeComplianceStandard.ID7:
                    return "ID7";
                case CodeComplianceStandard.ID8:
                    return "ID8";
                case CodeComplianceStandard.ID9:
                    return "ID9";
                case CodeComplianceStandard.ID10:
                    return "ID10";
                case CodeComplianceStandard.ID11:
                    return "ID11";
                case CodeComplianceStandard.Ignore:
                    return "Ignore";
                default:
                    return "Ignore";
            }
        }

        /// <summary>
        /// Converts a window time code into the tick count written as TimeWindowTicks. Examples:
        /// Second gives 10,000,000, Minute 600,000,000 and Day 864,000,000,000; Year is taken as
        /// 365 days, 315,360,000,000,000 ticks. Zero and unlisted codes give 0.
        /// </summary>
        private string ComplianceWindowTimeToTicksString(ComplianceWindowTimeCode WindowTime)
        {
            switch (WindowTime)
            {
                case ComplianceWindowTimeCode.Zero:
                    return "0";
                case ComplianceWindowTimeCode.MicroSecond:
                    return TimeSpan.FromMilliseconds(0.001).Ticks.ToString();
                case ComplianceWindowTimeCode.MilliSecond:
                    return TimeSpan.FromMilliseconds(1).Ticks.ToString();
                case ComplianceWindowTimeCode.MilliSecond10:
                    return TimeSpan.FromMilliseconds(10).Ticks.ToString();
                case ComplianceWindowTimeCode.MilliSecond20:
                    return TimeSpan.FromMilliseconds(20).Ticks.ToString();
                case ComplianceWindowTimeCode.MilliSecond100:
                    return TimeSpan.FromMilliseconds(100).Ticks.ToString();
                case ComplianceWindowTimeCode.MilliSecond200:
                    return TimeSpan.FromMilliseconds(200).Ticks.ToString();
                case ComplianceWindowTimeCode.Second:
                    return TimeSpan.FromSeconds(1).Ticks.ToString();
                case ComplianceWindowTimeCode.Second3:
                    return TimeSpan.FromSeconds(3).Ticks.ToString();
                case ComplianceWindowTimeCode.Second10:
                    return TimeSpan.FromSeconds(10).Ticks.ToString();
                case ComplianceWindowTimeCode.Second20:
                    return TimeSpan.FromSeconds(20).Ticks.ToString();
                case ComplianceWindowTimeCode.Minute:
                    return TimeSpan.FromMinutes(1).Ticks.ToString();
                case ComplianceWindowTimeCode.Minute3:
                    return TimeSpan.FromMinutes(3).Ticks.ToString();
                case ComplianceWindowTimeCode.Minute10:
                    return TimeSpan.FromMinutes(10).Ticks.ToString();
                case ComplianceWindowTimeCode.Hour:
                    return TimeSpan.FromHours(1).Ticks.ToString();
                case ComplianceWindowTimeCode.Hour2:
                    return TimeSpan.FromHours(2).Ticks.ToString();
                case ComplianceWindowTimeCode.Day:
                    return TimeSpan.FromDays(1).Ticks.ToString();
                case ComplianceWindowTimeCode.Week:
                    return TimeSpan.FromDays(7).Ticks.ToString();
                case ComplianceWindowTimeCode.Year:
                    return TimeSpan.FromDays(365).Ticks.ToString();
                default:
                    return "0";
            }
        }

        /// <summary>
        /// Writes ElementName with one d child per item, and the first item decides the path. Float
        /// and double items are written with the invariant culture, while any other type, such as
        /// the long ticks in TimeVector, uses its own ToString. In the float and double paths every
        /// later item must have the same type, since each one is unboxed by a cast.
        /// </summary>
        public static void WriteElementVector(XmlWriter Writer, string ElementName, IList Vector)
        {
            if (Vector == null)
            {
                throw new ArgumentNullException("Vector");
            }
            // Both argument checks throw before any element is started, so a failing call leaves
            // no element of its own open.
            if (Vector.Count == 0)
            {
                throw new ArgumentException("Vector must have at least one value");
            }
            Writer.WriteStartElement(ElementName);
            if (Vector[0] is float)
            {
                for (int i = 0; i < Vector.Count; i++)
                {
                    float floatValue = (float)Vector[i];
                    // Infinities and the type's largest and smallest values become NaN. Example:
                    // 3.5f is written as 3.5, while float.PositiveInfinity and float.MaxValue are
                    // both written as NaN.
                    if (float.IsInfinity(floatValue) || floatValue == float.MaxValue || floatValue == float.MinValue)
                    {
                        floatValue = float.NaN;
                    }
                    string text = floatValue.ToString(CultureInfo.InvariantCulture);
                    Writer.WriteElementString("d", text);
                }
                Writer.WriteEndElement();
                return;
            }
            if (Vector[0] is double)
            {
                for (int j = 0; j < Vector.Count; j++)
                {
                    double doubleValue = (double)Vector[j];
                    if (double.IsInfinity(doubleValue) || doubleValue == double.MaxValue || doubleValue == double.MinValue)
                    {
                        doubleValue = double.NaN;
                    }
                    string text = doubleValue.ToString(CultureInfo.InvariantCulture);
                    Writer.WriteElementString("d", text);
                }
                Writer.WriteEndElement();
                return;
            }


            for (int k = 0; k < Vector.Count; k++)
            {
                Writer.WriteElementString("d", Vector[k].ToString());
            }
            Writer.WriteEndElement();
        }

        /// <summary>
        /// Parses a code string and returns the channel nominal for its first code only, as the
        /// definition pass does. Returns NaN when the string yields no code or the code has no
        /// nominal.
        /// </summary>
        public static float GetNominal(string CurrentParamCode, NominalRecord NominalValues)
        {
            ParameterCode codeItem = null;
            float result = float.NaN;
            List<ParameterCode> list = CodeFactory.GenerateNewCodeItem(CurrentParamCode);
            if (list.Count > 0)
            {
                codeItem = list[0];
                result = GraphResponse.GetChannelNominalValue(codeItem, NominalValues);
            }
            return result;
        }

        #endregion
    }
}
