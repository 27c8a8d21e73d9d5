using System;
using System.IO;
using FENROBEX.Logger;
using Xunit;

namespace FENROBEX.Tests
{
    public class LoggerTests
    {
        [Fact]
        public void ReportWritesToTheListenersOfItsTagAboveTheSwitchLevel()
        {
            // App.config sends the Database category, from Information up, to the flat file fenrobex-test.log.
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "fenrobex-test.log");
            File.Delete(file);
            var log = new SolsaVelLog("RTVDB_4123x");

            log.Report(LogType.Error, "disk full", SolsaVelLog.TagList(LogTag.Database), "");
            log.Report(LogType.Debug, "detail", SolsaVelLog.TagList(LogTag.Database));
            log.Report(LogType.Info, "other category", SolsaVelLog.TagList(LogTag.Task));

            Assert.Equal(new[] { "Error|Database|disk full|RTVDB_4123x|system" }, File.ReadAllLines(file));
        }
    }
}
