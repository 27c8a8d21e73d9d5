/*
 * Event sort fields numbered 1 to 4, so the default 0 names none.
 */
using System.Diagnostics.CodeAnalysis;

namespace FENROBEX.DAL.Request
{
  public enum EventSortField { EventType = 1, Severity, Time, JobInstanceID }
}
