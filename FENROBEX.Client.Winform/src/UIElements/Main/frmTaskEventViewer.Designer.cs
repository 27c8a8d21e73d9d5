using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.Data;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;

using FENROBEX.Client.Winform.Utils;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Event;


namespace FENROBEX.Client.Winform.UIElements.Main
{
    public class frmTaskEventViewer : FENROBEX.Client.Winform.frmModalFormBase
    {
        private IContainer components;

        public frmTaskEventViewer()
            : base()
        {
            InitializeComponent();
            this.HelpButtonClicked += new CancelEventHandler(frmTaskEventViewer_HelpButtonClicked);
        }

        public frmTaskEventViewer(ucEventViewerData.EventView view) : this()
        {
            ucEventViewer1.SetDefaultView(view);
        }

        protected override void OnLoad(EventArgs e)
        {
            hpTaskLog.HelpNamespace = Globals.HelpNamespace;
            hpTaskLog.SetHelpNavigator(this, HelpNavigator.KeywordIndex);
            hpTaskLog.SetHelpKeyword(this, "Task Log");
            base.OnLoad(e);
        }

        /// <summary>
        /// Passes the events to the event viewer
        /// </summary>
        /// <param name="Data">Dictionary with events</param>
        /// <param name="ClearPreviousResults">if true, all previous results will be removed</param>
        public void SetData(Dictionary<string, List<EventBase>> Data, bool ClearPreviousResults)
        {
            ucEventViewer1.SetData(Data, ClearPreviousResults);
        }
        
        public void SetData()
        {
            Dictionary<string, List<EventBase>> _data = new Dictionary<string, List<EventBase>>();

            List<EventBase> _events = new List<EventBase>();

            string sID = Guid.NewGuid().ToString();

            Random _rndGen = new Random((int)DateTime.Now.Ticks);

            for (int i=0; i < 10; i++)
            {
                SystemEvent _event = new SystemEvent();
                _event.ID = _rndGen.Next();
                _rndGen.NextDouble();
                _event.StartTime = DateTime.Now - TimeSpan.FromHours(i);
                _event.EndTime = DateTime.Now - TimeSpan.FromMinutes(i);
                _event.Severity = _rndGen.Next();
                if (i < 450)
                {
                    _event.Code = (EventCode)i;
                }
                else
                {
                    _event.Code = 0;
                }

                _events.Add(_event);
            }

            for (int i = 0; i < 10; i++)
            {
                JobEvent _event = new JobEvent();
                _event.JobName = "job name #"+_rndGen.Next().ToString();
                _event.JobInstanceID = i;
                _event.StartTime = DateTime.Now - TimeSpan.FromHours(i);
                _event.EndTime = DateTime.Now - TimeSpan.FromMinutes(i);

                _events.Add(_event);
            }


            for (int i = 0; i < 10; i++)
            {
                PQEvent _event = new PQEvent();
                _event.ID = _rndGen.Next();
                _event.StartTime = DateTime.Now - TimeSpan.FromHours(i);
                _event.EndTime = DateTime.Now - TimeSpan.FromMinutes(i);
                _event.Severity = _rndGen.Next();
                if (i < 450)
                {
                    _event.Code = (EventCode)i;
                }
                else
                {
                    _event.Code = 0;
                }

                _event.Phases = (byte)(i);
                _event.Deviation = (float)_rndGen.NextDouble();
                _event.Value = (float)_rndGen.NextDouble();
                _event.Quality = (byte)i;

                _events.Add(_event);
            }


            _data.Add(sID,_events);

            ucEventViewer1.SetData(_data, true);
        }

        protected override void OnUILoadLanguage()
        {
            this.Text = LanguageManager.Translate("TaskLog_Title");
            cmdClose.Text = LanguageManager.Translate("TaskLog_Cmd_Close");
            ucEventViewer1.LoadLanguage();
        }

        private void frmTaskEventViewer_HelpButtonClicked(object sender, CancelEventArgs e)
        {
            Help.ShowHelp(this, hpTaskLog.HelpNamespace, HelpNavigator.KeywordIndex, "Remove Log Entries");
        }

        private void cmdClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private ucEventViewerData ucEventViewer1;
        private SimpleButton cmdClose;
        private HelpProvider hpTaskLog;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.ucEventViewer1 = new ucEventViewerData();
            this.cmdClose = new DevExpress.XtraEditors.SimpleButton();
            this.hpTaskLog = new System.Windows.Forms.HelpProvider();
            this.grpButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grpButtonsDivider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).BeginInit();
            this.pnlFormFill.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpButtons
            // 
            this.grpButtons.Controls.Add(this.cmdClose);
            this.grpButtons.Location = new System.Drawing.Point(0, 602);
            this.grpButtons.Size = new System.Drawing.Size(840, 52);
            this.grpButtons.Controls.SetChildIndex(this.cmdClose, 0);
            this.grpButtons.Controls.SetChildIndex(this.grpButtonsDivider, 0);
            // 
            // grpButtonsDivider
            // 
            this.grpButtonsDivider.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.grpButtonsDivider.Appearance.Options.UseBackColor = true;
            this.grpButtonsDivider.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpButtonsDivider.LookAndFeel.UseWindowsXPTheme = true;
            this.grpButtonsDivider.Size = new System.Drawing.Size(3672, 5);
            // 
            // pnlFormFill
            // 
            this.pnlFormFill.Controls.Add(this.ucEventViewer1);
            this.pnlFormFill.Size = new System.Drawing.Size(840, 602);
            // 
            // ucEventViewer1
            // 
            this.ucEventViewer1.Component = null;
            this.ucEventViewer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ucEventViewer1.GroupPanelText = "";
            this.ucEventViewer1.Location = new System.Drawing.Point(2, 2);
            this.ucEventViewer1.Name = "ucEventViewer1";
            this.ucEventViewer1.Size = new System.Drawing.Size(836, 598);
            this.ucEventViewer1.TabIndex = 0;
            this.ucEventViewer1.View = FENROBEX.Client.Winform.UIElements.Main.ucEventViewerData.EventView.All;
            // 
            // cmdClose
            // 
            this.cmdClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdClose.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdClose.Appearance.Options.UseFont = true;
            this.cmdClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdClose.Location = new System.Drawing.Point(753, 17);
            this.cmdClose.Name = "cmdClose";
            this.cmdClose.Size = new System.Drawing.Size(75, 23);
            this.cmdClose.TabIndex = 1;
            this.cmdClose.Text = "Close";
            this.cmdClose.Click += new System.EventHandler(this.cmdClose_Click);
            // 
            // frmTaskEventViewer
            // 
            this.AcceptButton = this.cmdClose;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cmdClose;
            this.ClientSize = new System.Drawing.Size(840, 654);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            this.MaximizeBox = true;
            this.MinimizeBox = true;
            this.MinimumSize = new System.Drawing.Size(380, 36);
            this.Name = "frmTaskEventViewer";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Event Viewer";
            this.grpButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grpButtonsDivider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).EndInit();
            this.pnlFormFill.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
