using FENROBEX.CommonUI.CustomControls;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Translator;
using System;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    /// <summary>
    /// Base class for view model of selectable items representing configuration parameters
    /// to be used for calculation
    /// </summary>
    public class SelectCalculateParameterViewModule : SelectableItem
    {
        /// <summary>
        /// Starts with an empty name and unselected. Group labels which set of parameters the item
        /// belongs to.
        /// </summary>
        public SelectCalculateParameterViewModule(string group)
            : base(string.Empty, false, false)
        {
            this.Group = group;
        }

        public string Group { get; set; }

        /// <summary>
        /// This method triggers the recalculation if selection has been changed
        /// </summary>
        protected override void OnIsSelectedChangeHandler()
        {
            // Only the recalculation event is raised here. With no subscriber, a selection change
            // has no further effect.
            if (RecalcChanged != null)
            {
                RecalcChanged(this, EventArgs.Empty);
            }
        }

        public event EventHandler RecalcChanged;
    }
}
