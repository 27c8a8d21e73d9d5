/*
 * Prism event announcing a change to a server's tag hierarchy; its payload holds the
 * ServerWithTags object, set once in the constructor.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Tags;
using Microsoft.Practices.Prism.Events;
using System;

namespace FENROBEX.Client.Infrastructers.Events.Tags
{
    public class TagsHierarchyChangedEventArgs : EventArgs
    {
        public TagsHierarchyChangedEventArgs(ServerWithTags s)
        {
            Server = s;
        }

        public ServerWithTags Server { get; private set; }
    }

    public class TagsHierarchyChangedEvent : CompositePresentationEvent<TagsHierarchyChangedEventArgs> { }

}
