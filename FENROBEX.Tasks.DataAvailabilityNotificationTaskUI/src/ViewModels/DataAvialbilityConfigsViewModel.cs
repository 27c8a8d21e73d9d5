/*
 * Backs the wizard page where the user types three notification settings as text: a duration for
 * checking the percentage of data, a duration for checking the last binary time, and a percentage
 * threshold. InitData fills the text from the shared data source in edit mode, or from fixed
 * defaults otherwise. IsValid gates the page, and the indexer gives per-field messages to WPF
 * bindings through IDataErrorInfo. SaveData parses the text back into the data source.
 */
using System;
using System.Linq;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ExportWizard.ViewModels;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.CommonUI;
using FENROBEX.Translator;
using System.Globalization;

namespace FENROBEX.Tasks.DataAvailabilityNotificationTaskUI.ViewModels
{
    public class DataAvialbilityConfigsViewModel : WizardPageBase, System.ComponentModel.IDataErrorInfo
    {
        private ExportWizardDataSource _wizardDataSource;
        public string DurationToCheckPercentageOfDataInSec { get; set; }
        public string ThresholdOfBinaryInDB { get; set; }
        public string DurationToCheckLastBinaryTimeInSec    { get; set; }

        /// <summary>
        /// Add-mode defaults, which InitData turns into the initial text. The threshold default
        /// also serves as the upper limit checked by IsValid and the indexer.
        /// </summary>
        private float NUM_SEC_TO_CHECK_PERCENTAGE_OF_BINARY_DATA = 24;    // 24 hours
        private int NUM_OF_SEC_TO_WAIT_BETWEEN_RUNS = 1;// 1 hour
        private float PERCENTAGE_THRESHOLD_OF_BINARY_DATA_IN_DB  = 100;   // 100 % 
        /// <summary>
        /// The message the indexer returns for a threshold above the limit; it is read from the
        /// translation manager when the page object is built.
        /// </summary>
        private readonly string THRESHOLD_PER_MAXVALUE_ERROR = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_DataAvilability_Validation_Max_Value_Threshold_Error", "Threshold of data percentage cannot be bigger than 100");

        public DataAvialbilityConfigsViewModel(ExportWizardDataSource wizardDataSource, bool isInEditMode, string pageName) :
			base(pageName)
        {
            _wizardDataSource = wizardDataSource;
        }


        /// <summary>
        /// The three properties stay null until this runs. In edit mode the data source is cast
        /// with as, so it must be an ExportDANotificationsWizardDataSource or the property reads
        /// fail on null.
        /// </summary>
        public void  InitData(bool isInEditMode, Func<string, string> xmlRequest)
        {
            if (isInEditMode)
            {
                ExportDANotificationsWizardDataSource wizardGeneralSource = _wizardDataSource as ExportDANotificationsWizardDataSource;
                // These ToString calls use the current culture, the same culture IsValid and
                // SaveData use when parsing the threshold.
                DurationToCheckPercentageOfDataInSec = wizardGeneralSource.DurationToCheckOfDataInHourse.ToString();
                DurationToCheckLastBinaryTimeInSec   = wizardGeneralSource.DurationToCheckLastBinaryTimeInHourse.ToString();
                ThresholdOfBinaryInDB                = wizardGeneralSource.ThresholdOfBinaryInDB.ToString();
            }
            else // add mode
            {
                DurationToCheckPercentageOfDataInSec = NUM_SEC_TO_CHECK_PERCENTAGE_OF_BINARY_DATA.ToString();
                DurationToCheckLastBinaryTimeInSec   = NUM_OF_SEC_TO_WAIT_BETWEEN_RUNS.ToString();
                ThresholdOfBinaryInDB                = PERCENTAGE_THRESHOLD_OF_BINARY_DATA_IN_DB.ToString(); 
            }
        }


        #region Error Handlers

        private void Channel_ErrorMessage_Occured(object sender, EventArgs e)
        {
        }

        #endregion Error Handlers

