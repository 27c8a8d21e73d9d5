/*
 * Drives the wizard page where the user picks investigation parameter templates, a layout template
 * and display options. Every selection is written straight into the shared
 * BasedOnTemplateDataContainer, while Templates and TemplateEventsGroup mirror it for the view.
 * Each parameter template that contains events gets a TemplateEventGroupViewModel, whose rows let
 * the user attach an event template to each event. In edit mode the page is rebuilt from the
 * container's existing data; otherwise it loads the default layout template file. IsValid requires
 * at least one parameter template, a layout template that parsed, and a chosen template for every
 * event row.
 */
using System;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Win32;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Tasks.ExportBasedOnTemplateCommon.Data;
using FENROBEX.Translator;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using FENROBEX.CommonUI.Data.Investigation.Export;
using FENROBEX.CommonUI.Template;
using FENROBEX.CommonUI.Utils;

namespace FENROBEX.Tasks.ExportBasedOnTemplateTaskUI.ViewModels
{
    public class TemplateConfigurationPageViewModel : WizardPageBase
    {
        #region fields

        private bool _layoutTemplatesHasErrors;
        private Dictionary<Guid, HashSet<EventClass>> _paramTemplateToEventsMap;
        private SelectedLayoutTemplateViewModel _layoutTemplate;
        private BasedOnTemplateDataContainer _dc;
        private bool _isInEditMode;
        /// <summary>
        /// Format pattern whose {0} receives the description of the investigation template type.
        /// </summary>
        private string _errorMessagePattern = TranslationManager.Instance.TranslateOrSetDefault("ExportBasedOnTemplateTask_Wizard_TemplateConfigurationPage_NotTemplateFiles", "Following files are not {0} template files:") as string;
        /// <summary>
        /// Format pattern whose {0} receives the name of the parameter template that is already
        /// listed.
        /// </summary>
        private string _sameFileNameMessagePattern =
            TranslationManager.Instance.TranslateOrSetDefault("ExportBasedOnTemplateTask_Wizard_TemplateConfigurationPage_FileNameAlreadyAdded", "File With same name '{0}' has been already added") as string; 
        private string _parameterTemplatesNotificationMassage = "";

        #endregion

        public TemplateConfigurationPageViewModel(BasedOnTemplateDataContainer bdc, bool isInEditMode) : base(TranslationManager.Instance.TranslateOrSetDefault("ExportBasedOnTemplateTask_Wizard_TemplateConfigurationPage_PageName", "Template Configuration") as string)
        {
            _dc = bdc;
            _isInEditMode = isInEditMode;
            Templates = new ObservableCollection<SelectedTemplateViewModel>();
            TemplateEventsGroup = new ObservableCollection<TemplateEventGroupViewModel>();
            _paramTemplateToEventsMap = new Dictionary<Guid, HashSet<EventClass>>();
            AddParameterTemplatesCommand = new DelegateCommand(AddParameterTemplates);
            AddLayoutTemplateCommand = new DelegateCommand(AddLayoutTemplate);

            // Edit
            if (isInEditMode)
            {
                // Each stored template gets a fresh Id that is written back into the container
                // before anything reads it. This way the list item, the event group's GroupID and
                // RemoveParameterTemplate all agree on the same new value.
                foreach (ParameterTemplateData ptd in _dc.ParameterTemplates)
                {
                    Guid ptID = Guid.NewGuid();
                    ptd.Id = ptID;
                    SelectedTemplateViewModel selectedParameterTemplate = new SelectedTemplateViewModel(ptID, ptd.Name, ptd.Xml, UnselectParameterTemplate);
                    Templates.Add(selectedParameterTemplate);

                    // Only templates that already have event-to-template mappings get an event
                    // group. Its rows come from the mapped event keys rather than from parsing the
                    // XML again.
                    if (ptd.EventsToTemplateMap.Count > 0)
                    {
                        TemplateEventsGroup.Add(new TemplateEventGroupViewModel(ptd.EventsToTemplateMap.Select(x => x.Key).ToList(), ptd, isInEditMode));
                    }
                }

                if (_dc.LayoutTemplate != null)
                {
                    LayoutTemplate = new SelectedLayoutTemplateViewModel(_dc.LayoutTemplate.Name, _dc.LayoutTemplate.Xml);
                }
            }
            else
            {
                //add default template.
                string defaultWordTemplatePath = Globals.GetDefaultInvestigationWordTemplatePath();
                // A missing default file throws FileNotFoundException out of the constructor,
                // whereas a file that exists but fails to parse only sets LayoutTemplateHasErrors.
                ParseLayoutTemplateFile(defaultWordTemplatePath);
            }
        }

