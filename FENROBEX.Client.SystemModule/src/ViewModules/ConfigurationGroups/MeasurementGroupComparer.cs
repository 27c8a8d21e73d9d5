/*
 * Sorts measurement Group values by the culture-sensitive order of the description strings that
 * EnumHelper returns for them.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Translator;

namespace FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups
{
    public class MeasurementGroupComparer : IComparer<Group> // define the interface IComparer for Measurements comparer
    {
        public int Compare(Group x, Group y)
        {
            return EnumHelper.Description(x).CompareTo(EnumHelper.Description(y));
        }
    }
}
