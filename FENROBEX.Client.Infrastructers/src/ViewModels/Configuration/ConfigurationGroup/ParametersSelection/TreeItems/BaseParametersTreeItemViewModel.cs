/*
 * View models for the nodes of the parameters-selection tree: an abstract base, a checkable
 * parameter node and a grouping sub-header node. Change notifications from any node climb the
 * Parent chain to the topmost BaseParametersTreeItemViewModel and raise that node's events, so
 * listeners subscribe at the root. Checking a parameter cascades an enabled state down its
 * subtree. SetSourceDataType pushes one data source type down the subtree. The data source types
 * offered for a parameter are derived from its AvailableFetchingMethods.
 */
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Data.Configurations.ConfigurationGroups.ParametersSelection;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using FENROBEX.Translator;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration.ConfigurationGroup.ParametersSelection.TreeItems
{
    public abstract class BaseParametersTreeItemViewModel : TreeItemViewModel
    {
        private ParameterGroupTypeEnum _itemCode;
        /// <summary>
        /// BaseParent is separate from the Parent used for notifications. Enabling decisions
        /// consult BaseParent only.
        /// </summary>
        public BaseParametersTreeItemViewModel BaseParent { get; set; }

        public ParameterGroupTypeEnum ItemCode
        {
            get { return _itemCode; }
            set
            {
                _itemCode = value;
                // Assigning a code also refreshes DisplayName from the enum value's description.
                this.DisplayName = FENROBEX.Translator.EnumHelper.Description(_itemCode);
            }
        }

        /// <summary>
        /// Handlers only run when attached to the root node of the chain. A handler on an inner
        /// node is skipped, because NotifyChangeInConfigurations raises the event on the root.
        /// </summary>
        public event Action UpdateParameterValueEvent;

        public void NotifyChangeInConfigurations()
        {
            var node = this as BaseParametersTreeItemViewModel;
            // The climb stops at the first Parent that is null or not a
            // BaseParametersTreeItemViewModel. For example, a parameter under a sub-header whose
            // Parent is null raises the event on the sub-header.
            while (node.Parent as BaseParametersTreeItemViewModel != null)
            {
                node = node.Parent as BaseParametersTreeItemViewModel;
            }
            node.UpdateValue();
        }

        public event Action UpdateParameterDataSourceType;

        public void NotifyChangeInDataSourceType()
        {
            var node = this as BaseParametersTreeItemViewModel;
            while (node.Parent as BaseParametersTreeItemViewModel != null)
            {
                node = node.Parent as BaseParametersTreeItemViewModel;
            }
            node.UpdateDataSourceType();
        }

        private void UpdateValue()
        {
            // The event field is null while nothing is subscribed, hence the check.
            if (UpdateParameterValueEvent != null)
            {
                UpdateParameterValueEvent();
            }
        }

        private void UpdateDataSourceType()
        {
            if (UpdateParameterDataSourceType != null)
            {
                UpdateParameterDataSourceType();
            }
        }

        public abstract void SetChildrenEnablingValue(bool enabling);

        public abstract void SetSourceDataType(DataSourceTypeEnum sourceType);

        public abstract bool IsNodeChecked();
    }


    public class ParameterTreeItemViewModel : BaseParametersTreeItemViewModel
    {
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                this.RaisePropertyChanged("IsChecked");
                // On unchecking, this sets IsEnabled to false on this node and on all its
                // descendants. The next line then re-enables the node itself, so it stays
                // clickable while its subtree is disabled.
                SetChildrenEnablingValue(_isChecked);
                this.IsEnabled = true;
                // The notification runs after the enable cascade, so root listeners see the
                // updated states.
                NotifyChangeInConfigurations();
            }
        }
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                this.RaisePropertyChanged("IsEnabled");
            }
        }
        public System.Collections.Generic.IEnumerable<ValueAndDescription> DataSourceTypes
        {
            get
            {
                // The list is recomputed on every read. No change notification is raised for it
                // when AvailableFetchingMethods changes.
                return GetDataSourceTypesAccourdingToAvailableFetchingMethods();
            }
        }
        public AvailableFetchingMethodsEnum AvailableFetchingMethods { get; set; }
        public bool DoAvailableFetchingMethodsSelectorOn
        {
            get
            {
                // True for every fetching method except NoFetchNoCalc. The private setter ignores
                // its value.
                if (AvailableFetchingMethods != AvailableFetchingMethodsEnum.NoFetchNoCalc)
                    return true;
                return false;
            }
            private set { }
        }
        public DataSourceTypeEnum SelectedDataSourceType
        {
            get { return _selectedDataSourceType; }
            set
            {
                _selectedDataSourceType = value;
                this.RaisePropertyChanged("SelectedDataSourceType");
                // Each assignment raises both root events, data-source first and configurations
                // second.
                NotifyChangeInDataSourceType();
                NotifyChangeInConfigurations();
            }
        }

        private DataSourceTypeEnum _selectedDataSourceType;
        private bool _isChecked;
        private bool _isEnabled;

        public ParameterTreeItemViewModel(ParameterGroupTypeEnum paramCode, AvailableFetchingMethodsEnum availableFetchingMethods, bool isEnabled = false, bool isChecked = true, DataSourceTypeEnum isCalc = DataSourceTypeEnum.Calc, System.Collections.Generic.List<BaseParametersTreeItemViewModel> children = null)
        {
            ItemCode = paramCode;
            IsEnabled = isEnabled;
            // This runs before AvailableFetchingMethods and Children are assigned, so its cascade
            // does not reach the children passed in. IsEnabled ends as true whatever isEnabled
            // was.
            IsChecked = isChecked;
            AvailableFetchingMethods = availableFetchingMethods;

            // Must follow the AvailableFetchingMethods assignment, because
            // SetSelectedDataSourceType switches on it.
            SetSelectedDataSourceType(isCalc);

            if (children != null)
            {
                // The given list is copied into a new collection that replaces Children.
                this.Children = new ObservableCollection<TreeItemViewModel>(children);
            }
        }

        public override void SetChildrenEnablingValue(bool enabling)
        {
            // An unchecked BaseParent disables this node whatever enabling says.
            if (BaseParent != null && BaseParent.IsNodeChecked() == false)
            {
                this.IsEnabled = false;
            }
            else
            {
                this.IsEnabled = enabling;
            }

            foreach (var child in this.Children)
            {
                // Children follow this node's own IsChecked, not enabling. For example, with
                // enabling true and this node unchecked, this node is enabled but its children get
                // false.
                if (this.IsChecked == true)
                {
                    ((BaseParametersTreeItemViewModel)child).SetChildrenEnablingValue(enabling);
                }
                else
                {
                    (((BaseParametersTreeItemViewModel)child)).SetChildrenEnablingValue(false);
                }
            }

        }

        /// <summary>
        /// Every parameter node in the subtree sets its own type, and each one raises both root
        /// events. A subtree with three parameters therefore raises three of each event.
        /// </summary>
        public override void SetSourceDataType(DataSourceTypeEnum sourceType)
        {
            SelectedDataSourceType = sourceType;
            foreach (var child in this.Children)
            {
                ((BaseParametersTreeItemViewModel)child).SetSourceDataType(sourceType);
            }
        }

        public override bool IsNodeChecked()
        {
            return this.IsChecked;
        }

        private System.Collections.Generic.IEnumerable<ValueAndDescription> GetDataSourceTypesAccourdingToAvailableFetchingMethods()
        {
            // The default case throws for any value that is not listed.
            switch (AvailableFetchingMethods)
            {
                default:
                    throw new System.NotSupportedException("AvailableFetchingMethods not supported");
                case AvailableFetchingMethodsEnum.NoFetchNoCalc:
                    return new System.Collections.Generic.List<ValueAndDescription>();

                case AvailableFetchingMethodsEnum.OnlyFetch:
                    // The RemoveWhere calls filter by Value through their predicates. The returned
                    // HashSet has no enumeration order guaranteed by the BCL.
                    var storedSet = new System.Collections.Generic.HashSet<ValueAndDescription>(FENROBEX.Translator.EnumHelper.GetAllValuesAndDescriptions<DataSourceTypeEnum>());
                    storedSet.RemoveWhere(x => (DataSourceTypeEnum)x.Value == DataSourceTypeEnum.Calc);
                    return storedSet;

                case AvailableFetchingMethodsEnum.OnlyCalc:
                    var calcSet = new System.Collections.Generic.HashSet<ValueAndDescription>(FENROBEX.Translator.EnumHelper.GetAllValuesAndDescriptions<DataSourceTypeEnum>());
                    calcSet.RemoveWhere(x => (DataSourceTypeEnum)x.Value == DataSourceTypeEnum.Fetch);
                    return calcSet;

                case AvailableFetchingMethodsEnum.FetchAndCalc:
                    return FENROBEX.Translator.EnumHelper.GetAllValuesAndDescriptions<DataSourceTypeEnum>();
            }
        }

        private void SetSelectedDataSourceType(DataSourceTypeEnum isCalc)
        {
            // Only FetchAndCalc keeps the requested type. OnlyFetch forces Fetch, while OnlyCalc
            // and NoFetchNoCalc force Calc.
            switch (AvailableFetchingMethods)
            {
                default:
                    throw new System.NotSupportedException("Fetching method not supported");

                case AvailableFetchingMethodsEnum.NoFetchNoCalc:
                    SelectedDataSourceType = DataSourceTypeEnum.Calc;
                    break;

                case AvailableFetchingMethodsEnum.OnlyFetch:
                    SelectedDataSourceType = DataSourceTypeEnum.Fetch;
                    break;

                case AvailableFetchingMethodsEnum.OnlyCalc:
                    SelectedDataSourceType = DataSourceTypeEnum.Calc;
                    break;

                case AvailableFetchingMethodsEnum.FetchAndCalc:
                    SelectedDataSourceType = isCalc;
                    break;
            }
        }
    }


    public class SubHeaderTreeItemViewModel : BaseParametersTreeItemViewModel
    {
        public SubHeaderTreeItemViewModel(ParameterGroupTypeEnum paramCode)
        {
            ItemCode = paramCode;
            // A sub-header always starts with an empty Children collection. It has no check or
            // enabled state of its own.
            Children = new ObservableCollection<TreeItemViewModel>();
        }

        public override void SetChildrenEnablingValue(bool enabling)
        {
            // The value is passed on unchanged, and this node's own BaseParent is not consulted.
            foreach (var child in this.Children)
            {
                ((BaseParametersTreeItemViewModel)child).SetChildrenEnablingValue(enabling);
            }
        }

        public override void SetSourceDataType(DataSourceTypeEnum sourceType)
        {
            // Only children are updated, because a sub-header stores no data source type.
            foreach (var child in this.Children)
            {
                ((BaseParametersTreeItemViewModel)child).SetSourceDataType(sourceType);
            }
        }

        public override bool IsNodeChecked()
        {
            // A sub-header counts as checked when it has no BaseParent or when its BaseParent
            // chain is checked. Under an unchecked parameter it reports false, which disables
            // parameter children whose BaseParent is this sub-header.
            return this.BaseParent == null || this.BaseParent.IsNodeChecked();
        }
    }
}
