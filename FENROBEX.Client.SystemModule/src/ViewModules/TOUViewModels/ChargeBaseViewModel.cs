/*
 * Common base for the charge editor view models: it keeps the main TOU view model together with
 * the data model and dialog controller that the editors work against. One constructor takes the
 * data model from the main view model, the other uses a data model passed in separately.
 */
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Item;
using FENROBEX.Client.SystemModule.Data.TOU;
using FENROBEX.Client.Infrastructers.Services;

namespace FENROBEX.Client.SystemModule.ViewModules.TOUViewModels
{
    public class ChargeBaseViewModel :ViewModelBase
    {
        #region Base Variables

        /// <summary>
        /// Derived editors reach the shared configuration through this, for example to set
        /// IsConfigurationChanged after an edit.
        /// </summary>
        public TOUMainViewModel TouVM { get; private set; }

        protected const int NUMBER_OF_STEPS_SETS = 1;
        protected const int NUMBER_OF_TOU_SET = 2;
        protected DataModel _dataModel;
        protected IDialogController _dialogController;
        #endregion

        #region Constructor

        /// <summary>
        /// Copies the data model and dialog controller from touVM, so touVM must be non-null and
        /// already hold both.
        /// </summary>
        public ChargeBaseViewModel(TOUMainViewModel touVM)
        {
            TouVM = touVM;
            _dataModel = touVM.DataModel;
            _dialogController = touVM.DialogController;
        }

        /// <summary>
        /// Uses the given dataModel, which need not be the same instance as touVM.DataModel.
        /// </summary>
        public ChargeBaseViewModel(DataModel dataModel, TOUMainViewModel touVM)
        {
            TouVM = touVM;
            _dataModel = dataModel;
        }

        #endregion

    }
}
