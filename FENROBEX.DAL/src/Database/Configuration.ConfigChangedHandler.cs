using System;
using FENROBEX.DBFramework;
using FENROBEX.Server.Common.Data.Event;
using FENROBEX.DAL.Request;
using FENROBEX.Server.Common.Data.FromStorage;
using FENROBEX.Server.Common.Data.ToStorage;
using Event = FENROBEX.Server.Common.Data.Event;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.EventTemplates;
using FENROBEX.DAL.Database;
using FENROBEX.Server.Common.Jobs.EventTriggeredJobs;
using FENROBEX.Server.Common.Jobs;

namespace FENROBEX.DAL.Database
{
  /// <summary>
  /// Delegate for addition of, deletion or change of, a job configuration.
  /// </summary>
  /// <param name="Sender">Object generating this event (REAL).</param>
  /// <param name="ConfigParma">Configuration name.</param>
  /// <param name="NewValue">Configuration value.</param>
  public delegate void ConfigChangedHandler(Configuration Sender, string ConfigParma, string NewValue);
}
