/*
 * Orders Group items by the text Description() returns, using culture-sensitive string.CompareTo,
 * so lists sort by displayed name.
 */
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Translator;
using System.Collections.Generic;

namespace FENROBEX.Client.SetupModule.ViewModels.ClientSettings.Workspace
{
    public class MeasurementGroupComparer : IComparer<Group>
    {
        public int Compare(Group x, Group y)
        {
            return x.Description().CompareTo(y.Description());
        }
    }
}
