using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using System.Collections.Generic;

namespace FENROBEX.Client.SystemModule.ViewModules
{
    #region Classes
    /// <summary>
    /// Energy limits view model.
    /// </summary>
    public class EnergyLimitsPerFeeder
    {
        /// <summary>
        /// Feeder name.
        /// </summary>
        public string FeederName { get; set; }

        /// <summary>
        /// Limits.
        /// </summary>
        public List<ConfigurationParameterViewModel> Limits { get; set; }
    }
    #endregion
}
