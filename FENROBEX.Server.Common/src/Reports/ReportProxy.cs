/*
 * Loads a report factory assembly and drives it and the reports it creates through reflection,
 * looking up every member by name. The only instance is built on first access and loads the
 * factory once. It tries the Program Files (x86) folder first and then the plain Program Files
 * folder, unless a configured folder holds the factory DLL. Scan asks the factory for installed
 * reports, turns each result into a ReportInfo and creates every report to read its Code. Callers
 * then create a report with GetReportInstance, read its parameters and formats, set values,
 * exchange requests and responses, and write the output to a stream.
 */
namespace FENROBEX.Server.Common.Reports
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using System.Reflection;

    using FENROBEX.Logger;

    /// <summary>
    /// A proxy class to extract reports from the "reports" DLL and organize them in FENROBEX format.
    /// </summary>
    public class ReportProxy
    {
        /// <summary>
        /// Subfolders probed under the chosen Program Files root, in the order Dorrator, PQE,
        /// Neptune; the first one that holds the factory DLL wins.
        /// </summary>
        private const string ASSEMBLY_FILE_PATH_DORRATOR   = "Dorrator\\Investigator";
        private const string ASSEMBLY_FILE_PATH_PQE      = "PQE\\Investigator";
        private const string ASSEMBLY_FILE_PATH_NEPTUNE  = "Neptune\\Investigator";
        /// <summary>
        /// Stripped from the Program Files path when looking for the 64-bit root, so "C:\Program
        /// Files (x86)" becomes "C:\Program Files".
        /// </summary>
        private const string X86_POSTFIX                 = "(x86)";

        private const string REPORT_FACTORY_DLL        = "FENROBEX.ReportModel.dll";
        private const string REPORT_FACTORY_TYPE       = "FENROBEX.ReportModel.ReportFactory";
        /// <summary>
        /// Name of the getter of the factory's static Instance property, invoked directly as a
        /// method.
        /// </summary>
        private const string FACTORY_INSTANCE          = "get_Instance";
        private const string FACTORY_CREATE_REPORT     = "CreateReport";
        private const string FACTORY_GET_REPORTS       = "GetAllReportsInstalled";

        /// <summary>
        /// Member names looked up on each report object: ParametersSupported and FormatsSupported
        /// are fetched as methods, DefaultOutputFormat as a property.
        /// </summary>
        private const string REPORT_GET_SUPPORTED_PARAMETERS = "ParametersSupported";
        private const string REPORT_GET_DEFAULT_OUTPUT_FORMAT= "DefaultOutputFormat";
        private const string REPORT_SUPPORTED_FORMATS        = "FormatsSupported";

        private const string REPORT_GET_NEXT_REQUEST   = "GetNextRequest";
        private const string REPORT_SET_CURRENT_REPONSE= "SetCurrentResponse";

        private const string REPORT_WRITE_OUTPUT_TO_STREAM      = "WriteOutputToStream";
        private const string REPORT_SET_PARAMETER_CONFIGURATION = "SetConfigurationParameter";

        public delegate void ReportExecutionStatusDelegate(int result, object value, string paramKey);
        public event ReportExecutionStatusDelegate ReportExecutionStatusChanged;

        private static readonly ReportProxy _self = new ReportProxy();

        /// <summary>
        /// Stays null when neither load attempt in the constructor succeeded; Scan checks this and
        /// returns null.
        /// </summary>
        private readonly Type _reportFactoryType;
        private readonly Object _reportFactory;
        private SolsaVelLog _Log;
        /// <summary>
        /// Records which probe loaded the factory: false for the first attempt, true for the retry;
        /// it stays false if both attempts failed.
        /// </summary>
        private bool _Is64BitPath;

        /// <summary>
        /// Extracts the values of the IReportParameter interface and assign them in the
        /// FENROBEX varient of this interface.
        /// We do this in order to easily expose this class to Power Quality Expert, enabling us
        /// to share the same Reports.
        /// </summary>
        /// <param name="parameter">the object is the type of IReportParameter, which is defined in an external
        /// assembly.</param>
        /// <returns>A ReportParameter class object, which can be shared across Power Quality Expert.</returns>
        private static ReportParameter TranslateReportParameter(Object parameter)
        {
            // Each field named by a ReportParameter constant must exist on the external object and
            // have the cast type, otherwise the translation throws.
            var reportParameter = new ReportParameter()
            {
                Code = (string)parameter.GetType().GetField(ReportParameter.CODE).GetValue(parameter)
            };


            Type paramType = (Type)parameter.GetType().GetField(ReportParameter.TYPE).GetValue(parameter);
            reportParameter.ParameterType = TranslateTypeToParameterType(paramType);

            reportParameter.IsMandatory = (bool)parameter.GetType().GetField(ReportParameter.IS_MANDATORY).GetValue(parameter);
            reportParameter.HasLimits = (bool)parameter.GetType().GetField(ReportParameter.HAS_LIMITS).GetValue(parameter);
            // The list is taken over as the same reference, and a null field value stays null.
            reportParameter.DiscreteValues = (List<string>)parameter.GetType().GetField(ReportParameter.DISCRETE_VALUES).GetValue(parameter);

            return reportParameter;
        }

        /// <summary>
        /// Maps the enum back to the CLR type used to close SetConfigurationParameter&lt;T&gt;;
        /// Unknown and any unlisted value fall back to string.
        /// </summary>
        private static Type TranslateParameterTypeToType(ParameterType paramType)
        {
            switch (paramType)
            {
                case ParameterType.Bool:
                    return typeof(bool);

                case ParameterType.Char:
                    return typeof(char);

                case ParameterType.DateTime:
                    return typeof(DateTime);

                case ParameterType.Decimal:
                    return typeof(decimal);

                case ParameterType.Double:
                    return typeof(double);

                case ParameterType.Float:
                    return typeof(float);

                case ParameterType.Int:
                    return typeof(int);

                case ParameterType.List:
                    // The non-generic list interface, so any list or array value can be passed.
                    return typeof(IList);

                case ParameterType.String:
                    return typeof(string);

                case ParameterType.StringList:
                    return typeof(List<string>);

                case ParameterType.TimeSpan:
                    return typeof(TimeSpan);

                case ParameterType.Unknown:
                    return typeof(string);
            }

            return typeof (string);
        }

        /// <summary>
        /// Passes the value through unchanged without converting it; only a null value is rejected,
        /// so the caller must supply an object whose runtime type already fits the type chosen for
        /// it.
        /// </summary>
        private static object TranslateParameterValueToType(ParameterType paramType, object value)
        {
            object o = value;
            if (o == null)
            {
                throw new NullReferenceException("No value to convert");
            }

            return o;
        }

        /// <summary>
        /// Matches exact types only, so a derived or similar type such as long or string[] gives
        /// Unknown. No type maps to ParameterType.List, so IList also ends up as Unknown.
        /// </summary>
        public static ParameterType TranslateTypeToParameterType(Type type)
        {
            if (type == typeof(int))
                return ParameterType.Int;

            if (type == typeof(double))
                return ParameterType.Double;

            if (type == typeof(float))
                return ParameterType.Float;

            if (type == typeof(decimal))
                return ParameterType.Decimal;

            if (type == typeof(char))
                return ParameterType.Char;

            if (type == typeof(string))
                return ParameterType.String;

            if (type == typeof(DateTime))
                return ParameterType.DateTime;

            if (type == typeof(TimeSpan))
                return ParameterType.TimeSpan;

            if (type == typeof(bool))
                return ParameterType.Bool;

            if (type == typeof(List<string>))
                return ParameterType.StringList;

            return ParameterType.Unknown;
        }

        /// <summary>
        /// Parses the code case-sensitively against the enum names; any parse failure, including a
        /// null or unmatched code, is swallowed and yields Unknown.
        /// </summary>
        public static ReportParameterCode TranslateCodeToParameterCode(string code)
        {
            ReportParameterCode parameterCode= ReportParameterCode.Unknown;
            try
            {
                  parameterCode = (ReportParameterCode)Enum.Parse(typeof(ReportParameterCode), code);
            }
            catch
            {}

            return parameterCode;
        }

        private static ICollection<ReportParameter> TranslateReportParameterCollection(ICollection parameters)
        {
            var reportParameterCollection = new List<ReportParameter>();
            // A null collection from the report is treated as having no parameters.
            if (parameters == null)
            {
                return reportParameterCollection;
            }

            foreach (var parameter in parameters)
            {
                var reportParameter = TranslateReportParameter(parameter);
                reportParameterCollection.Add(reportParameter);
            }

            return reportParameterCollection;
        }

        private static ReportInfo TranslateReportInfo(Object info)
        {
            var reportInfo = new ReportInfo()
            {
                AssemblyPath = (string)info.GetType().GetField(ReportInfo.ASSEMBLY_PATH).GetValue(info),
                ReportClassTypeFullName = (string)info.GetType().GetField(ReportInfo.FULL_NAME).GetValue(info)
            };

            return reportInfo;
        }

        /// <summary>
        /// Expects a non-null collection; each element is read through the ASSEMBLY_PATH and
        /// FULL_NAME fields in TranslateReportInfo.
        /// </summary>
        private static ICollection<ReportInfo> TranslateToReportInfoCollection(ICollection parameters)
        {
            var reportInfoCollection = new List<ReportInfo>();

            foreach (var parameter in parameters)
            {
                var reportInfo = TranslateReportInfo(parameter);
                reportInfoCollection.Add(reportInfo);
            }

            return reportInfoCollection;
        }

        /// <summary>
        /// Initializes an instance of the Report Proxy.
        /// </summary>
        private ReportProxy()
        {
            _Log = new SolsaVelLog("System");

            // The first attempt uses the Program Files (x86) root, because GetInvestigatorPath
            // uses ProgramFilesX86 when the flag is false.
            bool is64BitPath = false;

            // If no folder holds the DLL, the path is empty and Path.Combine leaves only the bare
            // DLL file name.
            string path = GetReportFactoryPath(is64BitPath, _Log);

            FileInfo fileInfo = null;
            try
            {
                fileInfo = new FileInfo(path);
                var reportAssembly = Assembly.LoadFrom(path);

                _reportFactoryType = reportAssembly.GetType(REPORT_FACTORY_TYPE);
                _reportFactory = _reportFactoryType.GetMethod(FACTORY_INSTANCE).Invoke(_reportFactoryType, null);
                _Is64BitPath = false;
            }
            catch (Exception )
            {
                // Any failure in the first attempt, including a missing file, a missing type or a
                // failing Instance getter, leads to a retry with the Program Files root that has
                // "(x86)" removed.
                is64BitPath = true;

                try
                {
                    path = GetReportFactoryPath(is64BitPath, _Log);

                    fileInfo = new FileInfo(path);
                    var reportAssembly = Assembly.LoadFrom(path);

                    _reportFactoryType = reportAssembly.GetType(REPORT_FACTORY_TYPE);
                    _reportFactory = _reportFactoryType.GetMethod(FACTORY_INSTANCE).Invoke(_reportFactoryType, null);
                    _Is64BitPath = true;

                    System.Diagnostics.Trace.WriteLine("FENROBEX - Found reports in path: " + fileInfo.Directory.FullName);
                    _Log.Report(LogType.Info, "Found reports in path:" + fileInfo.Directory.FullName, "system");

                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine("FENROBEX - Could not find reports. Received exception: " + ex.Message);
                    _Log.Report(LogType.Error, "Could not find reports in path:" + fileInfo.Directory.FullName, ex, "system");
                }

            }
        }

        /// <summary>
        /// Property to extract the instance of Report Proxy.
        /// </summary>
        public static ReportProxy Instance
        {
            // Reading this triggers the static initializer, so the constructor and its assembly
            // loading run on first use.
            get { return _self; }
        }

        private void FireReportExecutionStatusChanged(int result, object value, string paramKey)
        {
            // With no subscribers the event is null, and the notification is skipped.
            if (ReportExecutionStatusChanged != null)
            {
                ReportExecutionStatusChanged(result, value, paramKey);
            }
        }

        public static string GetInvestigatorPath(SolsaVelLog Log)
        {
            // Uses the flag of whichever probe succeeded in the constructor, so callers search the
            // same Program Files root the factory was loaded from.
            return GetInvestigatorPath(_self._Is64BitPath, Log);
            
        }

        private static string GetInvestigatorPath(bool is64Bit, SolsaVelLog Log)
        {
            try
            {
                var configFile = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

                var strArg = string.Empty;
                try
                {
                    // The configured folder takes precedence over the Program Files search, but
                    // only if it actually contains the factory DLL. A lookup that throws is
                    // logged, and the search continues with the defaults.
                    strArg = configFile.AppSettings.Settings["ReportsFolderPath"].Value;
                }
                catch (Exception ex)
                {
                    Log.Report(LogType.Error, "Failed to parse reports path string", ex, "system");
                    System.Diagnostics.Trace.WriteLine("Failed to parse reports path string", ex.Message);
                }
                
                if (!string.IsNullOrEmpty(strArg))
                {
                    var filePath = Path.Combine(strArg, REPORT_FACTORY_DLL);
                    if (File.Exists(filePath))
                    {
                        return strArg;
                    }

                    Log.Report(LogType.Error, "Reports dll could not find in the specific directory " + strArg, "system");
                    System.Diagnostics.Trace.WriteLine("Reports dll could not find in the specific directory " + strArg);
                }

                var strPath = string.Empty;
                if (is64Bit)
                {
                    var sss = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                    int index = sss.IndexOf(X86_POSTFIX);
                    string programFilesPath = sss;
                    // An index of 0 or -1 leaves the path unchanged. Otherwise everything from
                    // "(x86)" on is cut off and the trailing space is trimmed.
                    if (index > 0)
                    {
                        programFilesPath = sss.Substring(0, index).Trim();
                    }
                    strPath = programFilesPath;
                }
                else
                {
                    // When the flag is false, the search uses the Program Files (x86) folder.
                    strPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
                }

                string fullAlternativePath = string.Empty;
                string fullPath = string.Empty;

                fullAlternativePath = Path.Combine(strPath, ASSEMBLY_FILE_PATH_DORRATOR);
                fullPath = Path.Combine(fullAlternativePath, REPORT_FACTORY_DLL);
                if (File.Exists(fullPath))
                {
                    return fullAlternativePath;
                }

                fullAlternativePath = Path.Combine(strPath, ASSEMBLY_FILE_PATH_PQE);
                fullPath = Path.Combine(fullAlternativePath, REPORT_FACTORY_DLL);
                if (File.Exists(fullPath))
                {
                    return fullAlternativePath;
                }

                fullAlternativePath = Path.Combine(strPath, ASSEMBLY_FILE_PATH_NEPTUNE);
                fullPath = Path.Combine(fullAlternativePath, REPORT_FACTORY_DLL);
                if (File.Exists(fullPath))
                {
                    return fullAlternativePath;
                }

                // None of the three subfolders holds the DLL; the method falls through to return
                // an empty string.
                System.Diagnostics.Trace.WriteLine("FENROBEX - Could not get Investigator path.");
                Log.Report(LogType.Error, "FENROBEX - Could not get Investigator path.", "system");
            }
            catch (Exception exception2)
            {
                System.Diagnostics.Trace.WriteLine("FENROBEX - Could not get Investigator path. Exception: " + exception2.Message);
            }

            // Callers receive an empty string on every failure path, never null.
            return string.Empty;
        }



        private static string GetReportFactoryPath(bool is64Bit, SolsaVelLog Log)
        {
            return Path.Combine(GetInvestigatorPath(is64Bit, Log), REPORT_FACTORY_DLL);
        }

        /// <summary>
        /// Scans a folder for valid PQ reports.
        /// </summary>
        /// <param name="path">The path with the reports</param>
        /// <returns>A list of assemblies. (assmeblies that contains invalid reports will not be returned).</returns>
        public ICollection<ReportInfo> Scan(string path)
        {
            if (_reportFactoryType == null)
            {
                return null;
            }

            var scanMethod = _reportFactoryType.GetMethod(FACTORY_GET_REPORTS);

            System.Diagnostics.Trace.WriteLine("FENROBEX - Retrieving report collection.");

            // The factory is called with the folder and a true flag; the returned collection is
            // cast to ICollection and its elements are read through reflected fields.
            ICollection reports = (ICollection)scanMethod.Invoke(_reportFactory, new object[] { path, true });

            System.Diagnostics.Trace.WriteLine("FENROBEX - Got report collection from path " + path +". Number of reports retrieved is "+ reports.Count);

            var reportInfoCollection = TranslateToReportInfoCollection(reports);

            // Creates every scanned report through the factory, so a single report that cannot be
            // created makes the whole scan throw.
            return RetrieveInformationOnEachReport(reportInfoCollection);
        }

        /// <summary>
        /// Scans the Investigator folder for valid PQ reports.
        /// </summary>
        /// <returns>A list of assemblies. (assmeblies that contains invalid reports will not be returned).</returns>
        public ICollection<ReportInfo> Scan()
        {
            if (_reportFactoryType == null)
            {
                return null;
            }

            var scanMethod = _reportFactoryType.GetMethod(FACTORY_GET_REPORTS);

            System.Diagnostics.Trace.WriteLine("FENROBEX - Retrieving report collection.");

            // Same as Scan(string), except that the folder comes from the same lookup that located
            // the factory.
            var path = GetInvestigatorPath(_Log);
            ICollection reports = (ICollection)scanMethod.Invoke(_reportFactory, new object[] { path, true });

            System.Diagnostics.Trace.WriteLine("FENROBEX - Got report collection from path: "+path + ". Number of reports retrieved is " + reports.Count);

            var reportInfoCollection = TranslateToReportInfoCollection(reports);

            return RetrieveInformationOnEachReport(reportInfoCollection);
        }


        /// <summary>
        ///  Extracts a report from a given assembly path.
        /// </summary>
        /// <param name="reportInfo">Path to the DLL that contains a PQ report and the full name of the class type, which implements IReport interface.</param>
        /// <returns>An instance of an IReport implementation, of type object</returns>
        /// <exception cref="TargetInvocationException">if the the report factory failed to extract the report, this exception
        /// may be thrown when creating the report.</exception>
        public object GetReportInstance(ReportInfo reportInfo)
        {
            // Checked before the factory call, so a moved assembly gives a clear
            // FileNotFoundException instead of a reflection error. The method relies on the
            // factory having loaded in the constructor.
            if (!File.Exists(reportInfo.AssemblyPath))
                throw new FileNotFoundException("Report assembly has been moved or deleted. Report assembly is expected at :" + reportInfo.AssemblyPath);

            Version version = FENROBEXGlobal.Version;
            object report = null;
            // Selects the CreateReport overload that takes three strings: the assembly path, the
            // full class name and the text of FENROBEXGlobal.Version.
            var createReportMethod = _reportFactoryType.GetMethod(FACTORY_CREATE_REPORT, new Type[] {typeof (string), typeof (string), typeof(string)});
            report = createReportMethod.Invoke(_reportFactory, new object[] { reportInfo.AssemblyPath, reportInfo.ReportClassTypeFullName, version.ToString() });

            // A null result from the factory is turned into an exception, so every caller of this
            // method can assume a non-null report.
            if (report == null)
            {
                throw new NullReferenceException("Report creation failed. cannot retrieve parameters");
            }

            return report;
        }

        /// <summary>
        /// Gets only user defined parameters from the report. Excluding all automatic built in parameters.
        /// </summary>
        private ICollection<ReportParameter> GetUserDefinedParams(object report)
        {
            var allParameters = GetAllReportParameters(report);

            var userDefinedParams = FilterOnlyUserDefinedParameters(allParameters);

            return userDefinedParams;
        }

        public ICollection<ReportParameter> GetUserDefinedParams(ReportInfo reportInfo)
        {            
            // Creates a new report instance on every call; the instance is used only to read its
            // parameters.
            var report = GetReportInstance(reportInfo);

            var userDefinedParams = GetUserDefinedParams(report);

            return userDefinedParams;
        }

        public ICollection<ReportParameter> GetAutomaticDefinedParams(object report)
        {
            // Returns the complement of GetUserDefinedParams; each parameter lands in exactly one
            // of the two sets.
            var allParameters = GetAllReportParameters(report);

            var automaticDefinedParams = FilterOnlyAutomaticParameters(allParameters);

            return automaticDefinedParams;
        }

        public string GetDefaultOutputFormat(ReportInfo reportInfo)
        {
            var report = GetReportInstance(reportInfo);
            if (report == null)
            {
                throw new NullReferenceException("Report was null");
            }

            var outputFormat = GetDefaultOutputFormat(report);

            return outputFormat;
        }

        public string GetDefaultOutputFormat(object report)
        {
            var reportType = report.GetType();
            PropertyInfo property = reportType.GetProperty(REPORT_GET_DEFAULT_OUTPUT_FORMAT);
            // The property value is converted to text and lowercased, so a value printed as "PDF"
            // comes back as "pdf". A null property value throws here.
            string workSheet = property.GetValue(report, null).ToString().ToLower();
            return workSheet;
        }

        public List<string> GetAllSupportedOutputFormats(ReportInfo reportInfo)
        {
            var report = GetReportInstance(reportInfo);
            return GetAllSupportedOutputFormats(report);
        }

        private static List<string> GetAllSupportedOutputFormats(object report)
        {
            var reportType = report.GetType();
            var formatMethod = reportType.GetMethod(REPORT_SUPPORTED_FORMATS);
            // FormatsSupported is invoked as a parameterless method, and its result must be a
            // string array.
            var supportedFormatsSet = (string[])formatMethod.Invoke(report, null);
            return supportedFormatsSet.ToList();
        }

        public void SetParametersToReport(Object report, List<ReportParamValue> parameters)
        {
            var reportType = report.GetType();

            foreach (var parameter in parameters)
            {
                // The enum decides which closed generic is called. For example, ParameterType.Int
                // closes SetConfigurationParameter<int>, and the call is then made with the name
                // and the boxed int. A value whose runtime type does not fit makes Invoke throw
                // ArgumentException.
                Type valueType = TranslateParameterTypeToType(parameter.Type);
                Object value = TranslateParameterValueToType(parameter.Type, parameter.Value);

                var setConfigurationMethod = reportType.GetMethod(REPORT_SET_PARAMETER_CONFIGURATION);
                var genericMethodInstance = setConfigurationMethod.MakeGenericMethod(valueType);
                var result = (int)genericMethodInstance.Invoke(report, new object[] { parameter.Name, value });

                // The int returned by the report is raised per parameter. The event receives the
                // parameter name in its value slot and the text of the value in its paramKey slot.
                FireReportExecutionStatusChanged(result, parameter.Name, parameter.Value.ToString());
            }
        }

        public static string GetNextRequest(object report)
        {
            var reportType = report.GetType();

            var getNextRequestMethod = reportType.GetMethod(REPORT_GET_NEXT_REQUEST);

            // The report's GetNextRequest is always called with an empty string argument, and its
            // result is cast to string.
            var nextCommand = (string)getNextRequestMethod.Invoke(report, new object[] { string.Empty });

            return nextCommand;
        }

        public static int SetCurrentResponse(object report, string response)
        {
            var reportType = report.GetType();
            var setCurrentResponseMethod = reportType.GetMethod(REPORT_SET_CURRENT_REPONSE);
            // The response goes in as the first argument and null as the second; the report's int
            // result is returned unchanged.
            var result = (int)setCurrentResponseMethod.Invoke(report, new object[] { response, null });

            return result;
        }

        public static int WriteOutputToStream(object report, Stream stream, string ReportOutputFormat)
        {
            var reportType = report.GetType();
            // Picks the overload taking a Stream and a format string; the int the report returns
            // is passed back to the caller.
            var writeOutputToStreamMethod = reportType.GetMethod(REPORT_WRITE_OUTPUT_TO_STREAM, new Type[] { typeof(Stream), typeof(string) });

            var result = (int)writeOutputToStreamMethod.Invoke(report, new object[] { stream, ReportOutputFormat });

            return result;
        }

        public static int RegisterToChangeStatusEvent(object report)
        {
            var reportType = report.GetType();
            reportType.GetEvent("StatusChanged");
            // Reads the report's Status property through its getter and returns that object's
            // Progress field, which must be a byte, widened to int.
            var getStatusMethod = reportType.GetMethod("get_Status");
            var childStatus = getStatusMethod.Invoke(report, null);

            var progress = (byte)childStatus.GetType().GetField("Progress").GetValue(childStatus);

            return (int)progress;
        }


        private static ICollection<ReportParameter> GetAllReportParameters(object report)
        {
            ICollection<ReportParameter> translatedParameters = null;
            try
            {
                var reportType = report.GetType();

                var methodInfo = reportType.GetMethod(REPORT_GET_SUPPORTED_PARAMETERS);

                // Failures inside the report surface as TargetInvocationException and are rethrown
                // unchanged for the caller.
                var parameters = (ICollection)methodInfo.Invoke(report, null);

                translatedParameters = TranslateReportParameterCollection(parameters);

            }
            catch (TargetInvocationException)
            {
                throw;
            }

            return translatedParameters;
        }

        /// <summary>
        /// Keeps the report's order and drops every parameter that IsUserDefinedParam classes as
        /// automatic.
        /// </summary>
        private static ICollection<ReportParameter> FilterOnlyUserDefinedParameters(IEnumerable<ReportParameter> reportParameters)
        {
            var filteredParameters = new List<ReportParameter>();

            foreach (var parameter in reportParameters)
            {
                if (IsUserDefinedParam(parameter))
                {
                    filteredParameters.Add(parameter);
                }
            }

            return filteredParameters;
        }

        private static ICollection<ReportParameter> FilterOnlyAutomaticParameters(IEnumerable<ReportParameter> reportParameters)
        {
            var filteredParameters = new List<ReportParameter>();

            foreach (var parameter in reportParameters)
            {
                if (!IsUserDefinedParam(parameter))
                {
                    filteredParameters.Add(parameter);
                }
            }

            return filteredParameters;
        }

        /// <summary>
        /// The listed codes are filled in automatically. Any other code, including a null code,
        /// counts as user defined, so "START_TIME" gives false while an unlisted code gives true.
        /// </summary>
        private static bool IsUserDefinedParam(ReportParameter parameter)
        {
            switch (parameter.Code)
            {
                case "END_TIME":
                case "EVENT_ID":
                case "EVENT_MAX_DEVIATION":
                case "EVENT_MAX_VALUE":
                case "EVENT_SEVERITY":
                case "EVENT_TYPE_CODE":
                case "PHASES_MASK":
                case "START_TIME":
                case "TARGET_COMPONENTS":
                case "UNITS":
                case "VERSION":
                case "VIRTUAL_NAME":
                case "SITE_VIRTUAL_NAME":
                    return false;
            }

            return true;
        }

        private ICollection<ReportInfo> RetrieveInformationOnEachReport(ICollection<ReportInfo> reportInfoCollection)
        {
            // Changes the ReportInfo items in place and returns the same collection; a report that
            // cannot be created stops the loop with an exception.
            foreach (var report in reportInfoCollection)
            {
                object r = GetReportInstance(report);

                var type = r.GetType();

                // Reads the report's public Code property by reflection; the report type must have
                // this property, or the lookup fails.
                report.Code = (string)type.GetProperty("Code").GetValue(r, null);
            }

            return reportInfoCollection;
        }

        private object ConvertToParameterType(string p, ParameterType parameterType)
        {
            object o;
            switch (parameterType)
            {
                case ParameterType.Int:
                    o = int.Parse(p);
                    break;

                case ParameterType.Double:
                    o = double.Parse(p);
                    break;

                case ParameterType.Float:
                    o = float.Parse(p);
                    break;

                case ParameterType.Decimal:
                    o = decimal.Parse(p);
                    break;

                case ParameterType.Bool:
                    o = bool.Parse(p);
                    break;

                case ParameterType.Char:
                    o = p.ToCharArray();
                    break;

                case ParameterType.DateTime:
                    o = DateTime.Parse(p);
                    break;

                case ParameterType.TimeSpan:
                    o = TimeSpan.Parse(p);
                    break;

                case ParameterType.List:
                    o = p.Split(',');
                    break;

                case ParameterType.String:
                    o = p;
                    break;

                case ParameterType.Unknown:
                default:
                    throw new ArgumentException("Type unsupported, cannot convert this type");
            }
            return o;
        }
    }
}
