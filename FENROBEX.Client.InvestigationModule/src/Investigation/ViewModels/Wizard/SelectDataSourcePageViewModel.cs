/*
 * Drives the wizard page where the user chooses where an investigation's data comes from:
 * components, a file folder or an FTP folder. The components option starts selected. The
 * investigation name is copied from the shared AddInvestigationDataSource when the page is built.
 * The page is valid only when the base option page is valid and the name is not the empty string.
 * CleanUp sets the shared data source type back to None.
 */
using System.Windows;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Client.Investigation.Enums;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Investigation.Services;
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Infrastructers.Events.ComponentTreeEvents;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Services;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.Investigation.Controllers;
using System.ComponentModel;
using FENROBEX.Translator;

namespace FENROBEX.Client.Investigation.ViewModels.Wizard
{
    public class SelectDataSourcePageViewModel : SelectPageViewModel<InvestigationDataSourceType>
    {
        #region Data Structure...

        #region Fields...

        /// <summary>
        /// Wizard-wide state shared with the other pages; it is read in InitData and reset in
        /// CleanUp.
        /// </summary>
        private AddInvestigationDataSource _addInvestigationDataSource;

        #endregion // Fields

        #endregion // Data Structure

        #region Constructor...

        public SelectDataSourcePageViewModel(AddInvestigationDataSource addInvestigationDataSource)
            : base(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Wizard_SelectDataSourceCaption","Data Source"))
        {
            _addInvestigationDataSource = addInvestigationDataSource;
            // InitData reads the name from the shared data, so that data must be assigned first,
            // as on the line above.
            InitData();
        }

        #endregion // Constructor

        #region Public Properties...

        private string _investigationName;

        public string InvestigationName
        {
            get { return _investigationName; }
            // The setter changes only this page's copy of the name and notifies the view.
            set 
            { 
                _investigationName = value; 
                RaisePropertyChanged("InvestigationName");
            }
        }
        


        #endregion // Properties

        #region Base Class Override Methods...
        /// <summary>
        /// Both checks must pass, so a name of "" fails even with an option chosen.
        /// </summary>
        public override bool IsValid() { return base.IsValid() && _investigationName != string.Empty; }

        public override void CleanUp()
        {
            // Resetting to None leaves no data source choice from this page in the shared wizard
            // data.
            if (_addInvestigationDataSource != null)
                _addInvestigationDataSource.DataSource = InvestigationDataSourceType.None;
            base.CleanUp(); 
        }

        #endregion // Base Class Override Methods

        #region Private Methods...

        /// <summary>
        /// Options appear in the order they are added. Each option's text is the description of its
        /// enum value.
        /// </summary>
        private void InitData()
        {
            _investigationName = _addInvestigationDataSource.InvestigationName;

            // The components option is the only one preselected, and it gets a top margin of 10
            // where the other two get 5 on every side.
            var vm = new FENROBEX.CommonUI.ViewModels.Wizard.OptionViewModel<InvestigationDataSourceType>(FENROBEX.Translator.EnumHelper.Description(InvestigationDataSourceType.Component), InvestigationDataSourceType.Component, true);            
            vm.IsSelected = true;
            vm.Margin = new System.Windows.Thickness(5,10,5,5);
            AddValue(vm);

            vm = new FENROBEX.CommonUI.ViewModels.Wizard.OptionViewModel<InvestigationDataSourceType>(FENROBEX.Translator.EnumHelper.Description(InvestigationDataSourceType.FileFolder), InvestigationDataSourceType.FileFolder, true);
            vm.Margin = new System.Windows.Thickness(5);
            AddValue(vm);

            vm = new FENROBEX.CommonUI.ViewModels.Wizard.OptionViewModel<InvestigationDataSourceType>(FENROBEX.Translator.EnumHelper.Description(InvestigationDataSourceType.FTPFolder), InvestigationDataSourceType.FTPFolder, true);
            vm.Margin = new System.Windows.Thickness(5);
            AddValue(vm);
        }

        #endregion // Private Methods
    }
}
