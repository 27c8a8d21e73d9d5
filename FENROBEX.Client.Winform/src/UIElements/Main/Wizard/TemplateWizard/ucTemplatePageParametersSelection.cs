/*
 * Template wizard page where the user moves site parameters from an available list to a selected
 * list, grouped under category nodes. OnGetData fetches the site's power-quality template
 * parameters only while the selector has no item keys. OnUILoadData turns the returned list of
 * names into selector keys, translated captions, category parents and category images, then loads
 * the tree. OnLoad registers the images, and OnUILoadData maps category images only if that list
 * already holds some. InitializePage seeds earlier selections, SelectedParameters exposes the
 * current ones, and ValidateData requires at least one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using FENROBEX.Server.Common;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Server.Common.Site;

namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.TemplateWizard
{
    public partial class ucTemplatePageParametersSelection : ucWizardPageBase
    {
        #region fields
        private SolsaVelRecord _Component;
        /// <summary>
        /// Holds images keyed by name for the selector's category nodes; the default constructor
        /// creates it empty and LoadImages fills it.
        /// </summary>
        private ImageList _ImageList;
        #endregion

        #region properties
        /// <summary>
        /// Returns the selector's SelectedItems list directly, so both InitializePage's additions
        /// and the user's choices appear here.
        /// </summary>
        public List<string> SelectedParameters { get { return this.ucMultiItemTreeListSelector1.SelectedItems; } }
        #endregion

        #region Constructors
        public ucTemplatePageParametersSelection() 
        {
            InitializeComponent();
            this._ImageList = new ImageList();
        }
        /// <summary>
        /// Chains to the default constructor first, so the designer controls and the empty image
        /// list exist before the component is stored.
        /// </summary>
        public ucTemplatePageParametersSelection(SolsaVelRecord component)
            : this()
        {
            this._Component = component;
        }
        #endregion

        #region Event Handlers
        protected override void OnLoad(EventArgs e)
        {
            // Fills the image list on load; OnUILoadData attaches category images only if this has
            // already run.
            this.LoadImages();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// These keys are the image names that ItemsImages refers to in OnUILoadData; Harmonics and
        /// IO are each used by more than one category.
        /// </summary>
        private void LoadImages()
        {
            this._ImageList.Images.Add("Compliance", FENROBEX.Client.Winform.Properties.Resources.compliance);
            this._ImageList.Images.Add("CrestFactor", FENROBEX.Client.Winform.Properties.Resources.Crest_Factor);
            this._ImageList.Images.Add("Temperature", FENROBEX.Client.Winform.Properties.Resources.Temperature);
            this._ImageList.Images.Add("Energy", FENROBEX.Client.Winform.Properties.Resources.Energy);
            this._ImageList.Images.Add("Flickering", FENROBEX.Client.Winform.Properties.Resources.Flickering);
            this._ImageList.Images.Add("Frequency", FENROBEX.Client.Winform.Properties.Resources.frequency);
            this._ImageList.Images.Add("Harmonics", FENROBEX.Client.Winform.Properties.Resources.Harmonics);
            this._ImageList.Images.Add("IO", FENROBEX.Client.Winform.Properties.Resources.io);
            this._ImageList.Images.Add("KFactor", FENROBEX.Client.Winform.Properties.Resources.K_Factor);
            this._ImageList.Images.Add("ActivePower", FENROBEX.Client.Winform.Properties.Resources.Active_Power);
            this._ImageList.Images.Add("PowerFactor", FENROBEX.Client.Winform.Properties.Resources.PF);
            this._ImageList.Images.Add("ReactivePower", FENROBEX.Client.Winform.Properties.Resources.Reactive_Power);
            this._ImageList.Images.Add("RMS", FENROBEX.Client.Winform.Properties.Resources.RMS16x16);
            this._ImageList.Images.Add("ApparentPower", FENROBEX.Client.Winform.Properties.Resources.Apparant_Power);
            this._ImageList.Images.Add("THD", FENROBEX.Client.Winform.Properties.Resources.Thd16x16);
            this._ImageList.Images.Add("Sequence", FENROBEX.Client.Winform.Properties.Resources.Sequence);
            this._ImageList.Images.Add("Wave", FENROBEX.Client.Winform.Properties.Resources.Waveforms);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Hands the component record to the base page's loading; OnGetData reads a SolsaVelRecord
        /// as its first parameter.
        /// </summary>
        public void LoadData(SolsaVelRecord componentRecord)
        {
            base.LoadData(componentRecord);
        }
        /// <summary>
        /// Replaces the designer's English captions with translated text; the left and right
        /// All/None captions share the same translation keys.
        /// </summary>
        protected override void OnUILoadLanguage()
        {
            this.ucMultiItemTreeListSelector1.LabelLeftSide = LanguagePack.Instance.Translate("WizardTemplate_PageSelectedParameters_MultiTreeSelector_LeftLabel");
            this.ucMultiItemTreeListSelector1.LabelRightSide = LanguagePack.Instance.Translate("WizardTemplate_PageSelectedParameters_MultiTreeSelector_RightLabel");
            this.ucMultiItemTreeListSelector1.CaptionText = LanguagePack.Instance.Translate("WizardTemplate_PageSelectedParameters_MultiTreeSelector_Caption");
            this.ucMultiItemTreeListSelector1.LeftSelectAllCaption = LanguagePack.Instance.Translate("WizardTemplate_PageSelectedParameters_MultiTreeSelector_SelectAllCaption");
            this.ucMultiItemTreeListSelector1.LeftSelectNoneCaption = LanguagePack.Instance.Translate("WizardTemplate_PageSelectedParameters_MultiTreeSelector_SelectNoneCaption");
            this.ucMultiItemTreeListSelector1.RightSelectAllCaption = LanguagePack.Instance.Translate("WizardTemplate_PageSelectedParameters_MultiTreeSelector_SelectAllCaption");
            this.ucMultiItemTreeListSelector1.RightSelectNoneCaption = LanguagePack.Instance.Translate("WizardTemplate_PageSelectedParameters_MultiTreeSelector_SelectNoneCaption");
        }
        /// <summary>
        /// Returning null leaves OnUILoadData with nothing to load. This happens when no parameters
        /// are given, when the first is not a SolsaVelRecord, or when the selector already holds
        /// item keys.
        /// </summary>
        protected override object OnGetData(Progress Progress, params object[] Parameters)
        {
            if (Parameters.Length == 0)
            {
                return null;
            }
            SolsaVelRecord component = Parameters[0] as SolsaVelRecord;
            if (component == null)
            {
                return null;
            }
            // Once the tree has been filled, later loads skip the fetch, so the same keys and
            // category nodes are not added again.
            if (this.ucMultiItemTreeListSelector1.ItemsKeys.Count > 0)
            {
                return null;
            }
            else
            {
                // The cast takes the component as a site record; the value returned here is what
                // OnUILoadData reads as a dictionary keyed by SiteParameter.
                SolsaVelSiteRecord componentSite = (SolsaVelSiteRecord)component;
                return componentSite.GetTemplateParameters(TemplateType.PowerQuality);
            }
        }
        /// <summary>
        /// Only the list under SiteParameter.GeneratedParameters is used; if any piece along the
        /// way is missing, the method ends before the selector is changed.
        /// </summary>
        protected override void OnUILoadData(Progress Progress, object Data, params object[] Parameters)
        {
            //GET PARAMETERS
            if (Data == null)
            {
                return;
            }
            List<string> translatedParameters = new List<string>();
            List<string> unavailiableParameters = new List<string>();
            Dictionary<SiteParameter, object> parameters = Data as Dictionary<SiteParameter, object>;
            if (Data == null)
            {
                return;
            }
            // Without the GeneratedParameters entry there are no names to list, so the selector
            // stays empty.
            if (!parameters.ContainsKey(SiteParameter.GeneratedParameters))
            {
                return;
            }
            // Only a List<string> is accepted; any other value under this key stops the loading.
            List<string> availiableParameters = parameters[SiteParameter.GeneratedParameters] as List<string>;
            if (availiableParameters == null)
            {
                return;
            }

            //ASSIGNING TREE PARENTS
            string translatedParameter;
            // Each raw name becomes a selector key with its translated caption and, where a prefix
            // matches, a category parent.
            foreach (string parameter in availiableParameters)
            {
                translatedParameter = this.TranslateParameterName(parameter);
                if (!unavailiableParameters.Contains(translatedParameter))
                {
                    translatedParameters.Add(translatedParameter);
                }
                // A repeated name reaches the continue, so it is registered once and gets no
                // second caption or parent entry.
                if (!this.ucMultiItemTreeListSelector1.ItemsKeys.ContainsKey(parameter))
                {
                    // This key map is what the OnGetData guard checks; once it has entries, later
                    // fetches return null.
                    this.ucMultiItemTreeListSelector1.ItemsKeys.Add(parameter, translatedParameter);
                }
                else
                {
                    continue;
                }
                this.ucMultiItemTreeListSelector1.ItemsDictionary.Add(parameter, translatedParameter);
                // Prefixes are tested in this order and the first match wins. For example,
                // HARMONICRMS_X goes to HarmonicsRMS, HARMONIC_RMS_X goes to Harmonics_RMS, and
                // HARMONIC_RMSPERCENT_X goes to Harmonics_Percentage, because it does not start
                // with the underscore-ended HARMONIC_RMS_. A name that matches no branch gets no
                // parent entry.
                if (parameter.StartsWith("RMS"))
                {
                    this.ucMultiItemTreeListSelector1.ItemsParents.Add(parameter, "Parameters_Category_RMS");
                }
                else if (parameter.StartsWith("HARMONICRMS"))
                {
                    this.ucMultiItemTreeListSelector1.ItemsParents.Add(parameter, "Parameters_Category_HarmonicsRMS");
                }
                else if (parameter.StartsWith("THD"))
                {
                    this.ucMultiItemTreeListSelector1.ItemsParents.Add(parameter, "Parameters_Category_THD");
                }
                else if (parameter.StartsWith("FREQUENCY"))
                {
                    this.ucMultiItemTreeListSelector1.ItemsParents.Add(parameter, "Parameters_Category_Frequency");
                }
                else if (parameter.StartsWith("WAVE"))
                {
                    this.ucMultiItemTreeListSelector1.ItemsParents.Add(parameter, "Parameters_Category_Wave");
                }
                else if (parameter.StartsWith("ACTIVE"))
                {
                    this.ucMultiItemTreeListSelector1.ItemsParents.Add(parameter, "Parameters_Category_Power_Active");
                }
                else if (parameter.StartsWith("REACTIVE"))
                {
                    this.ucMultiItemTreeListSelector1.ItemsParents.Add(parameter, "Parameters_Category_Power_Reactive");
                }
                else if (parameter.StartsWith("APPARENT"))
                {
                    this.ucMultiItemTreeListSelector1.ItemsParents.Add(parameter, "Parameters_Category_Power_Apparent");
                }
                else if (parameter.StartsWith("POWER"))
                {
                    this.ucMultiItemTreeListSelector1.ItemsParents.Add(parameter, "Parameters_Category_Power_PowerFactor");
                }
                else if (parameter.StartsWith("FLICKERING"))
                {
                    this.ucMultiItemTreeListSelector1.ItemsParents.Add(parameter, "Parameters_Category_Flickering");
                }
                else if (parameter.StartsWith("UNBALANCE") || parameter.EndsWith("SEQUENCE"))
                {
                    // Unlike the other branches, this one also matches by suffix, so any name
                    // ending in SEQUENCE lands here unless an earlier prefix already matched.
                    this.ucMultiItemTreeListSelector1.ItemsParents.Add(parameter, "Parameters_Category_UnbalanceAndSequence");
                }
                else if (parameter.StartsWith("HARMONIC_RMS_"))
                {
                    this.ucMultiItemTreeListSelector1.ItemsParents.Add(parameter, "Parameters_Category_Harmonics_RMS");
                }
                else if (parameter.StartsWith("HARMONIC_RMSPERCENT"))
                {
                    this.ucMultiItemTreeListSelector1.ItemsParents.Add(parameter, "Parameters_Category_Harmonics_Percentage");
                }
                else if (parameter.StartsWith("IO_DIGITALINPUT"))
                {
                    this.ucMultiItemTreeListSelector1.ItemsParents.Add(parameter, "Parameters_Category_IO_DigitalInput");
                }
                else if (parameter.StartsWith("IO_DIGITALOUTPUT"))
                {
                    this.ucMultiItemTreeListSelector1.ItemsParents.Add(parameter, "Parameters_Category_IO_DigitalOutput");
                }
            }
            // Each category key is also added as an item with its translated caption, so the
            // parent keys assigned above have a visible node. All fifteen are added whether or not
            // any parameter falls into them.
            this.ucMultiItemTreeListSelector1.ItemsDictionary.Add("Parameters_Category_RMS", LanguageManager.Translate("Parameters_Category_RMS"));
            this.ucMultiItemTreeListSelector1.ItemsDictionary.Add("Parameters_Category_HarmonicsRMS", LanguageManager.Translate("Parameters_Category_HarmonicsRMS"));
            this.ucMultiItemTreeListSelector1.ItemsDictionary.Add("Parameters_Category_THD", LanguageManager.Translate("Parameters_Category_THD"));
            this.ucMultiItemTreeListSelector1.ItemsDictionary.Add("Parameters_Category_Frequency", LanguageManager.Translate("Parameters_Category_Frequency"));
            this.ucMultiItemTreeListSelector1.ItemsDictionary.Add("Parameters_Category_Wave", LanguageManager.Translate("Parameters_Category_Wave"));
            this.ucMultiItemTreeListSelector1.ItemsDictionary.Add("Parameters_Category_Power_Active", LanguageManager.Translate("Parameters_Category_Power_Active"));
            this.ucMultiItemTreeListSelector1.ItemsDictionary.Add("Parameters_Category_Power_Reactive", LanguageManager.Translate("Parameters_Category_Power_Reactive"));
            this.ucMultiItemTreeListSelector1.ItemsDictionary.Add("Parameters_Category_Power_Apparent", LanguageManager.Translate("Parameters_Category_Power_Apparent"));
            this.ucMultiItemTreeListSelector1.ItemsDictionary.Add("Parameters_Category_Power_PowerFactor", LanguageManager.Translate("Parameters_Category_Power_PowerFactor"));
            this.ucMultiItemTreeListSelector1.ItemsDictionary.Add("Parameters_Category_Flickering", LanguageManager.Translate("Parameters_Category_Flickering"));
            this.ucMultiItemTreeListSelector1.ItemsDictionary.Add("Parameters_Category_UnbalanceAndSequence", LanguageManager.Translate("Parameters_Category_UnbalanceAndSequence"));
            this.ucMultiItemTreeListSelector1.ItemsDictionary.Add("Parameters_Category_Harmonics_RMS", LanguageManager.Translate("Parameters_Category_Harmonics_RMS"));
            this.ucMultiItemTreeListSelector1.ItemsDictionary.Add("Parameters_Category_Harmonics_Percentage", LanguageManager.Translate("Parameters_Category_Harmonics_Percentage"));
            this.ucMultiItemTreeListSelector1.ItemsDictionary.Add("Parameters_Category_IO_DigitalInput", LanguageManager.Translate("Parameters_Category_IO_DigitalInput"));
            this.ucMultiItemTreeListSelector1.ItemsDictionary.Add("Parameters_Category_IO_DigitalOutput", LanguageManager.Translate("Parameters_Category_IO_DigitalOutput"));

            //ASSIGNING TREE IMAGES
            if (this._ImageList.Images.Count > 0)
            {
                // Maps each category node to an image name registered in LoadImages; in this code
                // only category nodes get images, not the parameters themselves.
                this.ucMultiItemTreeListSelector1.ItemsImages.Add("Parameters_Category_RMS", "RMS");
                this.ucMultiItemTreeListSelector1.ItemsImages.Add("Parameters_Category_HarmonicsRMS", "Harmonics");
                this.ucMultiItemTreeListSelector1.ItemsImages.Add("Parameters_Category_THD", "THD");
                this.ucMultiItemTreeListSelector1.ItemsImages.Add("Parameters_Category_Frequency", "Frequency");
                this.ucMultiItemTreeListSelector1.ItemsImages.Add("Parameters_Category_Wave", "Wave");
                this.ucMultiItemTreeListSelector1.ItemsImages.Add("Parameters_Category_Power_Active", "ActivePower");
                this.ucMultiItemTreeListSelector1.ItemsImages.Add("Parameters_Category_Power_Reactive", "ReactivePower");
                this.ucMultiItemTreeListSelector1.ItemsImages.Add("Parameters_Category_Power_Apparent", "ApparentPower");
                this.ucMultiItemTreeListSelector1.ItemsImages.Add("Parameters_Category_Power_PowerFactor", "PowerFactor");
                this.ucMultiItemTreeListSelector1.ItemsImages.Add("Parameters_Category_Flickering", "Flickering");
                this.ucMultiItemTreeListSelector1.ItemsImages.Add("Parameters_Category_UnbalanceAndSequence", "Sequence");
                this.ucMultiItemTreeListSelector1.ItemsImages.Add("Parameters_Category_Harmonics_RMS", "Harmonics");
                this.ucMultiItemTreeListSelector1.ItemsImages.Add("Parameters_Category_Harmonics_Percentage", "Harmonics");
                this.ucMultiItemTreeListSelector1.ItemsImages.Add("Parameters_Category_IO_DigitalInput", "IO");
                this.ucMultiItemTreeListSelector1.ItemsImages.Add("Parameters_Category_IO_DigitalOutput", "IO");
            }
            // The image list is passed even when it is empty, in which case no category has an
            // image key. LoadData then builds the tree from the keys, captions, parents and images
            // set above.
            this.ucMultiItemTreeListSelector1.LoadImages(this._ImageList);

            //LOAD TREE DATA
            this.ucMultiItemTreeListSelector1.LoadData();
        }
        /// <summary>
        /// Keeps the wizard on this page until at least one parameter is in the selected list,
        /// showing a translated error in a modal box.
        /// </summary>
        public override bool ValidateData()
        {
            string strMessage = string.Empty;
            bool validationResult = true;

            if (this.ucMultiItemTreeListSelector1.SelectedItems.Count == 0)
            {
                strMessage = LanguageManager.Translate("WizardTemplate_PageSelectedParameters_ErrorMsg");
                validationResult = false;
            }

            if (!validationResult)
            {
                MessageBox.Show(this, strMessage, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return validationResult;
        }
        /// <summary>
        /// Expects earlier chosen parameter names as the first argument and appends them to
        /// SelectedItems, keeping entries already there; an argument that is not a
        /// List&lt;string&gt; is ignored.
        /// </summary>
        public override void InitializePage(params object[] parameters)
        {
            List<string> selectedParameters = parameters[0] as List<string>;
            if (selectedParameters != null)
            {
                this.ucMultiItemTreeListSelector1.SelectedItems.AddRange(selectedParameters);
            }
        }
        #endregion

        #region private methods
        /// <summary>
        /// Looks up "Parameter_" plus the raw name. When Translate returns the key itself, the name
        /// counts as untranslated and the raw name is used, so RMS_X with no entry for
        /// Parameter_RMS_X is shown as RMS_X.
        /// </summary>
        private string TranslateParameterName(string Parameter)
        {
            string strTranslatedParam = string.Empty;
            string keyToTranslate = "Parameter_" + Parameter;
            strTranslatedParam = LanguagePack.Instance.Translate(keyToTranslate);
            if (strTranslatedParam == keyToTranslate)
            {
                strTranslatedParam = Parameter;
            }
            return strTranslatedParam;
        }
        #endregion
    }
}
