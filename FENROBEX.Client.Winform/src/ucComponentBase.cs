/*
 * Loads data for one SolsaVelRecord by passing it to the inherited LoadData. LoadData wraps the
 * record into a one-element parameter array. The three overrides unpack element 0 and forward it
 * to typed virtual hooks that derived controls override, and the before-get hook also stores the
 * record so that RefreshData can reload it later. RefreshData does nothing when a load is in
 * progress, no record is stored, or the service is flagged as stopped.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

using FENROBEX.Client.Winform.Utils;

namespace FENROBEX.Client.Winform
{
    /// <summary>
    /// 控件基类
    /// </summary>
    public class ucComponentBase : ucBase
    {
        public ucComponentBase()
        {
            InitializeComponent();
            // Services start as running, so RefreshData may proceed once a record has been stored.
            _IsServiceStopped = false;
        }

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
            this.SuspendLayout();
            // 
            // ucComponentBase
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Name = "ucComponentBase";
            this.Size = new System.Drawing.Size(160, 135);
            this.ResumeLayout(false);
        }
        private IContainer components;

        private object _LoadingDataFlagLock = new object();

        /// <summary>
        /// Assigned only in OnUIBeforeGetData, so it holds the record of the most recent load that
        /// reached that hook.
        /// </summary>
        private SolsaVelRecord _Component;

        protected SolsaVelRecord Component
        {
            get { return _Component; }
        }

        /// <summary>
        /// 加载数据，如果正在加载则不中断
        /// </summary>
        public Progress RefreshData()
        {
            // Each guard returns null instead of a Progress; for example, calling RefreshData
            // before any load has reached OnUIBeforeGetData finds _Component null and returns
            // null.
            if (IsLoadingData) return null;
            if (_Component == null) return null;
            if (_IsServiceStopped) return null;
            return this.LoadData(_Component);
        }
        /// <summary>
        /// 异步加载数据
        /// </summary>
        public virtual Progress LoadData(SolsaVelRecord Component)
        {
            if (Component == null) return null;
            // Wraps the record as element 0 of a one-element array; the three overrides below read
            // it back from Parameters[0].
            return base.LoadData(new object[] { Component });
        }

        /// <summary>
        /// 使用窗体控件之前需要进行相关的初始化
        /// </summary>
        protected override void OnUIBeforeGetData(Progress Progress, params object[] Parameters)
        {
            // The as cast gives null when element 0 is not a SolsaVelRecord, and that null is then
            // stored and passed on to the typed hook.
            SolsaVelRecord Item = Parameters[0] as SolsaVelRecord;
            _Component = Item;
            OnUIBeforeGetData(Progress, Item);
        }
        /// <summary>
        /// 获取数据
        /// </summary>
        protected override object OnGetData(Progress Progress, params object[] Parameters)
        {
            SolsaVelRecord Item = Parameters[0] as SolsaVelRecord;
            return this.OnGetData(Progress, Item);
        }
        /// <summary>
        /// 显示数据
        /// </summary>
        protected override void OnUILoadData(Progress Progress, object Data, params object[] Parameters)
        {
            SolsaVelRecord Item = Parameters[0] as SolsaVelRecord;
            this.OnUILoadData(Progress, Data, Item);
        }

        /// <summary>
        /// 使用窗体控件之前需要进行相关的初始化
        /// </summary>
        protected virtual void OnUIBeforeGetData(Progress Progress, SolsaVelRecord Component) { }
        /// <summary>
        /// 获取数据
        /// </summary>
        protected virtual object OnGetData(Progress Progress, SolsaVelRecord Component) { return null; }
        /// <summary>
        /// 显示数据
        /// </summary>
        protected virtual void OnUILoadData(Progress Progress, object Data, SolsaVelRecord Component) { }
        /// <summary>
        /// 是否为Null或空
        /// </summary>
        protected bool IsNullOrEmpty(string Value)
        {
            if (string.IsNullOrEmpty(Value)) return true;
            // The "#NULL#" marker counts as empty too: "#NULL#" and "" both give true, while "0"
            // gives false.
            if (Value == "#NULL#") return true;
            return false;
        }

        /// <summary>
        /// 当前服务是否停止，如果停止，不进行数据的获取及更新
        /// </summary>
        protected bool _IsServiceStopped;    
    }
}
