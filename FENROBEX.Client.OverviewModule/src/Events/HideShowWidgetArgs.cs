/*
 * Payload pairing a widget type with a boolean. The constructor fixes Value, while Type can still
 * be reassigned later.
 */
using FENROBEX.Client.OverviewModule.Enums;
using System;

namespace FENROBEX.Client.OverviewModule.Events
{
    public class HideShowWidgetArgs : EventArgs
    {
        public HideShowWidgetArgs(WidgetType t, bool v)
        {
            Type = t;
            Value = v;
        }

      

        public WidgetType Type { get; set; }
        public bool Value { get; private set; }
    }
}
