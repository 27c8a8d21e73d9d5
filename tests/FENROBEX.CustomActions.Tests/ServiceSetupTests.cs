using System.IO;
using System.IO.Compression;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using FENROBEX.Data.Network.Certificate;
using Microsoft.Deployment.WindowsInstaller;
using Xunit;

namespace FENROBEX.CustomActions.Tests
{
    /// <summary>
    /// ExtractMKLZip, UpdateServerConfFile, AddCertificate and StopService.
    /// </summary>
    public class ServiceSetupTests : InstallerRun
    {
        [Fact]
        public void ExtractMKLZipUnpacksTheArchiveOnceIntoTheInstallFolder()
        {
            Write(Path.Combine(Root, "mkl", "mkl_custom.dll"), "mkl");
            Write(Path.Combine(Root, "mkl", "mkl_def.dll"), "def");
            ZipFile.CreateFromDirectory(Path.Combine(Root, "mkl"), Path.Combine(Root, "mkl.zip"));
            string serviceDir = Path.Combine(Root, "app", "FENROBEXSapphireService");
            Directory.CreateDirectory(MainDir);
            File.Copy(Path.Combine(Root, "mkl.zip"), Path.Combine(MainDir, "mkl.zip"));
            Write(Path.Combine(serviceDir, "mkl_custom.dll"), "installed");
            File.Copy(Path.Combine(Root, "mkl.zip"), Path.Combine(serviceDir, "mkl.zip"));

            Assert.Equal(ActionResult.Success, ExtractMKLZip.CustomActions.ExtractMKLZip(Session));
            Assert.Equal(ActionResult.Success, ExtractMKLZip.CustomActions.ExtractMKLZipService(Session));
            Assert.Equal("mkl", Read(Path.Combine(MainDir, "mkl_custom.dll")));
            Assert.Equal("def", Read(Path.Combine(MainDir, "mkl_def.dll")));
            Assert.Equal("installed", Read(Path.Combine(serviceDir, "mkl_custom.dll")));
            Assert.False(File.Exists(Path.Combine(serviceDir, "mkl_def.dll")));
        }

        [Fact]
        public void UpdateServerConfFileWritesTheUpdateNumberIntoFENROBEXConfig()
        {
            string config = Path.Combine(ServiceData, "FENROBEX.config");
            Write(config, "<Configuration><ServerVersion>1.0.5.0</ServerVersion><UpdateNumber>3</UpdateNumber></Configuration>");
            Session["ServiceUpdateNum"] = "7";

            Assert.Equal(ActionResult.Success, UpdateServerConfFile.CustomAction.ReplaceUpdateVersionInServiceConfFile(Session));
            Assert.Equal("<Configuration><ServerVersion>1.0.5.0</ServerVersion><UpdateNumber>7</UpdateNumber></Configuration>", Read(config));
        }

        [Fact]
        public void UpdateServerConfFileFillsAnEmptyUpdateNumber()
        {
            string config = Path.Combine(ServiceData, "FENROBEX.config");
            Write(config, "<Configuration><ServerVersion>1.0.5.0</ServerVersion><UpdateNumber></UpdateNumber></Configuration>");
            Session["ServiceUpdateNum"] = "7";

            Assert.Equal(ActionResult.Success, UpdateServerConfFile.CustomAction.ReplaceUpdateVersionInServiceConfFile(Session));
            Assert.Equal("<Configuration><ServerVersion>1.0.5.0</ServerVersion><UpdateNumber>7</UpdateNumber></Configuration>", Read(config));
        }

        [Fact]
        public void AddCertificateTurnsHttpsOnWithTheThumbprintOfTheSapphireCertificate()
        {
            string config = Path.Combine(ServiceData, "FENROBEX.config");
            Write(config, "<Configuration><ServerVersion>1.0.5.0</ServerVersion><IsHttpsEnable>False</IsHttpsEnable><LogLevel>Error</LogLevel></Configuration>");

            Assert.Equal(ActionResult.Success, AddCertificate.CustomActions.TryUpdateForUsingSSL(Session));
            XmlDocument saved = new XmlDocument();
            saved.Load(config);
            X509Certificate2 certificate = CertificateUtility.GetCertificateFromIssuer(CertificateUtility.IssuerName);
            Assert.Equal("True", saved.DocumentElement["IsHttpsEnable"].InnerText);
            Assert.Equal(certificate.Thumbprint, saved.DocumentElement["Thumbprint"].InnerText);
            Assert.Equal("IsHttpsEnable", saved.DocumentElement["Thumbprint"].PreviousSibling.Name);
        }

        [Fact]
        public void StopServiceSucceedsWhenTheServiceCannotBeFound()
        {
            // Windows' service manager (WMI) is not there under Mono: the lookup fails, which the action
            // takes as "no service installed".
            Assert.Equal(ActionResult.Success, StopService.CustomActions.StopService(Session));
        }
    }
}
