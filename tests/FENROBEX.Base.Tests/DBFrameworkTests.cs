using FENROBEX.DBFramework.Queries;
using Xunit;

namespace FENROBEX.Base.Tests
{
    public class DBFrameworkTests
    {
        [Fact]
        public void QueriesCarryValuesAsTypedParameters()
        {
            InsertQuery insert = new InsertQuery("Units");
            insert.AddParameter("Id", (long?)7);
            insert.AddParameter("Active", (bool?)true);

            Assert.Equal("INSERT INTO [Units] ([Id],[Active]) VALUES (@Id,@Active)", insert.GetQuery());
            Assert.Equal("@Id BIGINT = NULL,@Active BIT = NULL", insert.GetParametersDefs());

            QueryParameters parameters = new QueryParameters();
            parameters.Add("From", (System.DateTime?)null);
            parameters.Add("Max", (float?)1.5f);
            SelectQuery select = new SelectQuery("SELECT * FROM [Units] WHERE [Time] > @From AND [Value] < @Max", parameters);
            Assert.Equal("@From DATETIME = NULL,@Max REAL = NULL", select.GetParametersDefs());
        }

        [Fact]
        public void AListParameterDoesNotRewriteALongerNameItPrefixes()
        {
            SelectQuery select = new SelectQuery("SELECT * FROM [Units] WHERE [Id] IN (@Id) AND [IdType] = @IdType");
            select.AddMultiValueParameter("Id", FENROBEX.DBFramework.DBDataType.Integer, 0, new[] { 1, 2 });
            select.AddParameter("IdType", (int?)3);

            Assert.Equal("SELECT * FROM [Units] WHERE [Id] IN (@Id0,@Id1) AND [IdType] = @IdType", select.GetQuery());
        }
    }
}