        /// <summary>
        /// These option lists feed the view's selectors. The matching Selected properties read and
        /// write the container directly and raise no change notification.
        /// </summary>
        public IEnumerable<ValueAndDescription> PowerFactorDisplayModes
        {
            get { return EnumHelper.GetAllValuesAndDescriptions<PowerFactorDisplayModeEnum>(); }
        }

        public PowerFactorDisplayModeEnum SelectedPowerFactorDisplayMode
        {
            get { return _dc.PowerFactorDisplayMode; }
            set { _dc.PowerFactorDisplayMode = value; }
        }

        public IEnumerable<ValueAndDescription> AngleModes
        {
            get { return EnumHelper.GetAllValuesAndDescriptions<AngleModeEnum>(); }
        }

        public AngleModeEnum SelectedAngelModel
        {
            get { return _dc.AngelMode; }
            set { _dc.AngelMode = value; }
        }

        public IEnumerable<ValueAndDescription> FalggingApproaches
        {
            get
            {
                return EnumHelper.GetAllValuesAndDescriptions<FlaggingApproachEnum>();
            }
        }
        public FlaggingApproachEnum SelectedFalggingApproach
        {
            get
            {
                return _dc.FlaggingApproach;
            }
            set
            {
                _dc.FlaggingApproach = value;
            }
        }

        public string ParameterTemplatesNotificationMassage
        {
            get { return _parameterTemplatesNotificationMassage; }
            private set
            {
                _parameterTemplatesNotificationMassage = value;
                RaisePropertyChanged(nameof(ParameterTemplatesNotificationMassage));
            }
        }

        public bool LayoutTemplateHasErrors
        {
            get { return _layoutTemplatesHasErrors; }
            private set
            {
                _layoutTemplatesHasErrors = value;
                RaisePropertyChanged(nameof(LayoutTemplateHasErrors));
            }
        }

        public SelectedLayoutTemplateViewModel LayoutTemplate
        {
            get { return _layoutTemplate; }
            private set
            {
                // The notification uses the name "SelectedLayoutTemplateViewModel" rather than
                // this property's name, so code that replaces the template raises "LayoutTemplate"
                // itself, as ParseLayoutTemplateFile does.
                _layoutTemplate = value; RaisePropertyChanged("SelectedLayoutTemplateViewModel");
                if (_layoutTemplate != null)
                {
                    _layoutTemplate.FireChanges();
                }
            }
        }

        public ObservableCollection<SelectedTemplateViewModel> Templates { get; private set; }
        public ObservableCollection<TemplateEventGroupViewModel> TemplateEventsGroup { get; private set; }
        /// <summary>
        /// This value is computed from the collection, so code that adds or removes groups must
        /// raise its change notification explicitly.
        /// </summary>
        public bool TemplateContainsEvents
        {
            get
            {
                return TemplateEventsGroup != null && TemplateEventsGroup.Count > 0;
            }
        }

        public DelegateCommand AddParameterTemplatesCommand { get; private set; }
        public DelegateCommand AddLayoutTemplateCommand { get; private set; }

        public override bool IsValid()
        {
            // Example: two parameter templates plus a parsed layout give true here. If one event
            // row still lacks a template, the loop below returns false.
            bool result = Templates != null && Templates.Count > 0 && LayoutTemplate != null && !LayoutTemplateHasErrors;

            if (TemplateContainsEvents)
            {
                foreach (TemplateEventGroupViewModel item in TemplateEventsGroup)
                {
                    result &= item.IsValid();
                    if (!result)
                        return false; ;
                }
            }
            return result;
        }

