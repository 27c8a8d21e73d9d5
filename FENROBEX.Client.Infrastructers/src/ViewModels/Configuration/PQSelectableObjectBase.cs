using FENROBEX.CommonUI.CustomControls;
using System;
using System.Windows.Controls;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    /// <summary>
    /// Base class for views of selectable items
    /// </summary>
    public class PQSelectableObjectBase : SelectableItem
    {
        private bool _isCalcRequired;
        private bool _showDetails;
        protected bool _oldSelectedValue;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">Name of view</param>
        /// <param name="isSelected">Initial selection state</param>
        /// <param name="isEnabled">Enabled state</param>
        public PQSelectableObjectBase(string name, bool isSelected, bool isEnabled = true)
            : base(name, true, isSelected)
        {
            // Snapshot of the initial selection. HashChanged compares IsSelected against it, so it
            // stays fixed until a derived class overwrites it.
            _oldSelectedValue = isSelected;
            this._isEnabled = isEnabled;
        }

        /// <summary>
        /// Occurs when selection changes
        /// </summary>
        public event EventHandler SelectionChanged;

        /// <summary>
        /// Is recalculation required
        /// </summary>
        public bool RecalcRequired
        {
            get
            {
                return _isCalcRequired;
            }
            set
            {
                // Every assignment raises both notifications, even when the value is unchanged, so
                // RecalcChanged listeners run on each set.
                _isCalcRequired = value;
                RaisePropertyChanged("RecalcRequired");
                RecalcChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// True when IsSelected differs from the value captured at construction or last stored in
        /// _oldSelectedValue.
        /// </summary>
        public bool HashChanged
        {
            get
            {
                return _oldSelectedValue != IsSelected;
            }
        }

        /// <summary>
        /// Show details
        /// </summary>
        public bool ShowDetails
        {
            get
            {
                return _showDetails;
            }
            set
            {
                _showDetails = value;
                RaisePropertyChanged("ShowDetails");
            }
        }

        /// <summary>
        /// Occurs when recalculation is triggered
        /// </summary>
        public event EventHandler RecalcChanged;

        /// <summary>
        /// Raises SelectionChanged for derived classes. The event is invoked directly, so at least
        /// one handler must be attached before this is called.
        /// </summary>
        protected void FireEventChanged()
        {
            this.SelectionChanged(this, EventArgs.Empty);
        }
    }
}
