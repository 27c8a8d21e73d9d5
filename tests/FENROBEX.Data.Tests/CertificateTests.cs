using System;
using FENROBEX.Data.Network.Certificate;
using Xunit;

namespace FENROBEX.Data.Tests
{
    public class CertificateTests
    {
        [Fact]
        public void ServerCertificateIsSignedByItsAuthority()
        {
            var notBefore = new DateTime(2020, 8, 1);
            var certificate = CertificateUtility.BuildCertificateAndAddToStore(CertificateUtility.IssuerName, "localhost",
                notBefore, notBefore.AddYears(40), isAddAuthorityToStore: false, isAddSelfSignedToStore: false);

            Assert.Equal("CN=localhost", certificate.Subject);
            Assert.Equal("CN=Sapphire", certificate.Issuer);
            Assert.True(certificate.HasPrivateKey);
            Assert.Equal(2060, certificate.NotAfter.Year);
        }
    }
}
