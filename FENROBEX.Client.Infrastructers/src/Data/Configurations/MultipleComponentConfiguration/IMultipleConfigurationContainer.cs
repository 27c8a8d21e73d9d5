/*
 * Exposes the set of component GUIDs that a configuration container applies to.
 */
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.Infrastructers.Data.Configurations.MultipleComponentConfiguration
{
    public interface IMultipleConfigurationContainer
    {
        IEnumerable<Guid> Components { get; }
    }
}
