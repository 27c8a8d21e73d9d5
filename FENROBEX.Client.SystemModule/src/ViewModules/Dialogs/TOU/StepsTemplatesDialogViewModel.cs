/*
 * Lets the user pick one of the stored step templates. The constructor keeps only RageRecordData
 * entries, sorted by name, and preselects the first. Apply and Cancel set Result to true or false
 * and raise RequestClose, so the caller reads Result and SelectedSteps afterwards. Deleting by
 * name removes the template from the list passed in by the caller as well as from the displayed
 * list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.TOU.Item;

namespace FENROBEX.Client.SystemModule.ViewModules.Dialogs.TOU
{
    public class StepsTemplatesDialogViewModel : NotificationObject, ICloseViewModel
    {
        private RageRecordData _selectedSteps;
        private ObservableCollection<RageRecordData> _stepsList;
        private List<BaseRecordData> _templatesList;

        public bool Result { get; set; }

        public ObservableCollection<RageRecordData> StepsList
        {
            get { return _stepsList; }
            set
            {
                _stepsList = value;
                RaisePropertyChanged(() => StepsList);
            }
        }

        public RageRecordData SelectedSteps
        {
            get { return _selectedSteps; }
            set
            {
                _selectedSteps = value;
                RaisePropertyChanged(() => SelectedSteps);
            }
        }

        public StepsTemplatesDialogViewModel(List<BaseRecordData> templatesList)
        {
            _stepsList = new ObservableCollection<RageRecordData>();

            // Where already filters to RageRecordData, so the type check inside always passes.
            foreach (var item in templatesList.Where(x => x is RageRecordData).OrderBy(x => x.Name))
            {
                if (item is RageRecordData)
                {
                    var recordData = item as RageRecordData;
                    _stepsList.Add(recordData);
                }
            }
            // Holds the caller's list itself, so deletions below also change it for the caller.
            _templatesList = templatesList;

            if (_stepsList.Count > 0)
                _selectedSteps = _stepsList.First();

            CancelCommand = new DelegateCommand(Cancel);
            ApplyCommand = new DelegateCommand(Apply);
            DeleteStepsTemplateTOUCommand = new DelegateCommand<string>(param => { DeleteStepsTemplate(param); });
        }

        public void Cancel()
        {
            Result = false;
            Close();
        }

        public void DeleteStepsTemplate(string obj)
        {
            if (obj == null|| obj==null)
                return;

            var name = obj as string;

            // RemoveAll drops every template with that name, of any record type, while only the
            // first matching entry is taken out of StepsList.
            _templatesList.RemoveAll(x => x.Name == name);

            foreach (var item in StepsList)
            {
                if (item.Name == name)
                {
                    // Breaking right after Remove stops the enumeration before it continues over
                    // the changed collection.
                    StepsList.Remove(item);
                    break;
                }
            }

            // Deleting the last step template closes the dialog as a cancel with Result false;
            // otherwise the first remaining entry becomes selected.
            if (StepsList.Count == 0)
            {
                Cancel();
            }
            else
                SelectedSteps = StepsList[0];
        }

        public void Apply()
        {
            Result = true;
            Close();
        }

        public DelegateCommand CancelCommand { get; set; }
        public DelegateCommand ApplyCommand { get; set; }
        public DelegateCommand<string> DeleteStepsTemplateTOUCommand { get; set; }

        #region ICloseViewModel

        public bool CanClose
        {
            get { return true; }
        }

        public void Close()
        {
            if (RequestClose != null)
            {
                RequestClose(this, EventArgs.Empty);
            }
        }

        public event EventHandler RequestClose;

        #endregion ICloseViewModel
    }
}
