/*
 * Provides a template-wizard page where the user picks event codes in a two-sided tree selector,
 * moving them from the available side to the selected side. OnGetData fetches the codes from a
 * site record passed as the first parameter. OnUILoadData then fills the selector's key, caption
 * and parent maps, grouping codes into categories by numeric range, before asking the selector to
 * build its trees. InitializePage pre-fills the selection, SelectedEvents exposes it, and
 * ValidateData rejects an empty selection with an error box.
 */
#region

using System;
using System.Collections.Generic;
using FENROBEX.Client.Winform.UIElements.Main.MultiItemTreeListSelector;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Data.Event;

#endregion

namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.TemplateWizard
{
    public partial class ucTemplatePageEventSelection : ucWizardPageBase
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public ucTemplatePageEventSelection()
        {
            // InitializeComponent creates the selector with fixed English captions, which
            // OnUILoadLanguage later replaces with translated texts.
            InitializeComponent();
        }

        #endregion // Constructor

        #region Properties

        /// <summary>
        /// The selected events
        /// </summary>
        public List<String> SelectedEvents
        {
            get
            {
                // Reads the selector's current selection, so the result reflects whatever the user
                // has moved to the right side at the time of the call.
                return ucMultiItemTreeListSelector1.SelectedItems;
            }
        }

        #endregion // Properties

        #region Public
        /// <summary>
        /// Validates the data; Displays an error message if data is not valid
        /// </summary>
        /// <returns>True=Valid; False=NotValid</returns>
        public override Boolean ValidateData()
        {
            String errorMessage = String.Empty;
            Boolean result = true;

            // An empty selection is the only invalid state checked here; a single selected code is
            // enough to pass.
            if (ucMultiItemTreeListSelector1.SelectedItems.Count == 0)
            {
                errorMessage = LanguageManager.Translate("WizardTemplate_PageSelectedEvents_ErrorMsg");
                result = false;
            }

            if (!result)
            {
                // The box is modal and owned by this page, so the caller gets false only after the
                // user closes it.
                System.Windows.Forms.MessageBox.Show(this, errorMessage, String.Empty, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }

            return result;
        }
        /// <summary>
        /// Initializes the page
        /// </summary>
        /// <param name="parameters">parameters[0]=List[String] selected event codes</param>
        public override void InitializePage(params Object[] parameters)
        {
            // Indexing needs at least one parameter, or an IndexOutOfRangeException is thrown; a
            // first parameter of another type becomes null through as and leaves the selection
            // untouched.
            var selectedEvents = parameters[0] as List<String>;
            // The given codes are appended to the existing selection rather than replacing it.
            if (selectedEvents != null) 
                ucMultiItemTreeListSelector1.SelectedItems.AddRange(selectedEvents);
        }
        #endregion Public

        #region OnUILoad*
        /// <summary>
        /// Loads the translated texts in the ui
        /// </summary>
        protected override void OnUILoadLanguage()
        {
            ucMultiItemTreeListSelector1.LabelLeftSide = LanguagePack.Instance.Translate("WizardTemplate_PageSelectedEvents_MultiTreeSelector_LeftLabel");
            ucMultiItemTreeListSelector1.LabelRightSide = LanguagePack.Instance.Translate("WizardTemplate_PageSelectedEvents_MultiTreeSelector_RightLabel");
            ucMultiItemTreeListSelector1.CaptionText = LanguagePack.Instance.Translate("WizardTemplate_PageSelectedEvents_MultiTreeSelector_Caption");
            ucMultiItemTreeListSelector1.LeftSelectAllCaption = LanguagePack.Instance.Translate("WizardTemplate_PageSelectedEvents_MultiTreeSelector_SelectAllCaption");
            ucMultiItemTreeListSelector1.LeftSelectNoneCaption = LanguagePack.Instance.Translate("WizardTemplate_PageSelectedEvents_MultiTreeSelector_SelectNoneCaption");
            // Both sides share the same select-all and select-none translation keys, so their
            // captions read the same.
            ucMultiItemTreeListSelector1.RightSelectAllCaption = LanguagePack.Instance.Translate("WizardTemplate_PageSelectedEvents_MultiTreeSelector_SelectAllCaption");
            ucMultiItemTreeListSelector1.RightSelectNoneCaption = LanguagePack.Instance.Translate("WizardTemplate_PageSelectedEvents_MultiTreeSelector_SelectNoneCaption");
        }

        /// <summary>
        /// Gets data; The data will be displayed by the OnUILoadData method
        /// </summary>
        /// <param name="Parameters">The parameters</param>
        /// <returns>The data</returns>
        protected override Object OnGetData(Progress Progress, params Object[] Parameters)
        {
            // With no parameter, or one that is not a SolsaVelRecord, no data is returned and
            // OnUILoadData exits at its null check.
            if (Parameters.Length == 0)
            {
                return null;
            }

            SolsaVelRecord componentRecord = Parameters[0] as SolsaVelRecord;
            if (componentRecord == null)
            {
                return null;
            }

            // Once keys exist, returning null makes OnUILoadData stop at its null check, so a
            // repeated load does not add the same codes and category entries a second time.
            if (ucMultiItemTreeListSelector1.ItemsKeys.Count > 0)
            {
                // Alrady loaded
                return null;
            }

            // Only a SolsaVelSiteRecord yields events; any other record type returns null and
            // leaves the selector empty.
            if (componentRecord is SolsaVelSiteRecord)
            {
                return ((SolsaVelSiteRecord)componentRecord).GetJobAvailableEvents(5);
            }

            return null;
        }

        /// <summary>
        /// Loads data in the ui
        /// </summary>
        /// <param name="Progress">Allows progress updates</param>
        /// <param name="Data">The data</param>
        /// <param name="Parameters">The parameters</param>
        protected override void OnUILoadData(Progress Progress, Object Data, params Object[] Parameters)
        {
            if (Data == null)
            {
                return;
            }

            // Data of any type other than List<EventCode> is ignored and nothing is added to the
            // selector.
            var events = Data as List<EventCode>;

            if (events == null)
            {
                return;
            }

            var categories = new List<String>();
            var others = new List<String>();

            foreach (var item in events)
            {
                // Each code's name string serves as its key in ItemsKeys, ItemsDictionary and
                // ItemsParents alike.
                ucMultiItemTreeListSelector1.ItemsKeys.Add(item.ToString(), item.ToString());
                String translation = this.TranslateEventName(item.ToString());

                if (!others.Contains(translation))
                {
                    categories.Add(translation);
                }

                if (!ucMultiItemTreeListSelector1.ItemsKeys.ContainsKey(item.ToString()))
                {
                    ucMultiItemTreeListSelector1.ItemsKeys.Add(item.ToString(), translation);
                }

                // ItemsDictionary maps each key to its displayed text, which is either the
                // translated name or the raw code name.
                ucMultiItemTreeListSelector1.ItemsDictionary.Add(item.ToString(), translation);

                #region Assign parent nodes

                // The parent is chosen by the code's numeric value in inclusive ranges: 0–200
                // system, 201–232 user defined, 233–299 power quality, 300–350 initialization,
                // 351–450 debug. For example, a code valued 215 gets
                // Events_Category_G4KUserDefined, while a negative code or one above 450 gets no
                // parent entry.
                if ((int)item >= 0 && (int)item <= 200)
                {
                    ucMultiItemTreeListSelector1.ItemsParents.Add(item.ToString(), "Events_Category_G4KSystem");
                }
                else if ((int)item >= 201 && (int)item <= 232)
                {
                    ucMultiItemTreeListSelector1.ItemsParents.Add(item.ToString(), "Events_Category_G4KUserDefined");
                }
                else if ((int)item >= 233 && (int)item <= 299)
                {
                    ucMultiItemTreeListSelector1.ItemsParents.Add(item.ToString(), "Events_Category_G4KPowerQuality");
                }
                else if ((int)item >= 300 && (int)item <= 350)
                {
                    ucMultiItemTreeListSelector1.ItemsParents.Add(item.ToString(), "Events_Category_InitializationEvents");
                }
                else if ((int)item >= 351 && (int)item <= 450)
                {
                    ucMultiItemTreeListSelector1.ItemsParents.Add(item.ToString(), "Events_Category_Debug");
                }
                #endregion
            }

            // The category keys used as parents above also need display texts, so each is added
            // once, with its translation, after all codes are processed.
            ucMultiItemTreeListSelector1.ItemsDictionary.Add("Events_Category_G4KSystem", LanguageManager.Translate("Events_Category_G4KSystem"));
            ucMultiItemTreeListSelector1.ItemsDictionary.Add("Events_Category_G4KUserDefined", LanguageManager.Translate("Events_Category_G4KUserDefined"));
            ucMultiItemTreeListSelector1.ItemsDictionary.Add("Events_Category_G4KPowerQuality", LanguageManager.Translate("Events_Category_G4KPowerQuality"));
            ucMultiItemTreeListSelector1.ItemsDictionary.Add("Events_Category_InitializationEvents", LanguageManager.Translate("Events_Category_InitializationEvents"));
            ucMultiItemTreeListSelector1.ItemsDictionary.Add("Events_Category_Debug", LanguageManager.Translate("Events_Category_Debug"));

            // The selector is told to build its lists only after every map has been filled.
            ucMultiItemTreeListSelector1.LoadData();
        }
        #endregion

        #region Private
        /// <summary>
        /// Loads the data
        /// </summary>
        public void LoadData(SolsaVelRecord componentRecord)
        {
            // Passes the record on to the base class loading; OnGetData expects such a record as
            // its first parameter.
            base.LoadData(componentRecord);
        }

        /// <summary>
        /// Looks up the language pack key formed by "Event_" plus the code name. When the lookup
        /// returns that key unchanged, there is no translation, so the raw name is returned. For
        /// example, "Foo" yields the text for "Event_Foo", or "Foo" itself if that key is
        /// untranslated.
        /// </summary>
        private String TranslateEventName(String Event)
        {
            String returnValue = String.Empty;

            String event_LangPackCode = "Event_" + Event;
            returnValue = LanguagePack.Instance.Translate(event_LangPackCode);
            if (returnValue == event_LangPackCode)
                returnValue = Event;

            return returnValue;
        }
        #endregion
    }
}
