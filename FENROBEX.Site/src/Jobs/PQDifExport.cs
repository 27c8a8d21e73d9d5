/*
 * Builds one PQDIF observation from a graph response and writes it to a new file or appends it to
 * an existing one. ExportToPQDif opens the stream, fills the writer's data-source fields and the
 * observation times, and tags event exports with a disturbance category and trigger phases. It
 * then hands the graphs to SetData, which merges graphs that share a PQDifCompositeKey into one
 * DataParameter, each starting with a time series of second offsets. Harmonic graphs are spread
 * into per-harmonic buckets. The header and data are written only when at least one parameter came
 * out of the graphs; otherwise an error is logged and nothing is written to the stream.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using FENROBEX.Logger;
using FENROBEX.PQDif;
using FENROBEX.PQDif.Data;
using FENROBEX.PQDif.PQDifBinary;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common.Data.Event;
using FENROBEX.Server.Common.RequestResponse.Node.Graph;
using Phase = FENROBEX.PQDif.Phase;
using SeriesValueType = FENROBEX.PQDif.SeriesValueType;


namespace FENROBEX.Site.Jobs
{
    public class PQDifExport
    {
        /// <summary>
        /// Used as application, author and title of new files, and as the observation name of every
        /// export.
        /// </summary>
        private const string PQDIF_APPLICATION = "PQSCADA";
        private const string PQDIF_FILE_NAME = "PQSCADAGeneratedData";
        private SolsaVelLog _logger;

        /// <summary>
        /// The logger is required because every failure and the empty-response case are reported
        /// through it.
        /// </summary>
        public PQDifExport(SolsaVelLog Logger)
        {
            if (Logger == null)
            {
                throw new ArgumentNullException("Logger");
            }
            _logger = Logger;
        }


        /// <summary>
        /// A null settings object or a null GraphResponse throws inside the try, so it is logged
        /// and rethrown like any other failure. A completed export, including the empty-data case,
        /// returns false; errors reach the caller only as the rethrown exception.
        /// </summary>
        public bool ExportToPQDif(PQDifExportSettings exportSettings)
        {            
            try
            {       
                if (exportSettings == null)
                {
                    throw new ArgumentNullException("exportSettings");                    
                }
                if(exportSettings.GraphResponse == null)
                {
                    throw new ArgumentNullException("GraphResponse");
                }


                // Both stream and writer are disposed on every path, including when an exception
                // is rethrown.
                using (Stream stream = CreateStream(exportSettings.FilePath, exportSettings.Append))
                {
                    using (PQDifWriter pqdifWriter = new PQDifWriter(stream, true))
                    {
                        // The identity fields are set only when a new file is started; in append
                        // mode the existing file keeps what it already has.
                        if (exportSettings.Append == false)
                        {
                            pqdifWriter.Application = PQDIF_APPLICATION;
                            pqdifWriter.Author = PQDIF_APPLICATION;
                            pqdifWriter.Title = PQDIF_APPLICATION;
                            pqdifWriter.FileName = PQDIF_FILE_NAME;
                            pqdifWriter.FileName = PQDIF_FILE_NAME;
                        }
                        
                        if(exportSettings.GraphResponse.NodeVersion == null)
                        {
                            pqdifWriter.DataSourceVersion = new Version(1, 1, 1, 1);
                        }            
                        else        
                        {
                            pqdifWriter.DataSourceVersion = exportSettings.GraphResponse.NodeVersion.Clone() as Version;
                        }
                        pqdifWriter.DataSourceName = exportSettings.GraphResponse.NodeVirtualName;
                        pqdifWriter.DataSourceSerialNumber = exportSettings.GraphResponse.NodePhysicalName;

                        // Event exports are tagged as simulated data, plain value logs as measured
                        // data.
                        pqdifWriter.DataSourceTypeID = exportSettings.WriteAsEvent == true ? DataSourceTypeID.SIMULATE : DataSourceTypeID.MEASURE;
                        pqdifWriter.DataSourceLocation = exportSettings.GraphResponse.NodeVirtualName;
                        pqdifWriter.DataSourceOwner = exportSettings.GraphResponse.NodeVirtualName;

                        DataParameterList parameterList = new FENROBEX.PQDif.Data.DataParameterList();

                        // This must run before the event block below: SetTimeSettings sets the
                        // trigger method to none, and a present event then overrides it with
                        // channel triggering.
                        SetTimeSettings(exportSettings, parameterList);
                        
                        List<int> channelTriggerIndexes = new List<int>();

                        // Stays null when there is no event or the event is not a PQEvent, and
                        // SetData then adds no trigger indexes.
                        HashSet<Phase> phasesOfEvents = null;
                        if (exportSettings.Event != null)
                        {
                            parameterList.DisturbanceCategory = GetDisturbanceCategoryFromEventCode(exportSettings.Event.Code);
                            parameterList.TriggerMethod = TriggerMethod.ID_TRIGGER_METH_CHANNEL;
                            if(exportSettings.Event is PQEvent)
                            {
                                PQEvent e = exportSettings.Event as PQEvent;
                                // The event's phase bit mask becomes a set of PQDIF phases. Any
                                // new parameter whose phase is in this set gets its index recorded
                                // as a trigger channel.
                                phasesOfEvents = new HashSet<Phase>(GetCombinedPhases(e.Phases));
                            }
                        }
                        IDictionary<PQDifCompositeKey, DataParameter> dataParameters =  SetData(exportSettings, parameterList, channelTriggerIndexes, phasesOfEvents);
                        // The trigger list is attached only when at least one parameter matched an
                        // event phase, so a plain export carries no channel trigger indexes.
                        if(channelTriggerIndexes != null && channelTriggerIndexes.Count > 0 && exportSettings.GraphResponse != null)
                        {
                            parameterList.ChannelTriggerIdx = channelTriggerIndexes;
                        }

                        // An empty dictionary means the response had no graphs. The stream was
                        // already opened, and in non-append mode any old file at the path is
                        // already gone.
                        if(dataParameters.Count > 0)
                        {
                            pqdifWriter.WriteHeader();
                            pqdifWriter.WriteData(parameterList, true, exportSettings.WriteAsEvent);
                        }
                        else
                        {
                            _logger.Report(LogType.Error, "PQDifExport.ExportToPQDif:Response is empty", SolsaVelLog.TagList(LogTag.COMMON), "system");
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                _logger.Report(LogType.Error, string.Format("PQDifExport.ExportToPQDif:Failed to export to PQDIF format {0}", exception), SolsaVelLog.TagList(LogTag.COMMON), exception, "system");
                throw exception;
            }
            return false;
        }

        private IDictionary<PQDifCompositeKey, DataParameter> SetData(PQDifExportSettings exportSettings,DataParameterList parameterList, List<int> channelTriggerIndexes, HashSet<Phase> phasesOfEvents)
        {
            // One shared time vector is built from the offset-adjusted start and end. Every
            // parameter and every harmonic bucket begins with a TimeDataSeries over it.
            IList<double> timeVector = CreateTimeVector(parameterList.StartTime, parameterList.EndTime, exportSettings.GraphResponse.NumberOfPoints);
            IDictionary<PQDifCompositeKey, DataParameter> parametersDictionary = new Dictionary<PQDifCompositeKey, DataParameter>();

            // The caller's graph list is sorted in place. Parameter order, and therefore the
            // trigger indexes, follow the sorted order.
            exportSettings.GraphResponse.Graphs.Sort();
            // Counts only newly created parameters. Because parameterList starts empty, index
            // equals each new parameter's position in it; the first parameter gets 0.
            int index = -1;


            foreach (Graph graph in exportSettings.GraphResponse.Graphs)
            {
                // Graphs whose keys are equal reuse one DataParameter, so their series end up side
                // by side. For example, two voltage codes with the same group, phase,
                // voltage/current type, computation and aggregation share a key even if their
                // PQSCADA codes differ.
                PQDifCompositeKey parameterID = new PQDifCompositeKey(graph.ParameterCode);
                DataParameter parameter = null;

                if (parametersDictionary.ContainsKey(parameterID))
                {
                    parameter = parametersDictionary[parameterID];

                    // In compatibility mode, a graph merged into an existing parameter must carry
                    // the same computation and aggregation names that the first graph stored on
                    // it, or the whole export fails with ArgumentException.
                    if (exportSettings.IsPQViewCompatibilityMode)
                    {
                        if (graph.ParameterCode is VoltageCurrentCode)
                        {
                            VoltageCurrentCode newCode = graph.ParameterCode as VoltageCurrentCode;
                            if(parameter.ComputatationType != newCode.ComputationType.ToString() || parameter.Aggregation != newCode.AggregationType.ToString())
                                throw new ArgumentException("Can Not Set Parameters with the same group and not same computation type");
                        }
                    }

                }
                else
                {
                    parameter = CreateNewDataParameter(exportSettings.GraphResponse, graph);
                    parameter.DataSeriesList.Add(new TimeDataSeries(timeVector, parameter));
                    parameterList.Add(parameter);
                    ++index;
                    parametersDictionary[parameterID] = parameter;
                    // For event exports the parameter type follows its characteristic: procedural
                    // values become event quantities, geometric maxima become series, and anything
                    // else stays a value log.
                    if (exportSettings.WriteAsEvent && exportSettings.GraphResponse != null)
                    {
                        switch (parameter.QuantityCharacteristicID)
                        {
                            case QuantityCharacteristics.ProceduralValue:
                                parameter.QuantityTypeID = QuantityTypeID.Event;
                                break;
                            case QuantityCharacteristics.GeometricMaximum:
                                parameter.QuantityTypeID = QuantityTypeID.Series;
                                break;
                            default:
                                break;
                        }
                    }

                    // Only the first graph for a key can add a trigger index, so a merged
                    // parameter is listed at most once.
                    if(phasesOfEvents != null && phasesOfEvents.Contains(parameter.PhaseID))
                    {
                        channelTriggerIndexes.Add(index);
                    }

                    if (exportSettings.IsPQViewCompatibilityMode)
                    {
                        if (graph.ParameterCode is VoltageCurrentCode)
                        {
                            VoltageCurrentCode newCode = graph.ParameterCode as VoltageCurrentCode;
                            // These strings are what a later graph with the same key is checked
                            // against above.
                            parameter.ComputatationType = newCode.ComputationType.ToString();
                            parameter.Aggregation = newCode.AggregationType.ToString();
                        }
                    }
                    
                }

                // Each vector key of a graph, such as min, max or avg, becomes its own data series
                // on the parameter.
                foreach (string key in graph.Vectors.Keys)
                {
                    IList<double> vector = GetConvertedValues(graph, key);
                    SeriesValueType attribute = ConverAttributeIntoSerieValueType(key);
                    // For event exports a procedural-value parameter writes every vector as a
                    // plain value series, whatever its key says.
                    if(exportSettings.WriteAsEvent && exportSettings.GraphResponse != null)
                    {
                        switch (parameter.QuantityCharacteristicID)
                        {
                            case QuantityCharacteristics.ProceduralValue:
                                attribute = SeriesValueType.ID_SERIES_VALUE_TYPE_VAL;
                                break;
                            default:
                                break;
                        }
                    }
                    
                    DataSeries series = new DataSeries(vector, attribute, parameter);

                    IList<DataSeries> seriesList = null;

                    // A harmonic parameter keeps its series per harmonic number. For example, the
                    // avg and max vectors of the 3rd harmonic both go into bucket 3, and that
                    // bucket is started with its own time series the first time harmonic 3
                    // appears.
                    if (parameter.GroupParameter)
                    {
                        int groupIndex = GetGroupIndex(graph);
                        if (groupIndex >= 0)
                        {
                            if (parameter.GroupParameterData.ContainsKey(groupIndex))
                            {
                                seriesList = parameter.GroupParameterData[groupIndex];
                            }
                            else
                            {
                                seriesList = new List<DataSeries>();
                                seriesList.Add(new TimeDataSeries(timeVector, parameter));
                                parameter.GroupParameterData[groupIndex] = seriesList;
                            }
                        }
                    }
                    else
                    {
                        seriesList = parameter.DataSeriesList;
                    }
                    seriesList.Add(series);
                    // Set once per vector key, so the value from the last graph processed for this
                    // parameter is the one kept.
                    parameter.NominalQuantity = GraphResponse.GetNominal(graph.ParameterCode.CodeName, graph.NominalValues);                    
                }
            }
            return parametersDictionary;
        }

        /// <summary>
        /// Yields the harmonic number for single-harmonic codes in a harmonic group, and -1 for
        /// everything else.
        /// </summary>
        private int GetGroupIndex(Graph graph)
        {
            if (IsGroupParameter(graph))
            {
                SingleHarmonicCode code = graph.ParameterCode as SingleHarmonicCode;
                if(code != null)
                {
                    return code.SingleHarmonicNumber;
                }
            }
            return -1;
        }

        private static void SetTimeSettings(PQDifExportSettings exportSettings, DataParameterList parameterList)
        {
            // Both ends are shifted by the response's UTC offset, so the file holds the node's
            // local times and not raw UTC.
            parameterList.StartTime = exportSettings.GraphResponse.StartTime.Add(exportSettings.GraphResponse.UTCTimeOffset);
            parameterList.EndTime = exportSettings.GraphResponse.EndTime.Add(exportSettings.GraphResponse.UTCTimeOffset);
            parameterList.ObservationName = PQDIF_APPLICATION;
            parameterList.TriggerMethod = TriggerMethod.ID_TRIGGER_METH_NONE;
            // Event exports use the response start as the trigger time. Value logs use the current
            // time shifted by the same offset.
            if (exportSettings.WriteAsEvent)
            {
                parameterList.TriggeredTime = exportSettings.GraphResponse.StartTime.Add(exportSettings.GraphResponse.UTCTimeOffset);
            }
            else
            {
                parameterList.TriggeredTime = DateTime.UtcNow.Add(exportSettings.GraphResponse.UTCTimeOffset);
            }
            
            parameterList.CreateTime = DateTime.UtcNow.Add(exportSettings.GraphResponse.UTCTimeOffset);
        }

        private static DateTime SetDebugTime(DateTime dt)
        {
            return dt.AddYears(-15);
        }

        /// <summary>
        /// Maps node event codes to PQDIF disturbance categories. Any code not listed here is
        /// written as no disturbance.
        /// </summary>
        private DisturbanceCategoryID GetDisturbanceCategoryFromEventCode(EventCode eventCode)
        {
            switch(eventCode)
            {
                case EventCode.G4K_PQ_VOLT_DIP:
                    return DisturbanceCategoryID.Sag;
                case EventCode.G4K_PQ_OVER_VOLT:
                    return DisturbanceCategoryID.Swell;
                case EventCode.G4K_PQ_VOLT_SHORT_INTERUPTION:
                    return DisturbanceCategoryID.ID_DISTURB_1159_SHORTDUR_MOMENT_INTERRUPT;
                case EventCode.UnderVoltage:
                    return DisturbanceCategoryID.UndervoltageUnspecified;
                case EventCode.Under_CurrentWithoutVoltage:
                    return DisturbanceCategoryID.Cat2_2_UnderCurrent_Overcurrent_NoVoltageCurrent;
                case EventCode.OverVoltageWithoutCurrent:
                    return DisturbanceCategoryID.Cat3_1_Overvoltage;
                case EventCode.UnderVoltageWithCurrent:
                    return DisturbanceCategoryID.Cat2_3_UnderVoltage_Voltage_UnderCurrent;
                case EventCode.Interruption_LongLasting:
                    return DisturbanceCategoryID.Cat3_2_Undervoltage_Voltage_NoCurrent_or_LowCurrent;
                case EventCode.Over_CurrentfullVoltage:
                    return DisturbanceCategoryID.Cat1_3_OverCurrent_FullVoltage;
                case EventCode.OverVoltageWithCurrent:                    
                    return DisturbanceCategoryID.Cat3_3_Overvoltage_Voltage_and_Current;
                case EventCode.Over_CurrentWithVoltage:
                    return DisturbanceCategoryID.Cat1_2_OverCurrent_ReducedVoltage;
                case EventCode.G4K_PQ_VOLT_TRANSIENT:
                    return DisturbanceCategoryID.Cat1_1_SwitchingTransient;
                case EventCode.G4K_PQ_VOLT_IMPULSE:
                    return DisturbanceCategoryID.ID_DISTURB_1159_TRANSIENT;
                default:
                    return DisturbanceCategoryID.ID_DISTURB_1159_NONE;
            }

        }

        /// <summary>
        /// Append mode opens an existing file for read/write with no sharing, and throws if the
        /// file is missing or in use. Otherwise the old file is deleted first and a fresh one is
        /// created.
        /// </summary>
        private static FileStream CreateStream(string filePath, bool append)
        {
            if (append)
            {
                FileInfo info = new FileInfo(filePath);
                return info.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);                
            }

            if(File.Exists(filePath))
            {
                try
                {
                    // A failed delete is ignored here. CreateNew below then throws IOException
                    // because the file still exists.
                    File.Delete(filePath);
                }
                catch(Exception)
                {

                }
                
            }
            return new FileStream(filePath, FileMode.CreateNew);
        }



        private static TimeSpan GetDebugOffset()
        {
            return new DateTime(DateTime.Now.Year, 1, 1) - new DateTime(2000, 1, 1);
        }

        /// <summary>
        /// Float data is widened to double. NaN, either infinity, and float's own max and min
        /// values are all written as 0, so a NaN sample becomes 0.0. Double data is passed through
        /// unchanged, and an unknown key gives null.
        /// </summary>
        private List<double> GetConvertedValues(Graph graph, string key)
        {
            if(graph.Vectors.ContainsKey(key))
            {
                if (graph.VectorValuesType == typeof(float))
                {
                    List<float> values = graph.GetGraphData<float>(key);
                    List<double> convertedValues = new List<double>(values.Count);

                    foreach (float f in values)
                    {
                        float convert = f;
                        if (Single.IsNaN(convert) || Single.IsInfinity(convert) || Single.MaxValue == convert || Single.MinValue == convert)
                        {
                            convertedValues.Add(0);
                        }
                        else
                        {
                            convertedValues.Add(convert);
                        }
                    }
                    return convertedValues;
                }
                else
                {
                    return graph.GetGraphData<double>(key);
                }
            }
            return null;
        }

        private SeriesValueType ConverAttributeIntoSerieValueType(string key)
        {          
            // Matching ignores case, so "MAX" and "max" both map to the max series type. Any other
            // key, for example "rms", is written as a plain value series.
            switch (key.ToLower(CultureInfo.InvariantCulture))
            {
                case "min":
                    return SeriesValueType.ID_SERIES_VALUE_TYPE_MIN;
                case "max":
                    return SeriesValueType.ID_SERIES_VALUE_TYPE_MAX;
                case "avg":
                    return SeriesValueType.ID_SERIES_VALUE_TYPE_AVG;
            }
            return SeriesValueType.ID_SERIES_VALUE_TYPE_VAL;
        }

        /// <summary>
        /// Holds second offsets from the start, not absolute times, evenly spread so the last point
        /// lands on the end. For example, 60 seconds and 4 points give an interval of 20 and the
        /// values 0, 20, 40, 60.
        /// </summary>
        private IList<double> CreateTimeVector(DateTime start, DateTime end, int numberOfPoints)
        {
            List<double> list = new List<double>(numberOfPoints);
            double interval = (end - start).TotalSeconds / (numberOfPoints - 1);
            for (int i = 0; i < numberOfPoints; i++)
            {
                list.Add(interval * i);
            }

            return list;
        }

        /// <summary>
        /// Each PQDIF attribute comes back from the response as a string and is parsed into the
        /// matching enum. When a parse fails, that property on the new parameter is simply not
        /// assigned.
        /// </summary>
        private static DataParameter CreateNewDataParameter(GraphResponse response, Graph graph)
        {
            // The group flag decides whether SetData files series under per-harmonic buckets or in
            // the flat series list.
            DataParameter dataParameter = new DataParameter(IsGroupParameter(graph));
            dataParameter.ChannelName = graph.PQSCADAParameterCode;
            dataParameter.QuantityTypeID = QuantityTypeID.ID_QT_VALUELOG;

            string stringMeasured = response.ParameterCodeToPQDIFQuantityMeasured(graph.ParameterCode);
            QuantityMeasured quatityMeasured = QuantityMeasured.ID_QM_NONE;
            if (Enum.TryParse(stringMeasured, out quatityMeasured))
            {
                dataParameter.QuantityMeasuredID = quatityMeasured;
            }

            Phase phase = FENROBEX.PQDif.Phase.ID_PHASE_NONE;
            string phaseString = response.ParameterCodeToPQDIFPhase(graph.ParameterCode);
            if(Enum.TryParse(phaseString, out phase))
            {
                dataParameter.PhaseID = phase;
            }

            string group = response.ParameterCodeToPQDIFGroup(graph.ParameterCode);
            QuantityCharacteristics quantityCharacteristics = QuantityCharacteristics.ID_QC_NONE;
            if(Enum.TryParse(group, out quantityCharacteristics))
            {
                dataParameter.QuantityCharacteristicID = quantityCharacteristics;
            }

             dataParameter.StorageMethodID = SeriesMethod.ID_SERIES_METHOD_VALUES;

            string quantityUnits = response.ParameterCodeToPQDIFQuantityUnit(graph.ParameterCode);
            QuantityUnits quantityUnitsPq = QuantityUnits.ID_QU_NONE;
            if(Enum.TryParse(quantityUnits, out quantityUnitsPq))
            {
                dataParameter.QuantityUnitsID = quantityUnitsPq;
            }
            // Matches the time vector, which is always in seconds.
            dataParameter.TimeQuantityUnitsID = QuantityUnits.ID_QU_SECONDS;
            

            return dataParameter;
        }

        /// <summary>
        /// True only for single-harmonic codes in one of the voltage, current or power harmonic and
        /// interharmonic groups. Other codes in those groups, and every code in any other group,
        /// are not grouped.
        /// </summary>
        private static bool IsGroupParameter(Graph graph)
        {
            switch (graph.ParameterCode.Group)
            {
                case CodesGroup.Harmonics:
                case CodesGroup.Interharmonics:
                case CodesGroup.Current_Harmonics:
                case CodesGroup.Current_Interharmonics:
                case CodesGroup.Power_Harmonics:
                case CodesGroup.Power_Interharmonics:
                    if(graph.ParameterCode is SingleHarmonicCode)
                    {
                        return true;
                    }
                    return false;                    
                default:
                    return false;
            }
        }
        /// <summary>
        /// Reads a bit mask: bits 1, 2 and 4 select phases A, B and C, and bit 8 switches from
        /// line-to-neutral to line-to-line phases. For example, 0xB (8+2+1) gives AB and BC, 0x5
        /// gives AN and CN, and 0 gives an empty list.
        /// </summary>
        public static IList<Phase> GetCombinedPhases(int code)
        {
            IList<Phase> phases = new List<Phase>(3);
            
            bool line = (code & 0x8) == 0 ? false : true;
            bool phaseA = (code & 0x1) == 0 ? false : true;
            bool phaseB = (code & 0x2) == 0 ? false : true;
            bool phaseC = (code & 0x4) == 0 ? false : true;
            
            if(line)
            {
                if(phaseA)
                {
                    phases.Add(PQDif.Phase.ID_PHASE_AB);
                }
                if (phaseB)
                {
                    phases.Add(PQDif.Phase.ID_PHASE_BC);
                }
                if (phaseC)
                {
                    phases.Add(PQDif.Phase.ID_PHASE_CA);
                }
            }
            else
            {
                if(phaseA)
                {
                    phases.Add(PQDif.Phase.ID_PHASE_AN);
                }
                if(phaseB)
                {
                    phases.Add(PQDif.Phase.ID_PHASE_BN);
                }
                if(phaseC)
                {
                    phases.Add(PQDif.Phase.ID_PHASE_CN);
                }
            }
            return phases;
        }

        /// <summary>
        /// Decides which graphs share one DataParameter. Voltage/current codes are matched on
        /// group, phase, voltage/current type, computation and aggregation; all other codes are
        /// matched on group and PQSCADA code.
        /// </summary>
        private class PQDifCompositeKey : IComparable
        {
            private string _Code;
            private CodesGroup _Group;


            private CodesPhase _Phase;
            private CodesVoltageCurrentType _VoltageCurrent;
            private CodesComputationType _ComputationType;
            private CodesAggregationType _AggregationType;

            private bool _IsVoltageCurrent;

            public PQDifCompositeKey(ParameterCode Parameter)
            {
                _Code = Parameter.PQSCADACode;
                if (Parameter is VoltageCurrentCode)
                {
                    VoltageCurrentCode code = Parameter as VoltageCurrentCode;
                    _Group = code.Group;
                    _Phase = code.Phase;
                    _VoltageCurrent = code.VoltageCurrentType;
                    _ComputationType = code.ComputationType;
                    _AggregationType = code.AggregationType;
                    _IsVoltageCurrent = true;

                }
                else
                {
                    _Group = Parameter.Group;
                    _IsVoltageCurrent = false;
                }
            }

            /// <summary>
            /// Returns only 0 for equal keys or -1 otherwise, so it serves as an equality test for
            /// Equals and not as an ordering.
            /// </summary>
            public int CompareTo(object obj)
            {
                if(!(obj is PQDifCompositeKey))
                {
                    return -1;
                }

                PQDifCompositeKey key = obj as PQDifCompositeKey;
                // A voltage/current key never equals a key built from another code type.
                if (_IsVoltageCurrent != key._IsVoltageCurrent)
                {
                    return -1;
                }
                if(_Group != key._Group)
                {
                    return -1;
                }
                if(_IsVoltageCurrent)
                {
                    if(_Phase != key._Phase)
                    {
                        return -1;
                    }

                    if(_VoltageCurrent != key._VoltageCurrent)
                    {
                        return -1;
                    }

                    if(_ComputationType != key._ComputationType)
                    {
                        return -1;
                    }

                    if(_AggregationType != key._AggregationType)
                    {
                        return -1;
                    }
                }
                else
                {
                    if (!_Code.Equals(key._Code))
                    {
                        return -1;
                    }
                }

                return 0;
            }

            public override bool Equals(object obj)
            {
                if(CompareTo(obj) == -1)
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Hashes the same fields Equals compares for each kind of key, so keys that are equal
            /// get the same hash and merge correctly in the dictionary.
            /// </summary>
            public override int GetHashCode()
            {
                if(_IsVoltageCurrent)
                {
                    string s = _Group.ToString() + "***" + _AggregationType.ToString() + "***" + _Phase.ToString() + _Phase.ToString() + "***" + _VoltageCurrent.ToString() + "***" + _ComputationType.ToString();

                    return s.GetHashCode();
                }
                return _Code.GetHashCode();
            }

            /// <summary>
            /// Gives the PQSCADA code even for voltage/current keys, although their equality does
            /// not depend on it.
            /// </summary>
            public override string ToString()
            {
                return _Code;
            }

        }
    }
}
