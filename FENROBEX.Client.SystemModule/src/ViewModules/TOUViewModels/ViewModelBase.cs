using FENROBEX.Client.Infrastructers.View.Dialogs;
using FENROBEX.Data.Common;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Windows;

namespace FENROBEX.Client.SystemModule.ViewModules.TOUViewModels
{
    /// <summary>
    /// Base for every TOU view-model. It gives change notification and an IDataErrorInfo that
    /// reports no errors unless the indexer is overridden.
    /// </summary>
    public class ViewModelBase : Microsoft.Practices.Prism.ViewModel.NotificationObject, System.ComponentModel.IDataErrorInfo
    {
        public virtual string DisplayName { get; set; }
        public bool IsNew { get; set; }

        public bool IsValid { get; set; } = true;

        /// <summary>
        /// Runs on the UI dispatcher so background threads can show the modal window. Invoke blocks
        /// the caller until the window is closed.
        /// </summary>
        public void ShowMessage(string title, string message)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                MessageWindow messageDialog = new MessageWindow(title, message, FENROBEX.Client.Infrastructers.Enums.MessageWindowButtonType.OK);
                messageDialog.ShowDialog();
            }));
        }

        #region Validation

        /// <summary>
        /// Get an error message indicating what is wrong with this object.
        /// </summary>
        public string Error
        {
            get { return string.Empty; }
        }
        /// <summary>
        /// Gets the error message for the property with the given name.
        /// </summary>
        public virtual string this[string name]
        {
            // Null means the property is valid; derived classes override this to report
            // per-property errors.
            get { return null; }
        }

        /// <summary>
        /// Returns whether the view-model is in an invalid state.
        /// </summary>
        public virtual bool HasInvalidValues()
        {
            // IsValid defaults to true, so a view-model is valid until something clears the flag.
            return !IsValid;
        }

        #region Private Methods

        /// <summary>
        /// Returns the names of the properties to check.
        /// </summary>
        /// <returns></returns>
        protected List<String> GetPropertiesToCheck()
        {
            return new List<String>() { "Name" };
        }
        #endregion Private Methods

        #endregion Validation
    }
}
