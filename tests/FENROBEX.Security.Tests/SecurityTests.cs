using System;
using System.Collections.Generic;
using System.Reflection;
using System.ServiceModel;
using FENROBEX.Logger;
using FENROBEX.Security.License;
using FENROBEX.Server.Common.Configuration;
using FENROBEX.Server.Common.Security;
using FENROBEX.Server.Common.Server;
using FENROBEX.Server.DAL;
using FENROBEX.SolsaVel;
using Xunit;

namespace FENROBEX.Security.Tests
{
    public class SecurityTests
    {
        [Theory]
        [InlineData(LicenseVersionEnum.Version1_TripleDES)]
        [InlineData(LicenseVersionEnum.Version3_OpenSSLAES)]
        public void LicenceDataIsEncryptedAndDecryptedBackForEachLicenceVersion(LicenseVersionEnum version)
        {
            const string licence = "<License Serial=\"PQS-0042\" Nodes=\"16\" Expires=\"2030-01-01\" />";

            string encrypted = LicenseSecurityUtils.EncryptLicenseData(licence, version);

            Assert.DoesNotContain("PQS-0042", encrypted);
            Assert.Equal(version, LicenseSecurityUtils.GetLicenseVersion(encrypted));
            Assert.Equal(licence, LicenseSecurityUtils.DecryptLicenseData(encrypted));
        }

        [Fact]
        public void AStoredPasswordHashMatchesOnlyTheSamePasswordWithItsSalt()
        {
            Encryption.GenerateKeyAndSalt("Pq-Scada7", out string key, out string salt);
            string stored = Encryption.EncryptConstWithTripleDESWithKey(key);

            Assert.Equal(stored, Encryption.EncryptConstWithTripleDESWithKey(Encryption.GenerateKey("Pq-Scada7", salt)));
            Assert.NotEqual(stored, Encryption.EncryptConstWithTripleDESWithKey(Encryption.GenerateKey("pq-scada7", salt)));
        }

        [Fact]
        public void TwoHashesOfOnePasswordDifferAndBothVerify()
        {
            string first = Encryption.ComputeSHA256Hash("Pq-Scada7"), second = Encryption.ComputeSHA256Hash("Pq-Scada7");

            Assert.NotEqual(first, second);
            Assert.True(Encryption.VerifySHA256Hash("Pq-Scada7", first) && Encryption.VerifySHA256Hash("Pq-Scada7", second));
        }

        [Fact]
        public void TheAdministratorIsRefusedAWrongPasswordAndLetInWithTheStoredOne()
        {
            Authenticator authenticator = Authenticator.Instance;
            authenticator.Logger = SolsaVelLog.GetDummyLogInstance();
            string storedPassword = FENROBEX.Server.Common.Security.Encryption.EncryptDataWithDES("Pq-Scada7");
            authenticator.DAL = StoreStandIn.Of<IServerDAL>(new Dictionary<string, Func<object[], object>>
            {
                { "GetConfiguration", args => Equals(args[0], ConfigParams.SECURITY_ADMIN_PASSWORD) ? storedPassword : null }
            });
            authenticator.ClearActiveUsersCache();
            int? userID;

            var refused = Assert.Throws<FaultException>(() => authenticator.ValidateUser(new Credentials(null, "admin", "pq-scada7"), out userID));
            Assert.Equal("LoginError", refused.Code.Name);
            Assert.False(authenticator.HasUserData("admin", "pq-scada7"));

            Assert.Equal(AuthenticationCode.OK, authenticator.ValidateUser(new Credentials(null, "admin", "Pq-Scada7"), out userID));
            Assert.Equal(1, userID);
            Assert.Throws<FaultException>(() => authenticator.ValidateUser(new Credentials(null, "admin", "Pq-Scada"), out userID));
        }

        [Fact]
        public void ABatchActionIsGrantedOnlyWhenEveryComponentAndTheActionAreAuthorized()
        {
            Authenticator authenticator = Authenticator.Instance;
            authenticator.Logger = SolsaVelLog.GetDummyLogInstance();
            var user = new UserData { UserID = 7, UserName = "bob", Password = "pw" };
            user.AuthorizedComponents["A"] = 1;
            user.AuthorizedComponents["B"] = 2;
            user.AuthorizedActions["A"] = new List<ServerOperation> { ServerOperation.GetStatus };
            user.AuthorizedActions["B"] = new List<ServerOperation> { ServerOperation.GetStatus };
            authenticator.DAL = StoreStandIn.Of<IServerDAL>(new Dictionary<string, Func<object[], object>>
            {
                { "GetConfiguration", args => Equals(args[0], ConfigParams.SECURITY_IS_SECURITY_ENABLED) || Equals(args[0], ConfigParams.SECURITY_IS_PRIMARY_SECURITY_SERVER) ? (object)true : null },
                { "GetUserData", args => user }
            });
            authenticator.ClearActiveUsersCache();
            var components = new SolsaVelCollection();
            var byName = (Dictionary<string, SolsaVelBase>)typeof(SolsaVelCollection).GetField("_Components", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(components);
            byName["A"] = byName["B"] = byName["C"] = null;
            authenticator.SetComponentsCollection(ref components);
            var bob = new Credentials(null, "bob", "pw");
            UserData userData;

            Assert.Equal(AuthenticationCode.OK, authenticator.AuthorizeAction(bob, "A\\B", ServerOperation.GetStatus, out userData));
            Assert.Equal(AuthenticationCode.AuthorizationError, authenticator.AuthorizeAction(bob, "C\\B", ServerOperation.GetStatus, out userData));
            Assert.Equal(AuthenticationCode.AuthorizationError, authenticator.AuthorizeAction(bob, "A\\B", ServerOperation.SetStatus, out userData));
        }
    }
}