        #region IDataWizardFlow
        /// <summary>
        /// Writes nothing when no data source was given. A TryParse that fails sets its output to
        /// 0, so unparsable text is saved as 0. tempf is reused, and the second parse overwrites it
        /// only after the first value has been stored.
        /// </summary>
        public override void SaveData()
        {
            if(_wizardDataSource != null)
            {
                var source = _wizardDataSource as ExportDANotificationsWizardDataSource;
                long tempSec = 0;
                Int64.TryParse(DurationToCheckPercentageOfDataInSec, out tempSec);
                source.DurationToCheckOfDataInHourse         = tempSec;
                float tempf = 0;
                float.TryParse(DurationToCheckLastBinaryTimeInSec, out tempf);
                source.DurationToCheckLastBinaryTimeInHourse = tempf;
                float.TryParse(ThresholdOfBinaryInDB, out tempf);
                source.ThresholdOfBinaryInDB                 = (float)tempf;
            }
        }

        /// <summary>
        /// The checks run in order and stop at the first failure. The threshold is parsed only
        /// after the float helper returned no message for the same text. It fails only when
        /// strictly above 100: "100" passes, while "100.5" returns false.
        /// </summary>
        public override bool IsValid()
        {
			if (!String.IsNullOrEmpty(CommonChartUtils.ValidateIntegerNumberEmptyOrZero(DurationToCheckPercentageOfDataInSec, 1000)))
				return false;
			if (!String.IsNullOrEmpty(CommonChartUtils.ValidateFloatNumberEmptyOrZero(ThresholdOfBinaryInDB)))
				return false;
			if (float.Parse(ThresholdOfBinaryInDB, NumberStyles.Any, CultureInfo.CurrentCulture) > PERCENTAGE_THRESHOLD_OF_BINARY_DATA_IN_DB)
				return false;
			if (!String.IsNullOrEmpty(CommonChartUtils.ValidateFloatNumberEmptyOrZero(DurationToCheckLastBinaryTimeInSec)))
				return false;

			return true;
        }
        #endregion IdataWizardFlow

        #region IDataErrorInfo

        /// <summary>
        /// No object-level error is reported; validation is done per property through the indexer.
        /// </summary>
        public string Error
        {
            get { return null; }
        }

		private static readonly string[] PropertiesToValidate = { "DurationToCheckPercentageOfDataInSec", "ThresholdOfBinaryInDB", "DurationToCheckLastBinaryTimeInSec"};

		public string this[string propertyName]
		{
			get { return GetValidationError(propertyName); }
		}

		/// <summary>
		/// Names outside PropertiesToValidate get null, which means no error. For the threshold a
		/// helper message wins; only when there is none and the parsed value exceeds 100 is the
		/// max-value message returned. So "120" yields THRESHOLD_PER_MAXVALUE_ERROR, and "50"
		/// yields whatever the helper returned.
		/// </summary>
		private string GetValidationError(string propertyName)
		{
			if (Array.IndexOf(PropertiesToValidate, propertyName) < 0)
			{
				return null;
			}

			string error = null;

			switch (propertyName)
			{
				case "DurationToCheckPercentageOfDataInSec":
					error = CommonChartUtils.ValidateIntegerNumberEmptyOrZero(DurationToCheckPercentageOfDataInSec, 1000);
				break;

				case "ThresholdOfBinaryInDB":
					error = CommonChartUtils.ValidateFloatNumberEmptyOrZero(ThresholdOfBinaryInDB);
					if (!String.IsNullOrEmpty(error) || !(float.Parse(ThresholdOfBinaryInDB, NumberStyles.Any, CultureInfo.CurrentCulture) > PERCENTAGE_THRESHOLD_OF_BINARY_DATA_IN_DB))
						break;
					error = THRESHOLD_PER_MAXVALUE_ERROR;
				break;

				case "DurationToCheckLastBinaryTimeInSec":
					error = CommonChartUtils.ValidateFloatNumberEmptyOrZero(DurationToCheckLastBinaryTimeInSec);
				break;
			}

			return error;
		}
        #endregion IDataErrorInfo


    }
}
