using System.Collections.Generic;
using FENROBEX.Client.Infrastructers.ViewModels.Tags;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.Enums;
using Xunit;

namespace FENROBEX.ClientInfrastructure.Tests
{
    public class TagViewModelTests
    {
        [Fact]
        public void UntickingTheLastValueLeftAfterATickedValueWasRemovedDeselectsTheTag()
        {
            // A tag "Site" with the values North and South, both ticked.
            var site = new CustomConfiguration("Site", FENROBEXType.STRING);
            var north = new FENROBEXValue<string>("North", FENROBEXType.STRING);
            var south = new FENROBEXValue<string>("South", FENROBEXType.STRING);
            var values = new ConfigurationValuesAndComponents(new List<BaseValue> { north, south }, new NoValue(FENROBEXType.STRING));
            var tag = new TagViewModel(site, values, values, t => { }, () => { });
            Assert.True(tag.IsSelected);

            // North is no longer held by any component, then the user unticks South.
            tag.RemoveTagValue(north);
            tag.Values[0].IsSelected = false;

            Assert.False(tag.IsSelected);
        }
    }
}
