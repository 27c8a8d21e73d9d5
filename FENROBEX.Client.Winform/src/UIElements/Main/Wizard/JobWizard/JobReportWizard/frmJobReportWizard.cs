/*
 * Runs a multi-page wizard that collects a report task's name, report, trigger, schedule,
 * templates, components, parameters, output and notification settings into _NewJobRecord, then
 * hands the result to the site record. InitializePages builds the page controls and, when an
 * existing task is edited, fills them from the stored job. OnNext validates the current page,
 * copies its values into _NewJobRecord.Job and its JobReportParameters JobData, then chooses the
 * next page index from the trigger type and report code. OnBack moves between pages without
 * writing any data. OnFinish either assigns a new job or suspends, modifies and resumes an
 * existing one. The handlers share _CurrentPageIndex, _JobTriggerType (updated by the trigger
 * page's change event), _ReportCode and _PriredorComponents.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using FENROBEX.Client.Winform.Utils;
using FENROBEX.Logger;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Jobs;
using FENROBEX.Server.Common.Reports;
using FENROBEX.Server.Common.Site;
using FENROBEX.Client.Winform.Properties;

#endregion 

namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard.JobReportWizard
{
	/// <summary>
	/// Wizard that builds or edits a report task. Page indices used by OnNext and OnBack follow the
	/// order pages are added to _Pages in InitializePages: 0 name, 1 report selection, 2 trigger, 3
	/// manual schedule, 4 effective schedule, 5 templates, 6 components, 7 Priredor components, 8
	/// parameters, 9 output, 10 notification, 11 summary. Reordering those Add calls breaks every
	/// hard-coded index.
	/// </summary>
	public class frmJobReportWizard : frmJobWizard
	{
		#region Constants

        /// <summary>
        /// Parameter codes sent with the Priredor report. They are also the keys of
        /// _PriredorComponents, so each may appear only once or Dictionary.Add throws.
        /// </summary>
        private const string PCC_NODE_PHYSICAL_NAME = "PCC_NODE_PHYSICAL_NAME";
        private const string PCC_NODE_VIRTUAL_NAME = "PCC_NODE_VIRTUAL_NAME";
        private const string MSC_NODE_PHYSICAL_NAME = "MSC_NODE_PHYSICAL_NAME";
        private const string MSC_NODE_VIRTUAL_NAME = "MSC_NODE_VIRTUAL_NAME";
        private const string COMPONENT_PHYSICAL_NAMES_LIST = "COMPONENT_PHYSICAL_NAMES_LIST";
        private const string COMPONENT_VIRTUAL_NAMES_LIST = "COMPONENT_VIRTUAL_NAMES_LIST";
		/// <summary>
		/// When the selected report's code equals this value, the task is forced to be
		/// event-triggered and the manual and effective schedule pages are skipped, going forward
		/// and going back.
		/// </summary>
		private const string PARAMETER_TREND_REPORT_CODE = "ParameterTrend";
		/// <summary>
		/// Translated once per instance during field initialization, before any constructor body
		/// runs. Small titles are built as this prefix, a single backslash, then a translated page
		/// title.
		/// </summary>
		private string TITLE_PREFIX = LanguagePack.Instance.Translate("WizardJobReport_SmallTitle");
		#endregion

		#region Private members

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.HelpProvider hpTask;
		/// <summary>
		/// Filled on the Priredor components page and merged into the parameter values on the
		/// parameters page; cleared each time page 7 is left forward, so repeated passes do not
		/// duplicate keys.
		/// </summary>
		private System.Collections.Generic.Dictionary<string, ReportParamValue> _PriredorComponents;
	    /// <summary>
	    /// Code of the report chosen on page 1, or of the report in the job being edited. It drives
	    /// the Parameter Trend branches in OnNext cases 1 and 2 and in OnBack case 5. For a new
	    /// task it stays null until page 1 is left forward.
	    /// </summary>
	    private string _ReportCode;

		#endregion

		#region Form\Controls Handling

		/// <summary>
		/// Disposes the designer container only when called with disposing set to true, then lets
		/// the base form release its own resources.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( this.components != null )
				{
					this.components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( frmJobReportWizard ) );
			this.hpTask = new System.Windows.Forms.HelpProvider();
			( (System.ComponentModel.ISupportInitialize)( this.pnlControlFill ) ).BeginInit();
			( (System.ComponentModel.ISupportInitialize)( this.peJob.Properties ) ).BeginInit();
			( (System.ComponentModel.ISupportInitialize)( this.pnlBaseLayer ) ).BeginInit();
			this.pnlBaseLayer.SuspendLayout();
			this.SuspendLayout();
			//
			// _Images
			//
			this._Images.ImageStream = ( (System.Windows.Forms.ImageListStreamer)( resources.GetObject( "_Images.ImageStream" ) ) );
			this._Images.Images.SetKeyName( 0, "" );
			//
			//  cmdCancel
			//
			this.cmdCancel.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.cmdCancel.Appearance.Font = new System.Drawing.Font( "Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
			this.cmdCancel.Appearance.Options.UseFont = true;
			//
			// lblSmallTitle
			//
			this.lblSmallTitle.Appearance.Font = new System.Drawing.Font( "Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
			this.lblSmallTitle.Appearance.Options.UseFont = true;
			//
			// pnlControlFill
			//
			this.pnlControlFill.Appearance.BackColor = System.Drawing.SystemColors.Control;
			this.pnlControlFill.Appearance.BackColor2 = System.Drawing.Color.White;
			this.pnlControlFill.Appearance.Options.UseBackColor = true;
			this.pnlControlFill.Margin = new System.Windows.Forms.Padding( 48, 22, 48, 22 );
			//
			// peJob
			//
			this.peJob.EditValue = global::FENROBEX.Client.Winform.Properties.Resources.AddTask_32x32;
			this.peJob.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.peJob.Properties.Appearance.Options.UseBackColor = true;
			this.peJob.Properties.SizeMode = DevExpress.XtraEditors.Controls.PictureSizeMode.Squeeze;
			//
			// cmdBack
			//
			this.cmdBack.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.cmdBack.Appearance.Options.UseBackColor = true;
			this.cmdBack.LookAndFeel.SkinName = "Money Twins";
			this.cmdBack.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.UltraFlat;
			this.cmdBack.LookAndFeel.UseDefaultLookAndFeel = false;
			//
			//  cmdNext
			//
			this.cmdNext.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.cmdNext.Appearance.Font = new System.Drawing.Font( "Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
			this.cmdNext.Appearance.Options.UseFont = true;
			//
			// pnlBaseLayer
			//
			this.pnlBaseLayer.Appearance.BackColor = System.Drawing.SystemColors.Control;
			this.pnlBaseLayer.Appearance.Options.UseBackColor = true;
			this.pnlBaseLayer.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
			this.pnlBaseLayer.LookAndFeel.UseDefaultLookAndFeel = false;
			//
			//  cmdFinish
			//
			this.cmdFinish.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.cmdFinish.Appearance.Font = new System.Drawing.Font( "Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
			this.cmdFinish.Appearance.Options.UseFont = true;
			this.cmdFinish.LookAndFeel.SkinName = "FENROBEXDefault";
			this.cmdFinish.LookAndFeel.UseDefaultLookAndFeel = false;
			this.cmdFinish.LookAndFeel.UseWindowsXPTheme = true;
			//
			// cmdBottomBack
			//
			this.cmdBottomBack.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.cmdBottomBack.Appearance.Font = new System.Drawing.Font( "Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
			this.cmdBottomBack.Appearance.Options.UseFont = true;
			//
			//  frmJobReportWizard
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF( 96F, 96F );
			this.ClientSize = new System.Drawing.Size( 613, 555 );
			this.Margin = new System.Windows.Forms.Padding( 768, 162, 768, 162 );
			this.Name = "frmJobReportWizard";
			this.ShowInTaskbar = false;
			( (System.ComponentModel.ISupportInitialize)( this.pnlControlFill ) ).EndInit();
			( (System.ComponentModel.ISupportInitialize)( this.peJob.Properties ) ).EndInit();
			( (System.ComponentModel.ISupportInitialize)( this.pnlBaseLayer ) ).EndInit();
			this.pnlBaseLayer.ResumeLayout( false );
			this.ResumeLayout( false );

		}
		#endregion

		#region Constructor

		/// <summary>
		/// Constructs a Report Job Wizard instance that is used in creating a new Report Task.
		/// </summary>
		public frmJobReportWizard()
		{
			InitializeComponent();
			// Unlike the component constructor, this one does not create _NewJobRecord; only the
			// job type and the Priredor dictionary are set here.
			_JobEnum = JobType.Report;
			this._PriredorComponents = new System.Collections.Generic.Dictionary<string, ReportParamValue>();
			// The help button shows the same "Add Task" keyword that OnLoad sets on the help
			// provider.
			this.HelpButtonClicked += new CancelEventHandler( this.frmJobPQZIPWizard_HelpButtonClicked );
		}
		/// <summary>
		/// Constructs a Report Job Wizard instance that is used in modifying an existing Report Task.
		/// </summary>
		/// <param name="job">The job to be modified.</param>
		public frmJobReportWizard( JobRecord job )
			: base( job )
		{
			InitializeComponent();
			// The dictionary must exist before page 7 is left forward, because OnNext case 7
			// clears it and then fills it.
			this._PriredorComponents = new System.Collections.Generic.Dictionary<string, ReportParamValue>();
			this.HelpButtonClicked += new CancelEventHandler( this.frmJobPQZIPWizard_HelpButtonClicked );
		}
		/// <summary>
		/// Constructs a Report Job Wizard instance that is used in creating a new Report 
		/// Task when given a selected component and a task name prefix.
		/// </summary>
		/// <param name="componentRecord">The component whose Site Server will be assigned the Task.</param>
		/// <param name="jobName">The name prefix of the Task.</param>
		public frmJobReportWizard( SolsaVelRecord componentRecord, string jobName )
			: base( componentRecord )
		{
			InitializeComponent();
			// The new record is built as event-triggered for the component passed to the base
			// constructor. For a new task, OnNext case 2 later replaces the Job object with the
			// subtype that matches the chosen trigger.
			_NewJobRecord = new JobRecord( (SolsaVelRecord)_WizardObject, FENROBEX.Client.Winform.Utils.JobBase.TriggerType.EventTriggered );
			_NewJobRecord.Job.JobName = jobName;
			// _JobName is kept apart from the record because OnNext case 2 swaps _NewJobRecord.Job
			// for a new object and applies this name to it again.
			_JobName = jobName;
			_PriredorComponents = new System.Collections.Generic.Dictionary<string, ReportParamValue>();
			_NewJobRecord.Job.JobEnumType = JobType.Report;
			_JobEnum = JobType.Report;
			this.HelpButtonClicked += new CancelEventHandler( this.frmJobPQZIPWizard_HelpButtonClicked );
		}

		/// <summary>
		/// Help settings are applied after the base load, taking the namespace from Globals and
		/// using the keyword index with the "Add Task" keyword.
		/// </summary>
		protected override void OnLoad( EventArgs e )
		{
			base.OnLoad( e );

			this.hpTask.HelpNamespace = Globals.HelpNamespace;
			hpTask.SetHelpNavigator( this, System.Windows.Forms.HelpNavigator.KeywordIndex );
			hpTask.SetHelpKeyword( this, "Add Task" );
		}

		#endregion

		/// <summary>
		/// Sets the window title and the small title, then has every page in _Pages reload its own
		/// text. Only pages already in _Pages when this runs are covered.
		/// </summary>
		protected override void OnUILoadLanguage()
		{
			base.OnUILoadLanguage();

			Text = LanguageManager.Translate( "WizardJob_Title" );
			lblSmallTitle.Text = TITLE_PREFIX;

			for( int i = 0; i < _Pages.Count; i++ )
			{
				_Pages[ i ].LoadLanguage();
			}
		}

		/// <summary>
		/// Creates the twelve pages, wires their change events, adds them to _Pages and to the fill
		/// panel in the same order, and fills them from the stored job when editing. It finishes by
		/// choosing the first page to show.
		/// </summary>
		protected override void InitializePages()
		{
			//add pages
			//standard pages
			ucJobPageJobTypeAndName pageJobTypeAndName = new ucJobPageJobTypeAndName();
			ucJobPageReportSelection pageReportSelection = new ucJobPageReportSelection();
			ucJobPageJobTrigger pageJobTrigger = new ucJobPageJobTrigger();
			ucJobPageManualSchedule pageManualScheduler = new ucJobPageManualSchedule();
			// This instance is replaced in both branches below, which build the template page
			// around a component.
			ucJobPageTemplate pageTemplate = new ucJobPageTemplate();
			ucJobPageEffectiveSchedule pageReportSchedule = new ucJobPageEffectiveSchedule();
			// Remains null until the branch below picks the component the page is built around;
			// the event wiring, Add calls and docking after the branch depend on it being set.
			ucJobPageJobComponents pageJobComponents = null;
			ucJobPageReportPriredorComponents pagePriredorComponents = new ucJobPageReportPriredorComponents();
			ucJobPageReportParameters pageReportParameter = new ucJobPageReportParameters();
			ucJobPageReportOutput pageReportOutput = new ucJobPageReportOutput();
			// The output page needs its component before SetPageControls runs further down for a
			// new task.
			pageReportOutput.Component = ( SolsaVelRecord )_WizardObject;
			ucJobPageNotification pageNotification = new ucJobPageNotification();
			ucJobPageReportSummaryPage pageReportSummary = new ucJobPageReportSummaryPage();

			// A new task builds the template and component pages around the wizard's own
			// component. An edited task uses the job's parent record, which the `as` cast turns
			// into null when that parent is not a site record.
			if( !_IsModified )
			{
				pageTemplate = new ucJobPageTemplate( ( SolsaVelRecord )_WizardObject );
				pageJobComponents = new ucJobPageJobComponents( ( SolsaVelRecord )_WizardObject );
			}
			else
			{
				SolsaVelSiteRecord siteComponent = _NewJobRecord.ParentComponent as SolsaVelSiteRecord;
				pageTemplate = new ucJobPageTemplate( siteComponent );
				pageJobComponents = new ucJobPageJobComponents( siteComponent );
			}

			//register events
			pageJobTypeAndName.eNotifyChangeMade += new ucWizardPageBase.NotifyChangeMade__delegate( this.namePage_eNotifyChangeMade );
			pageJobTrigger.eNotifyChangeMade += new ucWizardPageBase.NotifyChangeMade__delegate( this.pageTrigger_eNotifyChangeMade );
			pageTemplate.eNotifyChangeMade += new ucWizardPageBase.NotifyChangeMade__delegate( this.pageTemplate_eNotifyChangeMade );
			pageReportSchedule.eNotifyChangeMade += new ucWizardPageBase.NotifyChangeMade__delegate( this.pageEffectiveScheduler_eNotifyChangeMade );
			pageJobComponents.eNotifyChangeMade += new ucWizardPageBase.NotifyChangeMade__delegate( this.pageComponents_eNotifyChangeMade );
			pageReportSelection.eNotifyChangeMade += new ucWizardPageBase.NotifyChangeMade__delegate( pageReportSelection_eNotifyChangeMade );
			// add to collection
			_Pages.Add( pageJobTypeAndName );
			_Pages.Add( pageReportSelection );
			_Pages.Add( pageJobTrigger );
			_Pages.Add( pageManualScheduler );
			_Pages.Add( pageReportSchedule );
			_Pages.Add( pageTemplate );
			_Pages.Add( pageJobComponents );
			_Pages.Add( pagePriredorComponents );
			_Pages.Add( pageReportParameter );
			_Pages.Add( pageReportOutput );
			_Pages.Add( pageNotification );
			_Pages.Add( pageReportSummary );

			// For Docking
			pageJobTypeAndName.Dock = DockStyle.Fill;
			pageJobTrigger.Dock = DockStyle.Fill;
			pageManualScheduler.Dock = DockStyle.Fill;
			pageTemplate.Dock = DockStyle.Fill;
			pageReportSchedule.Dock = DockStyle.Fill;
			pageJobComponents.Dock = DockStyle.Fill;
			pageReportSelection.Dock = DockStyle.Fill;
			pagePriredorComponents.Dock = DockStyle.Fill;
			pageReportParameter.Dock = DockStyle.Fill;
			pageReportOutput.Dock = DockStyle.Fill;
			pageNotification.Dock = DockStyle.Fill;
			pageReportSummary.Dock = DockStyle.Fill;

			//add user controls to form
			pnlControlFill.Controls.Add( pageJobTypeAndName );
			pnlControlFill.Controls.Add( pageReportSelection );
			pnlControlFill.Controls.Add( pageJobTrigger );
			pnlControlFill.Controls.Add( pageManualScheduler );
			pnlControlFill.Controls.Add( pageReportSchedule );
			pnlControlFill.Controls.Add( pageTemplate );
			pnlControlFill.Controls.Add( pageJobComponents );
			pnlControlFill.Controls.Add( pagePriredorComponents );
			pnlControlFill.Controls.Add( pageReportParameter );
			pnlControlFill.Controls.Add( pageReportOutput );
			pnlControlFill.Controls.Add( pageNotification );
			pnlControlFill.Controls.Add( pageReportSummary );

			// When editing, every page is filled from the stored job before the wizard is first
			// shown.
			if( _IsModified )
			{
				lblSmallTitle.Text = LanguageManager.Translate( "WizardJob_SmallTitle_ModifyJob" );
				pageJobTypeAndName.LoadData( _NewJobRecord.ParentComponent );
				pageJobTypeAndName.InitializePage( _NewJobRecord.Job.JobName, _NewJobRecord.Job.JobEnumType );

				pageReportSelection.InitializePage( _NewJobRecord.Job.JobData, IsModified );

				// The `as` cast yields null when JobData is of another type, and _ReportCode then
				// keeps its previous value.
				JobReportParameters jobreport = _NewJobRecord.Job.JobData as JobReportParameters;
				
				if( jobreport != null )
				    this._ReportCode = jobreport.ReportInformation.Code;

				pageJobTrigger.InitializePage( _NewJobRecord.Job.TrigType, IsModified );

				// Only the manual branch sets _JobTriggerType here. For other trigger types it
				// keeps its earlier value until the trigger page raises its change event.
				if( _NewJobRecord.Job.TrigType == JobBase.TriggerType.Manual )
				{
					this._JobTriggerType = JobBase.TriggerType.Manual;
					// Manual and scheduled jobs are both stored as JobScheduleTrigger, so this
					// cast and the one in the scheduled branch read the same kind of object.
					JobScheduleTrigger schedulerEffRecord = ( JobScheduleTrigger )_NewJobRecord.Job;
					pageManualScheduler.InitializePage( schedulerEffRecord.EffectiveStartDateTime,
													schedulerEffRecord.EffectiveEndDateTime,
													schedulerEffRecord.WaitForData );

					pageManualScheduler.IsWaitForDataVisible = true;
				}
				else if( _NewJobRecord.Job.TrigType == JobBase.TriggerType.Scheduled )
				{
					JobScheduleTrigger effectiveSchedulerRecord = ( JobScheduleTrigger )_NewJobRecord.Job;

					//Load Effective Schedule
					pageReportSchedule.IsWaitForDataVisible = true;
					pageReportSchedule.IsPartOfReportWizard = true;
					pageReportSchedule.InitializePage( effectiveSchedulerRecord.EffectiveOccurenceType,
													effectiveSchedulerRecord.EffectiveStartDateTime,
													effectiveSchedulerRecord.EffectiveEndDateTime,
													effectiveSchedulerRecord.EffectSchedule,
													effectiveSchedulerRecord.EffectiveStartWeekDay,
													effectiveSchedulerRecord.EffectiveEndWeekDay,
													effectiveSchedulerRecord.EffectiveMonthStartingDay,
													effectiveSchedulerRecord.WaitForData );
				}

				pageTemplate.LoadData();
				// Schedule-based jobs keep their templates in the report parameters, while
				// event-triggered jobs keep them on the job itself.
				if( _NewJobRecord.Job.TrigType == JobBase.TriggerType.Scheduled ||
					_NewJobRecord.Job.TrigType == JobBase.TriggerType.Manual )
					pageTemplate.InitializePage( ( ( ( JobReportParameters )_NewJobRecord.Job.JobData ).Templates ) );
				else pageTemplate.InitializePage( ( _NewJobRecord.Job.Templates ) );

				pageJobComponents.InitializePage( _NewJobRecord.Job.SelectedComponents );

				//Note this is a hack for now to load ucJobPageReportPriredorComponents initially with special report components
				if( ( ( JobReportParameters )_NewJobRecord.Job.JobData ).ReportInformation.Code == "PriredorReport" )
				{
					// The Priredor page is given the selected components before LoadData, so the
					// data it loads can draw on that selection.
					pagePriredorComponents.SelectedComponents = this._NewJobRecord.Job.SelectedComponents;
					pagePriredorComponents.LoadData();
					pagePriredorComponents.InitializePage( _NewJobRecord.Job.JobData );
				}
				// The parameters page receives the site record before InitializePage restores the
				// stored parameter values.
				var siteComponent = ( SolsaVelSiteRecord )_WizardObject;
				pageReportParameter.SiteComponent = siteComponent;
				pageReportParameter.InitializePage( _NewJobRecord.Job.JobData );

				pageReportOutput.InitializePage( _NewJobRecord.Job.JobData );
				pageNotification.InitializePage( _NewJobRecord.Job.JobData );
			}
			else
			{
			    // A new task only sets up the output page from the component's physical name; an
			    // edited task fills it through InitializePage above.
			    pageReportOutput.SetPageControls( pageReportOutput.Component.PhysicalName );
			}

			//are we adding a new Job or modifying an existing one?
			if( IsModified )
			{
				// An edited task starts on the name page. A new task starts on report selection
				// after loading the site's reports, so it never opens on the name page.
				this._CurrentPageIndex = 0;
			}
			else
			{
				this._CurrentPageIndex = 1;
				var siteComponent = ( SolsaVelSiteRecord )_WizardObject;
				( ( ucJobPageReportSelection )_Pages[ this._CurrentPageIndex ] ).LoadReports( siteComponent );
			}

			// The title shows the trigger-type text whichever page is shown first.
			lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate( "WizardJob_CommonPages_JobTriggerType" );
			this.SetPageVisible( this._CurrentPageIndex );
		}

		/// <summary>
		/// Each case reads the current page, writes its values into the job, then picks and shows
		/// the next page. If ValidateData fails, the wizard stays where it is. Any exception shows
		/// a generic error and closes the form without submitting anything.
		/// </summary>
		protected override void OnNext()
		{
			try
			{
				if( !_Pages[ _CurrentPageIndex ].ValidateData() )
				{
					return;
				}

				switch( _CurrentPageIndex )
				{

					// Leaving the name page stores the name both on the job and in _JobName, which
					// case 2 reuses.
					case 0:
						cmdBack.Enabled = true;
						cmdBottomBack.Enabled = true;
						//in type page

						ucJobPageJobTypeAndName pageJobInfo = ( ucJobPageJobTypeAndName )_Pages[ _CurrentPageIndex ];
						_NewJobRecord.Job.JobName = pageJobInfo.JobName;
						_JobName = pageJobInfo.JobName;
						// An edited task skips page 1, so its report cannot be changed.
						if( IsModified )
						{
							// skip report type page
							this._CurrentPageIndex = 2;
							lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate( "WizardJob_CommonPages_JobTriggerType" );
						}
						else
						{
							this._CurrentPageIndex = 1;

							var siteComponent = ( SolsaVelSiteRecord )_WizardObject;
							( ( ucJobPageReportSelection )_Pages[ this._CurrentPageIndex ] ).LoadReports( siteComponent );
							lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate( "WizardJobReport_PageReportSelection_PageTitle" );
						}

						this.SetPageVisible( this._CurrentPageIndex );

						break;
					case 1:
						this.cmdBack.Enabled = true;
						this.cmdBottomBack.Enabled = true;

						//in report type page
						var reportSelection = ( ucJobPageReportSelection )_Pages[ _CurrentPageIndex ];
						var report = ( ( ucJobPageReportSelection )_Pages[ _CurrentPageIndex ] ).SelectedReport;
						// JobData may already exist when the user comes back to page 1; then only
						// the report is swapped and other entries are kept. Choosing a different
						// report also clears ParameterValues through the selection page's change
						// event.
						if( _NewJobRecord.Job.JobData == null )
						{
							var jobReport = new JobReportParameters();
							jobReport.ReportInformation = report;
							_NewJobRecord.Job.JobData = jobReport;
						}
						else
						{
                            ( ( JobReportParameters )_NewJobRecord.Job.JobData ).ReportInformation = report;
						}
                        this._ReportCode = report.Code;
						this._CurrentPageIndex = 2;
						// For Parameter Trend reports the trigger page is reinitialized to
						// event-triggered before it is shown.
						if( _ReportCode == PARAMETER_TREND_REPORT_CODE )
						{
							((ucJobPageJobTrigger)_Pages[_CurrentPageIndex]).InitializePage(JobBase.TriggerType.EventTriggered, true);
						}
						SetPageVisible( _CurrentPageIndex );
						lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate( "WizardJob_CommonPages_JobTriggerType" );
						
						break;
					case 2:
						// The name is written again before the Job object may be replaced below.
						_NewJobRecord.Job.JobName = _JobName;
                        
                        // Parameter Trend reports are event-triggered whatever was picked on the
                        // trigger page.
                        if (this._ReportCode == PARAMETER_TREND_REPORT_CODE)
                        {
                            this._JobTriggerType = JobBase.TriggerType.EventTriggered;
                        }
						JobBase.TriggerType temptrigtype = _JobTriggerType;

						// For a new task the Job object is rebuilt each time this page is left:
						// Manual and Scheduled use JobScheduleTrigger, any other trigger uses
						// JobEventTrigger. Only JobData, the job type and the name carry over, so
						// anything else set on the old object, such as schedule values from pages
						// 3 or 4, is dropped. An edited task keeps its Job object, so its trigger
						// type does not change here.
						if( !IsModified )
						{
							if( _JobTriggerType == JobBase.TriggerType.Manual ||
								_JobTriggerType == JobBase.TriggerType.Scheduled )
							{
								object temp = _NewJobRecord.Job.JobData;
								_NewJobRecord.Job = new JobScheduleTrigger();

								_NewJobRecord.Job.JobEnumType = _JobEnum;
								_NewJobRecord.Job.JobName = _JobName;
								_NewJobRecord.Job.JobData = temp;
							}
							else
							{
								object temp = _NewJobRecord.Job.JobData;
								_NewJobRecord.Job = new JobEventTrigger();

								_NewJobRecord.Job.JobEnumType = _JobEnum;
								_NewJobRecord.Job.JobName = _JobName;
								_NewJobRecord.Job.JobData = temp;
							}
							_NewJobRecord.Job.TrigType = _JobTriggerType;
						}//if(!IsModified)

						Dictionary<string, string> pars = new Dictionary<string, string>();
						pars.Add( "Prefix", _JobName );

						// Apply either template, manual, or scheduled pages
						if( this._ReportCode == PARAMETER_TREND_REPORT_CODE )
						{
						    this._CurrentPageIndex = 5;
						    this.lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate( "WizardJob_CommonPages_JobTemplates" );

						    //Load template values;
						    if( !IsModified )
						        ( ( ucJobPageTemplate )_Pages[ _CurrentPageIndex ] ).LoadData();
						}
						else if( temptrigtype== JobBase.TriggerType.Scheduled)
						{
							this._CurrentPageIndex = 4;
							lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate( "WizardJob_CommonPages_JobEffectiveSchedule" );
							((ucJobPageEffectiveSchedule)_Pages[_CurrentPageIndex]).IsWaitForDataVisible = true;

						}
						else if( temptrigtype == JobBase.TriggerType.Manual )
						{
							_CurrentPageIndex = 3;
							lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate( "WizardJob_CommonPages_JobManualSchedule" );
							( ( ucJobPageManualSchedule )_Pages[ _CurrentPageIndex ] ).IsWaitForDataVisible = true;
						}
						else
						{
						    this._CurrentPageIndex = 5;
						    this.lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate( "WizardJob_CommonPages_JobTemplates" );

						    //Load template values;
						    if( !IsModified )
						        ( ( ucJobPageTemplate )_Pages[ _CurrentPageIndex ] ).LoadData();
						}
						SetPageVisible( _CurrentPageIndex );

						break;
					case 3:
						// Start and end are stored as tick counts, and a manual schedule is always
						// recorded as ScheduleType.Simple.
						var manualSchedule = ( ucJobPageManualSchedule )_Pages[ _CurrentPageIndex ];
						var jobForMan = ( JobScheduleTrigger )_NewJobRecord.Job;
						jobForMan.EffectiveOccurenceType = manualSchedule.EffectiveOccurenceType;
						var fixedDatesStart = new DateTime( manualSchedule.StartDateAndTime.Ticks );
						var fixedDatesEnd = new DateTime( manualSchedule.EndDateAndTime.Ticks );
						jobForMan.EffectiveStartDateTime = fixedDatesStart.Ticks;
						jobForMan.EffectiveEndDateTime = fixedDatesEnd.Ticks;
						jobForMan.SchType = JobScheduleTrigger.ScheduleType.Simple;
						jobForMan.WaitForData = manualSchedule.WaitForData;

						_CurrentPageIndex = 5;
						SetPageVisible( _CurrentPageIndex );

						//Load template values;
						if( !IsModified )
							( ( ucJobPageTemplate )_Pages[ _CurrentPageIndex ] ).LoadData();

						lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate( "WizardJob_CommonPages_JobTemplates" );
						
						break;
					case 4:
						var effectiveSchedule = ( ucJobPageEffectiveSchedule )_Pages[ _CurrentPageIndex ];
						var jobForEff = ( JobScheduleTrigger )_NewJobRecord.Job;
						jobForEff.EffectiveOccurenceType = effectiveSchedule.EffectiveOccurenceType;
						// Fixed stores full date-time ticks as Simple. Daily and Weekly read
						// StartTime and EndTime as tick counts of a time of day; for example,
						// 08:00 is 288,000,000,000 ticks. Weekly also stores the start and end
						// days as integers in both the Original and Effective fields. Monthly
						// stores only the start time and the starting day, not an end time. Any
						// other occurrence type writes only the occurrence type.
						switch( effectiveSchedule.EffectiveOccurenceType )
						{
							case ucRecurrenceBase.OccurrenceType.Fixed:
								var effectiveFixedStart = new DateTime( effectiveSchedule.StartDateAndTime.Ticks );
								var effectiveFixedEnd = new DateTime( effectiveSchedule.EndDateAndTime.Ticks );
								jobForEff.EffectiveStartDateTime = effectiveFixedStart.Ticks;
								jobForEff.EffectiveEndDateTime = effectiveFixedEnd.Ticks;
								jobForEff.SchType = JobScheduleTrigger.ScheduleType.Simple;
								break;
							case ucRecurrenceBase.OccurrenceType.Daily:
								var dailyStart = new TimeSpan( effectiveSchedule.StartTime );
								var dailyEnd = new TimeSpan( effectiveSchedule.EndTime );
								jobForEff.EffectiveStartDateTime = dailyStart.Ticks;
								jobForEff.EffectiveEndDateTime = dailyEnd.Ticks;
								jobForEff.SchType = JobScheduleTrigger.ScheduleType.Daily;
								break;
							case ucRecurrenceBase.OccurrenceType.Weekly:
								var weeklyStart = new TimeSpan( effectiveSchedule.StartTime );
								var weeklyEnd = new TimeSpan( effectiveSchedule.EndTime );
								var effectiveWeeklyStart = ( int )effectiveSchedule.StartDay;
								var effectiveWeeklyEnd = ( int )effectiveSchedule.EndDay;
								jobForEff.OriginalEffectiveStartWeekDay = effectiveWeeklyStart;
								jobForEff.OriginalEffectiveEndWeekDay = effectiveWeeklyEnd;
								jobForEff.EffectiveStartWeekDay = effectiveWeeklyStart;
								jobForEff.EffectiveEndWeekDay = effectiveWeeklyEnd;
								jobForEff.EffectiveStartDateTime = weeklyStart.Ticks;
								jobForEff.EffectiveEndDateTime = weeklyEnd.Ticks;
								jobForEff.SchType = JobScheduleTrigger.ScheduleType.Weekly;
								break;
							case ucRecurrenceBase.OccurrenceType.Monthly:
								var monthlyStart = new TimeSpan( effectiveSchedule.StartTime );
								var effectiveMonthlyBeginDay = effectiveSchedule.MonthStartingDay;
								jobForEff.OriginalEffectiveMonthStartingDay = effectiveMonthlyBeginDay;
								jobForEff.EffectiveMonthStartingDay = effectiveMonthlyBeginDay;
								jobForEff.EffectiveStartDateTime = monthlyStart.Ticks;
								jobForEff.SchType = JobScheduleTrigger.ScheduleType.Monthly;
								break;
						}
						// Copied for every occurrence type; OnNext case 8 later copies it into
						// JobData.DoWaitForData.
						jobForEff.WaitForData = effectiveSchedule.WaitForData;
						_CurrentPageIndex = 5;
						SetPageVisible( _CurrentPageIndex );

						//Load template values;
						if( !IsModified )
							( ( ucJobPageTemplate )_Pages[ _CurrentPageIndex ] ).LoadData();

						lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate( "WizardJob_CommonPages_JobTemplates" );
						
						break;
					case 5:
						var pageTemplate = ( ucJobPageTemplate )_Pages[ _CurrentPageIndex ];
						// Templates are cleared and refilled, so going back and forward again does
						// not add duplicates. JobData's Templates list receives only the keys.
						_NewJobRecord.Job.Templates.Clear();
						foreach( var kvpTemplate in pageTemplate.SelectedTemplates )
							_NewJobRecord.Job.Templates.Add( kvpTemplate.Key, kvpTemplate.Value );

						// set any templates selected to the job data
						if( _NewJobRecord.Job.JobData == null )
						{
							var jobReport = new JobReportParameters();
							jobReport.Templates.AddRange( _NewJobRecord.Job.Templates.Keys.ToList() );
							_NewJobRecord.Job.JobData = jobReport;
						}
						else
						{
                            ( ( JobReportParameters )_NewJobRecord.Job.JobData ).Templates.Clear();
                            ( ( JobReportParameters )_NewJobRecord.Job.JobData ).Templates.AddRange( _NewJobRecord.Job.Templates.Keys.ToList() );
						}
						
						_CurrentPageIndex = 6;
						SetPageVisible( _CurrentPageIndex );
						( ( ucJobPageJobComponents )_Pages[ _CurrentPageIndex ] ).LoadData();

						lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate( "WizardJob_CommonPages_JobComponents" );
						
						break;

					case 6:
						// SelectedComponents is rebuilt from the selected nodes. In
						// JobData.Components, a node whose key appears in the full-path map
						// contributes that map value; any other node contributes its key.
						_NewJobRecord.Job.SelectedComponents.Clear();
						var pageJobComps = ( ucJobPageJobComponents )_Pages[ _CurrentPageIndex ];
						var rootComponent = pageJobComps.GetRootComponent();
						var nodes = pageJobComps.SelectedNodes;
						var logicalNames = pageJobComps.GetSelectedComponentsWithFullPath( rootComponent );
						foreach( KeyValuePair<string, string> kvpNode in nodes )
							_NewJobRecord.Job.SelectedComponents.Add( kvpNode.Key, kvpNode.Value );

						// set any components selected to the job data
						if( _NewJobRecord.Job.JobData == null )
						{
							var jobReport = new JobReportParameters();
							foreach( var nodeName in nodes.Keys.ToList() )
							{
								if( logicalNames.ContainsKey( nodeName ) )
									jobReport.Components.Add( logicalNames[ nodeName ] );
								else jobReport.Components.Add( nodeName );
							} // foreach( var nodeName in nodes.Keys )
							_NewJobRecord.Job.JobData = jobReport;
						}
						else
						{
							var jobReportParameters = ( ( JobReportParameters )_NewJobRecord.Job.JobData );
							jobReportParameters.Components.Clear();
							foreach( var nodeName in nodes.Keys.ToList() )
							{
								if( logicalNames.ContainsKey( nodeName ) )
									jobReportParameters.Components.Add( logicalNames[ nodeName ] );
								else jobReportParameters.Components.Add( nodeName );
							} // foreach( var nodeName in nodes.Keys )
						}

						//check for 3 Priredor components
						//note this code only applies to Priredor Report Wizard
						if( ( ( JobReportParameters )_NewJobRecord.Job.JobData ).ReportInformation.Code == "PriredorReport" )
						{
							if( _NewJobRecord.Job.SelectedComponents.Count < 3 )
							{
								MessageBox.Show( this, LanguageManager.Translate( "WizardJobReport_PageReportPriredorComponents_ComponentsErrorMsg" ), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error );
								return;
							}

							// The Priredor page receives the current selection, reloads, and
							// refreshes its PCC and MSC choices before it is shown.
							_CurrentPageIndex = 7;
							var pagePriredorComps = ( ucJobPageReportPriredorComponents )_Pages[ _CurrentPageIndex ];
							pagePriredorComps.SelectedComponents = this._NewJobRecord.Job.SelectedComponents;
							pagePriredorComps.LoadData();
							pagePriredorComps.RefreshSelectedPCCUnit();
							pagePriredorComps.RefreshSelectedMSCUnit();
						}
						else
						{
							// Other reports go straight to parameters. For a new task with no
							// stored values, the definitions are loaded from the site. If that
							// call returns 0, page 8 is shown with the report-selection title and
							// the method returns early. Stored values are restored through
							// InitializePage instead. An edited task's page was already filled in
							// InitializePages.
							_CurrentPageIndex = 8;
							if( !IsModified )
							{
								var pageReportParams = ( ucJobPageReportParameters )_Pages[ _CurrentPageIndex ];
								var siteComponent = ( SolsaVelSiteRecord )_WizardObject;
								if( ( ( JobReportParameters )_NewJobRecord.Job.JobData ).ParameterValues.Count == 0 )
								{
									var nRetValue = pageReportParams.LoadReportParameters( siteComponent, ( ( JobReportParameters )_NewJobRecord.Job.JobData ).ReportInformation );
									if( nRetValue == 0 )
									{
										_CurrentPageIndex = 8;
										SetPageVisible( _CurrentPageIndex );
										lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate( "WizardJobReport_PageReportSelection_PageTitle" );
										return;
									}
								}
								else ( ( ucJobPageReportParameters )_Pages[ _CurrentPageIndex ] ).InitializePage( _NewJobRecord.Job.JobData );
							}
						}

						SetPageVisible( _CurrentPageIndex );
						lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate( "WizardJobReport_PageReportParameter_PageTitle" );
						
						break;
					case 7:

						//note this only applies to Priredor report type components
						this._PriredorComponents.Clear();

						// Six parameters are built from page 7: the PCC and MSC units' physical
						// and virtual names as strings, and two ArrayString lists with the
						// physical and virtual names of the WTG units.
						var wtgPhysNames = new List<string>();
						var wtgVirNames = new List<string>();
						var pageVC = (ucJobPageReportPriredorComponents) _Pages[ _CurrentPageIndex ];

						var pccParam = new ReportParamValue( PCC_NODE_PHYSICAL_NAME, ParameterType.String, pageVC.PCCUnit.PhysicalName );
						_PriredorComponents.Add(PCC_NODE_PHYSICAL_NAME, pccParam);

						pccParam = new ReportParamValue(PCC_NODE_VIRTUAL_NAME, ParameterType.String, 
							pageVC.PCCUnit.VirtualName);
						_PriredorComponents.Add(PCC_NODE_VIRTUAL_NAME, pccParam);

						var mscParam = new ReportParamValue(MSC_NODE_PHYSICAL_NAME, ParameterType.String,
							pageVC.MSCUnit.PhysicalName);
						_PriredorComponents.Add(MSC_NODE_PHYSICAL_NAME, mscParam);

						mscParam = new ReportParamValue(MSC_NODE_VIRTUAL_NAME, ParameterType.String,
							pageVC.MSCUnit.VirtualName);
						_PriredorComponents.Add(MSC_NODE_VIRTUAL_NAME, mscParam);

						// Each unit adds to both lists at the same position, so index i in the
						// physical list and in the virtual list refers to the same unit.
						foreach (var unitData in pageVC.WTGUnits)
						{
							wtgPhysNames.Add(unitData.PhysicalName);
							wtgVirNames.Add(unitData.VirtualName);
						}

						var wtgPhysParam = new ReportParamValue(COMPONENT_PHYSICAL_NAMES_LIST, ParameterType.ArrayString,
							wtgPhysNames);
						_PriredorComponents.Add(COMPONENT_PHYSICAL_NAMES_LIST, wtgPhysParam);

						var wtgVirParam = new ReportParamValue(COMPONENT_VIRTUAL_NAMES_LIST, ParameterType.ArrayString,
							wtgVirNames);
						_PriredorComponents.Add(COMPONENT_VIRTUAL_NAMES_LIST, wtgVirParam);

						_CurrentPageIndex = 8;
						// Uses the same loading rule as case 6, except that the load result is not
						// checked here and SiteComponent is set before the stored values are
						// restored.
						if (!IsModified)
						{
							var pageReportParams = (ucJobPageReportParameters) _Pages[_CurrentPageIndex];
							var siteComponent = (SolsaVelSiteRecord) _WizardObject;
							if (((JobReportParameters)_NewJobRecord.Job.JobData).ParameterValues.Count == 0)
								pageReportParams.LoadReportParameters(siteComponent, ((JobReportParameters)_NewJobRecord.Job.JobData).ReportInformation);
							else
							{
								pageReportParams.SiteComponent = siteComponent;
								((ucJobPageReportParameters)_Pages[ _CurrentPageIndex ]).InitializePage( _NewJobRecord.Job.JobData );
							}
						}

						SetPageVisible(_CurrentPageIndex);
						lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJobReport_PageReportParameter_PageTitle");
						break;

					case 8:
						// Each edited value is matched to its parameter definition by key,
						// normalized, and wrapped with the definition's code and type.
						var reportParams = (ucJobPageReportParameters) _Pages[_CurrentPageIndex];
						var reportParamsList = new List<ReportParamValue>();
						// Time parameters may come back as text or DateTime from the editors and
						// are normalized to TimeSpan; DateTime keeps only its hour and minute,
						// which drops seconds.
						foreach (var reportValue in reportParams.ReportValues)
						{
							var reportParam = reportParams.Parameters[reportValue.Key];
							object value = null;
							if (reportParam.ParameterType == ParameterType.Time && !(reportValue.Value is TimeSpan))
							{
								if( reportValue.Value is string )
								    value = TimeSpan.Parse((string) reportValue.Value);
							    else
							        value = new TimeSpan( ( ( DateTime )reportValue.Value ).Hour, ( ( DateTime )reportValue.Value ).Minute, 0 );
							}
							else value = reportValue.Value;
							// Values equal to DBNull.Value are left out of the list entirely
							// rather than sent.
							if (value != DBNull.Value)
							{
								var reportParamValue = new ReportParamValue(reportParam.Code, reportParam.ParameterType, value);
								reportParamsList.Add(reportParamValue);
							}
						}

						((JobReportParameters)_NewJobRecord.Job.JobData).ParameterValues.Clear();
						// Cleared and rebuilt, with Priredor component parameters placed before
						// the ordinary ones.
						if (((JobReportParameters)_NewJobRecord.Job.JobData).ReportInformation.Code == "PriredorReport")
							((JobReportParameters)_NewJobRecord.Job.JobData).ParameterValues.AddRange(this._PriredorComponents.Values.ToList());
						((JobReportParameters)_NewJobRecord.Job.JobData).ParameterValues.AddRange(reportParamsList);

						// Only schedule-trigger jobs carry WaitForData; for event-triggered jobs
						// DoWaitForData keeps whatever JobData already holds.
						if( _NewJobRecord.Job is JobScheduleTrigger )
							((JobReportParameters)_NewJobRecord.Job.JobData).DoWaitForData = ( ( JobScheduleTrigger )_NewJobRecord.Job ).WaitForData;

						_CurrentPageIndex = 9;
						SetPageVisible(_CurrentPageIndex);

						//load output format combo
						var pageReportOut = (ucJobPageReportOutput)_Pages[_CurrentPageIndex];
						// Output formats are loaded for this site and report. An empty file name
						// prefix defaults to the job type's name, for example "Report" when
						// _JobEnum is JobType.Report.
						pageReportOut.LoadOutputFormats((SolsaVelSiteRecord)_WizardObject, ((JobReportParameters)_NewJobRecord.Job.JobData).ReportInformation);
					    if( string.IsNullOrEmpty( ( ( ucJobPageReportOutput )_Pages[ _CurrentPageIndex ] ).FileNamePrefix) )
					        ( ( ucJobPageReportOutput )_Pages[ _CurrentPageIndex ] ).FileNamePrefix = _JobEnum.ToString();
						lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJobReport_PageReportPath_PageTitle");
						break;

					case 9:

						// The prefix, data root directory and output format are copied from the
						// page into JobData.
						var pageReportPath = (ucJobPageReportOutput)_Pages[_CurrentPageIndex];
						var filePathPrefix = pageReportPath.FileNamePrefix;
						var dataRootDir = pageReportPath.DataRootDirectory;
						var outputFormat = pageReportPath.OutputFormat;
						((JobReportParameters)_NewJobRecord.Job.JobData).Prefix = filePathPrefix;
						((JobReportParameters)_NewJobRecord.Job.JobData).DataRootDirectory = dataRootDir;
						((JobReportParameters)_NewJobRecord.Job.JobData).ReportOutputFormat = outputFormat;

						_CurrentPageIndex = 10;
						SetPageVisible( _CurrentPageIndex );

						lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate( "WizardJob_CommonPages_JobNotification" );
						break;
					case 10:
						// The three flags are overwritten, and the address and phone lists are
						// cleared before refilling, so repeated passes do not duplicate entries.
						var pageNotification = (ucJobPageNotification) _Pages[_CurrentPageIndex];
						var mailChk = pageNotification.IsEmailEnabled;
						var smsChk = pageNotification.IsSMSEnabled;
						var popup = pageNotification.IsPopupEnabled;

						((JobReportParameters)_NewJobRecord.Job.JobData).isMail = mailChk;
						((JobReportParameters)_NewJobRecord.Job.JobData).isSMS = smsChk;
						((JobReportParameters)_NewJobRecord.Job.JobData).isPopup = popup;

						((JobReportParameters)_NewJobRecord.Job.JobData).MailAddresses.Clear();
						((JobReportParameters)_NewJobRecord.Job.JobData).SMSPhones.Clear();
						((JobReportParameters)_NewJobRecord.Job.JobData).MailAddresses.AddRange(pageNotification.Emails);
						((JobReportParameters)_NewJobRecord.Job.JobData).SMSPhones.AddRange(pageNotification.Phones);

						// The summary is printed from the whole record as it stands after all
						// pages have been written.
						_CurrentPageIndex = 11;
						SetPageVisible(_CurrentPageIndex);

						((ucJobSummaryPage)_Pages[_CurrentPageIndex]).PrintSummary(_NewJobRecord);

						lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate( "WizardJob_CommonPages_JobSummary" );

						// Finish replaces Next inside one suspended layout pass; the finally block
						// resumes layout even if a button call throws.
						SuspendLayout();
						try
						{
							cmdFinish.Visible = true;
							cmdFinish.BringToFront();
							cmdNext.Visible = false;
						}
						finally
						{
							ResumeLayout();
						}
						break;
				}
			}
			catch
			{
				MessageBox.Show( this, LanguageManager.Translate( "WizardJob_UnexpectedError" ), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error );
				Close();
			}
		}

		/// <summary>
		/// Only moves between pages and updates the title and buttons; no page values are read or
		/// written, so forward passes re-read each page. Exceptions are handled as in OnNext.
		/// </summary>
		protected override void OnBack()
		{
			try
			{
				switch( this._CurrentPageIndex )
				{
					// On page 1 a new task has nowhere to go back to, so both back buttons are
					// disabled; an edited task returns to the name page.
					case 1:
						if( IsModified )
						{
							cmdBack.Enabled = false;
							cmdBottomBack.Enabled = true;
							this._CurrentPageIndex = 0;
							SetPageVisible( _CurrentPageIndex );
						}
						else
						{
							cmdBack.Enabled = false;
							cmdBottomBack.Enabled = false;
						}
						break;
					// From the trigger page, a new task returns to report selection and an edited
					// one to the name page, with both back buttons disabled on arrival.
					case 2:
						if( !IsModified )
						{
							this._CurrentPageIndex = 1;
						}
						else
						{
							this._CurrentPageIndex = 0;
						}
						cmdBack.Enabled = false;
						cmdBottomBack.Enabled = false;
						SetPageVisible( _CurrentPageIndex );

						lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate( "WizardJobReport_PageReportSelection_PageTitle" );
						break;
					case 3:
						_CurrentPageIndex = 2;
						SetPageVisible( _CurrentPageIndex );

						lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate( "WizardJob_CommonPages_JobTriggerType" );
						break;
					case 4:
						if( !IsModified )
						{
							this.cmdBack.Enabled = false;
							this.cmdBottomBack.Enabled = true;
						}
						this._CurrentPageIndex = 2;
						SetPageVisible( _CurrentPageIndex );

						lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate( "WizardJob_CommonPages_JobTriggerType" );
						break;
					// Mirrors the routing of OnNext case 2 using _JobTriggerType. Parameter Trend
					// and event-triggered tasks return to the trigger page, scheduled ones to page
					// 4 and manual ones to page 3.
					case 5:
						if( this._ReportCode == PARAMETER_TREND_REPORT_CODE )
						{
							if( !IsModified )
							{
								cmdBack.Enabled = false;
								cmdBottomBack.Enabled = true;
							}
							this._CurrentPageIndex = 2;
							lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate( "WizardJob_CommonPages_JobTriggerType" );
						}
						else
						{
							if( _JobTriggerType == JobBase.TriggerType.Scheduled )
							{
								_CurrentPageIndex = 4;
								lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate( "WizardJob_CommonPages_JobEffectiveSchedule" );
							}
							else if( _JobTriggerType == JobBase.TriggerType.Manual )
							{
								_CurrentPageIndex = 3;
								lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate( "WizardJob_CommonPages_JobManualSchedule" );
							}
							else
							{
								if( !IsModified )
								{
									cmdBack.Enabled = false;
									cmdBottomBack.Enabled = true;
								}
								this._CurrentPageIndex = 2;
								lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate( "WizardJob_CommonPages_JobTriggerType" );
							}
						}
						SetPageVisible( _CurrentPageIndex );
						break;
					case 6:
						_CurrentPageIndex = 5;
						lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate( "WizardJob_CommonPages_JobTemplates" );
						SetPageVisible( _CurrentPageIndex );
						break;
					case 7:
						_CurrentPageIndex = 6;
						SetPageVisible( _CurrentPageIndex );
						lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate( "WizardJob_CommonPages_JobComponents" );
						
						break;
					case 8:
						// Priredor jobs came through the extra components page, so Back returns
						// there.
						if( ( ( JobReportParameters )_NewJobRecord.Job.JobData ).ReportInformation.Code == "PriredorReport" )
						{
							_CurrentPageIndex = 7;
						}
						else
						{
							_CurrentPageIndex = 6;
						}
						SetPageVisible( _CurrentPageIndex );
						lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate( "WizardJob_CommonPages_JobComponents" );
						
						break;
					// Returns to the parameters page. If no parameter values are stored yet, it
					// goes on to the templates page with the report-selection title.
					case 9:
						_CurrentPageIndex = 8;
						SetPageVisible( _CurrentPageIndex );

						var pageReportParams = (ucJobPageReportParameters)_Pages[_CurrentPageIndex];
						var sitePhysicalName = ( ( SolsaVelSiteRecord )_WizardObject ).PhysicalName;
						var report = ( ( JobReportParameters )_NewJobRecord.Job.JobData ).ReportInformation;

						if( ( ( JobReportParameters )_NewJobRecord.Job.JobData ).ParameterValues.Count == 0 )
						{
							_CurrentPageIndex = 5;
							SetPageVisible( _CurrentPageIndex );
							lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate( "WizardJobReport_PageReportSelection_PageTitle" );
						}
						else
						{
							lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate( "WizardJobReport_PageReportParameter_PageTitle" );
						}
						break;
					case 10:
						_CurrentPageIndex = 9;
						SetPageVisible( _CurrentPageIndex );

						lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate( "WizardJobReport_PageReportPath_PageTitle" );
						break;
					// Undoes the button swap made on reaching the summary: Next is shown again and
					// Finish hidden.
					case 11:
						_CurrentPageIndex = 10;
						SetPageVisible( _CurrentPageIndex );

						lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate( "WizardJob_CommonPages_JobNotification" );

						SuspendLayout();
						try
						{
							cmdNext.BringToFront();
							cmdNext.Visible = true;
							cmdFinish.Visible = false;
						}
						finally
						{
							ResumeLayout();
						}
						break;
				}
			}
			catch
			{
				MessageBox.Show( this, LanguageManager.Translate( "WizardJob_UnexpectedError" ), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error );
				Close();
			}
		}

		/// <summary>
		/// An edited task is checked for running, suspended, sent its modified occurrence, then
		/// resumed with its trigger details. A new task is assigned to the site record. The form
		/// closes at the end in every case, including after an exception.
		/// </summary>
		protected override void OnFinish()
		{
			object tempID = null;
			try
			{
				if(IsModified)
				{
					//check if the task is running
					if( ( ( SolsaVelSiteRecord )_NewJobRecord.ParentComponent ).IsJobRunning(_JobID) )
					{
						var sb = new StringBuilder();
						// The translated message is split on '$' and each piece is put on its own
						// line; "A$B" becomes two lines. Cancel is the default button.
						var stringsToBePrinted = LanguageManager.Translate( "WizardJob_Common_TaskIsRunningMsg" ).Split( '$' );
						for( int i = 0; i < stringsToBePrinted.Length; i++ )
							sb.AppendLine( stringsToBePrinted[ i ] );
						DialogResult dresult = MessageBox.Show( this, sb.ToString(), string.Empty, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2 );
						if(dresult==DialogResult.Cancel)
						{
							MessageBox.Show( this, LanguageManager.Translate( "WizardJob_Common_ModifyCanceledMsg" ), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning );
							Close();
							return;
						}
					}

					// Suspend Job
					Dictionary<string, object> pars = new Dictionary<string, object>();
					pars.Add( "JobID", _JobID );
					pars.Add( "JobDescription", _NewJobRecord.Job.JobName );
					object rr = ( ( SolsaVelSiteRecord )_NewJobRecord.ParentComponent ).RequestOperation( OperationRequestType.SuspendJob, pars, 5 );

					// Set Effective Occurence
					pars.Clear();
					pars.Add( "JobID", _JobID );
					// ** Get Effective Schedule for JobScheduleTrigger
					_NewJobRecord.Job.GetEffectiveSchedulingDetails( ( JobParametersBase )_NewJobRecord.Job.JobData );
					pars.Add( "JobData", null );// currently we assume no more info in jobdata
					pars.Add( "JobParameters", _NewJobRecord.Job.JobData );
					rr = ( ( SolsaVelSiteRecord )_NewJobRecord.ParentComponent ).RequestOperation( OperationRequestType.ModifyEffectiveOccurrence, pars, 5 );
					// Kept separately because rr is reused for the resume request.
					bool modifyFailed = ( rr as string ) == "fail";

					// Set Trigger.
					pars.Clear();
					pars.Add( "JobID", _JobID );
					// GetTriggerDetails adds its entries to the same dictionary that the resume
					// request sends; no separate trigger request is made.
					_NewJobRecord.Job.GetTriggerDetails( pars );

					//resume Job
					if( !( ( SolsaVelSiteRecord )_NewJobRecord.ParentComponent ).IsJobRunning( _JobID ) )
					{
						rr = ( ( SolsaVelSiteRecord )_NewJobRecord.ParentComponent ).RequestOperation( OperationRequestType.ResumeJob, pars, 5 );
					}

					// The modify result and the last request result are checked; a failed suspend
					// is not reported on its own.
					if(modifyFailed || ((string)rr)=="fail")
					{
						MessageBox.Show(this, LanguageManager.Translate( "WizardJob_Common_ModifyFailedMsg" ), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
					else
					{
						MessageBox.Show( this, LanguageManager.Translate( "WizardJob_Modification" ), string.Empty, MessageBoxButtons.OK );
					}
				}
				else
				{
					// The Job is cast to the subtype that matches its trigger type and assigned
					// with 30 as the last argument. A null ID counts as failure, and _JobID stores
					// the ID as a string or as empty. If the parent is not a site record, nothing
					// is sent, no message is shown, and the form simply closes.
					var siteComponent = _NewJobRecord.ParentComponent as SolsaVelSiteRecord;
					if( siteComponent != null )
					{
						if( _NewJobRecord.Job.TrigType == JobBase.TriggerType.EventTriggered )
						{
							tempID = siteComponent.AssignJob( ( JobEventTrigger )_NewJobRecord.Job, 30 );
						}
						else
						{
							tempID = siteComponent.AssignJob( ( JobScheduleTrigger )_NewJobRecord.Job, 30 );
						}

						_JobID = tempID != null ? tempID.ToString() : string.Empty;

						if( tempID != null )
							MessageBox.Show( this, LanguageManager.Translate( "WizardJob_Success" ), string.Empty, MessageBoxButtons.OK );
						else MessageBox.Show( this, LanguageManager.Translate( "WizardJob_Failure" ), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning );
					}
				}
			}
			catch
			{
				// The error is logged and shown, and the form still closes after this handler.
				Globals.Log.Report( LogType.Error, "An unexpected error occurred in the Report wizard.", "system" );
				MessageBox.Show( this, LanguageManager.Translate( "WizardJob_UnexpectedError" ), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
			Close();
		}
		#endregion

		#region Event Handlers

		private void frmJobPQZIPWizard_HelpButtonClicked( object sender, System.ComponentModel.CancelEventArgs e )
		{
			System.Windows.Forms.Help.ShowHelp( this, this.hpTask.HelpNamespace, hpTask.GetHelpNavigator( this ), "Add Task" );
		}


		/// <summary>
		/// Clears stored parameter values whenever the report selection changes, so OnNext cases 6
		/// and 7 load the new report's parameter definitions instead of restoring the old values.
		/// </summary>
		private void pageReportSelection_eNotifyChangeMade( params object[] parameters )
		{
			if( ( JobReportParameters )_NewJobRecord.Job.JobData != null )
				( ( JobReportParameters )_NewJobRecord.Job.JobData ).ParameterValues.Clear();
		}
		private void pageData_eNotifyChangeMade( params object[] parameters )
		{
		}
		private void namePage_eNotifyChangeMade( params object[] parameters )
		{
		}
		private void welcomePage_eNotifyChangeMade( params object[] parameters )
		{
		}
		private void pageEvents_eNotifyChangeMade( params object[] parameters )
		{
		}
		private void pageComponents_eNotifyChangeMade( params object[] parameters )
		{
		}
		private void pageCOMTRADEdata_eNotifyChangeMade( params object[] parameters )
		{
		}
		private void pageEffectiveScheduler_eNotifyChangeMade( params object[] parameters )
		{
		}

		private void pageScheduler_eNotifyChangeMade( params object[] parameters )
		{
		}

		private void pageTemplate_eNotifyChangeMade( params object[] parameters )
		{
		}

		private void pageTrigger_eNotifyChangeMade( params object[] parameters )
		{
			try
			{
				// parameters[1] carries the trigger as an int and is converted through its string
				// form. Enum.Parse accepts a numeric string even when it matches no defined
				// member, and only ArgumentException is caught here.
				_JobTriggerType = ( JobBase.TriggerType )Enum.Parse( typeof( JobBase.TriggerType ), ( ( int )parameters[ 1 ] ).ToString() );
			}
			catch( ArgumentException )
			{
				MessageBox.Show( this, LanguageManager.Translate("WizardJob_PageJobTrigger_ErrorMsg2"), "", MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
		}

		private void pageSum_eNotifyChangeMade( params object[] parameters )
		{
		}
		#endregion
	}
}
