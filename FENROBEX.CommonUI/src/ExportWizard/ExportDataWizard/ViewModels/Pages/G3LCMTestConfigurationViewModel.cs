/*
 * A wizard page where the user enters how many LCM tests to run, kept as text so that input which
 * is not a number can still be shown and reported. The constructor stores its arguments and seeds
 * the count, which is 3 by default. The WPF binding engine asks the IDataErrorInfo indexer for
 * each bound property, and the wizard calls IsValid. Both use the same range check, so the error
 * shown on screen and the page's ability to move on always agree.
 */
using System;
using System.ComponentModel;
using DevExpress.Xpf.Grid;
using FENROBEX.CommonUI.ExportWizard.ViewModels;
using FENROBEX.CommonUI.ViewModels.Configuration;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Data;
using FENROBEX.Data.Tasks.ExportDataTask;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;
using FENROBEX.Translator;

namespace FENROBEX.CommonUI.ExportWizard.ExportDataWizard.ViewModels.Pages
{
    public class G3LCMTestConfigurationViewModel : BaseWorkspaceViewModel, IWizardPage, IDataErrorInfo
    {
        /// <summary>
        /// Error text returned when the count is empty, so the field is marked as mandatory instead
        /// of showing a sentence.
        /// </summary>
        private const string MANDATORY_FIELD = "*";
        private ExportWizardDataSource _wizardDataSource;
        private bool _IsInEditMode;
        private bool _isWithPeriodicAndEvents;
        private string _numberOFLCMTests;
        /// <summary>
        /// Only property names in this list are validated. Any other name makes the indexer return
        /// null, which means no error.
        /// </summary>
        private static readonly string[] PropertiesToValidate = new[]
        {
            "NumOfLCMTests"
        };

        public G3LCMTestConfigurationViewModel(ExportWizardDataSource wizardDataSource, bool isEditMode, int numberOfLCMTests = 3, bool isWithPeriodicAndEvents = true)
            : base(TranslationManager.Instance.TranslateOrSetDefault("Common_AddDataTaskWizard_G3LCMTestConfiguration", "LCM test configuration"))
        {
            _wizardDataSource = wizardDataSource;
            _isWithPeriodicAndEvents = isWithPeriodicAndEvents;
            _IsInEditMode = isEditMode;
            IsEnabled = true;
            // The setter raises a change notification, so a bound view picks up the starting count
            // and validates it at once.
            NumOfLCMTests = numberOfLCMTests.ToString();
            InitData(isEditMode);
        }

        #region init
        private void InitData(bool isInEditMode)
        {

        }
        #endregion

        #region Properties

        #region output_type
        /// <summary>
        /// The value is kept as the raw string so that text which is not numeric reaches validation
        /// instead of failing at conversion.
        /// </summary>
        public string NumOfLCMTests
        {
            get { return _numberOFLCMTests; }
            set
            {
                _numberOFLCMTests = value;
                RaisePropertyChanged("NumOfLCMTests");
            }
        }



        #endregion output_type
        #endregion

        #region IDataErrorInfo
        string IDataErrorInfo.Error
        {
            // A null result means no object-level error. Only per-property errors are reported,
            // through the indexer.
            get { return null; }
        }

        public bool IsEnabled { get; set; }

        string IDataErrorInfo.this[string propertyName]
        {
            get
            {
                return GetValidationError(propertyName);
            }
        }


       

        #region Validation
        private string GetValidationError(string propertyName)
        {
            // Names outside PropertiesToValidate return early, so the binding engine gets no error
            // for them.
            if (Array.IndexOf(PropertiesToValidate, propertyName) < 0)
                return null;

            string error = null;
            if (propertyName == "NumOfLCMTests")
            {
                error = ValidateNumberOfLCMTest();
            }
            return error;
        }

        /// <summary>
        /// Null or empty gives "*". Text that does not parse, including a value too big for Int32,
        /// gives the range message. A number outside 3 to 10 gives the same message. For example
        /// "abc" and "2" both fail, while "10" passes. Int32.TryParse accepts surrounding spaces,
        /// so " 5 " is valid.
        /// </summary>
        private string ValidateNumberOfLCMTest()
        {
            if (string.IsNullOrEmpty(NumOfLCMTests))
                return MANDATORY_FIELD;

            int numOfTests = 0;

            bool res = Int32.TryParse(NumOfLCMTests, out numOfTests);

            if (res)
            {
                if (numOfTests < 3 || numOfTests > 10)
                    return "The number of tests must be between 3 and 10";
            }
            else
            {
                return "The number of tests must be between 3 and 10";
            }

            return null;
        }
        #endregion
        #endregion

        #region IWizardPage
        public bool IsValid()
        {
            // The page counts as valid only when the count check returns no message. This is the
            // same check the indexer uses.
            return (null == ValidateNumberOfLCMTest());
        }

        public void SaveData()
        {

        }

        #region IWizardPage
        private PageStepType _pageType;
        public PageStepType PageType
        {
            get { return _pageType; }
            set
            {
                _pageType = value;
                RaisePropertyChanged("PageType");
            }
        }

        private WizardPageLocation _pageLocation;
        public WizardPageLocation PageLocation
        {
            get { return _pageLocation; }
            set
            {
                _pageLocation = value;
                RaisePropertyChanged("PageLocation");
            }
        }

        #endregion

        #region ISetData
        public void CleanUp()
        {
           
        }
        #endregion
        #endregion

    }
}
