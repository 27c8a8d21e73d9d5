/*
 * Sets up four Serilog logging channels (general, diagnostic, performance and error) once per
 * process and routes the static log calls to them. InitLog takes configuration from a log folder.
 * Each channel gets its own JSON settings only when all three channel files exist there; otherwise
 * every channel shares the general logger. The general logger in turn falls back to a
 * logSettings.json beside the assembly, or to a CSV file logger built in code. Each channel pairs
 * a Serilog ILogger with an ISinkLogger (FileLogger or CommonLogger) that shapes the entry before
 * it is written. Diagnostic and error calls do nothing until a general logger exists.
 */
using Microsoft.Data.SqlClient;
using FENROBEX.Logging.Enum;
using FENROBEX.Logging.Sink;
using FENROBEX.Logging.SinksLoggers;
using Serilog;
using Serilog.Events;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Linq;
using Microsoft.Extensions.Configuration;
using FENROBEX.Logging.LogEntry;

namespace FENROBEX.Logging
{
    public class Logger
    {
        /// <summary>
        /// Also matched by substring when searching the assembly folder, so any JSON file whose
        /// name contains this text qualifies.
        /// </summary>
        public const string GENERAL_LOG_CONF_FILE_NAME = "logSettings.json";
        private const string DIAGNOSTIC_LOG_CONF_FILE_NAME = "diagnosticLogSettings.json";
        private const string PERF_LOG_CONF_FILE_NAME = "perfLogSettings.json";
        private const string ERROR_LOG_CONF_FILE_NAME = "errorLogSettings.json";
        /// <summary>
        /// Subfolder that receives the data files. It is created under the log folder and also used
        /// for the fallback paths next to the assembly.
        /// </summary>
        private const string LOG_DATA_DIRECTORY_NAME = "LOG_DATA";
        /// <summary>
        /// Folder beside the entry assembly from which CopyLogConfigurations takes the general
        /// settings file.
        /// </summary>
        public static string LogDirectoryName { get; } = "Logs";
        private const string LOG_CONF_DIRECTORY_NAME = "LOGS";
        /// <summary>
        /// The General channel uses this name as is; other channels get their type name prefixed,
        /// e.g. Perflog.csv.
        /// </summary>
        private const string LOG_FILE_NAME = "log.csv";
        private const string LOG_FILE_NAME_WITHOUT_EXTENSION = "log";
        /// <summary>
        /// Prefixed the same way for non-General channels, e.g. Errorlog.db.
        /// </summary>
        private const string LOG_DB_NAME = "log.db";
        private const string ADD_ONS = "AddOns";

        /// <summary>
        /// Per-channel Serilog loggers. Any still null after setup are pointed at _generalLogger by
        /// SetSinks.
        /// </summary>
        private static ILogger _generalLogger;
        private static ILogger _perfLogger;
        private static ILogger _errorLogger;
        private static ILogger _diagnosticLogger;

        /// <summary>
        /// Formatting strategies paired with the loggers above. The three channel sinks fall back
        /// to _defaultSinkLogger when their own settings file is missing or fails to load.
        /// </summary>
        private static ISinkLogger _defaultSinkLogger;
        private static ISinkLogger _diagnosticSinkLogger;
        private static ISinkLogger _perfSinkLogger;
        private static ISinkLogger _errorSinkLogger;

        /// <summary>
        /// Layer stamped on entries by the overloads that take no layer argument.
        /// </summary>
        private static string _softwareLayer;

