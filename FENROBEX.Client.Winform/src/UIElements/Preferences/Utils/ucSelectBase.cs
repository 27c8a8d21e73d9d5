/*
 * Holds a component record, a selected item and a close-parent flag, and raises an event whenever
 * the item or the flag changes. Handlers are attached through custom add and remove accessors that
 * forward to private delegate fields. Each Notify method invokes its delegate only when at least
 * one handler is attached. RefreshData reloads through LoadData, and subclasses can raise the
 * load-started and load-finished events themselves.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FENROBEX.Client.Winform;
using FENROBEX.Client.Winform.Utils;

namespace FENROBEX.Client.Winform.UIElements.Preferences.Utils
{
    public class ucSelectBase : ucBase
    {
        private IContainer components = null;
        public delegate void SelectedItemChangedHandler(ucSelectBase Sender, object SelectedItem);
        public delegate void CloseParentChangedHandler(ucSelectBase Sender, bool CloseParent);
        SolsaVelRecord _Component;
        object _SelectedItem;
        bool _CloseParent;
        #region dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Owned components are released only when disposing is true; the base call runs in
            // both cases so ucBase can do its own cleanup.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion
        #region Windows 窗体设计器生成的代码
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Name = "ucSelectBase";
            this.ResumeLayout(false);
        }
        #endregion

        public ucSelectBase()
        {
            //
            // Windows 窗体设计器支持所必需的
            //
            InitializeComponent();
        }
        /// <summary>
        /// Virtual so subclasses can add work around the reload; by default it only calls LoadData.
        /// </summary>
        public virtual void RefreshData()
        {
            LoadData();
        }
        #region Public Properties
        /// <summary>
        /// Unlike SelectedItem and CloseParent, this setter raises no event.
        /// </summary>
        public SolsaVelRecord Component
        {
            get { return _Component; }
            set { _Component = value; }
        }
        public object SelectedItem 
        {
            get { return _SelectedItem; }
            set 
            {
                // Both sides are typed object, so this is reference equality: assigning the same
                // instance again does nothing, but two separately boxed 5s differ and raise
                // eSelectedItemChanged again.
                if (SelectedItem != value)
                {
                    _SelectedItem = value;
                    NotifySelectedItemChanged(_SelectedItem);
                }
            }
        }
        public bool CloseParent
        {
            get { return _CloseParent; }
            set
            {
                // Value comparison of bools, so setting true twice raises eClosedParentChanged
                // only once.
                if (CloseParent != value)
                {
                    _CloseParent = value;
                    NotifyCloseParentChanged(_CloseParent);
                }
            }
        }
        #endregion

        #region 选择的数据发生改变
        private SelectedItemChangedHandler SelectedItemChanged;
        public event SelectedItemChangedHandler eSelectedItemChanged
        {
            add { SelectedItemChanged +=value; }
            remove { SelectedItemChanged -= value; }
        }
        /// <summary>
        /// Public, so callers can raise the event without changing the property; handlers get the
        /// argument, not _SelectedItem.
        /// </summary>
        public void NotifySelectedItemChanged(object SelectedItem)
        {
            if (SelectedItemChanged != null)
            {
                SelectedItemChanged(this, SelectedItem);
            }
        }
        #endregion
        #region 窗体是否关闭标志发生改变
        private CloseParentChangedHandler CloseParentChanged;
        public event CloseParentChangedHandler eClosedParentChanged
        {
            add { CloseParentChanged +=value; }
            remove { CloseParentChanged -= value; }
        }
        public void NotifyCloseParentChanged(bool CloseParent)
        {
            if (CloseParentChanged != null)
            {
                CloseParentChanged(this, CloseParent);
            }
        }
        #endregion

        public delegate void NotifyLoadFinished__delegate();
        private NotifyLoadFinished__delegate NotifyLoadFinishedEvent;
        public event NotifyLoadFinished__delegate eNotifyLoadFinished 
        {
            add { NotifyLoadFinishedEvent += value; }
            remove { NotifyLoadFinishedEvent -= value; }
        }
        /// <summary>
        /// Protected, so only this class and subclasses can raise it; handlers receive no
        /// arguments.
        /// </summary>
        protected void NotifyLoadFinished()
        {
            if (NotifyLoadFinishedEvent != null)
            {
                NotifyLoadFinishedEvent();
            }
        }

        public delegate void NotifyLoadStarted__delegate();
        private NotifyLoadStarted__delegate NotifyLoadStartedEvent;
        public event NotifyLoadStarted__delegate eLoadStarted 
        {
            add { NotifyLoadStartedEvent += value; }
            remove { NotifyLoadStartedEvent -= value; }
        }
        protected void NotifyLoadStarted()
        {
            if (NotifyLoadStartedEvent != null)
            {
                NotifyLoadStartedEvent();
            }
        }
    }
}
