/*
 * Event time-range matching options; EventOverlapsTimeRange is 0, the default value.
 */
using System.Diagnostics.CodeAnalysis;

namespace FENROBEX.DAL.Request
{
  public enum EventTimeOption { EventOverlapsTimeRange, EventStartsInTimeRange, EventEndsInTimeRange }
}
