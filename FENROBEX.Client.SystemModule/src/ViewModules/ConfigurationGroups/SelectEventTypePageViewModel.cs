/*
 * Wizard page that offers the event types a user can choose from when defining an event.
 */
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Translator;

namespace FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups
{
    public class SelectEventTypePageViewModel : SelectPageViewModel<FENROBEX.Data.Events.Enums.EventClassEventConfigEnum>
    {
        /// <summary>
        /// The page title is translated, falling back to "Event type" when no translation exists.
        /// </summary>
        public SelectEventTypePageViewModel() : base(TranslationManager.Instance.TranslateOrSetDefault("System_EventWizard_SelectEventType_PageTitle", "Event type"))
        {
            // Eight EventClassEventConfigEnum values are registered, each labelled with its
            // EnumHelper description; the PqEvent label is the same text EventViewModel shows for
            // events of class PQevent.
            AddValue(EventClassEventConfigEnum.Sag, EnumHelper.Description(EventClassEventConfigEnum.Sag));
            AddValue(EventClassEventConfigEnum.Swell, EnumHelper.Description(EventClassEventConfigEnum.Swell));
            AddValue(EventClassEventConfigEnum.Interruption, EnumHelper.Description(EventClassEventConfigEnum.Interruption));
            AddValue(EventClassEventConfigEnum.PqEvent, EnumHelper.Description(EventClassEventConfigEnum.PqEvent));
            AddValue(EventClassEventConfigEnum.Custom, EnumHelper.Description(EventClassEventConfigEnum.Custom));
            AddValue(EventClassEventConfigEnum.MnVoltage_NOT2, EnumHelper.Description(EventClassEventConfigEnum.MnVoltage_NOT2));
            AddValue(EventClassEventConfigEnum.MnVoltage_NOT3, EnumHelper.Description(EventClassEventConfigEnum.MnVoltage_NOT3));
            AddValue(EventClassEventConfigEnum.MnVoltage_NOT4, EnumHelper.Description(EventClassEventConfigEnum.MnVoltage_NOT4));
        }
    }
}
