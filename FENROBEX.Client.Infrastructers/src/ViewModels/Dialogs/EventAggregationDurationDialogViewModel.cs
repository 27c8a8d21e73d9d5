/*
 * Edits an event aggregation duration as text, validates it as a non-negative number and reports
 * through ResultStatus whether the dialog was confirmed or canceled. Validation is driven by the
 * ValidatedProperties list. The IDataErrorInfo indexer and IsValid both go through
 * GetValidationError, and IsValid also gates CloseCommand. Confirming or canceling sets
 * ResultStatus first and then raises RequestClose, so the caller can read the status and the
 * edited text once the dialog closes.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;

using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common;
using FENROBEX.Translator;
using System;
using System.ComponentModel;
using System.Globalization;

namespace FENROBEX.Client.Infrastructers.ViewModels.Dialogs
{
    public class EventAggregationDurationDialogViewModel : NotificationObject, ICloseViewModel, IDataErrorInfo
    {
        public EventAggregationDurationDialogViewModel(double currentDuration)
        {
            // The text is produced and parsed with the current culture, as the caller parses it.
            EventAggregationDuration = currentDuration.ToString();
            // OK is enabled only while IsValid passes. The setter re-raises the command's
            // can-execute state whenever the text changes.
            CloseCommand = new DelegateCommand(CloseCommandHandler, CanCloseCommandHandler);
            CancelCommand = new DelegateCommand(Cancel);
        }

        private void CloseCommandHandler()
        {
            Close(false);
        }

        private bool CanCloseCommandHandler()
        {
            return IsValid();
        }

        /// <summary>
        /// Maps the flag to a status, then asks the view to close. For example, Close(true) gives
        /// OPERAION_CANCELED and Close(false) gives OK.
        /// </summary>
        private void Close(bool isCanceled)
        {
            if (isCanceled == true)
            {
                ResultStatus = PQZStatus.OPERAION_CANCELED;
            }
            else
            {
                ResultStatus = PQZStatus.OK;
            }
            RaiseRequestClose();
        }

        private void RaiseRequestClose()
        {
            if (RequestClose != null)
            {
                RequestClose(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Names checked by IsValid; any property not listed here is treated as having no error.
        /// </summary>
        private static readonly string[] ValidatedProperties =
        {
            "EventAggregationDuration",
        };

        public PQZStatus ResultStatus { get; set; }

        #region Commands declarations

        public DelegateCommand CloseCommand { get; set; }
        public DelegateCommand CancelCommand { get; set; }
        #endregion Commands declarations

        #region UI Fields
        private string eventAggregationDuration;
        public string EventAggregationDuration
        {
            get { return eventAggregationDuration; }
            set
            {
                eventAggregationDuration = value;
                // The constructor assigns the text before CloseCommand exists, which is why the
                // null check is needed.
                if (CloseCommand != null)
                    CloseCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion UI Fields

        /// <summary>
        /// Returns false as soon as one listed property has an error message.
        /// </summary>
        public bool IsValid()
        {
            foreach (string property in ValidatedProperties)
            {
                if (GetValidationError(property) != null)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Returns null when the text is acceptable, otherwise the field caption followed by a
        /// translated message. The checks run in order: empty text, text that does not parse as a
        /// float in the current culture, then a negative value. For example, "-1" fails the last
        /// check, while "0" passes because only values below zero are rejected.
        /// </summary>
        private string IsValidFloatValue(string valueStr, string propertyFieldName)
        {
            if (string.IsNullOrEmpty(valueStr))
                return propertyFieldName + " " + TranslationManager.Instance.TranslateOrSetDefault("Investigation_AxisSettings_ValueCanNotBeEmptyMsg",
                    "value can not be empty");

            float val;
            bool res = float.TryParse(valueStr, NumberStyles.Float, CultureInfo.CurrentCulture, out val);
            if (!res)
                return propertyFieldName + " " + TranslationManager.Instance.TranslateOrSetDefault("Investigation_AxisSettings_InvalidMsg",
                    "value is invalid");

            if (0 > val)
                return propertyFieldName + " " + TranslationManager.Instance.TranslateOrSetDefault("Investigation_AxisSettings_GreaterThanZeroMsg",
                    "value must be greater than zero");

            return null;
        }

        #region IDataErrorInfo members
        /// <summary>
        /// Bindings that validate through IDataErrorInfo read this for each property; a null result
        /// means the value is valid.
        /// </summary>
        public string this[string columnName]
        {
            get { return GetValidationError(columnName); }
        }

        private string GetValidationError(string propertyName)
        {
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
                return null;

            string error = null;
            if (propertyName == "EventAggregationDuration")
                error = IsValidFloatValue(EventAggregationDuration, TranslationManager.Instance.TranslateOrSetDefault("Investigation_Event_EventAggregationDurationCaption",
                    "value must be greater than zero"));


            return error;
        }
        #endregion IDataErrorInfo members
        /// <summary>
        /// Reports false; closing happens by raising RequestClose from Close.
        /// </summary>
        public bool CanClose
        {
            get { return false; }
        }

        /// <summary>
        /// There is no object-level error; errors for each property come from the indexer.
        /// </summary>
        public string Error
        {
            get { return null; }
        }
        public event EventHandler RequestClose;

        public void Cancel()
        {
            Close(true);
        }
    }
}
