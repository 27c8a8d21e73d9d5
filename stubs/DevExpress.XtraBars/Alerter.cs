// Stand-in for DevExpress.XtraBars.Alerter (DevExpress 19.1): no registry serves DevExpress and Mono has
// none. An alert control shows each alert as a small form above the screen's lower right corner with
// its caption, text and buttons; it closes itself after AutoFormDelay and raises the alert events.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraBars.Alerter
{
    public enum AlertButtonStyle { Button, CheckButton }

    /// <summary>What an alert shows.</summary>
    public class AlertInfo
    {
        public AlertInfo(string caption, string text) { Caption = caption; Text = text; }
        public string Caption { get; set; }
        public string Text { get; set; }
        public object Tag { get; set; }
    }

    /// <summary>A button on every alert of an alert control.</summary>
    public class AlertButton
    {
        public string Name { get; set; }
        public AlertButtonStyle Style { get; set; }
        public string Hint { get; set; }
        public Image Image { get; set; }
    }

    public class AlertButtonCollection : Collection<AlertButton> { }

    public delegate void AlertFormEventHandler(object sender, AlertFormEventArgs e);
    public class AlertFormEventArgs : EventArgs
    {
        public AlertFormEventArgs(AlertForm alertForm) { AlertForm = alertForm; }
        public AlertForm AlertForm { get; private set; }
        public AlertInfo Info { get { return AlertForm.Info; } }
    }

    /// <summary>Why an alert closes: the user closed it, or its time was up.</summary>
    public enum AlertFormCloseReason { UserClosing, TimeUp }
    public delegate void AlertFormClosingEventHandler(object sender, AlertFormClosingEventArgs e);
    public class AlertFormClosingEventArgs : AlertFormEventArgs
    {
        public AlertFormClosingEventArgs(AlertForm alertForm, AlertFormCloseReason closeReason) : base(alertForm) { CloseReason = closeReason; }
        public AlertFormCloseReason CloseReason { get; private set; }
        public bool Cancel { get; set; }
    }

    public delegate void AlertClickEventHandler(object sender, AlertClickEventArgs e);
    public class AlertClickEventArgs : AlertFormEventArgs
    {
        public AlertClickEventArgs(AlertForm alertForm) : base(alertForm) { }
    }

    public delegate void AlertButtonClickEventHandler(object sender, AlertButtonClickEventArgs e);
    public class AlertButtonClickEventArgs : AlertFormEventArgs
    {
        public AlertButtonClickEventArgs(AlertForm alertForm, AlertButton button) : base(alertForm) { Button = button; }
        public AlertButton Button { get; private set; }
        public string ButtonName { get { return Button.Name; } }
    }

    /// <summary>The small form one alert is shown in.</summary>
    public class AlertForm : Form
    {
        readonly Timer closeTimer = new Timer();
        readonly bool autoClose;

        internal AlertForm(AlertControl owner, AlertInfo info)
        {
            Info = info;
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false;
            TopMost = true;
            StartPosition = FormStartPosition.Manual;
            Size = new Size(320, 120);
            Text = info.Caption;

            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 26, FlowDirection = FlowDirection.LeftToRight };
            ToolTip tips = new ToolTip();
            foreach (AlertButton button in owner.Buttons)
            {
                Button b = new Button { Image = button.Image, Text = button.Image == null ? button.Hint : string.Empty, Size = new Size(button.Image == null ? 80 : 24, 22), FlatStyle = FlatStyle.Flat };
                tips.SetToolTip(b, button.Hint);
                AlertButton target = button;
                b.Click += (s, e) => owner.RaiseButtonClick(this, target);
                buttons.Controls.Add(b);
            }
            Label text = new Label { Dock = DockStyle.Fill, Text = info.Text, AutoEllipsis = true, Cursor = Cursors.Hand };
            text.Click += (s, e) => owner.RaiseAlertClick(this);
            Controls.Add(text);
            Controls.Add(buttons);

            autoClose = owner.AutoFormDelay > 0;
            if (autoClose)
            {
                closeTimer.Interval = owner.AutoFormDelay;
                closeTimer.Tick += (s, e) => { closeTimer.Stop(); Close(); };
                MouseEnter += (s, e) => closeTimer.Stop();
            }
        }

        public AlertInfo Info { get; private set; }

        protected override bool ShowWithoutActivation { get { return true; } }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (autoClose) closeTimer.Start();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) closeTimer.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>Shows alerts as small forms near the notification area.</summary>
    public class AlertControl : Component
    {
        public AlertControl() { Buttons = new AlertButtonCollection(); }
        public AlertControl(IContainer container) : this() { container?.Add(this); }

        public AlertButtonCollection Buttons { get; private set; }
        /// <summary>Milliseconds an alert stays up; 0 keeps it until closed.</summary>
        public int AutoFormDelay { get; set; } = 7000;
        public bool ShowPinButton { get; set; } = true;
        public bool ShowCloseButton { get; set; } = true;

        public event AlertFormEventHandler BeforeFormShow;
        public event AlertFormClosingEventHandler FormClosing;
        public event AlertClickEventHandler AlertClick;
        public event AlertButtonClickEventHandler ButtonClick;

        internal void RaiseAlertClick(AlertForm form) { AlertClick?.Invoke(this, new AlertClickEventArgs(form)); }
        internal void RaiseButtonClick(AlertForm form, AlertButton button) { ButtonClick?.Invoke(this, new AlertButtonClickEventArgs(form, button)); }

        /// <summary>Shows one alert above the others already up, in the lower right corner of the screen.</summary>
        public void Show(Form owner, AlertInfo info)
        {
            AlertForm form = new AlertForm(this, info);
            form.ControlBox = ShowCloseButton;
            Rectangle area = Screen.FromControl((Control)owner ?? form).WorkingArea;
            int open = 0;
            foreach (Form f in Application.OpenForms) if (f is AlertForm) open++;
            form.Location = new Point(area.Right - form.Width - 4, area.Bottom - (form.Height + 4) * (open + 1));
            form.FormClosing += (s, e) =>
            {
                AlertFormClosingEventArgs args = new AlertFormClosingEventArgs(form, e.CloseReason == CloseReason.UserClosing ? AlertFormCloseReason.UserClosing : AlertFormCloseReason.TimeUp);
                FormClosing?.Invoke(this, args);
                if (args.Cancel) e.Cancel = true;
            };
            BeforeFormShow?.Invoke(this, new AlertFormEventArgs(form));
            form.Show(owner);
        }
    }
}
