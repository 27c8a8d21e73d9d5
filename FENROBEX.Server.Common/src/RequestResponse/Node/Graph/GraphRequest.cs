using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.Serialization;

using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common.Xml;

namespace FENROBEX.Server.Common.RequestResponse.Node.Graph
{
    /// <summary>
    /// A chart data request. Every value set in the constructor stays in force when the XML leaves
    /// the matching element out or empty.
    /// </summary>
    [DataContract]
    public sealed class GraphRequest : BaseRequest
    {
        #region Fields
        /// <summary>
        /// The Maximum number of points allowed for one request
        /// </summary>
        private const int MAXIMUM_NUMBER_OF_POINTS = 5000000;

        /// <summary>
        /// The Default number of points to use, if none was supplied in the request
        /// </summary>
        private const int DEFAULT_NUMBER_OF_POINTS = 1000;

        /// <summary>
        /// Maximum frequency (in HZ) of saved data
        /// </summary>
        private const int MAX_FREQUENCY = 65;

        /// <summary>
        /// Codes collection
        /// </summary>
        private ParameterCodeCollection _CodesCollection;

        /// <summary>
        /// Start time
        /// </summary>
        private DateTime _StartTime;

        /// <summary>
        /// End time
        /// </summary>
        private DateTime _EndTime;

        /// <summary>
        /// Local UTC timespan offset used in the coder
        /// </summary>
        private TimeSpan _LocalUTCTimeOffset;

        /// <summary>
        /// Number of points
        /// </summary>
        private int _NumberOfPoints;

        /// <summary>
        /// Compression type
        /// </summary>
        private CompressionType _CompressionType;

        /// <summary>
        /// Graph Format
        /// </summary>
        private GraphFormat _GraphFormat;

        /// <summary>
        /// If true, the server will generate a time vector
        /// </summary>
        private bool _GenerateTimeVector;

        /// <summary>
        /// If true, the server will generate statistics
        /// </summary>
        private bool _GenerateStatistics;

        /// <summary>
        /// If true, channel optimization will be used
        /// </summary>
        private bool _UseChannelOptimization;

        /// <summary>
        /// If true, graph will be composed of binary graph type, regardless of the client's request
        /// </summary>
        private bool _ForceBinaryGraphComposing;

        /// <summary>
        /// If true, graph will be composed of summary1 graph type, regardless of the client's request
        /// </summary>
        private bool _ForceSummary1GraphComposing;

        /// <summary>
        /// If true, Suppress the CycleBased graph curving using Cycle based Optimizations
        /// </summary>
        private bool _SuppressCycleBasedGraphCurving;

        /// <summary>
        /// Number of Cycles to Extend 
        /// </summary>
        private int _EnergyEventTimeRange;

        // This field determines if time vectors are needed
        private bool _IsTimeVectorsNeeded;

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ID"></param>
        public GraphRequest(Guid ID)
            : base(ID)
        {
            _CodesCollection = new ParameterCodeCollection();

            // MinValue and MaxValue stand for "no bound" when the XML gives no StartTime or
            // EndTime, so Duration then covers the whole DateTime range.
            _StartTime = DateTime.MinValue;

            _EndTime = DateTime.MaxValue;

            // Used when neither NumberOfPoints nor NumberOfValues is supplied.
            _NumberOfPoints = DEFAULT_NUMBER_OF_POINTS;

            _LocalUTCTimeOffset = TimeSpan.Zero;

            _CompressionType = CompressionType.None;

            _GenerateTimeVector = true;

            _GenerateStatistics = false;

            _UseChannelOptimization = true;

            _ForceBinaryGraphComposing = false;

            _ForceSummary1GraphComposing = false;

            _SuppressCycleBasedGraphCurving = false;

            _EnergyEventTimeRange = 0;

            _IsTimeVectorsNeeded = false;
        }

        /// <summary>
        /// Gets the Codes collection
        /// </summary>
        [DataMember]
        public ParameterCodeCollection CodesCollection
        {
            get
            {
                return _CodesCollection;
            }
        }

        /// <summary>
        /// Gets or sets the start time
        /// </summary>
        [DataMember]
        public DateTime StartTime
        {
            get
            {
                return _StartTime;
            }
            set
            {
                _StartTime = value;
            }
        }

