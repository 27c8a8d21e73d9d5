/*
 * Adds nothing to DataTemplateSelector, so the base behavior applies.
 */
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.Client.PQModule.Selecters
{
    public class RVCTableStyleSelector : DataTemplateSelector
    {
    }
}
