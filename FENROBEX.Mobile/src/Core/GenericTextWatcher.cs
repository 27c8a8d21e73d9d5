/*
 * Tracks user edits to configuration values shown in text views, keyed by configuration in a
 * static map shared by every watcher. The constructor stores the starting text in that
 * configuration's entry, and AfterTextChanged compares each new text with the stored one. On a
 * difference it marks the entry as updated and colours the view orange. ResetEditedState clears
 * the entry again.
 */
using Android.Text;
using Android.Widget;
using Android.Graphics;
using FENROBEX.Data.Configurations;
using System.Collections.Generic;

namespace FENROBEX.Mobile.Core
{
    public class GenericTextWatcher : Java.Lang.Object, ITextWatcher
    {
        private TextView _txtView;
        private ConfigurationParameterBase _conf;

        /// <summary>
        /// Must be assigned before any watcher is constructed, or the TryGetValue calls throw. A
        /// configuration with no entry here is never tracked.
        /// </summary>
        public static Dictionary<ConfigurationParameterBase, ConfValueAndState> ConfEditedMap;

        public GenericTextWatcher(TextView txtView, ConfigurationParameterBase conf, string initialVal)
        {
            _txtView = txtView;
            _conf = conf;
            // The constructor only updates an existing entry and never adds one.
            if (ConfEditedMap.TryGetValue(_conf, out ConfValueAndState entry))
            {
                entry.ConfVal = initialVal;
            }
        }

        public void ResetEditedState()
        {
            if (ConfEditedMap.TryGetValue(_conf, out ConfValueAndState entry))
            {
                entry.IsUpdated = false;
                // After a reset, ConfVal is null, so the next text change always differs from it
                // and marks the entry updated again.
                entry.ConfVal = null;
            }
        }

        public void AfterTextChanged(IEditable s)
        {
            // Trace: stored "10", user types "12". The texts differ, so the view turns orange,
            // IsUpdated becomes true and "12" is stored. Typing "10" back also counts as a change.
            if (ConfEditedMap.TryGetValue(_conf, out ConfValueAndState entry) && entry.ConfVal != s.ToString())
            {
                _txtView.SetTextColor(Color.Orange);
                entry.IsUpdated = true;
                entry.ConfVal = s.ToString();
            }
        }
        public void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
        {
        }

        public void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
        {        
        }
    }
}
