/*
 * Carries the result of a component selection: the chosen component Guids, their server key, group
 * names and whether the selection can be edited.
 */
using FENROBEX.Client.Infrastructers.Data;
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.SystemModule.Data
{
    public class SelectComponentResponse
    {
        public List<string> Groups { get; set; }
        public ServerCompositeKey ServerKey { get; set; }
        public IEnumerable<Guid> SelectedComponents { get; set; }
        public bool IsEditable {get; set; }
    }
}
