/*
 * Holds one captioned row of named and numeric values for binding. Its setters raise no change
 * notification, so code in the same assembly assigns fields and then calls NotifyChange, or calls
 * Reset to restore defaults and notify in one step. ValueCaption is set once, by the constructor.
 */
using FENROBEX.CommonUI.Utils;
using Microsoft.Practices.Prism.ViewModel;

namespace FENROBEX.Client.Investigation.ViewModels.IvestigationViewChart.EventsChart
{
    public class IEEE1366RowItemViewModel : NotificationObject
    {
        #region constructors

        public IEEE1366RowItemViewModel(string valueCaption)
        {
            ValueCaption = valueCaption;
        }

        #endregion constructors

        #region public properties

        public string ValueCaption { get; set; }

        public string ComponentName { get; set; }

        public string FeederName { get; set; }

        public double CS { get; set; }

        public int CI { get; set; }

        public double CMI { get; set; }

        public double SAIDI { get; set; }

        public double SAIFI { get; set; }

        public double CAIDI { get; set; }

        #endregion public properties

        #region public methods

        /// <summary>
        /// Names become empty strings, CS becomes 1 rather than 0, and every other numeric field
        /// becomes 0; ValueCaption is kept.
        /// </summary>
        internal void Reset()
        {
            ComponentName = string.Empty;
            FeederName = string.Empty;
            CS = 1;
            CI = 0;
            CMI = 0;
            SAIDI = 0;
            SAIFI = 0;
            CAIDI = 0;

            // Needed because the setters raise nothing; without it bound views keep showing the
            // old values.
            NotifyChange();
        }

        /// <summary>
        /// Raises one notification per listed name in a single call, for use after several fields
        /// have been assigned.
        /// </summary>
        internal void NotifyChange()
        {
            // ValueCaption is not in this list, so bindings to it are not refreshed
            // here.
            RaisePropertyChanged("ComponentName",
                                 "FeederName",
                                 "CS",
                                 "CI",
                                 "CMI",
                                 "SAIDI",
                                 "SAIFI",
                                 "CAIDI");
        }

        #endregion public methods

    }
}