        /// <summary>
        /// Gets or sets the end time
        /// </summary>
        [DataMember]
        public DateTime EndTime
        {
            get
            {
                return _EndTime;
            }
            set
            {
                _EndTime = value;
            }
        }

        /// <summary>
        /// Gets the duration
        /// </summary>
        public TimeSpan Duration
        {
            get
            {
                // Nothing here stops EndTime from being earlier than StartTime, so this can come
                // out negative.
                return _EndTime.Subtract(_StartTime);
            }
        }

        /// <summary>
        /// Gets or sets the local UTC timespan offset used in the coder
        /// </summary>
        [DataMember]
        public TimeSpan LocalUTCTimeOffset
        {
            get
            {
                return _LocalUTCTimeOffset;
            }
            set
            {
                _LocalUTCTimeOffset = value;
            }
        }

        /// <summary>
        /// Gets or sets the number of points
        /// </summary>
        [DataMember]
        public int NumberOfPoints
        {
            get
            {
                return _NumberOfPoints;
            }
            set
            {
                _NumberOfPoints = value;
            }
        }

        /// <summary>
        /// Gets or sets the compression type
        /// </summary>
        [DataMember]
        public CompressionType CompressionType
        {
            get
            {
                return _CompressionType;
            }
            set
            {
                _CompressionType = value;
            }
        }

        /// <summary>
        /// Gets or sets the graph format
        /// </summary>
        [DataMember]
        public GraphFormat GraphFormat
        {
            get
            {
                return _GraphFormat;
            }
            set
            {
                _GraphFormat = value;
            }
        }

        /// <summary>
        /// Gets or sets whether the server will generate a time vector
        /// </summary>
        [DataMember]
        public bool GenerateTimeVector
        {
            get
            {
                return _GenerateTimeVector;
            }
            set
            {
                _GenerateTimeVector = value;
            }
        }

        /// <summary>
        /// Gets or sets whether the server will generate statistics
        /// </summary>
        [DataMember]
        public bool GenerateStatistics
        {
            get
            {
                return _GenerateStatistics;
            }
            set
            {
                _GenerateStatistics = value;
            }
        }

        /// <summary>
        /// Gets or sets whether channel optimization will be used
        /// </summary>
        [DataMember]
        public bool UseChannelOptimization
        {
            get
            {
                return _UseChannelOptimization;
            }
            set
            {
                _UseChannelOptimization = value;
            }
        }

        /// <summary>
        /// Gets or sets whether binary graph composing is required, regardless of the client'request
        /// </summary>
        [DataMember]
        public bool ForceBinaryGraphComposing
        {
            get
            {
                return _ForceBinaryGraphComposing;
            }
            set
            {
                _ForceBinaryGraphComposing = value;
            }
        }

        /// <summary>
        /// Gets or sets whether Summary1 graph composing is required, regardless of the client'request
        /// </summary>
        [DataMember]
        public bool ForceSummary1GraphComposing
        {
            get
            {
                return _ForceSummary1GraphComposing;
            }
            set
            {
                _ForceSummary1GraphComposing = value;
            }
        }

        /// <summary>
        /// Gets or sets whether the cycle based graph curving using cycle based optimizations will be used
        /// </summary>
        [DataMember]
        public bool SuppressCycleBasedGraphCurving
        {
            get
            {
                return _SuppressCycleBasedGraphCurving;
            }
            set
            {
                _SuppressCycleBasedGraphCurving = value;
            }
        }

        /// <summary>
        /// Gets or sets the energy event time range in cycles
        /// </summary>
        [DataMember]
        public int EnergyEventTimeRange
        {
            get
            {
                return _EnergyEventTimeRange;
            }
            set
            {
                _EnergyEventTimeRange = value;
            }
        }

