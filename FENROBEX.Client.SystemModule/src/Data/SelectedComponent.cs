/*
 * Pairs a component Guid, set by the constructor, with an IncludeDetails flag that starts false.
 */
using System;

namespace FENROBEX.Client.SystemModule.Data
{
    internal class SelectedComponent
    {
        public SelectedComponent(Guid id)
        {
            ID = id;
        }
        public Guid ID { get; set; }
        public bool IncludeDetails { get; set; }
    }
}
