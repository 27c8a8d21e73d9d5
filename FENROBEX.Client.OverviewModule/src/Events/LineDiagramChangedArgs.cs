/*
 * Readonly payload for a line diagram change. It holds the components tree, the line diagram ID,
 * its file extension type, and a flag that stays false unless the caller passes true as the fourth
 * argument.
 */
using System;
using FENROBEX.Client.Infrastructers.Enums.Overview;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;

namespace FENROBEX.Client.OverviewModule.Events
{
    public class LineDiagramChangedArgs : EventArgs
    {
        public readonly TreeViewModel ComponentsTree;
        public readonly Guid LineDiagramID;
        public readonly FileExtensionType Type;
        public readonly bool OnChangeServer;

        public LineDiagramChangedArgs(TreeViewModel componentsTree, Guid lineDiagramID, FileExtensionType type, bool onChangeServer = false)
        {
            ComponentsTree = componentsTree;
            LineDiagramID = lineDiagramID;
            Type = type;
            OnChangeServer = onChangeServer;
        }
    }
}
