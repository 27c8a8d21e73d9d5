using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.RecordsContainer;
using Xunit;

namespace FENROBEX.ClientInfrastructure.Tests
{
    public class IfrastructuresUtilsTests
    {
        [Fact]
        public void AServerAnswerWithoutRecordsIsReportedAsEmptyInsteadOfThrowing()
        {
            // The server reached and answered OK, but put no record in the response.
            var empty = new FENROBEXResultStatusPair<FENROBEXResponse>(new FENROBEXResponse(), PQZStatus.OK);

            Assert.Equal(PQZStatus.NoRecordsInResponse, IfrastructuresUtils.ParseOperationResponse(empty).ResponseStatus);
            Assert.Equal(PQZStatus.NoRecordsInResponse, IfrastructuresUtils.ParseOperationResponseToPQZStatus(empty));
        }
    }
}
