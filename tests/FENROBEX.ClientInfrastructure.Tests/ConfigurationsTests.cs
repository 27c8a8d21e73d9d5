using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Data.Configurations.MultipleComponentConfiguration;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using Xunit;

namespace FENROBEX.ClientInfrastructure.Tests
{
    public class ConfigurationsTests
    {
        [Fact]
        public void ParameterThatARemainingComponentLacksIsNotEditableForAll()
        {
            // Three components are configured together; only the first has the user name setting.
            var userName = new StandardConfiguration(StandardConfigurationEnum.STD_USER_NAME, FENROBEXType.ASCII);
            var withUserName = new ConfigurationParameterAndValueContainer();
            withUserName.Add(userName, new FENROBEXValue<string>("admin", FENROBEXType.ASCII));
            Guid a = Guid.NewGuid(), b = Guid.NewGuid(), c = Guid.NewGuid();
            var group = new MultipleComponentConfigurationGroup(a, withUserName, new HashSet<ConfigurationParameterBase>(), "General");
            group.AddComponent(b, new ConfigurationParameterAndValueContainer());
            group.AddComponent(c, new ConfigurationParameterAndValueContainer());

            group.RemoveComponent(c, new[] { a, b });

            Assert.False(group.Configurations[userName].IsEditable);
        }

        [Fact]
        public void DoubleSettingTypedWithADotKeepsItsValueOnACommaLocale()
        {
            // The text box shows the value with a dot (invariant), whatever the machine's locale.
            var saved = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var stored = new FENROBEXValue<double>(2.0);
                var wrapper = new DoubleFENROBEXValueWrapper(stored, stored.Type);

                wrapper.StringFloatPointValue = "1.5";

                Assert.Equal(1.5, wrapper.Value);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = saved;
            }
        }
    }
}
