/*
 * Prism event and payload carrying a tree view model, a set of component Guids, a file extension
 * type and a diagram ID.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Client.Infrastructers.Enums.Overview;

namespace FENROBEX.Client.OverviewModule.Events
{
    public class RefreshLineDiagramTreeEvent: CompositePresentationEvent<RefreshLineDiagramTreeEventArgs>
    {
    }

    public class RefreshLineDiagramTreeEventArgs : EventArgs
    {
        

        public RefreshLineDiagramTreeEventArgs(TreeViewModel tr, HashSet<Guid> withCoord, FileExtensionType ex, Guid diagram)
        {
            Tree = tr;
            // The copy keeps Components independent of later changes to the caller's set; a null
            // withCoord makes the HashSet constructor throw ArgumentNullException.
            Components = new HashSet<Guid>(withCoord);
            FileType = ex;
            Diagram = diagram;
        }
        public TreeViewModel Tree { get; set; }
        public HashSet<Guid> Components { get; set; }
        public Guid Diagram { get; set; }
        public FileExtensionType FileType { get; set; }
    }
}
