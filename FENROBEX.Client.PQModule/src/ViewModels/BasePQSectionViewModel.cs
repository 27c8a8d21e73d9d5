/*
 * Base for power-quality section workspaces: holds a server key settable only inside this class
 * and offers virtual hooks for selecting and unselecting components by server and Guid keys, which
 * do nothing here.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.CommonUI.ViewModels.Configuration;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace FENROBEX.Client.PQModule.ViewModels
{
    public class BasePQSectionViewModel: BaseWorkspaceViewModel
    {
        public ServerCompositeKey ServerKey
        {
            get;
            private set;
        }
        public BasePQSectionViewModel()
            : base()
        {
        }

        /// <summary>
        /// No-op by default; the replace flag has effect only in overrides.
        /// </summary>
        public virtual void SelectComponents(ServerCompositeKey server, IEnumerable<Guid> componentKeys, bool replace)
        {
        }

        public virtual void UnSelectComponents(ServerCompositeKey server, IEnumerable<Guid> componentKeys)
        {
        }

        
    }
}
