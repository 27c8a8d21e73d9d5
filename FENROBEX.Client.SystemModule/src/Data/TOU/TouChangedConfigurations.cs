/*
 * Extends the base change set with TouXmlConfigurations, a map from each Guid to a pair of
 * strings.
 */
using FENROBEX.Client.Infrastructers.Data.Configurations;
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.SystemModule.Data.TOU
{
    internal class TouChangedConfigurations : ChangedConfigurationsBase
    {
        public Dictionary<Guid, Tuple<string,string>> TouXmlConfigurations { get; set; }

    }
}
