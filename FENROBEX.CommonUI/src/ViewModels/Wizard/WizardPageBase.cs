/*
 * Default wizard page that derived pages extend. It accepts any input, saves nothing, does nothing
 * on moving back and disposes itself on cleanup, while exposing step type, location and enabled
 * state with change notification.
 */
using System;
using System.Windows;
using FENROBEX.CommonUI.ExportWizard.Enums;
using FENROBEX.CommonUI.ViewModels.Configuration;

namespace FENROBEX.CommonUI.ViewModels.Wizard
{
    public class WizardPageBase : BaseWorkspaceViewModel, IWizardPage
    {
        #region Public and private methods

        public WizardPageBase(string pageName)
            : base(pageName)
        {
        }

        public virtual bool IsValid()
        {
            // Pages with required input override this; the default treats every page as valid.
            return true;
        }

        public virtual PageStepType PageType
        {
            get { return _stepType; }
            set
            {
                _stepType = value;
                RaisePropertyChanged("PageType");
            }
        }

        public virtual WizardPageLocation PageLocation
        {
            get { return _pageLocation; }
            set
            {
                _pageLocation = value;
                RaisePropertyChanged("PageLocation");
            }
        }

        public virtual void SaveData()
        {
        }

        public virtual void OnMoveBack()
        {
        }

        public virtual void CleanUp()
        {
            // Cleanup disposes the page through the base class's Dispose, so overrides that skip
            // the base call leave the page undisposed.
            Dispose();
        }

        public void MouseEnter(object sender, System.EventArgs e)
        {
            System.Windows.MessageBox.Show("Test");
            
        }
        #endregion

        #region IWizardPage Members

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                RaisePropertyChanged("IsEnabled");
            }
        }

        public ParametersSelectionResolutionType ParametersResolutionType { get; set; }	

        #endregion

        #region Fields

        /// <summary>
        /// Protected so derived pages can change the step type and location without raising
        /// PageType or PageLocation notifications.
        /// </summary>
        protected PageStepType _stepType;
        protected WizardPageLocation _pageLocation;
        private bool _isEnabled = true;
        #endregion
    }

}
