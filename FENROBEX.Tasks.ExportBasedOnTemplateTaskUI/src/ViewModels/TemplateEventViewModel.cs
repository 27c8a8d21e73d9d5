/*
 * Represents one event of a parameter template, named by the event's description, and lets the
 * user attach an event template file to it. The chosen file is read and parsed, and only a PQEvent
 * template is accepted. An accepted template becomes SelectedEventTemplate and is written into the
 * shared ParameterTemplateData's EventsToTemplateMap under this event. A failure clears the
 * selection and sets TemplateHasErrors, which keeps IsValid false until a good file is chosen.
 */
using System;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Win32;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Tasks.ExportBasedOnTemplateCommon.Data;
using FENROBEX.Translator;
using System.IO;
using FENROBEX.CommonUI.Template;

namespace FENROBEX.Tasks.ExportBasedOnTemplateTaskUI.ViewModels
{
    public class TemplateEventViewModel : BaseNamedViewModel
    {
        private bool _templateHasErrors;

        private SelectedTemplateViewModel _selectedTemplateVM;
        private ParameterTemplateData _parameterTemplateData;

        public TemplateEventViewModel(EventClass eventc, ParameterTemplateData parameterTemplateData) : base(EnumHelper.Description(eventc))
        {
            EventType = eventc;
            _parameterTemplateData = parameterTemplateData;
            AddTemplateCommand = new DelegateCommand(SelectEventTemplate);
        }

        public EventClass EventType { get; private set; }

        public bool TemplateHasErrors
        {
            get { return _templateHasErrors; }
            private set
            {
                _templateHasErrors = value;
                RaisePropertyChanged(nameof(TemplateHasErrors));
            }
        }
        public SelectedTemplateViewModel SelectedEventTemplate
        {
            get { return _selectedTemplateVM; }
            internal set
            {
                _selectedTemplateVM = value; RaisePropertyChanged("SelectedEventTemplate");
                if (_selectedTemplateVM != null)
                {
                    _selectedTemplateVM.FireChanges();
                }
            }
        }

        public DelegateCommand AddTemplateCommand { get; private set; }

        /// <summary>
        /// A row counts as valid only when it has a selected template and the last attempt raised
        /// no error. A freshly built row without pre-fill is therefore invalid.
        /// </summary>
        public bool IsValid()
        {
            return !_templateHasErrors && (SelectedEventTemplate != null);
        }

        private void SelectEventTemplate()
        {
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Title = TranslationManager.Instance.TranslateOrSetDefault("ExportBasedOnTemplateTask_Wizard_TemplateConfigurationPage_SelecteTemplate", "Select template") as string;
                openFileDialog.DefaultExt = ".xml";
                openFileDialog.Filter = "Templates (*.xml) | *.xml";
                openFileDialog.InitialDirectory = Globals.GetEventsTemplateDirectoryPath();
                // Multiselect is enabled, but only FileName is read, which is the first selected
                // file.
                openFileDialog.Multiselect = true;

                if (openFileDialog.ShowDialog() != true)
                    return;

                string filePath = openFileDialog.FileName;
                string templateName = Path.GetFileNameWithoutExtension(filePath);
                try
                {
                    string eventTemplateXML = File.ReadAllText(filePath);

                    bool specialCharacterFound = false;
                    // The error flag is reset before parsing, so an earlier failure does not
                    // persist after a good file is chosen.
                    TemplateHasErrors = false;
                    TemplateBase eventTemplate =
                        ParametersTemplatesXMLUtility.ReadParametersTemplate(eventTemplateXML,
                            Path.GetFileNameWithoutExtension(filePath), out specialCharacterFound);
                    if (eventTemplate.TemplateType != ParametersTemplateType.PQEvent)
                    {
                        // Throwing here sends a wrong template type through the same catch as read
                        // and parse errors.
                        throw new Exception("Chosen template file type " + EnumHelper.Description(eventTemplate.TemplateType) +
                                            " is not Event");
                    }
                    SelectedEventTemplate = new SelectedTemplateViewModel(Guid.NewGuid(), templateName, eventTemplateXML, null);

                    // The indexer adds or replaces the entry, so choosing again for the same event
                    // overwrites the earlier template.
                    _parameterTemplateData.EventsToTemplateMap[EventType] = new EventTemplateData { Name = templateName, Type = EventType, TemplateXml = eventTemplateXML };
                }
                catch (Exception e)
                {
                    // On failure the row loses its selection, but a map entry written by an
                    // earlier success is left as it was.
                    SelectedEventTemplate = null;
                    TemplateHasErrors = true;
                    UILoggerUtils.Log($"{templateName}: {e.Message}", Data.Common.Log.LogLevel.Error, false);
                }
            }
            catch (Exception e)
            {
                // Failures outside the file handling, such as in the dialog itself, are only
                // logged and leave the row unchanged.
                UILoggerUtils.LogException(e, false);
            }
        }
    }
}
