/*
 * Represents one named group of parameter tree nodes with a check box and a group data-source
 * choice. Checking or unchecking the group pushes the enabled state down to every component node.
 * Choosing Calc or Fetch pushes that source type to every node. Any check change, or an update
 * reported by a node, raises UpdateGroupValueEvent so the owner can rebuild and store the whole
 * selection.
 */
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration.ConfigurationGroup.ParametersSelection.TreeItems;
using FENROBEX.Data.Configurations.ConfigurationGroups.ParametersSelection;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;


namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    public class ParametersGroupViewModel : NotificationObject
    {
        #region Fields
        private string _displayName;
        private bool _isSelected;
        private bool _isExpanded;
        private DataSourceTypeEnum _selectedGroupAction;
        private ParameterGroupTypeEnum _groupCode;

        #endregion

        #region Events
        /// <summary>
        /// Raised with no arguments whenever the check state changes or a component node reports a
        /// value update; owners subscribe after construction.
        /// </summary>
        public event Action UpdateGroupValueEvent;
        #endregion

        #region Properties

        /// <summary>
        /// Setting the code also sets DisplayName from the enum's description.
        /// </summary>
        public ParameterGroupTypeEnum GroupCode
        {
            get
            {
                return _groupCode;
            }
            set
            {
                _groupCode = value;
                this.DisplayName = _groupCode.Description();
            }
        }

        /// <summary>
        /// Raises no change notification, so a change made after binding won't reach the view.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return _displayName;
            }
            set
            {
                _displayName = value;    
            }
        }

        public ObservableCollection<BaseParametersTreeItemViewModel> ComponentsNodes
        {
            get;set;
        }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        public bool IsExpanded
        {
            get
            {
                return _isExpanded;
            }
            set
            {
                _isExpanded = value;
                RaisePropertyChanged("IsExpanded");
            }
        }

        #region Checked Support
        /// <summary>
        /// Starts as true; the constructor then overwrites it with isGroupChecked.
        /// </summary>
        private bool _isChecked = true;
        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                _isChecked = value;
                RaisePropertyChanged("IsChecked");

                // Nodes are told only when there are some, but UpdateValue still fires for an
                // empty group.
                if (ComponentsNodes != null && ComponentsNodes.Count > 0)
                {
                    SetComponentsNodesEnablingValue(_isChecked);
                }

                UpdateValue();
            }
        }

        #endregion

        /// <summary>
        /// Computed on each read from AvailableFetchingMethods, which raises no notification, so a
        /// bound list won't refresh by itself when that property changes.
        /// </summary>
        public IEnumerable<ValueAndDescription> AviableGroupActions
        {
            get
            {
                return GetAviableGroupActionsAccourdingToAvailableFetchingMethods();
            }
        }

        public AvailableFetchingMethodsEnum AvailableFetchingMethods
        {
            get;
            set;
        }

        /// <summary>
        /// True for every fetching method except NoFetchNoCalc; the setter is empty, so assigning
        /// has no effect.
        /// </summary>
        public Boolean DoAvailableFetchingMethodsSelectorOn
        {
            get
            {
                if (AvailableFetchingMethods != AvailableFetchingMethodsEnum.NoFetchNoCalc)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            private set { }
        }

        /// <summary>
        /// Stores the value and raises notification before DoActionAccourdingToType runs, so a
        /// value other than Calc or Fetch is already stored when it throws.
        /// </summary>
        public DataSourceTypeEnum SelectedGroupAction
        {
            get
            {
                return _selectedGroupAction;
            }
            set
            {
                _selectedGroupAction = value;
                RaisePropertyChanged("SelectedGroupAction");
                DoActionAccourdingToType();
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Subscribes to every node before setting IsChecked, so the enabling value reaches them.
        /// The UpdateValue call made by IsChecked has no listener yet, because nobody can subscribe
        /// before the constructor returns. SelectedGroupAction is set to Calc last, which sets Calc
        /// on all nodes whatever availableFetchingMethods allows.
        /// </summary>
        public ParametersGroupViewModel(ParameterGroupTypeEnum groupCode, AvailableFetchingMethodsEnum availableFetchingMethods, bool isGroupChecked, DataSourceTypeEnum dataSourceType, List<BaseParametersTreeItemViewModel> components)
        {
            this.GroupCode = groupCode;
            this.ComponentsNodes = new ObservableCollection<BaseParametersTreeItemViewModel>(components);
            foreach (var componentNode in ComponentsNodes)
            {
                componentNode.UpdateParameterValueEvent += treeItem_UpdateParameterValueEvent;
            }

            IsChecked = isGroupChecked;
            AvailableFetchingMethods = availableFetchingMethods;
            SelectedGroupAction = DataSourceTypeEnum.Calc;
        }

        private void treeItem_UpdateParameterDataSourceType()
        {
           
        }

        private void treeItem_UpdateParameterValueEvent()
        {
            UpdateValue();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Example: OnlyFetch returns every DataSourceTypeEnum value with its description except
        /// Calc. FetchAndCalc returns all of them, NoFetchNoCalc returns an empty list, and any
        /// other value throws.
        /// </summary>
        private IEnumerable<ValueAndDescription> GetAviableGroupActionsAccourdingToAvailableFetchingMethods()
        {
            switch (AvailableFetchingMethods)
            {
                case AvailableFetchingMethodsEnum.NoFetchNoCalc:
                    {
                        return new List<ValueAndDescription>();
                    }
                case AvailableFetchingMethodsEnum.OnlyFetch:
                    {
                        // The HashSet drops duplicates, as judged by ValueAndDescription equality,
                        // before the Calc entry is removed.
                        HashSet<ValueAndDescription> item = new HashSet<ValueAndDescription>(
                            EnumHelper.GetAllValuesAndDescriptions<DataSourceTypeEnum>());
                        item.RemoveWhere(x => (DataSourceTypeEnum)x.Value == DataSourceTypeEnum.Calc);
                        return item;
                    }
                case AvailableFetchingMethodsEnum.OnlyCalc:
                    {
                        HashSet<ValueAndDescription> item = new HashSet<ValueAndDescription>(
                            EnumHelper.GetAllValuesAndDescriptions<DataSourceTypeEnum>());
                        item.RemoveWhere(x => (DataSourceTypeEnum)x.Value == DataSourceTypeEnum.Fetch);
                        return item;
                    }
                case AvailableFetchingMethodsEnum.FetchAndCalc:
                    {
                        return EnumHelper.GetAllValuesAndDescriptions<DataSourceTypeEnum>();
                    }
                default:
                    {
                        throw new NotSupportedException("AvailableFetchingMethods not supported");
                    }
            }
        }

        private void SetComponentsNodesEnablingValue(bool isEnable)
        {
            foreach (var component in ComponentsNodes)
            {
                component.SetChildrenEnablingValue(isEnable);
            }
        }

        /// <summary>
        /// Does nothing when nobody has subscribed.
        /// </summary>
        protected void UpdateValue()
        {
            if (UpdateGroupValueEvent != null)
            {
                UpdateGroupValueEvent();
            }
        }

        private void DoActionAccourdingToType()
        {
            switch (_selectedGroupAction)
            {
                case DataSourceTypeEnum.Calc:
                    SetDataSourceTypeToAllGroupMembers(DataSourceTypeEnum.Calc);
                    break;
                case DataSourceTypeEnum.Fetch:
                    SetDataSourceTypeToAllGroupMembers(DataSourceTypeEnum.Fetch);
                    break;
                default:
                    throw new NotSupportedException("Group Action Type Not Supported");
            }
        }

        /// <summary>
        /// Applies the same type to each top-level component node.
        /// </summary>
        private void SetDataSourceTypeToAllGroupMembers(DataSourceTypeEnum sourceType)
        {
            foreach (var component in ComponentsNodes)
            {
                component.SetSourceDataType(sourceType);
            }
        }

        #endregion
    }
}
