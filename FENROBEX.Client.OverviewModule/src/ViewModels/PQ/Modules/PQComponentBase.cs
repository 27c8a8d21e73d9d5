/*
 * Base for PQ component rows, holding the component ID, the server key it came from and the
 * display name. Only ComponentName raises a change notification, so bindings see later changes to
 * it but not to ID or ServerKey.
 */
namespace FENROBEX.Client.OverviewModule.ViewModels.PQ.Modules
{
    using Microsoft.Practices.Prism.ViewModel;
    using FENROBEX.Client.Infrastructers.Data;
    using System;

    public class PQComponentBase : NotificationObject
    {
        private string _compName;
        public PQComponentBase(ServerCompositeKey key, Guid id, string name) : base()
        {
            ID = id;
            ComponentName = name;
            ServerKey = key;
        }
        public Guid ID { get; set; }
        public ServerCompositeKey ServerKey { get; set; }

        public string ComponentName
        {
            get { return _compName; }
            set
            {
                _compName = value;
                RaisePropertyChanged("ComponentName");
            }
        }
    }
}
