/*
 * Component node for the tags preview tree. The constructor passes every argument unchanged to
 * ComponentTreeItemViewModel and the class adds nothing, so it behaves like its base and differs
 * only in its type.
 */
namespace FENROBEX.Client.Infrastructers.ViewModels.Tags
{
    using System;
    using System.Collections.Generic;
    using FENROBEX.Client.Infrastructers.Data;
    using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
    using FENROBEX.Data.Configurations;
    using FENROBEX.Client.Infrastructers.Services;

    public class PreviewComponentTreeItemViewModel : ComponentTreeItemViewModel       
    {
        public PreviewComponentTreeItemViewModel(Guid guid, ServerCompositeKey parentServerKey, ServerCompositeKey rootServerKey
                                                   , IEnumerable<ConfigurationParameterAndValue> configurations, IDataService dataservice)
            : base(guid, parentServerKey, rootServerKey, configurations, dataservice)
        {
        }
    }
}
