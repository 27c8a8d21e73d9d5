/*
 * Template selector that returns null for every item and container, so it never supplies a
 * template of its own.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.Client.SystemModule.Selectors
{
    public class BillingCalculationMethodTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container
       )
        {
            try
            {
            }
            catch (Exception Exc)
            {
            }
            return null;
        }

    }
}
