/*
 * Data source settings for a server and a set of components. The constructor puts the component
 * IDs into a new list, so later changes to the caller's collection do not reach it. A null
 * collection throws.
 */
using System;
using System.Collections.Generic;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Configurations;
using BaseDataSourceConfiguration = FENROBEX.Client.Infrastructers.Data.Configurations.BaseDataSourceConfiguration;

namespace FENROBEX.Client.Infrastructers.Data.Configurations
{
  public class ComponentDataSourceConfiguration : BaseDataSourceConfiguration
  {
    public ComponentDataSourceConfiguration(ServerCompositeKey sk, IEnumerable<Guid> coms)
    {
      ServerKey = sk;
      Components = new List<Guid>(coms);
    }

    public IEnumerable<Guid> Components { get; set; }
  }
}
