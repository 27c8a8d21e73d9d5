using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Synchronize;
using FENROBEX.Server.Managers.DataComposer.ParametersComposer;
using Xunit;

namespace FENROBEX.Server.Tests
{
    /// <summary>The data composer's conversion of a synced curve, on points made here.</summary>
    public class DataComposerTests
    {
        private const long Step = 200000000L; // one 200 ms sample, in PQZ ticks (nanoseconds)

        [Fact]
        public void ACurveSeriesWhosePointsAreAllDuplicatesIsConvertedAsItIs()
        {
            var points = new List<SyncValue>();
            for (int i = 0; i < 3; i++)
            {
                var point = new CurveSyncValue(new List<SyncAction> { SyncAction.Min }, 1) { IsDuplicate = true };
                point.UpdateValue(new BaseDataValue<double>(5, FENROBEXType.REAL8, DataValueStatus.Valid), 1, i * Step, (i + 1) * Step);
                points.Add(point);
            }
            List<BaseValue> values = new FromDBParameterComposer().ConvertDataToListOfBaseValuesForCurveFixCase(points, SyncAction.Min);
            Assert.Equal(new[] { 5f, 5f, 5f }, values.Select(v => ((BaseDataValue<float>)v).Value));
        }
    }
}
