/*
 * Shows a small progress dialog for one work source at a time: a ucBase control, a ProgressData, a
 * Progress, a WinService, or nothing at all for a plain splash. Each constructor subscribes the
 * form's handlers to that source's events. The handlers funnel every screen change through private
 * setters. Those setters check InvokeRequired and marshal onto the UI thread, so they can be
 * raised from any thread. When the work ends, the finish display picks a success or failure icon
 * from a boolean result and turns the button into a translated Close button. OnFormClosing
 * decides, from the source's state and _AllowCancellation, whether the user may close the dialog
 * yet.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using DevExpress.XtraEditors;
using FENROBEX.Server.Common;
using FENROBEX.Client.Winform.UIElements.Main;
using System.ServiceProcess;
using static FENROBEX.Client.Winform.Utils.OperationWithProgress;
using FENROBEX.Client.Winform.UIElements.Preferences.Utils;
using FENROBEX.Client.Winform.Utils;

namespace FENROBEX.Client.Winform
{
    public class frmProgressStatus : XtraForm
    {
            
        #region Class Level Variables
        private IContainer components;
        private ProgressBar _ProgressBar;
        /// <summary>
        /// Set only by the Progress constructor; when non-null, the Cancel click, OnFormClosing and
        /// OnFormClosed all read or write its cancel and finish state.
        /// </summary>
        private Progress _Progress;
        /// <summary>
        /// Set only by the ucBase constructors; when non-null, the Cancel click marks it terminated
        /// and raises this form's events.
        /// </summary>
        private ucBase _BaseControl;
        /// <summary>
        /// Set only by the ProgressData constructors; OnFormClosing ignores it, so a form holding
        /// only this can always be closed.
        /// </summary>
        private ProgressData _ProgressData;
        /// <summary>
        /// Gate read by OnFormClosing: while false, a Progress or control form refuses to close. It
        /// becomes true where cancelling is allowed or when a finish handler runs.
        /// </summary>
        private bool _AllowCancellation;
        /// <summary>
        /// Only the six-argument ucBase constructor can set this true; it is read solely when the
        /// control raises eProgressComplete.
        /// </summary>
        private bool _AutoCloseForm;
        #endregion

        #region Dispose
        protected override void Dispose(bool disposing)
        {
            // disposing is true only on an explicit Dispose call, and a null container is skipped.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblStatus = new DevExpress.XtraEditors.LabelControl();
            this.cmdCancel = new DevExpress.XtraEditors.SimpleButton();
            this.prgBar = new DevExpress.XtraEditors.ProgressBarControl();
            this.pbIcon = new DevExpress.XtraEditors.PictureEdit();
            this.pnlFill = new DevExpress.XtraEditors.PanelControl();
            ((System.ComponentModel.ISupportInitialize)(this.prgBar.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbIcon.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFill)).BeginInit();
            this.pnlFill.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblStatus
            // 
            this.lblStatus.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblStatus.Appearance.Options.UseFont = true;
            this.lblStatus.Appearance.Options.UseTextOptions = true;
            this.lblStatus.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.lblStatus.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.lblStatus.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.lblStatus.Location = new System.Drawing.Point(49, 6);
            this.lblStatus.LookAndFeel.UseDefaultLookAndFeel = false;
            this.lblStatus.LookAndFeel.UseWindowsXPTheme = true;
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(264, 43);
            this.lblStatus.TabIndex = 4;
            this.lblStatus.Text = "Please wait...";
            // 
            // cmdCancel
            // 
            this.cmdCancel.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cmdCancel.Appearance.Options.UseFont = true;
            this.cmdCancel.Location = new System.Drawing.Point(237, 85);
            this.cmdCancel.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 23);
            this.cmdCancel.TabIndex = 5;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // prgBar
            // 
            this.prgBar.Location = new System.Drawing.Point(8, 56);
            this.prgBar.Name = "prgBar";
            this.prgBar.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.prgBar.Properties.Appearance.Options.UseFont = true;
            this.prgBar.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Office2003;
            this.prgBar.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.prgBar.Properties.ReadOnly = true;
            this.prgBar.Properties.ShowTitle = true;
            this.prgBar.Size = new System.Drawing.Size(305, 23);
            this.prgBar.TabIndex = 6;
            // 
            // pbIcon
            // 
            this.pbIcon.Location = new System.Drawing.Point(11, 6);
            this.pbIcon.Name = "pbIcon";
            this.pbIcon.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pbIcon.Properties.Appearance.Options.UseBackColor = true;
            this.pbIcon.Properties.Appearance.Options.UseImage = true;
            this.pbIcon.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pbIcon.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.pbIcon.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
            this.pbIcon.Properties.NullText = " ";
            this.pbIcon.Properties.SizeMode = DevExpress.XtraEditors.Controls.PictureSizeMode.Squeeze;
            this.pbIcon.Size = new System.Drawing.Size(32, 32);
            this.pbIcon.TabIndex = 7;
            // 
            // pnlFill
            // 
            this.pnlFill.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlFill.Controls.Add(this.lblStatus);
            this.pnlFill.Controls.Add(this.pbIcon);
            this.pnlFill.Controls.Add(this.cmdCancel);
            this.pnlFill.Controls.Add(this.prgBar);
            this.pnlFill.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlFill.Location = new System.Drawing.Point(0, 0);
            this.pnlFill.Name = "pnlFill";
            this.pnlFill.Size = new System.Drawing.Size(324, 117);
            this.pnlFill.TabIndex = 8;
            // 
            // frmProgressStatus
            // 
            this.AcceptButton = this.cmdCancel;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(324, 117);
            this.Controls.Add(this.pnlFill);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmProgressStatus";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            ((System.ComponentModel.ISupportInitialize)(this.prgBar.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbIcon.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFill)).EndInit();
            this.pnlFill.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #region Declarations

        private DevExpress.XtraEditors.LabelControl lblStatus;
        private DevExpress.XtraEditors.SimpleButton cmdCancel;
        private DevExpress.XtraEditors.ProgressBarControl prgBar;
        private DevExpress.XtraEditors.PictureEdit pbIcon;
        private PanelControl pnlFill;

        /// <summary>
        /// SetIcon__thread handles only Success and Failure, so NoIcon leaves whatever image pbIcon
        /// already shows.
        /// </summary>
        public enum StatusIcon
        {
            Success,
            Failure,
            NoIcon
        }

        /// <summary>
        /// Returns the shared singleton used to translate the Close caption in the finish displays.
        /// </summary>
        protected LanguagePack LanguageManager
        {
            get
            {
                return LanguagePack.Instance;
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor for splash screen form
        /// </summary>
        public frmProgressStatus()
        {
            InitializeComponent();
            // No source is attached, so _Progress and _BaseControl stay null and OnFormClosing
            // lets this splash close at any time.
            _AutoCloseForm = false;
        }

        /// <summary>
        /// Constructor for background operations with Progress object
        /// </summary>
        /// <param name="ucControl">ucBase object</param>
        /// <param name="Title">operation name</param>
        /// <param name="Icon">operation with don (success, failure)</param>
        public frmProgressStatus(ucBase ucControl, string Title, StatusIcon Icon)
        {
            // Checked before InitializeComponent, so no controls are created for a null argument.
            if (ucControl == null)
            {
                throw new ArgumentNullException("ucControl");
            }

            InitializeComponent();

            _BaseControl = ucControl;
            // Both handlers go through the Invoke-aware setters, so the control may raise them
            // from a worker thread.
            _BaseControl.eProgressChanged += new ucBase.NotifyProgressChanged__delegate(BaseControl_eProgressChanged);
            _BaseControl.eProgressComplete += new ucBase.NotifyProgressComplete__delegate(BaseControl_eProgressComplete);

            lblStatus.Text = Title;
            // When the control forbids cancelling, the button is hidden and _AllowCancellation
            // stays false. The form then refuses to close until eProgressComplete unlocks it.
            if (_BaseControl.IsBackgroundWorkCancellationAllowed == true)
            {
                _AllowCancellation = true;
                SetCloseButton(true, "Cancel");
            }
            else
            {
                SetCloseButton(false, string.Empty);
            }
        }

        /// <summary>
        /// Constructor for background operations with Progress object
        /// </summary>
        /// <param name="progressData">ProgressData object</param>
        /// <param name="Title">operation name</param>
        /// <param name="Icon">operation with don (success, failure)</param>
        public frmProgressStatus(ProgressData progressData, string Title, StatusIcon Icon)
        {
            if (progressData == null)
            {
                throw new ArgumentNullException("OperationWithProgress");
            }

            InitializeComponent();

            _ProgressData = progressData;
            // eCancelled closes through CloseDialog. This form has no Progress or control, so
            // OnFormClosing never blocks that close.
            _ProgressData.eOperationProgressDataFinished += new ProgressData.NotifyOperationProgressDataFinished(ProgressData_eOperationFinished);
            _ProgressData.eOperationProgress += new ProgressData.NotifyOperationProgressDataProgressHandler(ProgressData_eOperationProgress);
            _ProgressData.eMessageChanged += new ProgressData.NotifyMessageChangedHandler(ProgressData_eMessageChanged);
            _ProgressData.eCancelled += new ProgressData.NotifyCancelledHandler(_ProgressData_eCancelled);

            lblStatus.Text = Title;
            // The button starts hidden; only the five-argument overload or a finish display shows
            // it.
            SetCloseButton(false, string.Empty);
        }
       
        /// <summary>
        /// Constructor for background operations with Progress object
        /// </summary>
        /// <param name="OperationWithProgress">operation with progress bar</param>
        /// <param name="Title">operation name</param>
        /// <param name="AllowCancellation">allow user to abort the operation</param>
        /// <param name="HideProgress">hide progress bar</param>
        /// <param name="Icon">operation with don (success, failure)</param>
        public frmProgressStatus(ucBase ucControl, string Title, bool AllowCancellation, bool AutoCloseForm, bool HideProgress, StatusIcon Icon)
            : this(ucControl, Title, Icon)
        {
            // This runs after the chained constructor, so these arguments, not the control's own
            // setting, decide the flag.
            _AllowCancellation = AllowCancellation;
            _AutoCloseForm = AutoCloseForm;

            // Only the first matching type is subscribed. A control of none of these types gets no
            // eOperationComplete hookup, and only eProgressComplete reports its finish.
            if (ucControl is ucAddNode)
            {
                ((ucAddNode)ucControl).eOperationComplete += new ucAddNode.NotifyOperationComplete__delegate(frmProgressStatus_eOperationComplete);
            }
            else if (ucControl is ucAddSite)
            {
                ((ucAddSite)ucControl).eOperationComplete += new ucAddSite.NotifyOperationComplete__delegate(frmProgressStatus_eOperationComplete);
            }
            else if (ucControl is ucModifyCompConnectionToDB)
            {
                ((ucModifyCompConnectionToDB)ucControl).eOperationComplete += new ucModifyCompConnectionToDB.NotifyOperationComplete__delegate(frmProgressStatus_eOperationComplete);
            }
            else if (ucControl is ucAddServer)
            {
                ((ucAddServer)ucControl).eOperationComplete += new ucAddServer.NotifyOperationComplete__delegate(frmProgressStatus_eOperationComplete);
            }
            else if (ucControl is ucOpenSaveFile)
            {
                ((ucOpenSaveFile)ucControl).eOperationComplete += new ucOpenSaveFile.NotifyOperationComplete__delegate(frmProgressStatus_eOperationComplete);
            }
            else if (ucControl is ucDBEngineDetails)
            {
                ((ucDBEngineDetails)ucControl).eOperationComplete += new ucDBEngineDetails.NotifyOperationComplete__delegate(frmProgressStatus_eOperationComplete);
            }

            // This only turns the button on; when false, the visibility chosen by the chained
            // constructor stays as it was.
            if (AllowCancellation == true)
            {
                SetCloseButton(true, "Cancel");
            }

            // Passing null makes SetStatusBarValue__thread hide prgBar instead of setting a value.
            if (HideProgress == true)
            {
                SetStatusBarValue(null);
            }

        }

        /// <summary>
        /// Constructor for background operations with ProgressData object
        /// </summary>
        /// <param name="OperationWithProgress">operation with progress bar</param>
        /// <param name="Title">operation name</param>
        /// <param name="AllowCancellation">allow user to abort the operation</param>
        /// <param name="HideProgress">hide progress bar</param>
        /// <param name="Icon">operation with don (success, failure)</param>
        public frmProgressStatus(ProgressData progressData, string Title, bool AllowCancellation, bool HideProgress, StatusIcon Icon)
            : this(progressData, Title, Icon)
        {
            // Replaces whatever the chained constructor set; OnFormClosing does not read this
            // field for a ProgressData-only form.
            _AllowCancellation = AllowCancellation;

            if (AllowCancellation == true)
            {
                SetCloseButton(true, "Cancel");
            }

            if (HideProgress == true)
            {
                SetStatusBarValue(null);
            }
        }

        /// <summary>
        /// Constructor for background operations with Progress object
        /// </summary>
        /// <param name="Progress">progress object</param>
        /// <param name="Title">operation name</param>
        /// <param name="Icon">opeartion don icon (success,failure, no icon)</param>
        public frmProgressStatus(Progress Progress, string Title, StatusIcon Icon)
        {
            if (Progress == null)
            {
                throw new ArgumentNullException("Progress");
            }

            InitializeComponent();

            _Progress = Progress;
            _Progress.eMessageChanged += new Progress.MessageChangedHandler(Progress_eMessageChanged);
            _Progress.eAborted += new Progress.AbortedHandler(Progress_eAborted);
            _Progress.eFinished += new Progress.FinishedHandler(Progress_eFinished);
            _Progress.eProgressPercentChanged += new Progress.ProgressPercentChangedHandler(Progress_eProgressPercentChanged);

            // AllowCancel decides both the flag and whether the Cancel button is visible at start.
            if (Progress.AllowCancel == true)
            {
                _AllowCancellation = true;
                SetCloseButton(true, "Cancel");
            }
            else
            {
                SetCloseButton(false, string.Empty);
            }

            // Shows the current percent at once; a null percent hides the bar.
            SetStatusBarValue(Progress.ProgressPercent);

            // Covers a Progress that is already finished when the form is built. The finish
            // display is applied now and closing is unlocked, without waiting for an eFinished
            // event.
            if (Progress.IsFinished == true)
            {
                _AllowCancellation = true;
                SetFinishedMsgDisplay(_Progress);
            }
        }

        /// <summary>
        /// Only a boxed bool Result chooses an icon: true shows the check image and false the error
        /// image. Any other value, null included, leaves the icon as it was. Both branches show the
        /// translated Close button and put Msg in the label.
        /// </summary>
        private void SetFinishedMsgDisplay(object Result, bool IsCancelled, Exception Error, string Msg)
        {
            bool isBoolean;
            isBoolean = Result is Boolean;

            // ResumeLayout sits in finally, so layout resumes even if translation or a setter
            // throws.
            this.SuspendLayout();

            try
            {
                if (isBoolean)
                {
                    if ((bool)Result)
                    {
                        SetIcon(StatusIcon.Success);
                    }
                    else
                    {
                        SetIcon(StatusIcon.Failure);
                    }
                    
                    SetCloseButton(true, this.LanguageManager.Translate("General_Config_Cmd_Close"));
                    SetMessage(Msg);
                }
                else
                {
                    SetCloseButton(true, this.LanguageManager.Translate("General_Config_Cmd_Close"));
                    SetMessage(Msg);

                }
            }
            finally
            {
                this.ResumeLayout();
            }

        }
        #endregion

        #region Progress EventHandlers

        /// <summary>
        /// Closes through the Invoke-aware path, since the cancel event may arrive off the UI
        /// thread.
        /// </summary>
        void _ProgressData_eCancelled()
        {
            CloseDialog();
        }

        void ProgressData_eMessageChanged(string Msg)
        {
            this.SuspendLayout();

            try
            {
                SetMessage(Msg);
            }
            finally
            {
                this.ResumeLayout();
            }
        }

        /// <summary>
        /// The int is boxed into int?, so the bar is always made visible here.
        /// </summary>
        void ProgressData_eOperationProgress(int progress)
        {
            SetStatusBarValue(progress);
        }


        /// <summary>
        /// For example, result true gives the check icon and a Close button. Because string.Empty
        /// is passed, SetMessage__thread also empties the status label.
        /// </summary>
        void ProgressData_eOperationFinished(object result, bool isCancelled, Exception error)
        {
            SetFinishedMsgDisplay(result, isCancelled, error, string.Empty);
            // Set after the display, so the Close button shown above can actually close the form.
            this._AllowCancellation = true;
        }

        /// <summary>
        /// Shows the finish state only. Unlocking closing and auto-close are left to
        /// eProgressComplete.
        /// </summary>
        void frmProgressStatus_eOperationComplete(object Result, bool IsCancelled, Exception Error, string Message)
        {
            SetFinishedMsgDisplay(Result, IsCancelled, Error, Message);
        }
        void BaseControl_eProgressComplete(object Result, bool IsCancelled, Exception Error, string Message)
        {
            SetFinishedMsgDisplay(Result, IsCancelled, Error, Message);
            this._AllowCancellation = true;
            // The flag is set before CloseForm, so the _AllowCancellation clause of OnFormClosing
            // no longer blocks this auto-close.
            if (this._AutoCloseForm == true)
            {
                CloseForm();
            }

        }

        void BaseControl_eProgressChanged(int progress, string message)
        {
            // The percent is always applied; a null or empty message keeps the previous label
            // text.
            SetStatusBarValue(progress);

            if (string.IsNullOrEmpty(message) == false)
            {
                SetMessage(message);
            }
        }

        
        /// <summary>
        /// Progress_eProgressPercentChanged event handler changes progress bar value based on passed param - ProgressPercent
        /// </summary>
        /// <param name="Sender">Progress object</param>
        /// <param name="ProgressPercent">(int?) Percent value</param>
        void Progress_eProgressPercentChanged(Progress Sender, int? ProgressPercent)
        {
            SetStatusBarValue(ProgressPercent);
        }

        /// <summary>
        /// Progress_eMessageChanged changes message shown on screen based on param Message
        /// </summary>
        /// <param name="Sender">Progress object</param>
        /// <param name="Message">(string) Message</param>
        void Progress_eMessageChanged(Progress Sender, string Message)
        {
            SetMessage(Message);
        }

        /// <summary>
        /// Progress_eAborted event handler closes the frmProgressStatus form
        /// </summary>
        /// <param name="Sender"></param>
        void Progress_eAborted(Progress Sender)
        {
            // Goes through CloseForm and therefore through OnFormClosing, which may still refuse
            // while _AllowCancellation is false.
            CloseForm();
        }

        /// <summary>
        /// Progress_eFinished event handler calls SetFinishedMsgDisplay for Progress object
        /// </summary>
        /// <param name="Sender">Progress Object</param>
        void Progress_eFinished(Progress Sender)
        {
            // Display first, then unlock, matching the other finish handlers.
            SetFinishedMsgDisplay(Sender);
            this._AllowCancellation = true;
        }

        /// <summary>
        /// SetFinishedMsgDisplay to set the message on form on operation finish.
        /// </summary>
        /// <param name="sender"></param>
        private void SetFinishedMsgDisplay(Progress Sender)
        {
            bool isBoolean;
            isBoolean = Sender.ResultValue is Boolean;

            if (isBoolean)
            {
                if ((bool)Sender.ResultValue)
                {
                    SetIcon(StatusIcon.Success);
                }
                else
                {
                    SetIcon(StatusIcon.Failure);
                }

                SetCloseButton(true, this.LanguageManager.Translate("General_Config_Cmd_Close"));
                SetMessage(Sender.Message);
            }
            else
            {
                SetCloseButton(true, this.LanguageManager.Translate("General_Config_Cmd_Close"));
                SetMessage(Sender.Message);

            }
        }

        #endregion

        /// <summary>
        /// Constructor for splash screen form that will server to display message on close of WinService
        /// </summary>
        /// <param name="Service">WinService</param>
        /// <param name="Title">Title for the form</param>
        /// <param name="Message">Message for the form</param>
        /// <param name="Icon">Status icon (success, failed)</param>
        public frmProgressStatus(WinService Service, string Title, string Message, StatusIcon Icon)
        {
            // No Progress or control is stored, so OnFormClosing never blocks this form. Hiding
            // ControlBox removes the title-bar close, leaving eFinished as the way it closes.
            InitializeComponent();

            //Hide the control box
            this.ControlBox = false;
            this.BackColor = System.Drawing.Color.LightGray;

            //Display progress bar in marquee style
            prgBar.Visible = false; //Hide progress bar from control 

            // A standard indeterminate marquee bar takes over prgBar's location and size.
            // BringToFront places it above pnlFill, which is docked to fill the form and would
            // otherwise cover it.
            _ProgressBar = new ProgressBar();  //Create .net progress bar and set style to marquee
            _ProgressBar.Style = ProgressBarStyle.Marquee;
            _ProgressBar.Location = prgBar.Location;
            _ProgressBar.Size = prgBar.Size;
            _ProgressBar.Visible = true;
            this.Controls.Add(_ProgressBar);    //Add .net progress bar to the form
            _ProgressBar.BringToFront();

            SetCloseButton(false, string.Empty);
            SetMessage(Message);
            // Forces a paint now, so the message and marquee appear before the form is shown.
            this.Refresh();

            // eFinished closes the form through CloseDialog, which marshals onto the UI thread if
            // needed.
            Service.eFinished += new WinService.FinishedHandler(Service_eFinished); //Hook up event

        }

        /// <summary>
        /// Handle WinService Finished event to close dialog
        /// </summary>
        /// <param name="Sender">Winservice</param>
        private void Service_eFinished(WinService Sender)
        {
            CloseDialog();
        }

        #region Private Methods

        /// <summary>
        /// Each setter below pairs a delegate with a __thread method. Invoke is synchronous, so a
        /// worker thread waits until the UI thread has applied the change.
        /// </summary>
        private delegate void SetMessage__delegate(string Message);

        /// <summary>
        /// SetMessage sets the message on the form. If InovokeRequired = true, calls via delegate
        /// </summary>
        /// <param name="Value"></param>
        private void SetMessage(string Value)
        {
            if (this.InvokeRequired)
            {
                object[] param = new object[1];
                param[0] = Value;
                // Invoke takes the arguments as an object array matching the delegate's single
                // parameter.
                this.Invoke(new SetMessage__delegate(this.SetMessage__thread), param);
            }
            else
            {
                SetMessage__thread(Value);
            }
        }

        /// <summary>
        /// SetMessage__thread sets the message on the form
        /// </summary>
        /// <param name="Message">Message to set</param>
        private void SetMessage__thread(string Message)
        {
            // Null and empty both clear the label, so a null message never leaves old text behind.
            if (string.IsNullOrEmpty(Message) == true)
            {
                lblStatus.Text = string.Empty;
            }
            else
            {
                lblStatus.Text = Message;
            }
        }


        private delegate void SetStatusBarValue__delegate(int? ProgressPercent);
        
        /// <summary>
        /// SetStatusBarValue sets the value os progress bar based on passed int param - ProgressPercent. If InvokeRequired= true calls via delegate
        /// </summary>
        /// <param name="ProgressPercent">(int?) Where value of ? determines to hide the progress bar or not</param>
        private void SetStatusBarValue(int? ProgressPercent)
        {
            if (this.InvokeRequired)
            {
                object[] param = new object[1];
                param[0] = ProgressPercent;
                this.Invoke(new SetStatusBarValue__delegate(this.SetStatusBarValue__thread), param);
            }
            else
            {
                SetStatusBarValue__thread(ProgressPercent);
            }
        }

        /// <summary>
        /// SetStatusBarValue__thread Sets the progress bar value on the form based on the ? value of the variable
        /// </summary>
        /// <param name="Value">(int?) Where value of ? determines to hide the progress bar or not</param>
        private void SetStatusBarValue__thread(int? ProgressPercent)
        {
            // Null hides the bar; any value shows it and is assigned unchanged as EditValue, with
            // no range check here.
            if (ProgressPercent.HasValue == false)
            {
                prgBar.Visible = false;
            }
            else
            {
                prgBar.Visible = true;
                prgBar.EditValue = ProgressPercent.Value;
            }
        }


        private delegate void CloseDialog__delegate();
        /// <summary>
        /// Close the form. If InvokeRequired = true, calls via delegate
        /// </summary>
        private void CloseDialog()
        {
            // Same close as CloseForm but by a private, non-virtual path; it still goes through
            // OnFormClosing.
            if (this.InvokeRequired == true)
            {
                this.Invoke(new CloseDialog__delegate(CloseDialog__thread));
            }
            else
            {
                CloseDialog__thread();
            }
        }

        /// <summary>
        /// CloseDialog__thread closes the form
        /// </summary>
        private void CloseDialog__thread()
        {
            this.Close();
        }

        private delegate void SetIcon__delegate(StatusIcon Icon);
        private void SetIcon(StatusIcon Icon)
        {
            if (this.InvokeRequired == true)
            {
                object[] param = new object[1];
                // The enum value is boxed into the argument array for Invoke.
                param[0] = Icon;

                this.Invoke(new SetIcon__delegate(SetIcon__thread), param);
            }
            else
            {
                SetIcon__thread(Icon);
            }
        }

        private void SetIcon__thread(StatusIcon Icon)
        {

            // No default case: NoIcon, or any other value, leaves the current image.
            switch (Icon)
            {
                case StatusIcon.Success:
                    pbIcon.Image = FENROBEX.Client.Winform.Properties.Resources.check2;
                    break;
                case StatusIcon.Failure:
                    pbIcon.Image = FENROBEX.Client.Winform.Properties.Resources.error;
                    break;
            }

        }

        private delegate void SetCloseButton__delegate(bool IsVisible, string Caption);
        /// <summary>
        /// SetCloseButton__thread Sets the button text 
        /// </summary>
        /// <param name="IsVisible">(bool) True to dispaly the button</param>
        /// <param name="Caption">(string) Caption of the button</param>
        private void SetCloseButton(bool IsVisible, string Caption)
        {
            if (this.InvokeRequired)
            {
                // Arguments must be in the delegate's order: visibility first, then caption.
                object[] param = new object[2];
                param[0] = IsVisible;
                param[1] = Caption;
                this.Invoke(new SetCloseButton__delegate(this.SetCloseButton__thread), param);
            }
            else
            {
                SetCloseButton__thread(IsVisible, Caption);
            }
        }

        /// <summary>
        /// SetCloseButton__thread Sets the button text
        /// </summary>
        /// <param name="Value"></param>
        private void SetCloseButton__thread(bool IsVisible, string Caption)
        {
            // The caption is set even when the button is being hidden, so it is ready when the
            // button is shown later.
            cmdCancel.Text = Caption;
            cmdCancel.Visible = IsVisible;
        }
        #endregion Private Methods


        #region Load Factory Language

        /// <summary>
        /// Returns at once in the designer. Otherwise it runs the virtual hook on the UI thread;
        /// the base hook is empty, for derived forms to fill.
        /// </summary>
        public void LoadLanguage()
        {
            if (this.DesignMode == true) return;
            if (this.InvokeRequired == true)
            {
                this.Invoke(new LoadLanguage_delegate(this.OnUILoadLanguage));
                return;
            }
            else
            {
                OnUILoadLanguage();
            }
        }

        protected delegate void LoadLanguage_delegate();

        protected virtual void OnUILoadLanguage()
        {
        }
        #endregion // Load Factory Language

        #region CloseForm / OnFormClosing

        /// <summary>
        /// Thread-safe close for callers; the close still passes through OnFormClosing and can be
        /// refused.
        /// </summary>
        public void CloseForm()
        {
            if (this.InvokeRequired == true)
            {
                this.Invoke(new CloseForm__delegate(this.CloseForm__thread));
            }
            else
            {
                CloseForm__thread();
            }
        }
        protected delegate void CloseForm__delegate();
        protected virtual void CloseForm__thread()
        {
            this.Close();
        }
        #endregion // CloseForm / OnFormClosing

        #region Update Button Text

        /// <summary>
        /// Changes only the caption, not visibility; the finish displays may overwrite it later.
        /// </summary>
        public void UpdateButtonText(string Text)
        {
            if (this.InvokeRequired == true)
            {
                this.Invoke(new UpdateButtonText_delegate(this.OnUpdateButtonText), new object[] {Text});
            }
            else
            {
                OnUpdateButtonText(Text);
            }
        }
        protected delegate void UpdateButtonText_delegate(string Text);
        protected virtual void OnUpdateButtonText(string Text)
        {
            this.cmdCancel.Text = Text;
            
        }
        #endregion // Update Button Text

        #region btnCancel_Click

        /// <summary>
        /// Order matters here. Marking the control terminated clears the control clause of
        /// OnFormClosing before CloseForm runs. eFormClosed fires before the close is attempted,
        /// and only for control forms. A ProgressData-only form simply closes.
        /// </summary>
        private void cmdCancel_Click(object sender, EventArgs e)
        {
            if (_Progress != null)
            {
                _Progress.IsCancelled = true;
            }

            if (_BaseControl != null)
            {
                _BaseControl.IsOperationTerminated = true;
                NotifyOperationCancelled();
                NotifyFormClosed();
            }

            this.CloseForm();
        }

        #endregion  // btnCancel_Click

        #region OnFormClosing / OnFormClosed
        /// <summary>
        /// Closing is refused while work is running and cannot be cancelled, and also whenever
        /// _AllowCancellation is false; it is set where cancelling is allowed or once the work has
        /// ended. A form built with no Progress and no control (one built with a ProgressData
        /// included) returns early and always closes.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (_Progress == null && _BaseControl == null)
            {
                return;
            }

            //dont allow users to close if operatin is ongoing and cancellation is not allowed
            if ((_Progress != null && _Progress.IsFinished == false && _Progress.AllowCancel == false)||
                (_BaseControl != null && _BaseControl.IsOperationTerminated == false && _BaseControl.IsBackgroundWorkCancellationAllowed == false) ||
                _AllowCancellation == false)
            {
                // For example, a Progress with IsFinished false and AllowCancel false refuses.
                // Once IsFinished is true and eFinished has set _AllowCancellation, all three
                // clauses are false and the close goes ahead.
                e.Cancel = true;
                
            }
            else
            {
                if (_AllowCancellation == true)
                {
                    // Every permitted close of a Progress or control form reaches here, including
                    // one after the work finished, since the finish handlers also set
                    // _AllowCancellation.
                    NotifyOperationCancelled();
                }
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Whichever way the form closed, a Progress that has not finished is marked cancelled
            // before base raises FormClosed.
            if(_Progress != null && _Progress.IsFinished == false)
            {
                _Progress.IsCancelled = true;
            }
            base.OnFormClosed(e);
        }

        #endregion // OnFormClosing / OnFormClosed


        #region Events and their Definitions

        public delegate void NotifyFormClosed__delegate();
        // Notify listeners that form was closed
        public event NotifyFormClosed__delegate eFormClosed;
        /// <summary>
        /// The null check skips raising the event when there are no subscribers. It is called only
        /// from the Cancel click on a control form.
        /// </summary>
        private void NotifyFormClosed()
        {
            if (eFormClosed != null)
            {
                eFormClosed();
            }
        }

        public delegate void NotifyOperationCancelled__delegate();
        // Notify listeners that user cancelled operation
        public event NotifyOperationCancelled__delegate eOperationCancelled;
        /// <summary>
        /// Raised from the Cancel click on a control form and from every close that OnFormClosing
        /// permits.
        /// </summary>
        private void NotifyOperationCancelled()
        {
            if (eOperationCancelled != null)
            {
                eOperationCancelled();
            }
        }
        #endregion
    }
}
