/*
 * Payload describing a change of the given state to a set of overview components on one server.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums.Overview;
using FENROBEX.Client.OverviewModule.ViewModels.Overview;
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.OverviewModule.Events
{
    public class OverviewSelectionChangedArgs:EventArgs
    {

        public readonly IEnumerable<OverviewComponentViewModel> Components;
        /// <summary>
        /// Unlike the other fields, State is not readonly, so any subscriber can change it on the
        /// shared payload instance.
        /// </summary>
        public OverviewComponentsChangedState State;
        public readonly ServerCompositeKey ServerKey;

        public OverviewSelectionChangedArgs(ServerCompositeKey serverKey, OverviewComponentsChangedState state,
            IEnumerable<OverviewComponentViewModel> components)
        {
            // The reference is stored as given, so Components shows later changes to the caller's
            // collection.
            this.Components = components;
            this.State = state;
            this.ServerKey = serverKey;
        }

        
    }
}
