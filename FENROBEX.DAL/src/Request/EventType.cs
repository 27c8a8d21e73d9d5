/*
 * Event kinds numbered 1 through 5, so the default value 0 names none.
 */
using System.Diagnostics.CodeAnalysis;

namespace FENROBEX.DAL.Request
{
  public enum EventType { G4000_PQEvent = 1, G4000_SystemEvent, PNodeEvent, VNodeEvent, SiteEvent }
}
