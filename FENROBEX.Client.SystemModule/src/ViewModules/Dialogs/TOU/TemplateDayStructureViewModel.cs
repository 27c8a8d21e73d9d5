/*
 * Shows the daily templates from the data model as DaySetViewModels sorted by name, and adds or
 * removes templates so that the model's TemplatesList and DaySetList change together.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using FENROBEX.Client.SystemModule.Data.TOU;
using FENROBEX.Client.SystemModule.ViewModules.TOUViewModels;
using FENROBEX.Data.TOU.Item;

namespace FENROBEX.Client.SystemModule.ViewModules.Dialogs.TOU
{
    public class TemplateDayStructureViewModel : DayStructureBaseViewModel
    {
        public DataModel DataContainer { get; set; }
        public ObservableCollection<DaySetViewModel> DaySetList { get; private set; }
        public DaySetViewModel SelectedDaySet { get; set; }

        public TemplateDayStructureViewModel(DataModel dataContainer) : base(dataContainer)
        {
            DataContainer = dataContainer;
            DaySetList = new ObservableCollection<DaySetViewModel>();

            foreach (var item in DataContainer.TemplatesList.OrderBy(x => x.Name))
            {
                if (item is DailyRecordData)
                {
                    var daySetViewModel = new DaySetViewModel(DataContainer, item as DailyRecordData);
                    DaySetList.Add(daySetViewModel);
                }
            }
        }

        public void AddTemplate(string name, List<DayPartData> dayPartsList)
        {
            // A new list of new DayPartData objects built from the given parts keeps the template
            // from sharing the caller's list.
            List<DayPartData> list = new List<DayPartData>();

            foreach (var item in dayPartsList)
            {
                list.Add(new DayPartData(item));
            }

            var recordData = new DailyRecordData(name, list);
            var daySetViewModel = new DaySetViewModel(DataContainer, recordData);

            _dataModel.TemplatesList.Add(recordData);
            DaySetList.Add(daySetViewModel);
            // Rebuilds the collection sorted by name, replacing the instance, which is why the
            // property change is raised.
            DaySetList = new ObservableCollection<DaySetViewModel>(DaySetList.OrderBy(x => x.Name).ToList());
            RaisePropertyChanged("DaySetList");
        }

        public void RemoveTemplate(DaySetViewModel daySet)
        {
            // A null selection is ignored.
            if (daySet != null)
            {
                _dataModel.RemoveTemplate(daySet.RecordData);
                DaySetList.Remove(daySet);
                RaisePropertyChanged("DaySetList");
            }
        }
    }
}
