using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Server.Common.GlobalConfigurations;
using FENROBEX.Server.Managers.Configurations;
using Xunit;

namespace FENROBEX.Server.Tests
{
    /// <summary>The configuration manager's answers about a unit's settings, as the server starts it.</summary>
    public class ConfigurationManagerTests
    {
        [Fact]
        public void ASettingWhoseNameEndsInADigitCanBeAskedWhetherItIsEditable()
        {
            FENROBEXGlobalConfigurations.Instance.Initiate(true);
            FENROBEXConfigurationManager.Instance.Init();
            // One of the standard settings whose name ends in a digit and has no "_N" suffix.
            ConfigurationParameterBase setting = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.NominalFreqOver60);
            Assert.False(FENROBEXConfigurationManager.Instance.IsConfigurationEditable(setting, "NoSuchUnitType"));
        }
    }
}
