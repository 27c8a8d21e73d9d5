/*
 * Wizard page with four flags for the event categories to fetch (system, PQ, IO and custom). The
 * constructor copies the current values from the shared AddInvestigationDataSource, SaveData
 * writes them back, and the page is valid while at least one flag is set.
 */
using FENROBEX.CommonUI;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Translator;

namespace FENROBEX.Client.Investigation.ViewModels.Wizard
{
    public class SelectEventsTypePageViewModel : WizardPageBase
    {
        private AddInvestigationDataSource _addInvestigationDataSource;

        public bool GetSystemEvents {get; set; }

        public bool GetPQEvents { get; set; }

        public bool GetIOEvents { get; set; }

        public bool GetCustomEvents { get; set; }

        public SelectEventsTypePageViewModel(AddInvestigationDataSource addInvestigationDataSource)
            :base(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Wizard_EventsTypeCaption", "Event types"))
        {
            _addInvestigationDataSource=addInvestigationDataSource;
            GetSystemEvents = _addInvestigationDataSource.GetSystemEvents;
            GetPQEvents = _addInvestigationDataSource.GetPQEvents;
            GetIOEvents = _addInvestigationDataSource.GetIOEvents;
            GetCustomEvents = _addInvestigationDataSource.GetCustomEvents;
        }

        public override bool IsValid()
        {
            // For example, all four unchecked gives false, which holds the wizard on this page;
            // checking only custom events is enough.
            return GetSystemEvents || GetPQEvents || GetIOEvents || GetCustomEvents;
        }

        public override void SaveData()
        {
            if(_addInvestigationDataSource!=null)
            {
                _addInvestigationDataSource.GetSystemEvents=GetSystemEvents;
                _addInvestigationDataSource.GetPQEvents=GetPQEvents;
                _addInvestigationDataSource.GetIOEvents=GetIOEvents;
                _addInvestigationDataSource.GetCustomEvents=GetCustomEvents;
            }
        }
    }
}
