/*
 * A view model for one compensation group in an overview. It holds the group's identity keys, its
 * nominal and warning limits, four group value models and a list of events, and it turns two user
 * actions into event-aggregator messages. The constructor looks up the solution configuration
 * whose SolutionName matches compVirtualName and uses it to seed the value models and the
 * line-diagram id. MoveToLineDiagramCommand publishes that id, and EventActionButtonCommand wraps
 * a clicked event in an investigation request. TryUpdateTopology can later refresh Topology from
 * the server's feeder map.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DevExpress.Mvvm;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Events.InvestigationEvents;
using FENROBEX.Client.Infrastructers.Events.SwitchViewEvents;
using FENROBEX.Client.OverviewModule.Events;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Solution;

namespace FENROBEX.Client.OverviewModule.ViewModels.Overview.G3
{
    public class OverviewCompensationGroupViewModel : NotificationObject, IEquatable<OverviewCompensationGroupViewModel>
    {
        
        /// <summary>
        /// Resolved from ServiceLocator.Current in the constructor, so the locator must be
        /// configured before any instance is built. Both commands publish through it.
        /// </summary>
        private IEventAggregator _eventAggregator;
        private ObservableCollection<EventBase> _events;
        private GroupValueViewModel _q1Val, _q2Val, _q3Val, _qtotalVal;
        private List<SolutionConfigurations> _solutionConfs;
	    /// <summary>
	    /// Holds the matched configuration's diagram Guid as text. It stays empty when there is no
	    /// match, no diagram, or Guid.Empty. MoveToLineDiagramCommand parses it back with new Guid.
	    /// </summary>
	    public string SelectedLineDiagram { get; set; } = string.Empty;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="controllerCompID">G3 Controller cid</param>
        /// <param name="groupCompID">G3 compensation group cid</param>
        /// <param name="group">G3 compensation group name</param>
        /// <param name="groupNominal">G3 compensation group Nominal</param>
        /// <param name="groupWarning">G3 compensation group Warning</param>
        public OverviewCompensationGroupViewModel(
            Server server,
            ServerCompositeKey serverKey,
            Guid controllerCompID,
            Guid groupCompID,
            uint feeder,
            string compVirtualName,
            TopologyEnum topology,
            string group,
            GroupValueViewModel q1,
            GroupValueViewModel q2,
            GroupValueViewModel q3,
            GroupValueViewModel qtotal,
            float groupNominal,
            float groupWarning,
            List<SolutionConfigurations> solutionsConfs,
            List<EventBase> events,
            Guid uid)
        {
            UID = uid;
            Server = server;
            Topology = topology;
            Events = new ObservableCollection<EventBase>();
            _eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
            G3ControllerCompID = controllerCompID;
            GroupCompID = groupCompID;
            Feeder = feeder;
            CompVirtualName = compVirtualName;
            EventActionButtonCommand = new DelegateCommand<EventBase>(EventActionButtonCommandHandler);
            Group = group;
            _solutionConfs = solutionsConfs;
            GroupWarning = groupWarning;
            // Stays null when the list is null or no entry's SolutionName equals compVirtualName.
            // With duplicate names, FirstOrDefault takes the first entry. A null list also leaves
            // the SolutionConfigurations property null.
            SolutionConfigurations solutionConfs = null;
            if (_solutionConfs != null)
            {
                solutionConfs = _solutionConfs.FirstOrDefault(x => x.SolutionName == compVirtualName);
                SolutionConfigurations = _solutionConfs;
                if (solutionConfs != null)
                {
                    if (solutionConfs.SelectedLineDiagram != null)
                    {
                        // Guid.Empty is treated as "no diagram", so only a real id reaches
                        // SelectedLineDiagram.
                        if (solutionConfs.SelectedLineDiagram.Value != Guid.Empty)
                        {
                            SelectedLineDiagram = solutionConfs.SelectedLineDiagram.Value.ToString();
                        }
                    }
                }
            }
            // All four value models start at 0 with the same nominal, warning and matched
            // configuration, which may be null.
            Q1Val = new GroupValueViewModel( 0,
                groupNominal,
                groupWarning,
                solutionConfs, null,
                null, false, false, 0, 0);
            Q2Val = new GroupValueViewModel( 0,
                groupNominal,
                groupWarning,
                solutionConfs, null,
                null, false, false, 0, 0);
            Q3Val = new GroupValueViewModel( 0,
                groupNominal,
                groupWarning,
                 solutionConfs, null,
                null, false, false, 0, 0);
            QTotalVal = new GroupValueViewModel( 0,
                groupNominal,
                groupWarning,
                solutionConfs,
                null,
                null, false, false, 0, 0);

            GroupNominal = groupNominal;
            // The ObservableCollection constructor copies the items. Later changes to the
            // collection leave the caller's list untouched. A null list gives an empty collection
            // rather than null.
            if (events != null)
            {
                Events = new ObservableCollection<EventBase>(events);
            }
            else
            {
                Events = new ObservableCollection<EventBase>();
            }


            ServerKey = serverKey;
            // The lambda reads SelectedLineDiagram when it runs, not when it is built, so a later
            // assignment to the property changes the target diagram. With an empty string nothing
            // is published.
            MoveToLineDiagramCommand = new DelegateCommand(() =>
            {
                if (!String.IsNullOrEmpty(SelectedLineDiagram))
                {
                    ChangeLineDiagramFromCompensationSystemEventArgs p = new ChangeLineDiagramFromCompensationSystemEventArgs(new Guid(SelectedLineDiagram));
                    _eventAggregator.GetEvent<ChangeLineDiagramFromCompensationSystemEvent>().Publish(p);
                }
            });
        }

        public TopologyEnum Topology { get; private set; }
        public DelegateCommand<EventBase> EventActionButtonCommand { get; private set; }
        public DelegateCommand MoveToLineDiagramCommand { get; private set; }

	    public List<SolutionConfigurations> SolutionConfigurations { get; private set; }
      
        /// <summary>
        /// A parameter that is not a PQEvent becomes null through the as cast and is passed on as
        /// such. The data source is built from ServerKey.RootURL and GroupCompID, so ServerKey must
        /// be set. The request is marked as a new investigation and sent inside a SwitchModuleEvent
        /// addressed to "InvestigationModule".
        /// </summary>
        public void EventActionButtonCommandHandler(object param)
        {
            CreateNewInvestigationBasedOnPQEventArgs p = new CreateNewInvestigationBasedOnPQEventArgs();
            PQEvent a = param as PQEvent;
            EventDataSource eds = new EventDataSource(ServerKey.RootURL, GroupCompID, a, null, true);
            eds.ComponentID = GroupCompID;
            p.IsBasedOnExistingInvestigation = false;
            p.EventDataSource = eds;
            SwitchModulesEventsArgs e = new SwitchModulesEventsArgs("InvestigationModule", p);
            _eventAggregator.GetEvent<SwitchModuleEvent>().Publish(e);

        }


        /// <summary>
        /// Topology changes only when all three checks pass: a server is set, it returns the
        /// component for GroupCompID, and that component maps Feeder to a topology. Otherwise the
        /// earlier value, such as the one passed to the constructor, is kept.
        /// </summary>
        public void TryUpdateTopology()
        {
            TopologyEnum topology = TopologyEnum.NONE;
            Component comp;
            if (Server != null && Server.TryGetComponent(GroupCompID, out comp) && comp.FeederToTopologyMap.TryGetValue(Feeder, out topology))
            {
                Topology = topology;
            }
        }

        public ServerCompositeKey ServerKey { get; set; }
        public Guid G3ControllerCompID { get; set; }
        public Guid GroupCompID { get; set; }
        public uint Feeder { get; set; }
        public string CompVirtualName { get; set; }
        public string Group { get; set; }
        public float GroupNominal { get; set; }
        public float GroupWarning { get; set; }
        public Guid UID { get; set; }
        public Server Server { get; set; }
        /// <summary>
        /// Each setter raises PropertyChanged on every assignment, even when the same instance is
        /// assigned again.
        /// </summary>
        public GroupValueViewModel Q1Val
        {
            get { return _q1Val; }
            set
            {
                _q1Val = value;
                RaisePropertyChanged("Q1Val");
            }
        }
        public GroupValueViewModel Q2Val
        {
            get { return _q2Val; }
            set
            {
                _q2Val = value;
                RaisePropertyChanged("Q2Val");
            }
        }
        public GroupValueViewModel Q3Val
        {
            get { return _q3Val; }
            set
            {
                _q3Val = value;
                RaisePropertyChanged("Q3Val");
            }
        }

        public GroupValueViewModel QTotalVal
        {
            get
            {
                return _qtotalVal;
            }
            set
            {
                _qtotalVal = value;
                RaisePropertyChanged("QTotalVal");
            }
        }

        #region Events and Status


        /// <summary>
        /// Replacing the whole collection raises "Events", while adding or removing items is
        /// reported by the ObservableCollection itself.
        /// </summary>
        public ObservableCollection<EventBase> Events
        {
            get
            {
                return _events;
            }
            set
            {
                _events = value;
                RaisePropertyChanged("Events");
            }
        }

        #endregion

        #region IG3_GroupData

        /// <summary>
        /// Always reports that the group holds data.
        /// </summary>
        public bool IsEmpty()
        {
            return false;
        }

        #endregion IG3_GroupData

        /// <summary>
        /// Two instances are equal only when ServerKey, controller id, group id, group name and UID
        /// all match. For example, the same group seen with two different UIDs compares unequal.
        /// ServerKey and Group are dereferenced on this instance, so both must be non-null. A null
        /// other returns false.
        /// </summary>
        public bool Equals(OverviewCompensationGroupViewModel other)
        {
            if (other != null)
            {
                if (ServerKey.Equals(other.ServerKey))
                {
                    if (G3ControllerCompID.Equals(other.G3ControllerCompID) && GroupCompID == other.GroupCompID &&
                        Group.Equals(other.Group))
                    {
                        return UID.Equals(other.UID);
                    }
                }
                return false;
            }
            return false;
        }
    }
}
