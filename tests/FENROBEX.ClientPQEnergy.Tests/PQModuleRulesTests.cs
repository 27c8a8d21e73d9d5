using FENROBEX.Client.PQModule.Utils;
using Xunit;

namespace FENROBEX.ClientPQEnergy.Tests
{
    public class PQModuleRulesTests
    {
        // The scale of a compliance table is set by the value of largest magnitude; NaN values are skipped.
        [Fact]
        public void MaxValueComparesMagnitudesAndSkipsNaN()
        {
            Assert.Equal(5f, ((float?)-5f).GetMaxValue(3f));
            Assert.Equal(2f, ((float?)float.NaN).GetMaxValue(-2f));
            Assert.Null(((float?)float.NaN).GetMaxValue(null));
        }

        // A single value is given back as it is, sign included.
        [Fact]
        public void MaxValueOfOneValueKeepsItsSign()
        {
            Assert.Equal(-4f, ((float?)-4f).GetMaxValue(null));
            Assert.Equal(-4f, ((float?)null).GetMaxValue(-4f));
        }
    }
}
