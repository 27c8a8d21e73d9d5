// Written from their callers (ucTreeContainer, ucTreePanelContainer and their designers; the original files are
// not in the sources): the bases of the main window's tree panels. The first splits its area in two; the
// second docks a panel on the left (the designer puts the tree in it) beside a filling panel.
using System.Windows.Forms;

using DevExpress.XtraBars.Docking;
using DevExpress.XtraEditors;

namespace FENROBEX.Client.Winform.UIElements.Main.Containers
{
    public class ucPanelContainerBase : ucBase
    {
        protected SplitContainerControl splitContainerControl1;

        public ucPanelContainerBase()
        {
            splitContainerControl1 = new SplitContainerControl();
            splitContainerControl1.Dock = DockStyle.Fill;
            Controls.Add(splitContainerControl1);
        }
    }

    public class ucDockPanelContainerBase : ucBase
    {
        protected DockManager dockManager1;
        protected DockPanel leftDockPanel;
        protected PanelControl panelLeftDock;
        protected PanelControl pnlFill;

        public ucDockPanelContainerBase()
        {
            dockManager1 = new DockManager();
            dockManager1.Form = this;
            pnlFill = new PanelControl();
            pnlFill.Dock = DockStyle.Fill;
            leftDockPanel = new DockPanel();
            leftDockPanel.Dock = DockingStyle.Left;
            ControlContainer leftDockContainer = new ControlContainer();
            leftDockContainer.Dock = DockStyle.Fill;
            panelLeftDock = new PanelControl();
            panelLeftDock.Dock = DockStyle.Fill;
            leftDockContainer.Controls.Add(panelLeftDock);
            leftDockPanel.Controls.Add(leftDockContainer);
            Controls.Add(pnlFill);
            Controls.Add(leftDockPanel);
        }
    }
}
