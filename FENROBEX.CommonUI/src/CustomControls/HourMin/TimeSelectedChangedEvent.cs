/*
 * Handler signature for time-selection change events in the hour-minute control.
 */
using System;

namespace FENROBEX.CommonUI.CustomControls.HourMin
{
    public delegate void TimeSelectedChangedEventHandler(Object sender, TimeSelectedChangedRoutedEventArgs e);
}
