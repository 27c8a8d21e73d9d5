/*
 * Represents one component's system fault as a bindable row holding the fault status, its
 * description text and a start time, on top of the ID, server key and name kept by
 * PQComponentBase. Rows compare by StartTime alone, so sorting a collection of them orders the
 * faults by when they started.
 */
namespace FENROBEX.Client.OverviewModule.ViewModels.PQ.Modules
{
    using FENROBEX.Client.Infrastructers.Data;
    using FENROBEX.Client.Infrastructers.Enums.Overview;
    using FENROBEX.Translator;
    using TelroLor;
    using System;

    public class ComponentSystemFaultViewModel : PQComponentBase, IComparable<ComponentSystemFaultViewModel>, IComparable
    {
        private ServerCompositeKey serverCompositeKey;
        public ComponentSystemFaultViewModel(ServerCompositeKey serverCompositeKey, Guid componentID, SystemFaultStatusType status, 
            PQZDateTime pQZDateTime, string componentName) : base(serverCompositeKey, componentID, componentName)
        {
            this.serverCompositeKey = serverCompositeKey;
            ID = componentID;
            FaultStatus = status;
            StartTime = pQZDateTime;
            // The description is read from the status once, here; setting FaultStatus later leaves
            // ErrorDescription unchanged.
            ErrorDescription = EnumHelper.Description(status);
        }

        public string ErrorDescription { get; set; }

        private PQZDateTime _time;
        public PQZDateTime StartTime
        {
            get { return _time; }
            set
            {
                _time = value;
                RaisePropertyChanged("StartTime");
            }
        }

        public SystemFaultStatusType FaultStatus { get; set; }

        public int CompareTo(ComponentSystemFaultViewModel other)
        {
            if (other is null)
                return 1;

            return this.StartTime.CompareTo(other.StartTime);

        }

        /// <summary>
        /// A null argument or an object of any other type both return 1, so they sort ahead of this
        /// row; a matching type is compared by StartTime.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is null)
                return 1;

            var other = obj as ComponentSystemFaultViewModel;
            if (other is null)
                return 1;

            return CompareTo(other);
        }
    }
}
