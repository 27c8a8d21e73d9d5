using System;
using System.Linq;
using FENROBEX.CommonUI.ViewModels.Tags;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.Enums;
using Xunit;

namespace FENROBEX.CommonUI.Tests
{
    public class TagsTests
    {
        [Fact]
        public void TagIsUnselectedOnceItsRemainingValueIsUnticked()
        {
            var north = new FENROBEXValue<string>("North", FENROBEXType.STRING);
            var south = new FENROBEXValue<string>("South", FENROBEXType.STRING);
            var values = new ConfigurationValuesAndComponents();
            values.AddTagValueAndComponent(north, Guid.NewGuid());
            values.AddTagValueAndComponent(south, Guid.NewGuid());
            var tag = new TagViewModelCUI(new CustomConfiguration("SITE", FENROBEXType.STRING), values, values, t => { }, () => { });

            // The ticked value North leaves the tag, then the user unticks South.
            tag.RemoveTagValue(north);
            tag.Values.Single().IsSelected = false;

            Assert.False(tag.IsSelected);
        }
    }
}
