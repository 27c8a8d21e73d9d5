/*
 * A checkbox-style configuration element: its caption is fetched from the translation manager once
 * at construction, and its check state lives in a private flag read and written through IsChecked.
 */
using FENROBEX.Translator;
using System;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    public class EnableDisableNeutralSettingsViewModel : IConfigurationElement
    {
        private bool _value;

        public EnableDisableNeutralSettingsViewModel()
        {
            DisplayName = TranslationManager.Instance.TranslateOrSetDefault("Solution_Configuration_NeutralSettings", "");
        }

        #region IConfigurationElement interface

        public string DisplayName { get; set; }
        public bool IsChecked
        {
            get { return this._value; }
            set
            {
                // The value is stored before the event fires, so handlers that read IsChecked see
                // the new state; an exception thrown by a handler is caught and dropped, and the
                // stored value stays set.
                this._value = value;
                try
                {
                    CheckedChanged?.Invoke(this, EventArgs.Empty);
                }
                catch (Exception)
                {
                }
            }
        }

        public bool IsInvalid { get; set; }

        public bool IsEnabled { get; set; }

        public event EventHandler CheckedChanged;

        #endregion //IConfigurationElement interface
    }
}
