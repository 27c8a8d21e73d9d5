/*
 * Event payload tying a component tree item to an Eyeshot Block and a feeder number; all three are
 * set once in the constructor, and the protected setters leave later changes to derived classes
 * only.
 */
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using System;
using devDept.Eyeshot;

namespace FENROBEX.Client.Infrastructers.Events.OverviewEvents
{
    public class AssignComponentToBlockEventArgs : EventArgs
    {
        public AssignComponentToBlockEventArgs(ComponentTreeItemViewModel comp, Block block, int feederId)
        {
            Component = comp;
            DxfBlock = block;
            FeederID = feederId;
        }

        public ComponentTreeItemViewModel Component { get; protected set; }

        public Block DxfBlock { get; protected set; }

        public int FeederID { get; protected set; }
    }
}
