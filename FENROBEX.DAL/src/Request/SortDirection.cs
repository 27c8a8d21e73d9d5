/*
 * Ascending is 1 and Descending is 2, so the default 0 is neither.
 */
using System.Diagnostics.CodeAnalysis;

namespace FENROBEX.DAL.Request
{
  public enum SortDirection { Ascending = 1, Descending }
}
