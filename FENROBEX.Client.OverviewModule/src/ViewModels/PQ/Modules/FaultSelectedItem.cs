/*
 * Wraps one EventClass as a selectable filter entry that shows the enum's description. The base
 * class's selection-change hook is forwarded to SelectionChanged with null event arguments.
 */
using FENROBEX.CommonUI.CustomControls;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Translator;
using System;

namespace FENROBEX.Client.OverviewModule.ViewModels.PQ.Modules
{
    public class FaultSelectedItem : SelectableItem
    {
        public event EventHandler SelectionChanged;

        public FaultSelectedItem(EventClass value) : base("",true,false)
        {
            Value = value;
            DisplayName = EnumHelper.Description(value);
        }      

        public EventClass Value { get; set; }

        protected override void OnIsSelectedChangeHandler()
        {
            if(SelectionChanged != null)
            {
                SelectionChanged.Invoke(this, null);
            }
        }
    }
}
