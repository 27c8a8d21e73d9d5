/*
 * A wizard page where the user enters the parameter values of the report a job will run.
 * LoadReportParameters asks the site for the report's parameter definitions, drops the ones filled
 * in at run time, stores the rest by code and rebuilds the property grid from them. InitializePage
 * then puts a job's saved values into that grid, loading definitions first only when none are
 * stored, so SiteComponent must be set before that path runs. ValidateData and ReportValues both
 * read back from the grid, which holds the user's edits.
 */
namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard.JobReportWizard
{
    using FENROBEX.Client.Winform.Utils;
    using FENROBEX.Server.Common;
    using FENROBEX.Server.Common.Jobs;
    using FENROBEX.Server.Common.Reports;
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    /// <summary>
    /// 設定報表參數頁面
    /// </summary>
    public class ucJobPageReportParameters : ucWizardPageBase
    {
        /// <summary>
        /// The site that definitions are fetched from. It is set through the property or by
        /// LoadReportParameters, and handed to the grid whenever the grid is built or filled.
        /// </summary>
        SolsaVelSiteRecord _SiteComponent;
        /// <summary>
        /// Parameter definitions keyed by code. InitializePage treats an empty dictionary as the
        /// sign that definitions still have to be loaded.
        /// </summary>
        System.Collections.Generic.Dictionary<string, ReportParameter> _Parameters;

        /// <summary>
        /// 功能描述：興建
        /// </summary>
        public ucJobPageReportParameters()
        {
            this.InitializeComponent();
            this._Parameters = new System.Collections.Generic.Dictionary<string, ReportParameter>();
        }

        #region 屬性
        /// <summary>
        /// 要設定的參數
        /// </summary>
        public System.Collections.Generic.Dictionary<string, ReportParameter> Parameters
        {
            get { return _Parameters; }
            // Assigning a non-empty dictionary here makes InitializePage skip the server load and
            // keep these definitions.
            set { _Parameters = value; }
        }

        /// <summary>
        /// 解決好的參數值
        /// </summary>
        public System.Collections.Generic.Dictionary<string, object> ReportValues
        {
            get
            {
                // Read from the grid rather than from _Parameters, so the result holds the values
                // the user entered.
                return this.ucPropertyReportParametersGrid1.ReportValues;
            }
        }

        /// <summary>
        /// 伺服器
        /// </summary>
        public SolsaVelSiteRecord SiteComponent
        {
            get { return _SiteComponent; }
            set { _SiteComponent = value; }
        }
        #endregion

        #region 方法
        #region life cycle events
        protected override void OnLoad(EventArgs e)
        {
            // The fixed position and name of this page are stored in base-class fields when the
            // page loads.
            _PageIndex = 7;
            _PageName = "pageReportParameters";
        }

        protected override void OnUILoadLanguage()
        {
            this.lblDescription.Text = LanguagePack.Instance.Translate("WizardJobReport_PageReportParameters_Description");
        }
        #endregion

        /// <summary>
        /// 從伺服器讀取參數
        /// </summary>
        /// <param name="site"></param>
        /// <param name="report"></param>
        /// <returns></returns>
        public int LoadReportParameters(SolsaVelSiteRecord site, ReportInfo report)
        {
            this._SiteComponent = site;
            // Definitions come from the site each call. A null result leaves the earlier
            // definitions and the grid untouched.
            System.Collections.Generic.ICollection<ReportParameter> parameters = site.GetReportParameters(report);
            if (parameters != null)
            {
                // The dictionary is cleared only when the site returned a list, so a reload
                // replaces the old definitions rather than merging with them.
                this._Parameters.Clear();
                foreach (var p in parameters)
                {
                    //此報表中的這些參數不需要用戶填寫，等到任務觸發的時候再取
                    if (report.Code == "PriredorReport"
                        && (p.Code == "PCC_NODE_PHYSICAL_NAME"
                        || p.Code == "MSC_NODE_PHYSICAL_NAME"
                        || p.Code == "PCC_NODE_VIRTUAL_NAME"
                        || p.Code == "MSC_NODE_VIRTUAL_NAME"
                        || p.Code == "COMPONENT_PHYSICAL_NAMES_LIST"
                        || p.Code == "COMPONENT_VIRTUAL_NAMES_LIST"
                        || p.Code == "SITE_NAME"))
                        continue;
                    // Dictionary.Add throws if the site returns two parameters with the same code.
                    // For example, five parameters for PriredorReport that include SITE_NAME and
                    // PCC_NODE_PHYSICAL_NAME leave three entries, and the method returns 3. Other
                    // report codes keep all of their parameters.
                    this._Parameters.Add(p.Code, p);
                }
            }
            else
            {
                // Returns before the grid is rebuilt, so a caller cannot tell a null result from a
                // report that has no parameters.
                return 0;
            }

            InitializePropertyGrid();
            this.ucPropertyReportParametersGrid1.SiteComponent = this._SiteComponent;
            return this._Parameters.Count;
        }

        /// <summary>
        /// 功能描述：初始化窗體參數
        /// </summary>
        /// <param name="parameters">參數</param>
        public override void InitializePage(params object[] parameters)
        {
            //從要編輯的工作資訊提取報表包數
            JobReportParameters para = parameters[0] as JobReportParameters;
            // The first argument must be a JobReportParameters carrying the report and its saved
            // values.
            ReportInfo report = para.ReportInformation;
            // Definitions are loaded only once. Reopening the page keeps them, and the load uses
            // whatever _SiteComponent holds at that moment.
            if (this._Parameters.Count == 0)
            {
                this.LoadReportParameters(this._SiteComponent, report);
            }
            System.Collections.Generic.Dictionary<string, object> dicProperties = new System.Collections.Generic.Dictionary<string, object>();
            foreach (var paraValue in para.ParameterValues)
            {
                //這些參數不需要用戶填寫，等到任務觸發的時候再取
                var strPName = paraValue.Name;
                // These names are filled in when the job runs, so saved values for them are never
                // put back into the grid. Like the filter in LoadReportParameters, this check
                // applies only to that report code.
                if (report.Code == "PriredorReport"
                        && (strPName == "PCC_NODE_PHYSICAL_NAME"
                        || strPName == "MSC_NODE_PHYSICAL_NAME"
                        || strPName == "PCC_NODE_VIRTUAL_NAME"
                        || strPName == "MSC_NODE_VIRTUAL_NAME"
                        || strPName == "COMPONENT_PHYSICAL_NAMES_LIST"
                        || strPName == "COMPONENT_VIRTUAL_NAMES_LIST"
                        || strPName == "SITE_NAME"))
                    continue;
                // Saved values are keyed by name. A repeated name makes Add throw.
                dicProperties.Add(paraValue.Name, paraValue.Value);
            }
            this.ucPropertyReportParametersGrid1.SiteComponent = this._SiteComponent;
            // Applied after any load above, so the grid already holds the definitions when the
            // values arrive.
            this.ucPropertyReportParametersGrid1.LoadValuesIntoPropertyGrig(dicProperties);
        }

        /// <summary>
        /// 功能描述：驗證資料是否合規
        /// </summary>
        /// <returns>資料是否合規</returns>
        public override bool ValidateData()
        {
            string strMsg = string.Empty;
            bool blnResult = true;
            // The grid decides which parameters fail. This page only formats them into a message.
            var errorParameters = this.ucPropertyReportParametersGrid1.ValidateParameters();
            if (errorParameters.Count > 0)
            {
                System.Text.StringBuilder sbBuilder = new System.Text.StringBuilder();
                foreach (var p in errorParameters)
                {
                    // Each failing parameter is listed on its own line under its translated label.
                    // For example, code START_DATE is looked up as ReportParameter_START_DATE.
                    sbBuilder.AppendLine(LanguagePack.Instance.Translate(String.Concat("ReportParameter_", p.Code)));
                }

                // The joined list fills the placeholder in the translated error text.
                strMsg = string.Format(LanguageManager.Translate("WizardJobReport_PageReportParameters_ParameterErrorMsg"), sbBuilder.ToString());
                blnResult = false;
            }

            if (!blnResult)
            {
                // The message box is owned by this page and blocks until dismissed. The method
                // then returns false.
                MessageBox.Show(this, strMsg, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return blnResult;
        }

        /// <summary>
        /// 初始化屬性表單
        /// </summary>
        private void InitializePropertyGrid()
        {
            // With no definitions dictionary, the grid is left as it was.
            if (this._Parameters == null)
            {
                return;
            }
            this.ucPropertyReportParametersGrid1.InitPropertyGrid();
            // The grid is reset and emptied before the new set is assigned, so no entries from an
            // earlier report remain.
            this.ucPropertyReportParametersGrid1.Properties.Clear();
            System.Collections.Generic.Dictionary<string, object> props = new System.Collections.Generic.Dictionary<string, object>();
            foreach (var p in this._Parameters)
            {
                // Each grid entry's value is the ReportParameter definition itself, not a user
                // value.
                props.Add(p.Key, p.Value);
            }
            this.ucPropertyReportParametersGrid1.SiteComponent = this._SiteComponent;
            this.ucPropertyReportParametersGrid1.Properties = props;
            // Called after Properties is replaced, so the description labels are reset for the new
            // parameter set.
            this.ucPropertyReportParametersGrid1.ResetDescLabels();
        }
        #endregion

        #region Windows component generated code
        /// <summary>
        /// Dispose of resources being used
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed only on an explicit dispose, not during
            // finalization.
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ucJobPageReportParameters));
            this.lblDescription = new DevExpress.XtraEditors.LabelControl();
            this.ucPropertyReportParametersGrid1 = new FENROBEX.Client.Winform.UIElements.Main.PropertyGrid.ucPropertyReportParametersGrid();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFill)).BeginInit();
            this.pnlFill.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlFill
            // 
            this.pnlFill.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pnlFill.Appearance.Options.UseBackColor = true;
            this.pnlFill.Controls.Add(this.ucPropertyReportParametersGrid1);
            this.pnlFill.Controls.Add(this.lblDescription);
            this.pnlFill.LookAndFeel.SkinName = "FENROBEXDefault";
            this.pnlFill.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            this.pnlFill.LookAndFeel.UseDefaultLookAndFeel = false;
            this.pnlFill.Size = new System.Drawing.Size(494, 432);
            // 
            // lblDescription
            // 
            this.lblDescription.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDescription.Appearance.Options.UseFont = true;
            this.lblDescription.Location = new System.Drawing.Point(40, 30);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(207, 16);
            this.lblDescription.TabIndex = 45;
            this.lblDescription.Text = "Fill in the report\'s parameter values";
            // 
            // ucPropertyReportParametersGrid1
            // 
            this.ucPropertyReportParametersGrid1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.ucPropertyReportParametersGrid1.Location = new System.Drawing.Point(60, 52);
            this.ucPropertyReportParametersGrid1.Name = "ucPropertyReportParametersGrid1";
            this.ucPropertyReportParametersGrid1.Properties = ((System.Collections.Generic.Dictionary<string, object>)(resources.GetObject("ucPropertyReportParametersGrid1.Properties")));
            this.ucPropertyReportParametersGrid1.Size = new System.Drawing.Size(373, 339);
            this.ucPropertyReportParametersGrid1.TabIndex = 46;
            // 
            // ucJobPageReportParameters
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ucJobPageReportParameters";
            this.Size = new System.Drawing.Size(494, 432);
            ((System.ComponentModel.ISupportInitialize)(this.pnlFill)).EndInit();
            this.pnlFill.ResumeLayout(false);
            this.pnlFill.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.LabelControl lblDescription;
        /// <summary>
        /// The grid that holds the definitions, the user's values and the validation checks this
        /// page relies on.
        /// </summary>
        private UIElements.Main.PropertyGrid.ucPropertyReportParametersGrid ucPropertyReportParametersGrid1;
    }
}
