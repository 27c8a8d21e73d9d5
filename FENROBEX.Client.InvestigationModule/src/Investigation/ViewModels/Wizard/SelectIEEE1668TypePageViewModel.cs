/*
 * Single-choice wizard page for the IEEE1668 type of scatter events, built on SelectPageViewModel.
 * InitData adds three options with the first one preselected. SaveData stores the chosen value in
 * the shared AddInvestigationDataSource before the base save runs, and CleanUp resets that field
 * to null.
 */
using FENROBEX.Client.Investigation.ViewModels;
using FENROBEX.CommonUI.Data.Investigation.DataSource.Chart.Events;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Translator;

namespace FENROBEX.Client.Investigation.ViewModels.Wizard
{
    public class SelectIEEE1668TypePageViewModel : SelectPageViewModel<IEEE1668Type>
    {
        private AddInvestigationDataSource _addInvestigationDataSource;
           
        public SelectIEEE1668TypePageViewModel(AddInvestigationDataSource addInvestigationDataSource)
            : base(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Wizard_SelectIEEE1668Type", "Scatter Event IEEE1668 Type"))
        {
            _addInvestigationDataSource=addInvestigationDataSource;
            InitData();
        }

        public override void CleanUp()
        {
            if(_addInvestigationDataSource!=null)
            {
                _addInvestigationDataSource.IEEE1668Type=null;
            }
            base.CleanUp();
        }

        public override void SaveData()
        {
            if(_addInvestigationDataSource!=null)
            {
                // GetValue returns the page's current choice, and its Value is what is stored in
                // the data source.
                _addInvestigationDataSource.IEEE1668Type=GetValue().Value;
            }
            base.SaveData();
        }

        private void InitData()
        {
            var option=new OptionViewModel<IEEE1668Type>(EnumHelper.Description(IEEE1668Type.IsolatedOrRandomEvents), IEEE1668Type.IsolatedOrRandomEvents, true);
            // Preselecting IsolatedOrRandomEvents means the page opens with a choice already made.
            option.IsSelected=true;
            AddValue(option);
            option=new OptionViewModel<IEEE1668Type>(EnumHelper.Description(IEEE1668Type.RecurringInsensitiveToSpecEvents), IEEE1668Type.RecurringInsensitiveToSpecEvents, true);
            AddValue(option);
            option=new OptionViewModel<IEEE1668Type>(EnumHelper.Description(IEEE1668Type.RecurringSensitiveToWVSpecEvents), IEEE1668Type.RecurringSensitiveToWVSpecEvents, true);
            AddValue(option);
        }
    }
}
