/*
 * Lists field names and whether to show or hide them. The constructor copies the names into a
 * HashSet, so duplicates collapse, and a null sequence throws ArgumentNullException.
 */
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.SystemModule.Events
{
    public class ShowHideFieldsEventArgs:EventArgs
    {
        public HashSet<string> Fileds { get; set; }

        public bool ShowFields { get; set; }

        public ShowHideFieldsEventArgs(IEnumerable<string> fields, bool showFields)
        {
            Fileds = new HashSet<string>(fields);
            ShowFields = showFields;
        }
    }
}
