/*
 * Attaches a display name to a typed value. Equals and GetHashCode defer entirely to the base, so
 * DisplayName plays no part in these overrides.
 */
using System;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.Client.Infrastructers.Data.Configurations
{
  public class FENROBEXValueWithDisplayName<T> : FENROBEXValue<T>
  {
    public string DisplayName { get;private set; }

    public FENROBEXValueWithDisplayName(T value, FENROBEXType type,string displayName)
      : base(value, type)
    {
      DisplayName = displayName;
    }

    public override bool Equals(object obj)
    {
      return base.Equals(obj);
    }

    public override int GetHashCode()
    {
      return base.GetHashCode();
    }
  }
}