        /// <summary>
        /// With isBuiltInCode the JSON files are not parsed as Serilog settings; every channel
        /// instead gets a code-built CSV logger at logLevelEnum, writing under LOG_DATA in the log
        /// folder.
        /// </summary>
        public static void InitLog(string logFolderPath = null, bool isAutoSearchAddOnLogInCasePathNotKnown = false,
            string softwareLayer = null, bool isBuiltInCode = false, LogLevelEnum logLevelEnum = LogLevelEnum.Verbose)
        {
            // When this flag is true the method returns at once and creates no logger.
            if (isAutoSearchAddOnLogInCasePathNotKnown)
            {
                return;
            }

            // Set-up runs only while neither the general logger nor the diagnostic sink exists.
            // Once either is set, repeated calls change nothing, including the stored layer.
            if (_generalLogger == null && _diagnosticSinkLogger == null)
            {
                _softwareLayer = softwareLayer;
                string handledFolderError = null;
                Exception origException = null;

                if (string.IsNullOrEmpty(logFolderPath) && isAutoSearchAddOnLogInCasePathNotKnown)
                {
                    try
                    {
                        var dirInfo = new DirectoryInfo(Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath));
                        var dirName = dirInfo.Name;
                        var root = dirInfo.Root;
                        while (!dirName.Equals(ADD_ONS))
                        {
                            if (dirInfo.Equals(root))
                            {
                                break;
                            }
                            else
                            {
                                dirInfo = dirInfo.Parent; //upwards
                                if (dirInfo != null)
                                {
                                    dirName = dirInfo.Name;
                                }
                            }
                        }

                        if (dirInfo.Name.Equals(ADD_ONS))
                        {
                            logFolderPath = Path.Combine(dirInfo.Parent.FullName, LOG_CONF_DIRECTORY_NAME);
                        }
                    }
                    catch (Exception e)
                    {
                        logFolderPath = null;
                        handledFolderError = "Error auto find log directory";
                        origException = e;
                    }
                }

                // With no usable folder, all four channels share whatever general logger
                // CreateGeneralLogger finds or builds: the sinks are shared here, and the ILoggers
                // are shared by SetSinks.
                if (string.IsNullOrEmpty(logFolderPath) || (!Directory.Exists(logFolderPath)))
                {
                    CreateGeneralLogger(null, LOG_DATA_DIRECTORY_NAME, isBuiltInCode, logLevelEnum);

                    _diagnosticSinkLogger = _defaultSinkLogger;
                    _perfSinkLogger = _defaultSinkLogger;
                    _errorSinkLogger = _defaultSinkLogger;

                    if (handledFolderError != null)
                    {
                        var infoToLog = new LogEntryBase() { Message = handledFolderError, Exception = origException };
                        _defaultSinkLogger.WriteToLog(_generalLogger, infoToLog, LogEventLevel.Error);
                    }

                    SetSinks();
                    return;
                }

                // For built-in code the folder itself is passed on, because GetLogger only derives
                // a folder from this value. For example, C:\Logs ends up writing to
                // C:\Logs\LOG_DATA\log.csv.
                string folderLogConfPath = isBuiltInCode ? logFolderPath : Path.Combine(logFolderPath, GENERAL_LOG_CONF_FILE_NAME);
                string folderDiagnosticLogConfPath = Path.Combine(logFolderPath, DIAGNOSTIC_LOG_CONF_FILE_NAME);
                string folderPerfLogConfPath = Path.Combine(logFolderPath, PERF_LOG_CONF_FILE_NAME);
                string folderErrorLogConfPath = Path.Combine(logFolderPath, ERROR_LOG_CONF_FILE_NAME);
                string folderFlogglerLogDataPath = Path.Combine(logFolderPath, LOG_DATA_DIRECTORY_NAME);

                // The folder is created before any logger is built, since GetSinkLogger points
                // empty sink paths into it.
                if (!Directory.Exists(folderFlogglerLogDataPath))
                {
                    Directory.CreateDirectory(folderFlogglerLogDataPath);
                }

                // Separate channel configuration is used only when all three channel files are
                // present; if any one is missing, every channel shares the general sink.
                if (!File.Exists(folderDiagnosticLogConfPath) || !File.Exists(folderPerfLogConfPath) || !File.Exists(folderErrorLogConfPath))
                {
                    CreateGeneralLogger(folderLogConfPath, folderFlogglerLogDataPath, isBuiltInCode, logLevelEnum);
                    _diagnosticSinkLogger = _defaultSinkLogger;
                    _perfSinkLogger = _defaultSinkLogger;
                    _errorSinkLogger = _defaultSinkLogger;
                }
                else
                {
                    CreateGeneralLogger(folderLogConfPath, folderFlogglerLogDataPath, isBuiltInCode, logLevelEnum);
                    if (File.Exists(folderDiagnosticLogConfPath))
                    {
                        // On failure CreateLogger returns the default sink and leaves
                        // _diagnosticLogger null, which SetSinks then replaces with the general
                        // logger. The same applies to the perf and error channels below.
                        _diagnosticSinkLogger = CreateLogger(folderDiagnosticLogConfPath, folderFlogglerLogDataPath, LogTypeEnum.Diagnostic, isBuiltInCode, logLevelEnum);
                    }
                    else
                    {
                        CreateGeneralLogger(folderLogConfPath, folderFlogglerLogDataPath, isBuiltInCode, logLevelEnum);
                        _diagnosticSinkLogger = _defaultSinkLogger;
                    }
                    if (File.Exists(folderPerfLogConfPath))
                    {
                        _perfSinkLogger = CreateLogger(folderPerfLogConfPath, folderFlogglerLogDataPath, LogTypeEnum.Perf, isBuiltInCode, logLevelEnum);
                    }
                    else
                    {
                        CreateGeneralLogger(folderLogConfPath, folderFlogglerLogDataPath, isBuiltInCode, logLevelEnum);
                        _perfSinkLogger = _defaultSinkLogger;
                    }
                    if (File.Exists(folderErrorLogConfPath))
                    {
                        _errorSinkLogger = CreateLogger(folderErrorLogConfPath, folderFlogglerLogDataPath, LogTypeEnum.Error, isBuiltInCode, logLevelEnum);
                    }
                    else
                    {
                        CreateGeneralLogger(folderLogConfPath, folderFlogglerLogDataPath, isBuiltInCode, logLevelEnum);
                        _errorSinkLogger = _defaultSinkLogger;
                    }
                }

                // Runs after every CreateLogger call, so only channels that got no logger of their
                // own inherit the general one.
                SetSinks();
            }
        }

