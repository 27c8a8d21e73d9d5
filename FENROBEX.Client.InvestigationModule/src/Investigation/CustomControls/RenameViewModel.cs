using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Translator;
using System;
using System.ComponentModel;
namespace FENROBEX.Client.Investigation.CustomControls
{
    /// <summary>
    /// RenameViewModel
    /// </summary>
    public class RenameViewModel : NotificationObject, ICloseViewModel, IDataErrorInfo
    {
        // List of all validated properties. If validation is not required for new property it has to be added to this list.
        private static readonly string[] ValidatedProperties = { "DisplayName" };

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="currentName"> Current name</param>
        public RenameViewModel(string currentName)
        {
            // The starting name is not validated here. An empty name disables OK straight away.
            _displayName = currentName;
            OKCommand = new DelegateCommand(OKCommandHandler);
            CancelCommand = new DelegateCommand(Close);
            Result = false;
        }

        #region Properties

        /// <summary>
        /// Ok command
        /// </summary>
        public DelegateCommand OKCommand { get; private set; }

        /// <summary>
        /// Cancel command
        /// </summary>
        public DelegateCommand CancelCommand { get; private set; }

        /// <summary>
        /// Result of modal window. true one click on ok return true. false if cancel click or close
        /// </summary>
        public bool Result { get; private set; }

        /// <summary>
        /// DisplayName
        /// </summary>
        private string _displayName;

        /// <summary>
        /// Gets or sets DisplayName
        /// </summary>
        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                _displayName = value;
                RaisePropertyChanged("DisplayName");
                RaisePropertyChanged("IsEnabled");
            }
        }

        /// <summary>
        /// Gets if OK button is enabled
        /// </summary>
        public bool IsEnabled
        {
            get { return IsValid(); }
        }

        #region IDataErrorInfo

        string IDataErrorInfo.Error
        {
            get { return null; }
        }

        string IDataErrorInfo.this[string propertyName]
        {
            get
            {
                return GetValidationError(propertyName);
            }
        }

        /// <summary>
        /// Determine if the object is valid
        /// </summary>
        /// <returns>True if object is valid</returns>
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
        /// Validate the property
        /// </summary>
        /// <param name="propertyName">name of the property to validate</param>
        /// <returns></returns>
        private string GetValidationError(string propertyName)
        {
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
                return null;
            string error = null;
            if (propertyName == "DisplayName")
            {
                // The only rule is that the name is not blank or whitespace-only.
                error = IsNullOrEmpty();
            }
            return error;
        }

        /// <summary>
        /// Check if a string value is empty
        /// </summary>
        /// <param name="value">given string</param>
        /// <returns>True if the value is empty</returns>
        private static bool IsStringMissing(string value)
        {
            // IsNullOrWhiteSpace already covers the other two tests.
            return string.IsNullOrEmpty(value) || string.IsNullOrWhiteSpace(value) || value.Trim() == string.Empty;
        }

        /// <summary>
        /// Check if display name is valid
        /// </summary>
        /// <returns>error message non valid name</returns>
        private string IsNullOrEmpty()
        {
            string error = null;
            if (IsStringMissing(DisplayName))
            {
                return TranslationManager.Instance.TranslateOrSetDefault("Investigation_RenameView_Msg_NameCannotbeEmpty", "Name can not be empty");
            }
            return error;
        }

        #endregion

        #region ICloseViewModel Implementation

        // Action to invoke when close is requested
        public event EventHandler RequestClose;

        /// <summary>
        /// Gets if the window can be closed
        /// </summary>
        public bool CanClose
        {
            // const
            get { return true; }
        }

        /// <summary>
        /// invoked if close requested b bycancelCommand executing
        /// </summary>
        public void Cancel()
        {
            Close();
        }
        #endregion ICloseViewModel Implementation

        #endregion Properties

        #region Private Methods
        /// <summary>
        /// Calls the RequestClose event to close window
        /// </summary>
        private void Close()
        {
            if (RequestClose != null)
            {
                RequestClose.Invoke(this, null);
            }
        }

        /// <summary>
        /// ok command handler
        /// </summary>
        private void OKCommandHandler()
        {
            Result = true;
            // Surrounding whitespace is trimmed only on OK. The setter is bypassed, so no change
            // is raised.
            _displayName = _displayName.Trim();
            Close();
        }

        #endregion private methods
    }
}