        /// <summary>
        /// Gets a GraphRequest object using a given XML
        /// </summary>
        /// <param name="xmlNode">XML Node</param>
        /// <returns>GraphRequest object</returns>
        public static GraphRequest FromXmlNode(XmlNode xmlNode)
        {
            // Starts with a new empty GraphRequest objct 
            GraphRequest request = new GraphRequest(Guid.Empty);

            // Checks if the name is the needed one
            if (xmlNode.Name != "GraphRequest")
            {
                throw new InvalidXmlFormatException("The name of the request is invalid. The root item in the xml should be 'GraphRequest'");
            }

            // Gets the Version attribute
            string version = XmlNodeExtender.GetAttribute(xmlNode, "Version");
            if (string.IsNullOrEmpty(version))
            {
                throw new InvalidXmlFormatException("Version attribute missing");
            }

            try
            {
                // Parses the version string and checks it
                Version v = new Version(version);
                if (v != new Version(1, 0, 0, 0))
                {
                    throw new InvalidXmlFormatException("Version not supported");
                }
            }
            catch (Exception ex)
            {
                throw new InvalidXmlFormatException("Invalid syntax in Version attribute", ex);
            }

            // Gets the "Header"
            XmlNode headerNode = xmlNode.GetFirstNode("Header");
            // Header is required, but every element inside it is optional.
            if (headerNode == null)
            {
                // Throws an exception if missing
                throw new InvalidXmlFormatException("Header tag missing");
            }

            // Reads items from the header
            string startTime = headerNode.GetElementValue("StartTime");
            // StartTime is raw DateTime ticks (100 ns units from 0001-01-01), not a formatted
            // date. Ticks outside the DateTime range make the DateTime constructor throw
            // ArgumentOutOfRangeException rather than InvalidXmlFormatException.
            if (!string.IsNullOrEmpty(startTime))
            {
                long ticks;
                if (!long.TryParse(startTime, out ticks))
                {
                    throw new InvalidXmlFormatException("Invalid StartTime value");
                }
                request.StartTime = new DateTime(ticks);
            }

            // Gets the EndTime
            string endTime = headerNode.GetElementValue("EndTime");
            // EndTime uses the same tick format and range rule as StartTime.
            if (!string.IsNullOrEmpty(endTime))
            {
                long ticks;
                if (!long.TryParse(endTime, out ticks))
                {
                    throw new InvalidXmlFormatException("Invalid EndTime value");
                }
                request.EndTime = new DateTime(ticks);
            }

            // This uses StartTime and EndTime as read so far, and NumberOfPoints before the header
            // value is read. Example: a 10 s range gives 10 * 65 = 650 samples, and the default
            // 1000 points gives 500.
            TimeSpan TimeSpan = request.EndTime - request.StartTime;
            double NumOfSamples = ((TimeSpan.TotalSeconds) * MAX_FREQUENCY);
            double MaxValuesForClientRequests = (request.NumberOfPoints / 2.0);

            // Dont Allow forcing Summary1 for allowed data if numberOfposition is larger than  NumOfSamples 
            // Dont Allow forcing Summary1 for allowed data 
            bool AllowSummary1Request = NumOfSamples < MaxValuesForClientRequests;
            AllowSummary1Request = false;

            // Gets the LocalUTCTimeOffset if specified
            string localUTCTimeOffset = headerNode.GetElementValue("LocalUTCTimeOffset");
            if (!string.IsNullOrEmpty(localUTCTimeOffset))
            {
                long ticks;
                if (!long.TryParse(localUTCTimeOffset, out ticks))
                {
                    throw new InvalidXmlFormatException("Invalid LocalUTCTimeOffsetTicks value");
                }
                // The offset is ticks and may be negative.
                request.LocalUTCTimeOffset = TimeSpan.FromTicks(ticks);
            }

            // Gets the NumberOfPoints if specified
            string numberOfPoints = headerNode.GetElementValue("NumberOfPoints");

            // If we didn't get number of points, check the old naming convention
            if (string.IsNullOrEmpty(numberOfPoints))
            {
                // NumberOfValues is the older element name. It is read only when NumberOfPoints is
                // absent or empty, so NumberOfPoints wins when both are present.
                numberOfPoints = headerNode.GetElementValue("NumberOfValues");
            }

            if (!string.IsNullOrEmpty(numberOfPoints))
            {
                int val;
                if (!int.TryParse(numberOfPoints, out val))
                {
                    throw new InvalidXmlFormatException("Invalid NumberOfPoints value");
                }
                // The value is not checked here against MAXIMUM_NUMBER_OF_POINTS, nor for zero or
                // a negative number.
                request.NumberOfPoints = val;
            }

            // Get Graph Format if specified
            string graphFormatStr = headerNode.GetElementValue("GraphFormat");
            if (!string.IsNullOrEmpty(graphFormatStr))
            {
                // Enum.IsDefined with a string is case sensitive and only accepts member names, so
                // numeric strings and differently cased names are refused before Enum.Parse runs.
                if (!Enum.IsDefined(typeof(GraphFormat), graphFormatStr))
                {
                    throw new InvalidXmlFormatException("Invalid value for GraphFormat tag");
                }
                request.GraphFormat = (GraphFormat)Enum.Parse(typeof(GraphFormat), graphFormatStr);
            }

            // Get CompressionType if specified
            string compressionTypeStr = headerNode.GetElementValue("CompressionType");
            if (!string.IsNullOrEmpty(compressionTypeStr))
            {
                // Same rule as GraphFormat: only exact CompressionType member names are accepted.
                if (!Enum.IsDefined(typeof(CompressionType), compressionTypeStr))
                {
                    throw new InvalidXmlFormatException("Invalid value for CompressionType tag");
                }
                request.CompressionType = (CompressionType)Enum.Parse(typeof(CompressionType), compressionTypeStr);
            }

            // Get GenerateTimeVector if specified
            string generateTimeVectorStr = headerNode.GetElementValue("GenerateTimeVector");
            if (!string.IsNullOrEmpty(generateTimeVectorStr))
            {
                bool val;
                // bool.TryParse accepts "true" or "false" in any case, but not "1" or "0". The
                // same holds for the flags below.
                if (!bool.TryParse(generateTimeVectorStr, out val))
                {
                    throw new InvalidXmlFormatException("Invalid GenerateTimeVector value");
                }
                request.GenerateTimeVector = val;
            }

            // Get GenerateStatistics if specified
            string generateStatisticsStr = headerNode.GetElementValue("GenerateStatistics");
            if (!string.IsNullOrEmpty(generateStatisticsStr))
            {
                bool val;
                if (!bool.TryParse(generateStatisticsStr, out val))
                {
                    throw new InvalidXmlFormatException("Invalid GenerateStatistics value");
                }
                request.GenerateStatistics = val;
            }

            // Get ForceBinaryGraphComposing if specified
            string forceBinaryGraphStr = headerNode.GetElementValue("ForceBinaryGraphComposing");
            if (!string.IsNullOrEmpty(forceBinaryGraphStr))
            {
                bool val;
                if (!bool.TryParse(forceBinaryGraphStr, out val))
                {
                    throw new InvalidXmlFormatException("Invalid ForceBinaryGraphComposing value");
                }
                request.ForceBinaryGraphComposing = val;
            }

            // Get ForceSummary1GraphComposing if specified
            string ForceSummary1GraphComposingStr = headerNode.GetElementValue("ForceSummary1GraphComposing");
            if (!string.IsNullOrEmpty(ForceSummary1GraphComposingStr))
            {
                bool val;
                if (!bool.TryParse(ForceSummary1GraphComposingStr, out val))
                {
                    throw new InvalidXmlFormatException("Invalid ForceSummary1GraphComposing value");
                }
                request.ForceSummary1GraphComposing = val;
            }

            // Get SuppressCycleBasedGraphCurving if specified
            string suppressCycleBasedGraphCurvingStr = headerNode.GetElementValue("SuppressCycleBasedGraphCurving");
            if (!string.IsNullOrEmpty(suppressCycleBasedGraphCurvingStr))
            {
                bool val;
                if (!bool.TryParse(suppressCycleBasedGraphCurvingStr, out val))
                {
                    throw new InvalidXmlFormatException("Invalid SuppressCycleBasedGraphCurving value");
                }
                request.SuppressCycleBasedGraphCurving = val;
            }

            // Gets the parameters node
            XmlNode parametersNode = xmlNode.GetFirstNode("Parameters");

            // If missing, an exeption is thrown
            if (parametersNode == null)
            {
                // Parameters is required. An empty Parameters element gives a request with no
                // codes and raises no error.
                throw new InvalidXmlFormatException("Parameters tag missing");
            }

            // Iterates the parameters
            foreach (XmlNode parameterNode in parametersNode.GetNodes("Parameter"))
            {
                // Resets the list of codes to extract
                List<ParameterCode> ParameterCodeList = null;

                // Gets the parameter name
                string parameterName = parameterNode.InnerText;
                // The element text must be present, though only the PQSCADACodeID attribute
                // decides which codes are added.
                if (string.IsNullOrEmpty(parameterName))
                {
                    // Throws an exceptions is no parameter name
                    throw new InvalidXmlFormatException("Parameter name cannot be empty");
                }

                // Gets the PQScadaCodeId attribute
                string code = parameterNode.GetAttribute("PQSCADACodeID");
                if (string.IsNullOrEmpty(code))
                {
                    // Throws an exception if no code
                    throw new InvalidXmlFormatException("PQScadaCodeId cannot be empty");
                }

                // Gets the fenrobexCadaCodeItem, and checks its validity
                ParameterCodeList = CodeFactory.GenerateNewCodeItem(code);
                // An unknown code throws ArgumentException rather than InvalidXmlFormatException,
                // so callers catching only the latter will not see it.
                if (ParameterCodeList.Count == 0)
                {
                    throw new System.ArgumentException("Ilegal code " + code);
                }

                // If true rms code and force to pass true rms was made
                if (AllowSummary1Request
                    && ParameterCodeList[0] is VoltageCurrentCode
                    && ParameterCodeList[0].Group == CodesGroup.RMS
                    && ((VoltageCurrentCode)ParameterCodeList[0]).HarmonicsInCalculation == 0)
                {
                    // if so, change to TRUE_RMS added this code segment because some RMS graph can't render min/max.
                    for (int CodeIndex = 0; CodeIndex < ParameterCodeList.Count; CodeIndex++)
                    {
                        ParameterCodeList[CodeIndex].Group = CodesGroup.TrueRMS;
                    }
                }


                // Gets the Attributes attribute
                HashSet<CodesAttribute> attributes = new HashSet<CodesAttribute>();
                string attributesStr = parameterNode.GetAttribute("Attributes");
                // Without an Attributes attribute, the default is MinAverage plus MaxAverage.
                if (string.IsNullOrEmpty(attributesStr))
                {
                    // If the attribute is empty, gets the whole MinMaxAvg item
                    attributes.Add(CodesAttribute.Min);
                    attributes.Add(CodesAttribute.Max);
                }
                else
                {
                    // Iterates the attributers
                    string[] attributeStrArray = attributesStr.Split(new char[] { ',' });
                    // Splitting is on ',' with no trimming, so "MinAverage, MaxAverage" fails on "
                    // MaxAverage". Repeated names collapse because the set is a HashSet.
                    foreach (string attributeStr in attributeStrArray)
                    {
                        // Checks ther parameter attribute
                        if (!Enum.IsDefined(typeof(CodesAttribute), attributeStr))
                        {
                            // Throws an exception if not valid
                            throw new InvalidXmlFormatException("Invalid value for parameter attribute");
                        }

                        // Adds the attribute to a set of attributes
                        attributes.Add((CodesAttribute)Enum.Parse(typeof(CodesAttribute), attributeStr));
                    }
                }

                // For each attribute in the requested set of attributes
                foreach (CodesAttribute attribute in attributes)
                {
                    // Iterates the list of codes to extract
                    foreach (ParameterCode parameter in ParameterCodeList)
                    {
                        // A code whose attribute is MinMaxAvg or NormalCode matches every
                        // requested attribute. With two attributes it is passed to AddNewCode
                        // twice.
                        if ((parameter.ParameterAttribute == attribute) || (parameter.ParameterAttribute == CodesAttribute.MinMaxAvg) || (parameter.ParameterAttribute == CodesAttribute.Base))
                        {
                            // Adds the code to the codes collection
                            request.CodesCollection.AddNewCode(parameter);
                        }
                    }
                }
            }

            return request;
        }
    }
}
