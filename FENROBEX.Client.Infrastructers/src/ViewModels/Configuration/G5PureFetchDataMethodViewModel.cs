/*
 * Configuration parameter view model that passes every constructor argument to its base unchanged.
 * It adds only a settable TestVM property.
 */
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Translator;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using FENROBEX.Client.Infrastructers.Services;
using Microsoft.Practices.ServiceLocation;
using static FENROBEX.CommonUI.Utils.UILoggerUtils;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    public class G5PureFetchDataMethodViewModel : ConfigurationParameterViewModel
    {
        public G5PureFetchDataMethodViewModel(IClientConfigurationParameterAndValue paramValue, bool shouldChangedBeIgnored = false, bool ignoreSort = false)
            : base(paramValue, shouldChangedBeIgnored, ignoreSort)
        {
        }

        /// <summary>
        /// Holds a test-fetch view model for this parameter; this class itself neither assigns nor
        /// reads it.
        /// </summary>
        public TestFetchViewModel TestVM { get; set; }
    }
}
