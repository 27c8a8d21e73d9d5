using System;
using System.Collections.Generic;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Configurations;

namespace FENROBEX.Client.Infrastructers.Delegates.Callbacks
{


    /// <summary>
    /// Delegate for callback with server components data
    /// </summary>
    /// <param name="parameters"></param>
    /// <param name="isRT"></param>
    public delegate void GetServerComponentsDataCallback(IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Tuple<string, Guid>, ConfigurationParameterAndValueContainer>>>> parameters, bool isRT);
}
