/*
 * Runs a five-page wizard that collects an event template (name, selected events, selected
 * parameters, event duration limit, sampling rates and trigger margins) and saves it to a site
 * record, either as a new template or as an update. The constructors prepare a TemplateRecord and
 * the wizard object. OnLoad builds the pages through InitializePages, which fills them from the
 * stored template when editing. OnNext validates the current page, copies its values into
 * _Template and moves forward, while OnBack only moves back and resets the buttons. OnFinish reads
 * the last page, sends an update request or an add request, shows the outcome and closes the form.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Server.Common.Data.Event;
using FENROBEX.Server.Common.Reports;
using FENROBEX.Server.Common.Site;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Data.EventTemplates;
namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.TemplateWizard
{
    public partial class frmTemplateWizard : frmWizardBase
    {
        /// <summary>
        /// Translated once per form instance, when the field is initialized before the constructor
        /// body runs. It is the first segment of every page title, built as prefix + "\" + page
        /// description.
        /// </summary>
        private string TITLE_PREFIX = LanguagePack.Instance.Translate("WizardTemplate_SmallTitle");
        #region Events

        #region Event Declarations

        /// <summary>
        /// Signature for eNewTemplateCreated, whose handlers receive the ID of the created
        /// template.
        /// </summary>
        public delegate void NotifyNewTemplateCreated__delegate(int templateID);
        #endregion

        #region Event Handlers
        private void propertiesPage_eNotifyChangeMade(params object[] parameters)
        {
        }
        private void paramsSelectionPage_eNotifyChangeMade(params object[] parameters)
        {
        }
        private void eventSelectionPage_eNotifyChangeMade(params object[] parameters)
        {
        }
        private void tempNamePage_eNotifyChangeMade(params object[] parameters)
        {
        }
        #endregion

        #region Event Macthes

        /// <summary>
        /// Holds the values collected page by page, which OnFinish turns into the save request. The
        /// editing constructor replaces it with the record being edited.
        /// </summary>
        FENROBEX.Client.Winform.Utils.TemplateRecord _Template;

        /// <summary>
        /// Set only on the add path of OnFinish, by int.TryParse on the server reply. For example,
        /// a reply of "42" gives 42. A non-numeric reply leaves 0, because TryParse writes 0 when
        /// it fails.
        /// </summary>
        private int _NewTemplateID;
        public int NewTemplateID
        {
            get { return _NewTemplateID; }
        }

        public event NotifyNewTemplateCreated__delegate eNewTemplateCreated;
        private void NotifyNewTemplateCreated(int templateID)
        {
            // Raises the event only when at least one handler is attached, because invoking a null
            // delegate would throw.
            if (eNewTemplateCreated != null)
            {
                eNewTemplateCreated(templateID);
            }
        }
        #endregion

        #endregion
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="frmTemplateWizard"/> class.
        /// </summary>
        public frmTemplateWizard()
        {
            // Applies the designer settings, including creating hpTemplate, which OnLoad
            // configures later.
            InitializeComponent();
            
            // Starts add mode with an empty record. The editing constructor runs this line too and
            // then overwrites _Template.
            _Template = new FENROBEX.Client.Winform.Utils.TemplateRecord();

            // No back because this is page 1
            cmdBack.Visible = false;
            // The help button opens the help topic through frmTemplateWizard_HelpButtonClicked.
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(frmTemplateWizard_HelpButtonClicked);
        }
        public frmTemplateWizard(FENROBEX.Client.Winform.Utils.SolsaVelRecord componentRecord)
            : this()
        {
            // The component is kept as the wizard object; OnFinish casts it to
            // SolsaVelSiteRecord, so it must be a site record for saving to work.
            _WizardObject = componentRecord;
        }

        public frmTemplateWizard(FENROBEX.Client.Winform.Utils.TemplateRecord template)
            : this()
        {
            // Marks edit mode, so that InitializePages fills the pages from the stored template
            // instead of leaving them empty.
            _IsModified = true; ;

            _Template = template;

            // The edited template's component becomes the wizard object. InitializePages casts it
            // to SolsaVelSiteRecord and shows a load error instead of filling the pages when it is
            // not one.
            _WizardObject = template.Component;
        }
        #endregion

        #region Overloads

        protected override void OnLoad(EventArgs e)
        {
            // Base loading runs first, then the pages are built and docked into pnlControlFill.
            // After that the help provider is bound to the keyword "Template Wizard" in the
            // keyword index.
            base.OnLoad(e);

            InitializePages();
            hpTemplate.HelpNamespace = FENROBEX.Client.Winform.Globals.HelpNamespace;
            hpTemplate.SetHelpNavigator(this, HelpNavigator.KeywordIndex);
            hpTemplate.SetHelpKeyword(this, "Template Wizard");


        }
        ///<summary>
        ///Do the language specific loading for UI.
        ///</summary>
        protected override void OnUILoadLanguage()
        {
            // InitializePages also writes lblSmallTitle, so whichever of the two runs last sets
            // the visible title.
            this.lblSmallTitle.Text = LanguageManager.Translate("WizardTemplate_SmallTitle_AddTemplate");

        }
        #endregion

        #region Abstract Methods
        /// <summary>
        /// Initializes the pages.
        /// </summary>
        protected override void InitializePages()
        {
            // Page #1 of Wizard is Template Name
            ucTemplatePageTempName tempNamePage = new ucTemplatePageTempName();
            // Page #2 of Wizard is Event Selection
            ucTemplatePageEventSelection eventSelectionPage = new ucTemplatePageEventSelection();
            // Page #3 of Wizard is Params Selection
            ucTemplatePageParametersSelection paramsSelectionPage = new ucTemplatePageParametersSelection();
            // Page #5 of Wizard is Template Properties
            ucTemplatePageProperties propertiesPage = new ucTemplatePageProperties();
            // Page #4 of Wizard is Event duration limitation
            ucTemplatePageEventTriggersSelection eventTriggersPage = new ucTemplatePageEventTriggersSelection();

            // Only four pages are subscribed to change notifications; eventTriggersPage is not.
            tempNamePage.eNotifyChangeMade += new FENROBEX.Client.Winform.UIElements.Main.Wizard.ucWizardPageBase.NotifyChangeMade__delegate(tempNamePage_eNotifyChangeMade);
            eventSelectionPage.eNotifyChangeMade += new FENROBEX.Client.Winform.UIElements.Main.Wizard.ucWizardPageBase.NotifyChangeMade__delegate(eventSelectionPage_eNotifyChangeMade);
            paramsSelectionPage.eNotifyChangeMade += new FENROBEX.Client.Winform.UIElements.Main.Wizard.ucWizardPageBase.NotifyChangeMade__delegate(paramsSelectionPage_eNotifyChangeMade);
            propertiesPage.eNotifyChangeMade += new FENROBEX.Client.Winform.UIElements.Main.Wizard.ucWizardPageBase.NotifyChangeMade__delegate(propertiesPage_eNotifyChangeMade);
            // Add pages to collection
            _Pages.Add(tempNamePage);
            // The add order fixes the page indexes that OnNext, OnBack and OnFinish switch on: 0
            // name, 1 events, 2 parameters, 3 event triggers, 4 properties.
            _Pages.Add(eventSelectionPage);
            _Pages.Add(paramsSelectionPage);
            _Pages.Add(eventTriggersPage);
            _Pages.Add(propertiesPage);

            // Dock Pages
            tempNamePage.Dock = DockStyle.Fill;
            // Every page fills the same panel, so the pages overlap and SetPageVisible decides
            // which one shows.
            eventSelectionPage.Dock = DockStyle.Fill;
            paramsSelectionPage.Dock = DockStyle.Fill;
            propertiesPage.Dock = DockStyle.Fill;
            eventTriggersPage.Dock = DockStyle.Fill;
            // Load Language
            tempNamePage.LoadLanguage();
            eventSelectionPage.LoadLanguage();
            paramsSelectionPage.LoadLanguage();
            propertiesPage.LoadLanguage();
            eventTriggersPage.LoadLanguage();

            // Add pages to AutoScrollPanel
            pnlControlFill.Controls.Add(tempNamePage);
            pnlControlFill.Controls.Add(eventSelectionPage);
            pnlControlFill.Controls.Add(paramsSelectionPage);
            pnlControlFill.Controls.Add(eventTriggersPage);
            pnlControlFill.Controls.Add(propertiesPage);

            // Fill page data
            if (_IsModified)
            {
                // Edit mode: the name page starts with the existing name, and the other pages are
                // filled only if the stored template can be fetched.
                tempNamePage.InitializePage(_Template.TemplateName);

                // The "as" cast yields null for any other record type, and that leads to the
                // load-error message below.
                SolsaVelSiteRecord currentSite = _WizardObject as SolsaVelSiteRecord;
                if (currentSite != null)
                {
                    // Fetches the stored template by ID from the site. When it is null, an error
                    // is shown, but the wizard stays open with unfilled pages.
                    EventTemplate template = currentSite.GetEventsTemplate(_Template.TemplateId, (int)GUCommandID.GU_EVENTTEMPLATES_INIT);
                    if (template != null)
                    {
                        eventSelectionPage.LoadData(_Template.Component);
                        // Event codes become their ToString names. OnFinish turns them back with
                        // Enum.Parse on EventCode, so the two conversions must stay matched.
                        List<string> evList = template.Events.ConvertAll<string>(item => item.ToString());
                        eventSelectionPage.InitializePage(evList);

                        // Each selection page gets the component through LoadData before
                        // InitializePage receives the stored selection.
                        paramsSelectionPage.LoadData(_Template.Component);
                        List<string> prList = template.Parameters.ConvertAll<string>(item => item.ToString());
                        paramsSelectionPage.InitializePage(prList);

                        eventTriggersPage.InitializePage(template.EventDurationLimit);

                        // High and low resolution map to WaveFormSamplesPerSecond and
                        // OtherSamplesPerSecond, matching the assignments in OnFinish.
                        propertiesPage.InitializePage(template.HighResolution,
                            template.LowResolution ,
                            template.PreMargin,
                            template.PostMargin);
                    }
                    else
                    {
                        MessageBox.Show(this, LanguageManager.Translate("WizardTemplate_DataLoadError"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    MessageBox.Show(this, LanguageManager.Translate("WizardTemplate_DataLoadError"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

            }
            // Create Wizard TitleBar
            lblSmallTitle.Text = TITLE_PREFIX + @"\" + LanguageManager.Translate("WizardTemplate_PageTemplateName");

            // By default display page 1
            SetPageVisible(_CurrentPageIndex);
        }

        /// <summary>
        /// Called when [next].
        /// </summary>
        protected override void OnNext()
        {
            try
            {
                // A page that fails validation keeps the wizard where it is, and nothing from it
                // is copied into _Template.
                if (!_Pages[_CurrentPageIndex].ValidateData())
                    return;

                // There is no case 4, so Next on the properties page does nothing after
                // validation. Saving happens only through Finish.
                switch (_CurrentPageIndex)
                {
                    case 0:
                        // Leaving page 0 enables both back buttons, which OnBack disables again on
                        // return.
                        _Template.TemplateName = ((ucTemplatePageTempName)_Pages[_CurrentPageIndex]).TemplateName;

                        cmdBack.Enabled = true;
                        cmdBottomBack.Enabled = true;

                        _CurrentPageIndex = 1;
                        // The event list is reloaded from _WizardObject each time page 0 is left.
                        // The cast to SolsaVelRecord throws for any other type, and the catch
                        // below handles it.
                        lblSmallTitle.Text = TITLE_PREFIX + @"\" + LanguageManager.Translate("WizardTemplate_PageSelectedEvents_Description");
                        ((ucTemplatePageEventSelection)_Pages[_CurrentPageIndex]).LoadData((SolsaVelRecord)_WizardObject);
                        
                        SetPageVisible(_CurrentPageIndex);
                        break;
                    case 1:

                        // Clearing before AddRange makes a second pass through the page replace
                        // the earlier selection instead of appending duplicates.
                        _Template.SelectedEvents.Clear();
                        _Template.SelectedEvents.AddRange(((ucTemplatePageEventSelection)_Pages[_CurrentPageIndex]).SelectedEvents);

                        _CurrentPageIndex = 2;
                        lblSmallTitle.Text = TITLE_PREFIX + @"\" + LanguageManager.Translate("WizardTemplate_PageSelectedParameters_Description");
                        ((ucTemplatePageParametersSelection)_Pages[_CurrentPageIndex]).LoadData((SolsaVelRecord)_WizardObject);
                        SetPageVisible(_CurrentPageIndex);
                        break;
                    case 2:
                        // Same replace-not-append rule as case 1, for the selected parameters.
                        _Template.SelectedParameters.Clear();
                        _Template.SelectedParameters.AddRange(((ucTemplatePageParametersSelection)_Pages[_CurrentPageIndex]).SelectedParameters);

                        _CurrentPageIndex = 3;
                        
                        lblSmallTitle.Text = TITLE_PREFIX + @"\" + LanguageManager.Translate("WizardTemplate_PageEventTriggerSelection_Description");
                        SetPageVisible(_CurrentPageIndex);
                        break;
                    
                    case 3:
                        // cmdFinish and cmdNext sit at the same location (448, 13), so Finish is
                        // shown and brought to the front to cover Next on the last page.
                        _Template.DurationLimitation = ((ucTemplatePageEventTriggersSelection)_Pages[_CurrentPageIndex]).EventTrigger;

                        cmdFinish.Visible = true;
                        cmdFinish.BringToFront();

                        _CurrentPageIndex = 4;
                        lblSmallTitle.Text = TITLE_PREFIX + @"\" + LanguageManager.Translate("WizardTemplate_PageProperties_Description");
                        SetPageVisible(_CurrentPageIndex);
                        break;

                }
            }
            catch
            {
                // Any exception during navigation shows a generic error and closes the wizard
                // without saving.
                MessageBox.Show(this, LanguagePack.Instance.Translate("WizardTemplate_UnexpectedError"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                base.Close();
            }
        }

        /// <summary>
        /// Called when [back].
        /// </summary>
        protected override void OnBack()
        {
            try
            {
                // Moving back neither validates nor copies data. _Template keeps what was stored
                // when the page was last left with Next. Page 0 has no case, so Back there does
                // nothing.
                switch (_CurrentPageIndex)
                {
                    case 1:
                        // Returning to the first page disables both back buttons, mirroring case 0
                        // of OnNext.
                        cmdBack.Enabled = false;
                        cmdBottomBack.Enabled = false;

                        _CurrentPageIndex = 0;
                        lblSmallTitle.Text = TITLE_PREFIX + @"\" + LanguageManager.Translate("WizardTemplate_PageTemplateName");
                        SetPageVisible(_CurrentPageIndex);
                        break;
                    case 2:
                        _CurrentPageIndex = 1;
                        lblSmallTitle.Text = TITLE_PREFIX + @"\" + LanguageManager.Translate("WizardTemplate_PageSelectedEvents_Description");
                        SetPageVisible(_CurrentPageIndex);
                        break;

                    case 3:
                        _CurrentPageIndex = 2;
                        lblSmallTitle.Text = TITLE_PREFIX + @"\" + LanguageManager.Translate("WizardTemplate_PageSelectedParameters_Description");
                        SetPageVisible(_CurrentPageIndex);
                        break;

                    case 4:
                        _CurrentPageIndex = 3;
                        lblSmallTitle.Text = TITLE_PREFIX + @"\" + LanguageManager.Translate("WizardTemplate_PageEventTriggerSelection_Description");
                        SetPageVisible(_CurrentPageIndex);
                        // Layout is suspended while the buttons swap, and the finally block
                        // resumes it even if one of the changes throws. Next takes back the spot
                        // that Finish held.
                        this.SuspendLayout();

                        try
                        {
                            cmdNext.BringToFront();
                            cmdNext.Visible = true;
                            cmdFinish.Visible = false;
                        }
                        finally
                        {
                            this.ResumeLayout();
                        }
                        break;

                }
            }
            catch
            {
                MessageBox.Show(this, LanguagePack.Instance.Translate("WizardTemplate_UnexpectedError"), "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                base.Close();
            }
        }

        /// <summary>
        /// Called when [before finish].
        /// </summary>
        /// <returns></returns>
        protected override bool OnBeforeFinish()
        {
            // Only the current page is checked here, because earlier pages were validated as
            // OnNext passed them.
            if (!_Pages[_CurrentPageIndex].ValidateData())
                return false;

            return true;
        }

        /// <summary>
        /// Called when [finish].
        /// </summary>
        protected override void OnFinish()
        {
            object result = null;

            // Reads the properties page through _CurrentPageIndex, which relies on Finish being
            // pressed on page 4.
            _Template.OtherSamplesPerSecond = ((ucTemplatePageProperties)_Pages[_CurrentPageIndex]).LowResolution;
            _Template.WaveFormSamplesPerSecond = ((ucTemplatePageProperties)_Pages[_CurrentPageIndex]).HighResolution;
            _Template.PreTriggerMargin = ((ucTemplatePageProperties)_Pages[_CurrentPageIndex]).PreTriggerMargin;
            _Template.PostTriggerMargin = ((ucTemplatePageProperties)_Pages[_CurrentPageIndex]).PostTriggerMargin;
            
            if (IsModified)
            {
                // Edit path: a new EventTemplate is built from _Template with the existing ID, so
                // the request carries every field, not only the changed ones.
                EventTemplate temp = new EventTemplate();

                temp.ID = _Template.TemplateId;
                temp.Name = _Template.TemplateName;

                // Enum.Parse throws ArgumentException for any string that is not an EventCode
                // name. This method has no catch around it.
                var eventCodes = _Template.SelectedEvents.ConvertAll(item => (EventCode)Enum.Parse(typeof(EventCode), item));
                temp.Events.AddRange(eventCodes);
                temp.Parameters.AddRange(_Template.SelectedParameters);
                temp.PreMargin = _Template.PreTriggerMargin;
                temp.PostMargin = _Template.PostTriggerMargin;
                temp.HighResolution = _Template.WaveFormSamplesPerSecond;
                temp.LowResolution = _Template.OtherSamplesPerSecond;
                temp.EventDurationLimit = _Template.DurationLimitation;
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("Template", temp);

                // The template travels in the parameters dictionary under the key "Template".
                result = ((SolsaVelSiteRecord)_WizardObject).RequestOperation(OperationRequestType.UpdateEventTemplate, parameters, (int)GUCommandID.GU_EVENTTEMPLATES_INIT); 

                // Success requires the reply to be exactly "OK". A null reply compares unequal and
                // shows the failure message.
                if ((string)result == "OK")
                    MessageBox.Show(this, LanguageManager.Translate("WizardTemplate_ModificationSuccess"), string.Empty, MessageBoxButtons.OK);
                else
                    MessageBox.Show(this, LanguageManager.Translate("WizardTemplates_Failure"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                
            }
            else
            {
                // Add path: the site reply is expected to be the new template's ID as text.
                result = ((SolsaVelSiteRecord)_WizardObject).AddTemplate(_Template, (int)GUCommandID.GU_ADD_EVENTTEMPLATE);

                if (result != null)
                {
                    // A numeric reply such as "17" stores 17 and reports success. Any other text
                    // stores 0 and reports failure.
                    if (int.TryParse((string)result, out _NewTemplateID))
                    {
                        MessageBox.Show(this, LanguageManager.Translate("WizardTemplate_Success"), string.Empty, MessageBoxButtons.OK);
                       
                    }
                    else
                    {
                        MessageBox.Show(this, LanguageManager.Translate("WizardTemplates_Failure"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    MessageBox.Show(this, LanguageManager.Translate("WizardTemplates_Failure"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            // The form closes after every save attempt, whether it succeeded or failed.
            base.Close();
        
        }
        #endregion

        private void frmTemplateWizard_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Opens the help file with the navigator set in OnLoad, at the fixed keyword "Template
            // Wizard".
            Help.ShowHelp(this, hpTemplate.HelpNamespace,
                hpTemplate.GetHelpNavigator(this), "Template Wizard");

           
        }
    }
}