        /// <summary>
        /// Sets _generalLogger and _defaultSinkLogger by trying three sources in order: the given
        /// settings path, a logSettings.json beside the executing assembly, and a CSV logger built
        /// in code. It returns at once if a general logger already exists, so repeated calls keep
        /// the first choice.
        /// </summary>
        private static void CreateGeneralLogger(string generalLogFilePath, string logDataFolder, bool isBuiltInCode, LogLevelEnum logLevelEnum)
        {
            if (_generalLogger != null)
            {
                return;
            }

            // With isBuiltInCode the path need not name an existing file, because GetLogger only
            // takes a folder from it.
            if (!string.IsNullOrEmpty(generalLogFilePath) && (File.Exists(generalLogFilePath) || isBuiltInCode))
            {
                try
                {
                    _defaultSinkLogger = CreateLogger(generalLogFilePath, logDataFolder, LogTypeEnum.General, isBuiltInCode, logLevelEnum);
                }
                catch (Exception)
                {
                }
            }
            else
            {
                string confPath = null;
                // Fallback search takes the first *.json in the executing assembly's folder whose
                // name contains logSettings.json, in the order Directory.GetFiles returns them.
                string exepath = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
                string[] files = Directory.GetFiles(exepath, "*.json");
                if (files != null)
                {
                    foreach (String file in files)
                    {
                        FileInfo fi = new FileInfo(file);

                        if (fi.Name.Contains(GENERAL_LOG_CONF_FILE_NAME))
                        {
                            confPath = fi.FullName;
                            break;
                        }
                    }
                }

                if (confPath != null)
                {
                    // Data then goes to LOG_DATA beside the assembly, not under the caller's
                    // folder.
                    var logFilesFolder = Path.Combine(exepath, LOG_DATA_DIRECTORY_NAME);
                    _defaultSinkLogger = CreateLogger(confPath, logFilesFolder, LogTypeEnum.General, isBuiltInCode, logLevelEnum);
                }
                else
                {
                    // No settings file was found anywhere, so a code-built CSV logger is used.
                    // Without a given path it writes under LOG_DATA beside the assembly at the
                    // requested level and records a warning. With a path that was given but
                    // missing, it writes to log.csv relative to the current working directory at
                    // Verbose and records an error naming that path.
                    if (string.IsNullOrEmpty(generalLogFilePath))
                    {
                        // The variable now holds a full file path, e.g.
                        // assemblyFolder\LOG_DATA\log.csv.
                        logDataFolder = Path.Combine(exepath, LOG_DATA_DIRECTORY_NAME, LOG_FILE_NAME);
                        var serLogLevel = GetSerilogLogLevel(logLevelEnum);
                        (_generalLogger, _defaultSinkLogger) = BuildDefaultLoggerInCode(logDataFolder, serLogLevel);
                        var infoToLog = GetLogEntry("There is no log file", null, null);
                        _defaultSinkLogger.WriteToLog(_generalLogger, infoToLog, LogEventLevel.Warning);
                    }
                    else
                    {
                        (_generalLogger, _defaultSinkLogger) = BuildDefaultLoggerInCode(LOG_FILE_NAME);
                        var infoToLog = GetLogEntry("Log file " + generalLogFilePath + " doesn't exists!", null, null);
                        _defaultSinkLogger.WriteToLog(_generalLogger, infoToLog, LogEventLevel.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Builds one channel in two phases. First it picks the sink logger, then it builds the
        /// Serilog logger into that channel's field. If either phase throws, the failure is
        /// reported through HandleErrorBuildingLogger and the default sink is returned instead.
        /// </summary>
        private static ISinkLogger CreateLogger(string logFilePath, string userLogDataFolder, LogTypeEnum logTypeEnum, bool isBuiltInCode, LogLevelEnum logLevelEnum = LogLevelEnum.Verbose)
        {
            ISinkLogger sinkLogger = null;

            try
            {
                // The sink is chosen first because GetSinkLogger may fill empty "path" entries in
                // the JSON, and GetLogger must read the file after that rewrite.
                sinkLogger = isBuiltInCode
                    ? (ISinkLogger)new FileLogger()
                    : GetSinkLogger(logFilePath, userLogDataFolder, logTypeEnum);
            }
            catch (Exception e)
            {
                // HandleErrorBuildingLogger fills _defaultSinkLogger if it was null, so the value
                // returned here is set even when this is the first channel being built.
                HandleErrorBuildingLogger($"Error reading Serilog json file (json parser): {logFilePath}. Default configuraions are being used.", e);
                return _defaultSinkLogger;
            }

            try
            {
                // Only the requested channel's logger is assigned. If a General build fails,
                // _generalLogger stays as HandleErrorBuildingLogger left it.
                switch (logTypeEnum)
                {
                    case LogTypeEnum.General:
                        _generalLogger = GetLogger(logFilePath, isBuiltInCode, logLevelEnum);
                        break;
                    case LogTypeEnum.Diagnostic:
                        _diagnosticLogger = GetLogger(logFilePath, isBuiltInCode, logLevelEnum);
                        break;
                    case LogTypeEnum.Perf:
                        _perfLogger = GetLogger(logFilePath, isBuiltInCode, logLevelEnum);
                        break;
                    case LogTypeEnum.Error:
                        _errorLogger = GetLogger(logFilePath, isBuiltInCode, logLevelEnum);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                HandleErrorBuildingLogger($"Error reading Serilog json file (ConfigurationBuilder): {logFilePath}", e);
                return _defaultSinkLogger;
            }

            return sinkLogger;
        }

        /// <summary>
        /// Without built-in code, the logger is read from the file's Serilog settings through
        /// Microsoft.Extensions.Configuration; the file is required and reloaded on change. With
        /// built-in code, a CSV file logger is built in code instead.
        /// </summary>
        private static ILogger GetLogger(string logFilePath, bool isBuiltInCode, LogLevelEnum logLevelEnum = LogLevelEnum.Verbose)
        {
            if (!isBuiltInCode)
            {
                var confFilePath = Path.GetDirectoryName(logFilePath);
                var logFileName = Path.GetFileName(logFilePath);
                return new LoggerConfiguration().ReadFrom.Configuration(new ConfigurationBuilder().AddJsonFile(logFilePath, false, true).Build()).CreateLogger();
            }

            var logEventLevel = GetSerilogLogLevel(logLevelEnum);
            // If C:\Logs\logSettings.json exists it becomes C:\Logs. A folder such as C:\Logs is
            // not a file and holds no settings name to strip, so it stays as is. Either way the
            // result is then combined into C:\Logs\LOG_DATA\log.csv.
            logFilePath = File.Exists(logFilePath) ? Path.GetDirectoryName(logFilePath) : logFilePath.Replace(GENERAL_LOG_CONF_FILE_NAME, "");
            return BuildDefaultLoggerInCode(Path.Combine(logFilePath, LOG_DATA_DIRECTORY_NAME, LOG_FILE_NAME), logEventLevel).logger;
        }

        /// <summary>
        /// Reports a failure while making sure a general logger and a default sink both exist. If
        /// either is missing, a code-built CSV logger beside the executing assembly fills only the
        /// missing one, so an existing logger is never replaced. The error is then written through
        /// the default pair.
        /// </summary>
        private static (ILogger logger, ISinkLogger sinkLogger) HandleErrorBuildingLogger(string msg, Exception ex)
        {
            ILogger logger = null;
            ISinkLogger sinkLogger = null;

            if (_generalLogger == null || _defaultSinkLogger == null)
            {
                (logger, sinkLogger) = BuildDefaultLoggerInCode(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), LOG_DATA_DIRECTORY_NAME, LOG_FILE_NAME));
            }
            if (_generalLogger == null)
            {
                _generalLogger = logger;
            }
            else
            {
                logger = _generalLogger;
            }
            if (_defaultSinkLogger == null)
            {
                _defaultSinkLogger = sinkLogger;
            }
            else
            {
                sinkLogger = _defaultSinkLogger;
            }

            var infoToLog = GetLogEntry(msg, null, null, ex);

            _defaultSinkLogger.WriteToLog(_generalLogger, infoToLog, LogEventLevel.Error);

            return (logger, sinkLogger);
        }

        /// <summary>
        /// Chooses FileLogger when the settings write to a file and CommonLogger otherwise, and
        /// points empty sink paths at files inside logDataFolder.
        /// </summary>
        private static ISinkLogger GetSinkLogger(string confFilePath, string logDataFolder, LogTypeEnum logTypeEnum)
        {
            var writesToFile = false;

            var localApplicationData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            var commonApplicationData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

            // Settings under the per-user or machine-wide application data folders are treated as
            // file-writing without being parsed, and their empty path is filled directly.
            if ((confFilePath.Contains(localApplicationData)) || (confFilePath.Contains(commonApplicationData)))
            {
                writesToFile = true;
                string logDataPathWithFileName = GetDataLogFileName(LOG_FILE_NAME, logTypeEnum);
                var logDataPath = Path.Combine(logDataFolder, logDataPathWithFileName);
                ReplaceFilePath(confFilePath, logDataPath);
            }
            else
            {
                var sinkDatas = SinkReaderUtility.ParseSerilog(confFilePath);
                foreach (var sinkData in sinkDatas)
                {
                    // A File sink selects FileLogger. If its path is empty, it is set to
                    // LOG_DATA\log.csv for General, or to e.g. LOG_DATA\Diagnosticlog.csv for the
                    // diagnostic channel.
                    if (sinkData.SinkName.Equals("File"))
                    {
                        writesToFile = true;
                        if (string.IsNullOrEmpty(sinkData.SinkPath))
                        {
                            string logDataPathWithFileName = GetDataLogFileName(LOG_FILE_NAME, logTypeEnum);
                            var logDataPath = Path.Combine(logDataFolder, logDataPathWithFileName);
                            ReplaceFilePath(confFilePath, logDataPath);
                        }
                    }
                    else if (sinkData.SinkName.Equals("SQLite"))
                    {
                        // SQLite sinks get a .db file name but do not switch the choice to
                        // FileLogger.
                        if (string.IsNullOrEmpty(sinkData.SinkPath))
                        {
                            string logDataPathWithFileName = GetDataLogFileName(LOG_DB_NAME, logTypeEnum);
                            var logDataPath = Path.Combine(logDataFolder, logDataPathWithFileName);
                            ReplaceFilePath(confFilePath, logDataPath);
                        }
                    }
                }
            }

            // With no File sink, e.g. a console-only configuration, entries go through
            // CommonLogger.
            return writesToFile ? (ISinkLogger)new FileLogger() : new CommonLogger();
        }

        private static void ReplaceFilePath(string confFilePath, string logDataFolder)
        {
            // Backslashes are doubled so the path stays valid inside a JSON string:
            // C:\Logs\log.csv becomes C:\\Logs\\log.csv.
            logDataFolder = logDataFolder.Replace("\\", "\\\\");
            string text = File.ReadAllText(confFilePath);
            // Only the exact text "path": "", with one space and a trailing comma matches, and
            // every match in the file is replaced. The file is rewritten in place, so later runs
            // already see a filled path.
            var oldPath = "\"path\": \"\",";
            var newPath = "\"path\": \"" + logDataFolder + "\",";
            text = text.Replace(oldPath, newPath);
            File.WriteAllText(confFilePath, text);
        }

        /// <summary>
        /// General keeps the default name; other channels prefix their enum name, e.g. Error with
        /// log.db gives Errorlog.db.
        /// </summary>
        private static string GetDataLogFileName(string defaultFileNameWithExtension, LogTypeEnum logTypeEnum)
        {
            string logDataPath;
            if (logTypeEnum == LogTypeEnum.General)
            {
                logDataPath = defaultFileNameWithExtension;
            }
            else
            {
                logDataPath = logTypeEnum.ToString() + defaultFileNameWithExtension;
            }
            return logDataPath;
        }

        /// <summary>
        /// Builds a rolling CSV file logger at logDataPath. Each line holds the timestamp, the
        /// three-letter level and the literal message. Files roll at 10485760 bytes (10 MiB), at
        /// most 6 are kept, and each new file starts with the SerilogFileHooks header. It is paired
        /// with a FileLogger, whose message fills the remaining columns. If construction throws, a
        /// console logger with CommonLogger is returned instead.
        /// </summary>
        private static (ILogger logger, ISinkLogger sinkLogger) BuildDefaultLoggerInCode(string logDataPath, LogEventLevel logEventLevel = LogEventLevel.Verbose)
        {
            ILogger generalLogger = null;
            ISinkLogger sinkLogger = null;

            try
            {
                if (logEventLevel == LogEventLevel.Verbose)
                {
                    generalLogger = new LoggerConfiguration().WriteTo.File(
                                          logDataPath,
                                          LogEventLevel.Verbose,
                                          outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz},{Level:u3},{Message:l}{NewLine}",
                                          hooks: SerilogFileHooks.MyHeaderWriter,
                                          fileSizeLimitBytes: 10485760,
                                          flushToDiskInterval: null,
                                          rollingInterval: RollingInterval.Infinite,
                                          rollOnFileSizeLimit: true,
                                          retainedFileCountLimit: 6)
                                      .CreateLogger();
                }
                else
                {
                    generalLogger = new LoggerConfiguration().WriteTo.File(
                                          logDataPath,
                                          logEventLevel,
                                          outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz},{Level:u3},{Message:l}{NewLine}",
                                          hooks: SerilogFileHooks.MyHeaderWriter,
                                          fileSizeLimitBytes: 10485760,
                                          flushToDiskInterval: null,
                                          rollingInterval: RollingInterval.Infinite,
                                          rollOnFileSizeLimit: true,
                                          retainedFileCountLimit: 6).
                                      CreateLogger();
                }
                sinkLogger = GetDefaultSinkLogger();
            }
            catch (Exception e)
            {
                generalLogger = new LoggerConfiguration().WriteTo.Console().CreateLogger();
                sinkLogger = new CommonLogger();
            }

            return (generalLogger, sinkLogger);
        }

        private static ISinkLogger GetDefaultSinkLogger()
        {
            return new FileLogger();
        }

        /// <summary>
        /// Keeps any channel logger already built and points the rest at the general logger.
        /// </summary>
        private static void SetSinks()
        {
            _diagnosticLogger = _diagnosticLogger ?? _generalLogger;
            _errorLogger = _errorLogger ?? _generalLogger;
            _perfLogger = _perfLogger ?? _generalLogger;
        }

        /// <summary>
        /// Writes through the diagnostic channel, using the layer given to InitLog.
        /// </summary>
        public static void LogDiagnostic(string message, LogLevelEnum logEventLevel = LogLevelEnum.Information, Dictionary<string, object> additionalInfo = null)
        {
            LogDiagnosticCommon(message, _softwareLayer, logEventLevel, additionalInfo);
        }

        public static void LogDiagnostic(string message, string softwareLayer, LogLevelEnum logEventLevel = LogLevelEnum.Information, Dictionary<string, object> additionalInfo = null)
        {
            LogDiagnosticCommon(message, softwareLayer, logEventLevel, additionalInfo);
        }

        public static void LogError(string message, LogLevelEnum logEventLevel = LogLevelEnum.Error, Exception ex = null, Dictionary<string, object> additionalInfo = null)
        {
            LogErrorCommon(message, ex, logEventLevel, _softwareLayer, additionalInfo);
        }

        /// <summary>
        /// With only an exception, its Message becomes the entry's message in LogErrorCommon.
        /// </summary>
        public static void LogError(Exception ex, LogLevelEnum logEventLevel = LogLevelEnum.Error, Dictionary<string, object> additionalInfo = null)
        {
            LogErrorCommon(null, ex, logEventLevel, _softwareLayer, additionalInfo);
        }

        public static void LogError(string message, string softwareLayer, Exception ex = null, LogLevelEnum logEventLevel = LogLevelEnum.Error, Dictionary<string, object> additionalInfo = null)
        {
            LogErrorCommon(message, ex, logEventLevel, softwareLayer, additionalInfo);
        }

        public static void LogPerf(LogEntryBase logEntry, LogLevelEnum logEventLevel = LogLevelEnum.Information)
        {
            var serilogEventLevel = GetSerilogLogLevel(logEventLevel);
            // A null Layer is replaced with the default layer on the caller's own entry object.
            logEntry.Layer = logEntry.Layer != null ? logEntry.Layer : _softwareLayer;
            _perfSinkLogger.WriteToLog(_perfLogger, logEntry, serilogEventLevel);
        }

        /// <summary>
        /// Seeds a new log folder: if the folder is empty, the general settings file is copied from
        /// the Logs folder beside the entry assembly. A folder that already holds files is left
        /// untouched, and only logSettings.json is copied.
        /// </summary>
        public static void CopyLogConfigurations(string logFolderPath)
        {
            if (!Directory.Exists(logFolderPath))
            {
                Directory.CreateDirectory(logFolderPath);
            }

            if (Directory.GetFiles(logFolderPath).Length == 0)
            {
                var exeDir = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                var logDir = Path.Combine(exeDir, LogDirectoryName);
                var basicConfigPath = Path.Combine(logDir, GENERAL_LOG_CONF_FILE_NAME);
                File.Copy(basicConfigPath, Path.Combine(logFolderPath, GENERAL_LOG_CONF_FILE_NAME));
            }
        }

        private static void LogDiagnosticCommon(string message, string softwareLayer, LogLevelEnum logEventLevel, Dictionary<string, object> additionalInfo)
        {
            // Drops the message silently until InitLog has produced a general logger.
            if (_generalLogger == null) return;
            var serilogEventLevel = GetSerilogLogLevel(logEventLevel);
            var logEntry = GetLogEntry(message, softwareLayer, additionalInfo);
            _diagnosticSinkLogger.WriteToLog(_diagnosticLogger, logEntry, serilogEventLevel);
        }

        private static void LogErrorCommon(string message, Exception ex, LogLevelEnum logEventLevel, string softwareLayer, Dictionary<string, object> additionalInfo)
        {
            if (_generalLogger == null) return;
            var serilogEventLevel = GetSerilogLogLevel(logEventLevel);
            // An explicit message wins; the exception's message is used only when none was given.
            if ((message is null) && ex != null)
            {
                message = ex.Message;
            }
            var logEntry = GetLogEntry(message, softwareLayer, additionalInfo, ex);
            _errorSinkLogger.WriteToLog(_errorLogger, logEntry, serilogEventLevel);
        }

        /// <summary>
        /// Maps the library's levels one-to-one onto Serilog's. Any value not listed falls back to
        /// Information.
        /// </summary>
        private static LogEventLevel GetSerilogLogLevel(LogLevelEnum logLevelType)
        {
            switch (logLevelType)
            {
                case LogLevelEnum.Verbose:
                    {
                        return LogEventLevel.Verbose;
                    }
                case LogLevelEnum.Debug:
                    {
                        return LogEventLevel.Debug;
                    }
                case LogLevelEnum.Information:
                    {
                        return LogEventLevel.Information;
                    }
                case LogLevelEnum.Warning:
                    {
                        return LogEventLevel.Warning;
                    }
                case LogLevelEnum.Error:
                    {
                        return LogEventLevel.Error;
                    }
                case LogLevelEnum.Fatal:
                    {
                        return LogEventLevel.Fatal;
                    }
                case LogLevelEnum.Off:
                    {
                        // Serilog has no Off level: one above Fatal lets no event through.
                        return LogEventLevel.Fatal + 1;
                    }
                default:
                    {
                        return LogEventLevel.Information;
                    }
            }
        }

        private static string FindProcName(Exception ex)
        {
            SqlException castEx = ex as SqlException;
            if (castEx is not null)
            {
                string procName = castEx.Procedure;
                if (!string.IsNullOrEmpty(procName))
                {
                    return procName;
                }
            }

            if (!string.IsNullOrEmpty((string)ex.Data["Procedure"]))
            {
                return (string)ex.Data["Procedure"];
            }

            if (ex.InnerException != null)
            {
                return FindProcName(ex.InnerException);
            }
            return null;
        }

        private static string GetMessageFromException(Exception ex)
        {
            if (ex.InnerException != null)
            {
                return GetMessageFromException(ex.InnerException);
            }

            return ex.Message;
        }

        /// <summary>
        /// Copies additionalInfo into a fresh dictionary, so the entry does not share the caller's
        /// dictionary object. With null, AdditionalInfo is not assigned here.
        /// </summary>
        internal static LogEntryBase GetLogEntry(string message,
                                                 string softwareLayer,
                                                 Dictionary<string, object> additionalInfo,
                                                 Exception ex = null)
        {
            var logEntry = new LogEntryBase()
            {
                Layer = softwareLayer,
                Message = message,
                Exception = ex,
            };

            if (additionalInfo != null)
            {
                logEntry.AdditionalInfo = new Dictionary<string, object>();
                SetPropertiesFromAdditionalInfo(logEntry, additionalInfo);
            }

            return logEntry;
        }

        private static void SetPropertiesFromAdditionalInfo(LogEntryBase logEntry, Dictionary<string, object> additionalInfo)
        {
            foreach (var kvPair in additionalInfo)
            {
                // The target dictionary starts empty and the source keys are unique, so every pair
                // is copied.
                if (!logEntry.AdditionalInfo.ContainsKey(kvPair.Key))
                {
                    logEntry.AdditionalInfo[kvPair.Key] = kvPair.Value;
                }
            }
        }

        private static global::Logging.Core.LogEntryInfo GetLogEntryInfo(string message, Exception ex)
        {
            return new global::Logging.Core.LogEntryInfo()
            {
                Product = "Flogger",
                Location = "FloggerConsole",
                Layer = "Job",
                UserName = Environment.UserName,
                Hostname = Environment.MachineName,
                Message = message,
                Timestamp = DateTime.Now,
                Exception = ex
            };
        }
    }
}
