/*
 * Edits the solution-level settings (name, network nominal voltage and chosen line diagram)
 * together with a list of group view models, and reports validation and change state. The
 * constructor records Old baselines and, when a diagram ID is given, picks the matching diagram
 * from the supplied list. Toolbar commands add groups under the lowest unused ID and remove the
 * selected group. IsConfigurationChanged compares solution fields and group count with their
 * baselines and then asks each group. Validation follows the same pattern as the group view model:
 * the indexer and HasInvalidValues both call ValidateProperty, which updates ErrorMessage.
 */
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Client.Infrastructers.Commands;
using FENROBEX.Client.Infrastructers.ViewModels.Overview;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage;
using FENROBEX.Data.ElectricalDiagram;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    public class SolutionConfigurationViewModel : NotificationObject, IDataErrorInfo
    {
        private string _solutionName;
        private string _networkNominalVoltage;
        private ObservableCollection<GroupConfigurationViewModel> _groupList;
        private GroupConfigurationViewModel _selectedGroup;

        private int _id;

        private ObservableCollection<ComponentWithFeederViewModel> _availableComponentWithFeeder;

        private string _errorMessage;

        private BaseNamedViewModel _selectedLineDiagram;
        private BaseNamedViewModel _oldSelectedLineDiagram;

        /// <summary>
        /// GroupsList starts empty and NumberOfInitialGroups stays 0 unless a caller sets it, so
        /// IsConfigurationChanged counts any group present as a change until that baseline count is
        /// assigned.
        /// </summary>
        public SolutionConfigurationViewModel( int id, string solutionName, ObservableCollection<ComponentWithFeederViewModel> availableComponentWithFeeders, float networkNominalVoltage = 0, ObservableCollection<BaseNamedViewModel> availableLineDiagrams = null, Guid? selectedLineDiagram = default(Guid?))
        {
            ID = id;

            SolutionName = solutionName;

            GroupsList = new ObservableCollection<GroupConfigurationViewModel>();

            // Formatted with the current culture, the same culture float.TryParse uses during
            // validation; the Old copy below takes this exact text.
            NetworkNominalVoltage = networkNominalVoltage.ToString();

            OldNetworkNominalVoltage = NetworkNominalVoltage;
            OldSolutionName = SolutionName;

            // The add command is given no enable check, while the delete command is given
            // IsRowSelected, which is true only while a group is selected.
            ToolBarValuesCommands = new List<ICommand>
            {
                new ToolbarCommand(AddNewGroup, null, ToolbarButtonType.Add),
                new ToolbarCommand(RemoveGroup, IsRowSelected, ToolbarButtonType.Delete),
            };

            AvailableComponentWithFeeders = availableComponentWithFeeders;
            AvailableLineDiagrams = availableLineDiagrams;

            // Only items that are LineDiagramItemViewModel<ElectricalDiagram> whose diagram ID
            // equals a given, non-empty ID are chosen; with no ID, an empty ID or no match,
            // SelectedLineDiagram stays null. If several items match, the last one wins, and the
            // baseline is set to the same item so an unchanged choice compares equal.
            if (availableLineDiagrams != null)
            {
                foreach (var item in availableLineDiagrams)
                {
                    LineDiagramItemViewModel<ElectricalDiagram> item2 = item as LineDiagramItemViewModel<ElectricalDiagram>;
                    if (item2 != null && selectedLineDiagram.HasValue && selectedLineDiagram.Value != Guid.Empty && selectedLineDiagram.Value == item2.Diagram.ID)
                    {
                        SelectedLineDiagram = item;
                        OldSelectedLineDiagram = SelectedLineDiagram;
                    }
                }
            }
        }

        private bool IsRowSelected()
        {
            if (this.SelectedGroup != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The new group gets the lowest free ID and the caption joined to it with an underscore:
        /// with IDs 1 and 3 taken and the caption "Group", it becomes ID 2 named "Group_2". It
        /// shares this view model's feeder list.
        /// </summary>
        public void AddNewGroup()
        {
            var newID = GetFirstAvailableID();
            var name = TranslationManager.Instance.TranslateOrSetDefault("System_Solution_GroupCaption", "Group");
            if (GroupsList != null)
            {
                GroupsList.Add(new GroupConfigurationViewModel(newID, string.Format("{0}_{1}", name, newID), AvailableComponentWithFeeders));
            }
            // Raises PropertyChanged for GroupsList itself as well, on top of the collection's own
            // change event, so bindings on the property re-read it.
            RaisePropertyChanged("GroupsList");
         
        }

        /// <summary>
        /// Counts up from 1 until it finds an ID not in use, so gaps are reused: IDs {1,2,4} give
        /// 3, {2,3} give 1, and an empty list gives 1. Zero and negative IDs never block anything
        /// because the search starts at 1.
        /// </summary>
        public int GetFirstAvailableID()
        {
            List<int> idList = new List<int>();
            foreach (var item in GroupsList)
            {
                idList.Add(item.ID);
            }

            int i = 1;
            while (idList.Contains(i))
            {
                i++;
            }

            return i;
        }

        /// <summary>
        /// Does nothing to the list when no group is selected or the selection is not in it;
        /// SelectedGroup is not reset here.
        /// </summary>
        public void RemoveGroup()
        {
            if (SelectedGroup != null)
            {
                if (GroupsList != null && GroupsList.Contains(SelectedGroup))
                {
                    GroupsList.Remove(SelectedGroup);
                }
            }
            RaisePropertyChanged("GroupsList");
        }

        #region IDataErrorInfo

        /// <summary>
        /// Error property
        /// </summary>
        public string Error { get { return null; } }

        /// <summary>
        /// Checks whether any validated property holds an invalid value
        /// </summary>
        /// <returns>True if at least one property is invalid</returns>
        public bool HasInvalidValues()
        {
            // Only the two solution-level fields are checked here; the groups' own
            // HasInvalidValues is not called.
            List<string> propertyNames = new List<string>();
            propertyNames.Add("SolutionName");
            propertyNames.Add("NetworkNominalVoltage");

            foreach (var propName in propertyNames)
            {
                if (!string.IsNullOrEmpty(ValidateProperty(propName)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Validation of data for propertyName argument
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                // Data binding calls this per bound property; null means valid, and that includes
                // property names with no rule.
                return ValidateProperty(columnName);
            }
        }

        /// <summary>
        /// Clears ErrorMessage, then returns the translated message for the first broken rule, or
        /// null when the property passes.
        /// </summary>
        private string ValidateProperty(string columnName)
        {
            ErrorMessage = string.Empty;

            // validate property by property name
            switch (columnName)
            {
                case "SolutionName":
                    if (string.IsNullOrEmpty(this.SolutionName))
                    {
                        ErrorMessage = TranslationManager.Instance.TranslateOrSetDefault(
                            "Inf_InputValidation_NullIsNotAllowed", "Null is not allowed");
                        return ErrorMessage;
                    }
                    break;
                case "NetworkNominalVoltage":
                    if (string.IsNullOrEmpty(this.NetworkNominalVoltage))
                    {
                        ErrorMessage = TranslationManager.Instance.TranslateOrSetDefault(
                            "Inf_InputValidation_NullIsNotAllowed", "Null is not allowed");
                        return ErrorMessage;
                    }
                    else
                    {
                        float val;
                        // Any number the current culture parses is accepted, including negatives
                        // and 0, which is also the constructor's default.
                        if (!(float.TryParse(NetworkNominalVoltage, out val)))
                        {
                            ErrorMessage = TranslationManager.Instance.TranslateOrSetDefault(
                                "Inf_InputValidation_ValueShouldBeNumeric", "Should be numeric");
                            return ErrorMessage;
                        }
                    }
                    break;
                default:
                    break;
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Written, with notification, on every validation call, so it shows the message for the
        /// most recently checked property or is empty.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
            set
            {
                _errorMessage = value;
                RaisePropertyChanged("ErrorMessage");
            }
        }

        public IEnumerable<ICommand> ToolBarValuesCommands
        {
            get;
            protected set;
        }

        public int ID
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
                RaisePropertyChanged("ID");
            }
        }

        /// <summary>
        /// Baseline group count for IsConfigurationChanged; nothing in this class sets it, so
        /// whoever fills GroupsList has to set it to match.
        /// </summary>
        public int NumberOfInitialGroups { get; set; }

        public string SolutionName
        {
            get
            {
                return _solutionName;
            }
            set
            {
                _solutionName = value;
                RaisePropertyChanged("SolutionName");
            }
        }

        public string OldSolutionName { get; set; }

        // Network Nominal Voltage
        public string NetworkNominalVoltage
        {
            get
            {
                return _networkNominalVoltage;
            }
            set
            {
                _networkNominalVoltage = value;
                RaisePropertyChanged("NetworkNominalVoltage");
            }
        }

        public string OldNetworkNominalVoltage { get; set; }

        public ObservableCollection<BaseNamedViewModel> AvailableLineDiagrams
        {
            get;
            set;
        }

        public BaseNamedViewModel SelectedLineDiagram
        {
            get
            {
                return _selectedLineDiagram;
            }
            set
            {
                _selectedLineDiagram = value;
                RaisePropertyChanged("SelectedLineDiagram");
            }
        }

        /// <summary>
        /// Set by the constructor only when a diagram matched; the setter raises no notification
        /// because it is a comparison baseline.
        /// </summary>
        public BaseNamedViewModel OldSelectedLineDiagram
        {
            get
            {
                return _oldSelectedLineDiagram;
            }
            set
            {
                _oldSelectedLineDiagram = value;
            }
        }


        /// <summary>
        /// The setter raises no notification, and groups already created keep the list they were
        /// given.
        /// </summary>
        public ObservableCollection<ComponentWithFeederViewModel> AvailableComponentWithFeeders
        {
            get
            {
                return _availableComponentWithFeeder;
            }
            set
            {
                _availableComponentWithFeeder = value;
            }
        }

        public ObservableCollection<GroupConfigurationViewModel> GroupsList
        {
            get
            {
                return _groupList;
            }
            set
            {
                _groupList = value;
                RaisePropertyChanged("GroupsList");
            }
        }

        public GroupConfigurationViewModel SelectedGroup
        {
            get
            {
                return _selectedGroup;
            }
            set
            {
                _selectedGroup = value;
                RaisePropertyChanged("SelectedGroup");
            }
        }

        /// <summary>
        /// Returns false when GroupsList is null. Otherwise it checks in order: group count,
        /// voltage text and name text against their baselines, then the diagram selection, then
        /// each group. For example, a baseline of 2 groups with 3 present returns true at the first
        /// test. A diagram counts as changed when both old and new are set and differ by Equals, or
        /// when one is chosen where none was before.
        /// </summary>
        public bool IsConfigurationChanged()
        {
            if (GroupsList != null)
            {
                if (this.NumberOfInitialGroups != GroupsList.Count ||
                    !NetworkNominalVoltage.Equals(this.OldNetworkNominalVoltage) ||
                    !this.SolutionName.Equals(this.OldSolutionName))
                {
                    return true;
                }
                else
                {
                    if ((OldSelectedLineDiagram != null && SelectedLineDiagram != null && !OldSelectedLineDiagram.Equals(SelectedLineDiagram)) ||
                        (SelectedLineDiagram != null && OldSelectedLineDiagram == null))
                    {
                        return true;
                    }

                    // An empty list gets here only when the count, texts and diagram all match
                    // their baselines, and it then reports no change.
                    if (GroupsList.Count > 0)
                    {
                        foreach (var item in GroupsList)
                        {
                            if (item.IsConfigurationChanged())
                            {
                                return true;
                            }
                        }
                        return false;
                    }
                    return false;
                }
            }
            return false;
        }
    }
}
