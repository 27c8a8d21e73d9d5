/*
 * Base for a value that shows either as a rounded percentage or as a status text, with
 * ShowProgress choosing which. Update hands a configuration container to the subclass's SetValues.
 * GetConfigurationAndValue defaults to writing nothing back. CompareTo and Equals both split on
 * ShowProgress in the same way. Two progress values compare as numbers, two text values compare as
 * strings, and a progress value orders before a text value.
 */
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.LocalizationSettings;
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.SystemModule.ViewModules
{
    public abstract class BaseProgressValueViewModel : NotificationObject, IConfigurationViewModel, IComparable
    {
        /// <summary>
        /// Subclasses fill Progress, State and ShowProgress from the container here; Update is the
        /// public entry that reaches it.
        /// </summary>
        internal abstract void SetValues(ConfigurationParameterAndValueContainer configurationParameterAndValueContainer);

        /// <summary>
        /// The setting this value writes back when the statuses are saved; null when it writes none.
        /// </summary>
        internal virtual ConfigurationParameterAndValue GetConfigurationAndValue()
        {
            return null;
        }

        public void Update(ConfigurationParameterAndValueContainer configurationParameterAndValueContainer)
        {
            SetValues(configurationParameterAndValueContainer);
        }

        public double Progress { get; set; }
        public string State { get; set; }

        public bool ShowProgress { get; set; }


        public bool IsBeingDeleted { get; set; }

        public string GetValue()
        {
            if(ShowProgress)
            {
                // Decimal places come from the localization settings, and the result is formatted
                // with the current culture; for example, Progress 12.345 with 1 place gives
                // "12.3%".
                return Math.Round(Progress, (int)LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces).ToString() + "%";
            }
            return State;
        }

        public int CompareTo(object obj)
        {
            var val = obj as BaseProgressValueViewModel;
            if (val == null)
            {
                // A null or a non-progress object makes this instance order first.
                return -1;
            }

            if (this.ShowProgress && val.ShowProgress)
            {
                return Comparer<double>.Default.Compare(this.Progress, val.Progress);
            }
            else
            {
                if (!this.ShowProgress && !val.ShowProgress)
                {
                    return Comparer<string>.Default.Compare(this.State, val.State);
                }
                else if (!this.ShowProgress && val.ShowProgress)
                {
                    // Text-only values order after progress values, so in an ascending sort
                    // percentages come before states.
                    return 1;
                }
                else if(this.ShowProgress && !val.ShowProgress)
                {
                    return -1;
                }
            }

            return -1;
        }

        public override bool Equals(object obj)
        {
            var val = obj as BaseProgressValueViewModel;
            if (val == null)
            {
                return false;
            }

            if (ShowProgress && val.ShowProgress)
            {
                // Progress values are matched with exact double equality, so 12.30000001 and 12.3
                // are not equal even though both can print as "12.3%".
                return val.Progress == Progress;
            }
            else if(!ShowProgress && !val.ShowProgress)
            {
                return State == val.State;
            }
            else
            {
                return false;
            }
        }
    }
}
