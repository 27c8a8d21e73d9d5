/*
 * Same handler signature for the minute-second control, reusing the HourMin event arguments.
 */
using System;
using FENROBEX.CommonUI.CustomControls.HourMin;

namespace FENROBEX.CommonUI.CustomControls.MinSec
{
    public delegate void TimeSelectedChangedEventHandler(Object sender, TimeSelectedChangedRoutedEventArgs e);
}