        /// <summary>
        /// Lets the user pick several investigation template files. Each file that parses as an
        /// investigation-object template, and whose name is not yet listed, is recorded in the
        /// container and in Templates. Files that fail to read or parse, or that are of another
        /// template type, are gathered into one notification. A duplicate name sets a separate
        /// message instead.
        /// </summary>
        private void AddParameterTemplates()
        {
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Title = TranslationManager.Instance.TranslateOrSetDefault("ExportBasedOnTemplateTask_Wizard_TemplateConfigurationPage_Dialog_AddInvestigationTemplate", "Add investigation template") as string;
                openFileDialog.DefaultExt = ".xml";
                openFileDialog.Filter = "Templates (*.xml) | *.xml";
                openFileDialog.InitialDirectory = Globals.GetInvestigationTemplateDirectoryPath();

                openFileDialog.Multiselect = true;

                if (openFileDialog.ShowDialog() != true)
                    return;

                List<string> badFiles = new List<string>();

                // The message is cleared on each confirmed dialog, so text from an earlier
                // selection does not linger.
                ParameterTemplatesNotificationMassage = string.Empty;

                foreach (string filePath in openFileDialog.FileNames)
                {
                    string templateFileName = Path.GetFileNameWithoutExtension(filePath);
                    try
                    {
                        string parameterTemplateXML = File.ReadAllText(filePath);

                        bool specialCharacterFound = false;
                        TemplateBase parameterTemplate =
                            ParametersTemplatesXMLUtility.ReadParametersTemplate(parameterTemplateXML,
                                Path.GetFileNameWithoutExtension(filePath), out specialCharacterFound);

                        // A template of any other type is reported as a bad file rather than
                        // added.
                        if (parameterTemplate.TemplateType != ParametersTemplateType.InvestigationObject)
                        {
                            badFiles.Add(templateFileName);
                            continue;
                        }
                        //check if template with same name already exists
                        if (Templates.Any(x => x.DisplayName == parameterTemplate.Name))
                        {
                            // Each duplicate replaces the message rather than appending to it. A
                            // non-empty bad-file list overwrites it again below, so at most one
                            // duplicate name is shown.
                            ParameterTemplatesNotificationMassage = string.Format(_sameFileNameMessagePattern, parameterTemplate.Name) + Environment.NewLine;
                            continue;
                        }

                        Guid id = Guid.NewGuid();
                        // The container entry and the list item share this id, which is how
                        // UnselectParameterTemplate later removes the matching container entry.
                        _dc.AddParameterTemplate(parameterTemplate.Name, parameterTemplate.TemplateType, parameterTemplateXML, id);
                        SelectedTemplateViewModel selectedParameterTemplate = new SelectedTemplateViewModel(id, parameterTemplate.Name, parameterTemplateXML, UnselectParameterTemplate);

                        Templates.Add(selectedParameterTemplate);
                        List<EventClass> parameterTemplateEvents = parameterTemplate.GetAllEvents().ToList();
                        if (parameterTemplateEvents.Count > 0)
                        {
                            // The group is built from the container's last parameter template. Its
                            // Id becomes GroupID and is matched against TemplateID when a template
                            // is unselected; passing false means no row is pre-filled.
                            TemplateEventsGroup.Add(new TemplateEventGroupViewModel(parameterTemplateEvents, _dc.ParameterTemplates.Last(), false));
                        }
                    }
                    catch (Exception e)
                    {
                        // A read or parse failure is logged and the file is counted as bad, and
                        // the loop continues with the remaining files.
                        badFiles.Add(templateFileName);
                        UILoggerUtils.Log($"{templateFileName}: {e.Message}", Data.Common.Log.LogLevel.Error, false);
                        continue;
                    }
                }

                if (badFiles.Count > 0)
                {
                    // Example: bad files "a" and "b" produce the pattern line followed by "a, b.".
                    ParameterTemplatesNotificationMassage = string.Format(_errorMessagePattern, EnumHelper.Description(ParametersTemplateType.InvestigationObject)) + Environment.NewLine;
                    for (int i = 0; i < badFiles.Count; i++)
                    {
                        if (i < badFiles.Count - 1)
                        {
                            ParameterTemplatesNotificationMassage += badFiles[i] + ", ";
                        }
                        else
                        {
                            ParameterTemplatesNotificationMassage += badFiles[i] + ".";
                        }
                    }
                }

                // The notification is raised whenever any group exists, which covers the case
                // where the first group was just added.
                if (TemplateEventsGroup.Count > 0)
                {
                    RaisePropertyChanged("TemplateContainsEvents");
                }
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e, false);
            }
        }

        /// <summary>
        /// Opens a single-file dialog in the export template directory and leaves parsing and
        /// storing to ParseLayoutTemplateFile.
        /// </summary>
        private void AddLayoutTemplate()
        {
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Title = TranslationManager.Instance.TranslateOrSetDefault("ExportBasedOnTemplateTask_Wizard_TemplateConfigurationPage_Dialog_AddInvestigationTemplate", "Add investigation template") as string;
                openFileDialog.DefaultExt = ".xml";
                openFileDialog.Filter = "Templates (*.xml)|*.xml";
                openFileDialog.InitialDirectory = Globals.GetExportTemplateDirectoryPath();

                openFileDialog.Multiselect = false;

                if (openFileDialog.ShowDialog() != true)
                    return;

                string filePath = openFileDialog.FileName;

                ParseLayoutTemplateFile(filePath);
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e, false);
            }
        }

        /// <summary>
        /// Reads and validates a layout template file, and on success replaces both LayoutTemplate
        /// and the container's layout entry. The error flag is reset first and set again on any
        /// parse failure inside the try. In that case the previous LayoutTemplate stays in place,
        /// and IsValid returns false.
        /// </summary>
        private void ParseLayoutTemplateFile(string filePath)
        {
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException();
            };

            // A read failure at this point propagates to the caller instead of setting
            // LayoutTemplateHasErrors.
            File.ReadAllText(filePath);

            string layoutTemplateFileName = Path.GetFileNameWithoutExtension(filePath);
            LayoutTemplateHasErrors = false;
            try
            {
                string layoutTemplateXML = File.ReadAllText(filePath);

                // This call serves only as validation: its result is discarded, and any exception
                // it throws marks the layout template as erroneous.
                WordTemplateXMLUtility.ReadWordTemplate(layoutTemplateXML);

                LayoutTemplate = new SelectedLayoutTemplateViewModel(layoutTemplateFileName, layoutTemplateXML);
                _dc.LayoutTemplate = new LayoutTemplateData { Name = layoutTemplateFileName, Xml = layoutTemplateXML };
                RaisePropertyChanged("LayoutTemplate");
            }
            catch (Exception e)
            {
                LayoutTemplateHasErrors = true;
                UILoggerUtils.Log($"{layoutTemplateFileName}: {e.Message}", Data.Common.Log.LogLevel.Error, false);
            }
        }

        /// <summary>
        /// Removes the template from the list and the container, then drops the event group whose
        /// GroupID equals its TemplateID. TemplateContainsEvents is notified only when a group was
        /// actually removed.
        /// </summary>
        private void UnselectParameterTemplate(SelectedTemplateViewModel obj)
        {
            if (Templates != null && Templates.Count > 0)
            {
                Templates.Remove(obj);
                _dc.RemoveParameterTemplate(obj.TemplateID);
            }
            if (TemplateEventsGroup != null && TemplateEventsGroup.Count > 0)
            {
                TemplateEventGroupViewModel templateEventToRemove = TemplateEventsGroup.FirstOrDefault(x => x.GroupID == obj.TemplateID);

                if (templateEventToRemove != null)
                {
                    TemplateEventsGroup.Remove(templateEventToRemove);
                    RaisePropertyChanged(nameof(TemplateContainsEvents));
                }
            }
        }
    }
}
