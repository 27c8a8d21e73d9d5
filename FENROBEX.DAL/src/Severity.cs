/*
 * Severity levels numbered 0 to 2, so Info is the default value.
 */
using System.Diagnostics.CodeAnalysis;

namespace FENROBEX.DAL
{
  public enum Severity { Info, Warn, Error }
}
