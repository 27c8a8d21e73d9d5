// Stand-in for DevExpress.Utils tool tips (DevExpress 19.1): no registry serves DevExpress and Mono has none.
// A ToolTipController watches the controls it is given, asks its GetActiveObjectInfo handlers what
// is under the mouse, and shows the answer through a Windows Forms ToolTip.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public enum ToolTipIconType { None, Application, Asterisk, Error, Exclamation, Hand, Information, Question, Warning, WindLogo }
    public enum ToolTipType { Default, Standard, SuperTip, Flyout }

    /// <summary>A rich tool tip; the stand-in shows its items' text as plain lines.</summary>
    public class SuperToolTip
    {
        readonly List<string> lines = new List<string>();
        public bool IsEmpty { get { return lines.Count == 0; } }
        public void Add(string text) { lines.Add(text); }
        public override string ToString() { return string.Join(Environment.NewLine, lines); }
    }

    /// <summary>What a tool tip shows for one object under the mouse.</summary>
    public class ToolTipControlInfo
    {
        public ToolTipControlInfo() { }
        public ToolTipControlInfo(object @object, string text) { Object = @object; Text = text; }
        public ToolTipControlInfo(object @object, string text, string title) : this(@object, text) { Title = title; }

        public object Object { get; set; }
        public string Text { get; set; }
        public string Title { get; set; }
        public SuperToolTip SuperTip { get; set; }
        public object Tag { get; set; }

        internal string FullText
        {
            get { return SuperTip != null && !SuperTip.IsEmpty ? SuperTip.ToString() : Text; }
        }
    }

    public delegate void ToolTipControllerGetActiveObjectInfoEventHandler(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e);
    public delegate void ToolTipControllerBeforeShowEventHandler(object sender, ToolTipControllerShowEventArgs e);

    public class ToolTipControllerGetActiveObjectInfoEventArgs : EventArgs
    {
        public ToolTipControllerGetActiveObjectInfoEventArgs(Control control, Point controlMousePosition)
        {
            SelectedControl = control;
            ControlMousePosition = controlMousePosition;
        }
        public Control SelectedControl { get; private set; }
        public Point ControlMousePosition { get; private set; }
        public ToolTipControlInfo Info { get; set; }
    }

    public class ToolTipControllerShowEventArgs : EventArgs
    {
        public ToolTipControllerShowEventArgs(Control control, ToolTipControlInfo info)
        {
            SelectedControl = control;
            ToolTip = info.FullText;
            Title = info.Title;
            Show = true;
        }
        public Control SelectedControl { get; private set; }
        public string ToolTip { get; set; }
        public string Title { get; set; }
        public bool Show { get; set; }
    }

    /// <summary>Shows tool tips for the controls that name it as their ToolTipController.</summary>
    public class ToolTipController : Component
    {
        readonly ToolTip toolTip = new ToolTip();
        readonly HashSet<Control> controls = new HashSet<Control>();
        object shownObject;
        Control shownOn;

        public ToolTipController() { Appearance = new AppearanceObject(); }
        public ToolTipController(IContainer container) : this() { container?.Add(this); }

        internal static ToolTipController DefaultController { get; } = new ToolTipController();

        public event ToolTipControllerGetActiveObjectInfoEventHandler GetActiveObjectInfo;
        public event ToolTipControllerBeforeShowEventHandler BeforeShow;

        public AppearanceObject Appearance { get; private set; }
        public int AutoPopDelay { get { return toolTip.AutoPopDelay; } set { toolTip.AutoPopDelay = value; } }
        public int InitialDelay { get { return toolTip.InitialDelay; } set { toolTip.InitialDelay = value; } }
        public int ReshowDelay { get { return toolTip.ReshowDelay; } set { toolTip.ReshowDelay = value; } }
        public bool Rounded { get; set; }
        public DefaultBoolean CloseOnClick { get; set; }
        public ToolTipType ToolTipType { get; set; }

        /// <summary>Starts watching a control's mouse; called by the controls whose ToolTipController is set.</summary>
        internal void AddClientControl(Control control)
        {
            if (control == null || !controls.Add(control)) return;
            control.MouseMove += Control_MouseMove;
            control.MouseLeave += Control_MouseLeave;
        }

        internal void RemoveClientControl(Control control)
        {
            if (control == null || !controls.Remove(control)) return;
            control.MouseMove -= Control_MouseMove;
            control.MouseLeave -= Control_MouseLeave;
            if (shownOn == control) HideHint();
        }

        /// <summary>Sets a fixed tool tip text for a control, without the GetActiveObjectInfo event.</summary>
        internal void SetToolTip(Control control, string text)
        {
            toolTip.SetToolTip(control, text);
        }

        internal void HideHint()
        {
            if (shownOn != null) toolTip.Hide(shownOn);
            shownOn = null;
            shownObject = null;
        }

        void Control_MouseLeave(object sender, EventArgs e) { HideHint(); }

        void Control_MouseMove(object sender, MouseEventArgs e)
        {
            Control control = (Control)sender;
            if (GetActiveObjectInfo == null) return;
            ToolTipControllerGetActiveObjectInfoEventArgs args = new ToolTipControllerGetActiveObjectInfoEventArgs(control, e.Location);
            GetActiveObjectInfo(this, args);
            ToolTipControlInfo info = args.Info;
            if (info == null || string.IsNullOrEmpty(info.FullText))
            {
                HideHint();
                return;
            }
            // The same object keeps the tip that is already up, so it does not flicker as the mouse moves.
            if (shownOn == control && Equals(shownObject, info.Object)) return;
            ToolTipControllerShowEventArgs show = new ToolTipControllerShowEventArgs(control, info);
            BeforeShow?.Invoke(this, show);
            if (!show.Show) { HideHint(); return; }
            HideHint();
            toolTip.ToolTipTitle = show.Title ?? string.Empty;
            toolTip.Show(show.ToolTip, control, e.X + 12, e.Y + 18, AutoPopDelay > 0 ? AutoPopDelay : 5000);
            shownOn = control;
            shownObject = info.Object;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (Control c in new List<Control>(controls)) RemoveClientControl(c);
                toolTip.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
