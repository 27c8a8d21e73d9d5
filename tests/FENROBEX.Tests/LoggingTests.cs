using System;
using System.IO;
using FENROBEX.Logging;
using Xunit;

namespace FENROBEX.Tests
{
    using Logger = FENROBEX.Logging.Logger;

    public class LoggingTests
    {
        [Fact]
        public void InitLogWritesCsvRowsToTheFileSinkOfTheSettingsFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            // A File sink with an empty path gets LOG_DATA/log.csv of the settings folder written in.
            File.WriteAllText(Path.Combine(folder, Logger.GENERAL_LOG_CONF_FILE_NAME),
                "{ \"Serilog\": { \"Using\": [ \"Serilog.Sinks.File\" ], \"MinimumLevel\": \"Verbose\", \"WriteTo\": [ { \"Name\": \"File\", \"Args\": {\n" +
                "  \"path\": \"\",\n  \"outputTemplate\": \"{Level:u3},{Message:l}{NewLine}\" } } ] } }");

            Logger.InitLog(folder, softwareLayer: "Service");
            Logger.LogError("disk, full", ex: new InvalidOperationException("inner"));
            Logger.LogDiagnostic("started", LogLevelEnum.Information);

            string csv;
            using (var reader = new StreamReader(new FileStream(Path.Combine(folder, "LOG_DATA", "log.csv"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                csv = reader.ReadToEnd();
            }
            Assert.Contains("ERR,disk  full,Service,,,System.InvalidOperationException: inner", csv);
            Assert.Contains("INF,started,Service,,,", csv);
        }
    }
}
