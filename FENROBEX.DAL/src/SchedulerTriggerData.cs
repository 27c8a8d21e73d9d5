using System.Diagnostics.CodeAnalysis;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Event;
using FENROBEX.Server.Common.Data.EventTemplates;
using FENROBEX.Server.Common.Data.FromStorage;
using FENROBEX.Server.Common.Data.ToStorage;
using FENROBEX.Server.Common.Jobs.EventTriggeredJobs;
using FENROBEX.DBFramework;
using EventRecord = FENROBEX.Server.Common.Data.ToStorage.EventRecord;
using FENROBEX.Server.Common.Jobs;
using FENROBEX.DAL.Database;
using FENROBEX.DAL.Request;

namespace FENROBEX.DAL
{
  /// <summary>
  /// SchedulerTriggerData - container to save into storage
  /// </summary>
  public class SchedulerTriggerData
  {
    /// <summary>
    /// Gets trigger Xml info.
    /// </summary>
    public readonly string TriggerXml;

    /// <summary>
    /// Gets job Xml info.
    /// </summary>
    public readonly string JobXml;

    /// <summary>
    /// Initializes a new instance of the SchedulerTriggerData class.
    /// </summary>
    /// <param name="TriggerXml">Trigger Xml info.</param>
    /// <param name="JobXml">Job Xml info.</param>
    public SchedulerTriggerData(string TriggerXml, string JobXml)
    {
      // Parameters share the field names, so the this qualifier is required; without it the fields
      // stay null.
      this.TriggerXml = TriggerXml;
      // Both strings are stored as given; null is not rejected here.
      this.JobXml = JobXml;
    }
  }
}
