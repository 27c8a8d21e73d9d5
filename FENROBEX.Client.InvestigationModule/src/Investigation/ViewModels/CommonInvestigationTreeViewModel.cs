/*
 * Tree nodes for an investigation view, each tied to a server, a component, a chart and a view,
 * holding its children and a link to its parent. When a check settings object is passed in, a node
 * takes part in checking. Setting IsChecked pushes the new state down the whole subtree, then up
 * through the ancestors, and finally publishes one ChartManipulationEvent for the node that was
 * set. Nodes reached by that propagation are changed through the private field and only raise
 * IsChecked notifications, so they publish no events of their own. Subclasses change the event
 * payload and the node code through the two virtual methods.
 */
using System;
using System.Collections.ObjectModel;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events.InvestigationEvents;
using FENROBEX.CommonUI.ViewModels;

namespace FENROBEX.Client.Investigation.ViewModels
{
    /// <summary>
    /// Options for a node's check state. Passing an instance to the node constructor turns checking
    /// on and passing null turns it off; both options default to true.
    /// </summary>
    public class IsCheckSettings
    {
        public bool IsChecked;
        /// <summary>
        /// When false, unchecking this node leaves its ancestors as they are, but checking it still
        /// propagates upward.
        /// </summary>
        public bool IsUncheckParentOnCurrentItemUncheck;

        public IsCheckSettings(bool isChecked = true, bool isUncheckParentOnCurrentItemUncheck = true)
        {
            this.IsChecked = isChecked;
            this.IsUncheckParentOnCurrentItemUncheck = isUncheckParentOnCurrentItemUncheck;
        }
    }

    public class CommonInvestigationTreeViewModel : BaseNamedViewModel
    {
        #region ========  Fields region  ========

        protected bool _isCheckedFeatureEnabled;
        protected bool _isChecked;
        protected bool _isUncheckParentOnCurrentItemUncheck;
        protected Guid _chartID;
        protected Guid _viewID;
        /// <summary>
        /// Taken from the service locator when one is present, and used to publish check changes.
        /// </summary>
        protected IEventAggregator _eventAggregator;

        #endregion


        #region ========  Constructors region  ========

        /// <summary>
        /// Children start empty and are filled by callers. The parent is stored as given and may be
        /// null for a top node.
        /// </summary>
        public CommonInvestigationTreeViewModel(string serverURL, Guid compID, Guid chartID, Guid viewID, InvestigationTreeItemType type, string displayName, CommonInvestigationTreeViewModel parent, IsCheckSettings ischeckSettings = null)
            : base(displayName) 
        {
            ServerURL = serverURL;
            CompID = compID;
            _chartID = chartID;
            _viewID = viewID;
            Type = type;
            Parent = parent;

            var serviceLocator = ServiceLocator.Current;
            if (serviceLocator != null)
            {
                _eventAggregator = serviceLocator.GetInstance<IEventAggregator>();
            }

            // Without settings the feature is off and _isChecked keeps its default of false.
            if (ischeckSettings != null)
            {
                _isCheckedFeatureEnabled = true;
                _isChecked = ischeckSettings.IsChecked;
                _isUncheckParentOnCurrentItemUncheck = ischeckSettings.IsUncheckParentOnCurrentItemUncheck;
            }
            else
            {
                _isCheckedFeatureEnabled = false;
            }
            
            Children = new ObservableCollection<CommonInvestigationTreeViewModel>();
        }

        #endregion


        #region ========  Properties region  ========
        
        public string ServerURL { get; set; }
        
        public Guid CompID { get; set; }
        
        public ObservableCollection<CommonInvestigationTreeViewModel> Children { get; private set; }

        public CommonInvestigationTreeViewModel Parent { get; set; }

        public bool IsDisabled { get; set; }

        public InvestigationTreeItemType Type { get; private set; }

        public bool IsCheckedFeatureEnabled
        {
            get
            {
                return _isCheckedFeatureEnabled;
            }
            set
            {
                _isCheckedFeatureEnabled = value;
                this.RaisePropertyChanged("IsCheckedFeatureEnabled");
            }
        }

        /// <summary>
        /// The field is set first so that propagation and the published event both see the new
        /// value. This node's own notification comes last.
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                _isChecked = value;
                CheckChildrenAndParent();

                PublishEventOnChecked();

                this.RaisePropertyChanged("IsChecked");
            }
        }

        #endregion


        #region ========  Methods region  ========

        /// <summary>
        /// Identifying code for the node; the base uses the tree item type name alone.
        /// </summary>
        public virtual string GetCode()
        {
            return Type.ToString();
        }

        public virtual void CleanUp()
        {

        }

        /// <summary>
        /// Pushes the state down the whole subtree. A node that already has the state is left as it
        /// is, but its descendants are still visited.
        /// </summary>
        public void SetIsCheckedAndChildrenIsChecked(bool isChecked)
        {
            if (_isChecked != isChecked)
            {
                _isChecked = isChecked;
                this.RaisePropertyChanged("IsChecked");
            }

            foreach (var child in Children)
            {
                child.SetIsCheckedAndChildrenIsChecked(isChecked);
            }
        }

        /// <summary>
        /// Moves a state toward the root. A node without a parent is never changed here, so the top
        /// node keeps its own state.
        /// </summary>
        private void SetIsCheckedAndParentIsChecked(bool isChecked)
        {
            if (_isChecked == isChecked)
            {
                return;
            }

            if (Parent == null)
            {
                return;
            }

            // Checking marks this node and continues upward, so every ancestor below the top
            // becomes checked.
            if (isChecked)
            {
                _isChecked = isChecked;
                this.RaisePropertyChanged("IsChecked");

                Parent.SetIsCheckedAndParentIsChecked(isChecked);
            }
            else
            {
                // Unchecking proceeds only while no child is still checked. Example: P has
                // children A and B, both checked. Unchecking A reaches P, which finds B checked
                // and stops, so P and everything above it stay checked. Had B been unchecked too,
                // P would be unchecked and its parent tested in the same way.
                bool hasCheckedChildren = false;
                foreach (var child in Children)
                {
                    if (child.IsChecked)
                    {
                        hasCheckedChildren = true;
                        break;
                    }
                }

                if (!hasCheckedChildren)
                {
                    _isChecked = isChecked;
                    this.RaisePropertyChanged("IsChecked");

                    Parent.SetIsCheckedAndParentIsChecked(isChecked);
                }
            }
        }

        /// <summary>
        /// Children receive the state through the direct setter, so none of them publishes an
        /// event.
        /// </summary>
        private void CheckChildrenAndParent()
        {
            foreach (var child in Children)
            {
                child.SetIsCheckedAndChildrenIsChecked(_isChecked);
            }

            // Checking always goes up; unchecking goes up only when this node's own option allows
            // it.
            if (_isUncheckParentOnCurrentItemUncheck || _isChecked)
            {
                Parent?.SetIsCheckedAndParentIsChecked(_isChecked);
            }
        }
        #endregion


        #region ========  Event handlers  ========

        /// <summary>
        /// Reports this node's new state with its view, chart, server and component keys so charts
        /// can filter by the tree.
        /// </summary>
        protected virtual void PublishEventOnChecked()
        {
            _eventAggregator.GetEvent<ChartManipulationEvent>().Publish(new FilterChartByTreeEventArgs
            {
                InvestigationViewID = _viewID,
                ChartID = _chartID,
                ServerKey = ServerURL,
                ComponentID = CompID,
                TreeItemType = Type,
                IsChecked = _isChecked
            });
        }

        #endregion
    }
}
