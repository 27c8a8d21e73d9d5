/*
 * General handler signature for time-selection changes, using the HourMin event arguments.
 */
using System;
using FENROBEX.CommonUI.CustomControls.HourMin;

namespace FENROBEX.CommonUI.CustomControls
{
    public delegate void TimeSelectedChangedEventHandler(Object sender, TimeSelectedChangedRoutedEventArgs e);
}
