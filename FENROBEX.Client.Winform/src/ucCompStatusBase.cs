/*
 * Adds an error flag, two clear/show hooks that are moved onto the UI thread, label-writing
 * helpers and two events to the component base control. Callers on any thread call ClearParameters
 * or ShowParameters, and each one runs the matching virtual __thread method on the control's UI
 * thread. Derived controls override those methods and fill their labels through the SetLable
 * helpers. Setting IsErrorOccurred to true raises eErrorOccurred, and derived code raises
 * eDataChanged through NotifyDataChanged.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using FENROBEX.Client.Winform.Utils;

namespace FENROBEX.Client.Winform
{
    /// <summary>
    /// 带状态信息检查功能的监控窗口
    /// </summary>
    public class ucCompStatusBase : ucComponentBase
    {
        /// <summary>
        /// Placeholder text that SetLableNoData writes when a value is absent, always shown in
        /// NO_DATA_COLOR.
        /// </summary>
        protected const string NO_DATA_TEXT = "---";
        protected static Color NO_DATA_COLOR = Color.DarkGray;

        public ucCompStatusBase()
        {
            InitializeComponent();
            // Assigns the field rather than the property, so construction never raises
            // eErrorOccurred.
            _IsErrorOccurred = false;
        }
        private IContainer components;
        protected DevExpress.XtraEditors.GroupControl grpButtons;

        #region Windows 窗体

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.grpButtons = new DevExpress.XtraEditors.GroupControl();
            ((System.ComponentModel.ISupportInitialize)(this.grpButtons)).BeginInit();
            this.SuspendLayout();
            // 
            // grpButtons
            // 
            this.grpButtons.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.grpButtons.Location = new System.Drawing.Point(-1, 132);
            this.grpButtons.LookAndFeel.SkinName = "Blue";
            this.grpButtons.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Skin;
            this.grpButtons.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpButtons.Name = "grpButtons";
            this.grpButtons.ShowCaption = false;
            this.grpButtons.Size = new System.Drawing.Size(408, 5);
            this.grpButtons.TabIndex = 2;
            // 
            // ucCompStatusBase
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.grpButtons);
            this.Name = "ucCompStatusBase";
            this.Size = new System.Drawing.Size(404, 171);
            ((System.ComponentModel.ISupportInitialize)(this.grpButtons)).EndInit();
            this.ResumeLayout(false);

        }        
        #endregion


        #region 设置或获取是否发送错误
        /// <summary>
        /// 是否发送了错误
        /// </summary>
        private bool _IsErrorOccurred;
        /// <summary>
        /// 设置或获取是否发送错误
        /// </summary>
        public bool IsErrorOccurred
        {
            get { return _IsErrorOccurred; }
            set
            {
                // Only a true value raises eErrorOccurred; setting false clears the flag silently,
                // and setting true again raises the event again each time.
                _IsErrorOccurred = value;
                if (_IsErrorOccurred)
                    NotifyErrorOccurred();
            }
        }
        #endregion

        #region 清除参数
        protected delegate void ClearParameters__delegate();
        /// <summary>
        /// 清除该窗口的所有参数
        /// </summary>
        public void ClearParameters()
        {
            // Invoke runs the hook on the thread that owns the control's handle and blocks the
            // caller until it finishes, so overrides may touch child controls directly.
            if (this.InvokeRequired)
            {
                this.Invoke(new ClearParameters__delegate(ClearParameters__thread));
            }
            else
            {
                ClearParameters__thread();
            }
        }
        /// <summary>
        /// Derived controls override this to reset their displayed values; reached through
        /// ClearParameters, it runs on the UI thread.
        /// </summary>
        protected virtual void ClearParameters__thread() { }

        protected delegate void ShowParameters__delegate();
        /// <summary>
        /// 显示该窗口的所有参数
        /// </summary>
        public void ShowParameters()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new ShowParameters__delegate(ShowParameters__thread));
            }
            else
            {
                ShowParameters__thread();
            }
        }
        protected virtual void ShowParameters__thread() { }
        #endregion

        #region 辅助写函数
        protected void SetLableNoData(LabelControl Lable)
        {
            SetLableValue(Lable, NO_DATA_TEXT, NO_DATA_COLOR);
        }
        /// <summary>
        /// This overload leaves the fore color unchanged, so a label turned gray by SetLableNoData
        /// stays gray until the three-argument overload sets a color.
        /// </summary>
        protected void SetLableValue(LabelControl Lable, string Value)
        {
            // A null value is written as an empty string.
            if (Value == null) Value = string.Empty;
            Lable.Text = Value;
        }
        protected void SetLableValue(LabelControl Lable, string Value, Color Color)
        {
            if (Value == null) Value = string.Empty;
            Lable.Text = Value;
            // DevExpress labels take their color through Appearance, whereas the TextBox overload
            // below sets ForeColor directly.
            Lable.Appearance.ForeColor = Color;
        }
        protected void SetLableNoData(TextBox Lable)
        {
            SetLableValue(Lable, NO_DATA_TEXT, NO_DATA_COLOR);
        }
        protected void SetLableValue(TextBox Lable, string Value)
        {
            if (Value == null) Value = string.Empty;
            Lable.Text = Value;
        }
        protected void SetLableValue(TextBox Lable, string Value, Color Color)
        {
            if (Value == null) Value = string.Empty;
            Lable.Text = Value;
            Lable.ForeColor = Color;
        }

        #endregion

        /// <summary>
        /// 数据已修改事件
        /// </summary>
        /// <param name="Sender">事件发起者</param>
        public delegate void DataChangedHandler(object Sender, SolsaVelRecord Component);
        /// <summary>
        /// 数据已修改事件
        /// </summary>
        public event DataChangedHandler eDataChanged;
        /// <summary>
        /// 通知数据已经修改
        /// </summary>
        protected void NotifyDataChanged(SolsaVelRecord Component)
        {
            // Handlers run synchronously on whichever thread calls this; nothing here moves the
            // call to the UI thread.
            if (eDataChanged != null) eDataChanged(this, Component);
        }
        /// <summary>
        /// 发生错误事件
        /// </summary>
        /// <param name="Sender">事件发起者</param>
        public delegate void ErrorOccurredHandler(object Sender);
        /// <summary>
        /// 发生错误事件
        /// </summary>
        public event ErrorOccurredHandler eErrorOccurred;
        /// <summary>
        /// 通知发生错误
        /// </summary>
        protected void NotifyErrorOccurred()
        {
            if (eErrorOccurred != null) eErrorOccurred(this);
        }
    }
}
