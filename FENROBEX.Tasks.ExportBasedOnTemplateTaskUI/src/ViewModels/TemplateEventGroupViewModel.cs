/*
 * Groups the events of one parameter template into rows, one TemplateEventViewModel per event. All
 * rows share that template's ParameterTemplateData, so an event template picked in any row is
 * stored in its EventsToTemplateMap. GroupID copies the data's Id, which is how the configuration
 * page finds the group when the template is removed. In edit mode each row is pre-filled from the
 * existing map entry. The group is valid only when every row is valid, and checking stops at the
 * first invalid row.
 */
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Tasks.ExportBasedOnTemplateCommon.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using FENROBEX.CommonUI.Template;

namespace FENROBEX.Tasks.ExportBasedOnTemplateTaskUI.ViewModels
{
    public class TemplateEventGroupViewModel : BaseNamedViewModel
    {
        private ParameterTemplateData _parameterTemplateData;
        private List<EventClass> _events;

        private ParameterTemplateData _templateData;

        public TemplateEventGroupViewModel(List<EventClass> events, ParameterTemplateData parameterTemplateData, bool isInEditMode) : base(parameterTemplateData.Name)
        {
            _parameterTemplateData = parameterTemplateData;
            _events = events;
            _templateData = parameterTemplateData;
            GroupID = parameterTemplateData.Id;
            EventsTemplates = new ObservableCollection<TemplateEventViewModel>();
            foreach (EventClass eventClass in events)
            {
                TemplateEventViewModel templateEvent = new TemplateEventViewModel(eventClass, parameterTemplateData);
                if (isInEditMode)
                {
                    EventTemplateData eventTemplateData = null;
                    if (parameterTemplateData.EventsToTemplateMap.TryGetValue(eventClass, out eventTemplateData))
                    {
                        // The pre-filled item gets a new id and no removal callback.
                        templateEvent.SelectedEventTemplate = new SelectedTemplateViewModel(Guid.NewGuid(), eventTemplateData.Name, eventTemplateData.TemplateXml,null);
                    }
                }
                EventsTemplates.Add(templateEvent);
            }
        }

        public Guid GroupID { get; private set; }
        public ObservableCollection<TemplateEventViewModel> EventsTemplates { get; private set; }

        public bool IsValid()
        {
            bool result = true;
            foreach (TemplateEventViewModel item in EventsTemplates)
            {
                result &= item.IsValid();
                if (!result)
                    return result;
            }
            return result;
        }
    }
}
