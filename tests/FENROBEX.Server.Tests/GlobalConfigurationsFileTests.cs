using System;
using System.IO;
using System.Xml.Linq;
using FENROBEX.Server.Common.GlobalConfigurations;
using Xunit;

namespace FENROBEX.Server.Tests
{
    /// <summary>The local server rewrites FENROBEXLocal.config whenever a setting changes.</summary>
    public class GlobalConfigurationsFileTests
    {
        [Fact]
        public void ASavedLocalConfigurationKeepsIntelMklAndG5FetchVersion()
        {
            FENROBEXGlobalConfigurations config = FENROBEXGlobalConfigurations.Instance;
            config.Initiate(true);
            string file = Path.Combine(config.BaseAppDataDirectory, "FENROBEXLocal.config");
            Directory.CreateDirectory(config.BaseAppDataDirectory);
            string before = File.Exists(file) ? File.ReadAllText(file) : null;
            try
            {
                // One element a line, as the server writes it.
                File.WriteAllText(file, "<FENROBEXConfiguration>\n <ServerGuid>" + Guid.NewGuid() + "</ServerGuid>\n"
                    + " <UseIntelMKL>True</UseIntelMKL>\n <G5FetchVersion>2.1.0.0</G5FetchVersion>\n</FENROBEXConfiguration>");
                config.Initiate(true);
                config.IsAnalyticsEnabled = false;

                XElement saved = XDocument.Load(file).Root;
                Assert.Equal("True", (string)saved.Element("UseIntelMKL"));
                Assert.Equal("2.1.0.0", (string)saved.Element("G5FetchVersion"));
            }
            finally
            {
                // The loader leaves settings that a file lacks as they are: load the defaults back first.
                File.WriteAllText(file, "<FENROBEXConfiguration>\n <UseIntelMKL>False</UseIntelMKL>\n <G5FetchVersion>2.0.0.0</G5FetchVersion>\n</FENROBEXConfiguration>");
                config.Initiate(true);
                if (before == null)
                    File.Delete(file);
                else
                    File.WriteAllText(file, before);
            }
        }
    }
}
