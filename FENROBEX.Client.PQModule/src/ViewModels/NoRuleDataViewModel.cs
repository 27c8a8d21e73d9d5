/*
 * Workspace shown when an observation window has no rule data. It only carries a translated
 * notice, with an English fallback.
 */
using FENROBEX.Translator;
using FENROBEX.PowerQuality.Rules;
using FENROBEX.PowerQuality;
using FENROBEX.Data.Common;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.LocalizationSettings;
using System.ComponentModel.Composition;

namespace FENROBEX.Client.PQModule.ViewModels
{
    public class NoRuleDataViewModel : ComplianceParameterWorkspaceBase
    {
        public NoRuleDataViewModel() :
            base(FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("PQ_ParameterDataIsNotAvailableForThisObservation",
                "The rule data are not available for this observation window"))
        {
            // The loading flag is cleared at once, because this workspace fetches nothing.
            IsDataLoading = false;
        }
    }
}
