using System;
using System.Collections.Generic;
using System.IO;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common.DataStructures;
using FENROBEX.Server.Common.Jobs.EventTriggeredJobs;
using FENROBEX.Server.Common.PQZIP;
using Xunit;

namespace FENROBEX.ServerCommon.Tests
{
    public class ServerCommonTests
    {
        [Fact]
        public void AServiceFaultIsTranslatedToAServerExceptionThatKeepsItsMessage()
        {
            var fault = new System.ServiceModel.FaultException("Database offline");

            Exception translated = ClientExceptions.TranslateException(fault);

            Assert.IsType<ServerException>(translated);
            Assert.Same(fault, translated.InnerException);
            Assert.Equal("Database offline", translated.Message);
            Assert.IsType<ServerException>(ManagerExceptions.TranslateException(fault));
        }

        [Fact]
        public void AGenericTreeGivesTheRootAsItsOwnTopParentAndRemovesIt()
        {
            var tree = new GenericTree<string>();
            TreeNode<string> root = tree.AddNode("server");
            tree.AddNode("site", root);

            Assert.Same(root, tree.GetNodeTopParentByValue("server"));
            tree.RemoveNode(root);
            Assert.Null(tree.Root);
        }

        [Fact]
        public void ADataMapValueThatDoesNotConvertGivesFalse()
        {
            var map = new DataMap();
            map.Put("Count", "abc");
            map.Put("Big", "99999999999");
            int value;

            Assert.False(map.TryGet<int>("Count", out value));
            Assert.False(map.TryGet<int>("Big", out value));
        }

        [Fact]
        public void ACodeMatchingAnotherThroughTheAllAttributesWildcardIsFoundInASet()
        {
            var all = new FlickeringCode("Pst", CodesGroup.Flicker, CodesAttribute.MinMaxAvg, CodesQuantityUnit.NoUnit, CodesPhase.L1, AvgCalculationType.Arithmetic);
            var avg = new FlickeringCode("Pst", CodesGroup.Flicker, CodesAttribute.Avg, CodesQuantityUnit.NoUnit, CodesPhase.L1, AvgCalculationType.Arithmetic);

            Assert.True(all.Equals(avg));
            Assert.Contains(avg, new HashSet<ParameterCode> { all });
        }

        [Fact]
        public void APQZIPCollectionFindsEveryNameAndRemovesWhatIsAlreadyOnDisk()
        {
            var files = new PQZIPFileRecordCollection(new List<PQZIPFileRecord>
            {
                new PQZIPFileRecord("a.txt", 1, DateTime.MinValue, false),
                new PQZIPFileRecord("b.txt", 1, DateTime.MinValue, false),
                new PQZIPFileRecord("c.txt", 1, DateTime.MinValue, false),
            });
            Assert.True(files.ContainsFile("a.txt"));
            files.RemoveAllFilesExcept(new HashSet<string>());
            Assert.True(files.ChangedSinceCreation);

            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "2021"));
            try
            {
                var dirs = new PQZIPFileRecordCollection(new List<PQZIPFileRecord>
                {
                    new PQZIPFileRecord("/2021", 0, DateTime.MinValue, true),
                    new PQZIPFileRecord("/2022", 0, DateTime.MinValue, true),
                });
                dirs.RemoveByExistingDirectories(folder);
                Assert.False(dirs.ContainsDirectory("/2021"));
                Assert.True(dirs.ContainsDirectory("/2022"));
            }
            finally
            {
                Directory.Delete(folder, true);
            }

            var file = new PQZIPFileRecord("FF_1_20210304_100000_0_600_1.pqz", 1, DateTime.MinValue, false);
            Assert.Equal(new DateTime(2021, 3, 4, 10, 10, 0), file.EndDate);
        }

        [Fact]
        public void ALowSecurityManagerProxyLeavesOtherHostsCertificatesToTheUsualCheck()
        {
            var proxy = new FENROBEX.Server.Common.Proxy.FENROBEXManagerProxy(new Uri("https://localhost/FENROBEXManager"),
                FENROBEX.Server.Common.Proxy.FENROBEXProxyFactory.Bindings.BasicHttp, FENROBEX.Server.Common.Security.SecurityMode.Low);
            try
            {
                var check = System.Net.ServicePointManager.ServerCertificateValidationCallback;
                Assert.True(check(System.Net.WebRequest.Create("https://localhost/FENROBEXManager"), null, null,
                    System.Net.Security.SslPolicyErrors.RemoteCertificateChainErrors));
                Assert.False(check(System.Net.WebRequest.Create("https://example.com/"), null, null,
                    System.Net.Security.SslPolicyErrors.RemoteCertificateChainErrors));
            }
            finally
            {
                proxy.Dispose();
            }
        }
    }
}
