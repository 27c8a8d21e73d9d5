/*
 * Pairs a measurement parameter with a quantity type, plus an optional feeder, component and
 * color, and defines a loose equality over them. Parameter and quantity must match. Feeder and
 * component are compared only when both sides set them, meaning a non-zero feeder or a non-null
 * component. Color never takes part. The hash uses only parameter and quantity, so instances that
 * compare equal under this wildcard rule still hash alike.
 */
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Statistics;
using FENROBEX.Data.Measurements.Utils;
using System.Windows.Media;
using FENROBEX.Data.Common.Units;
using FENROBEX.Translator;
using TelroLor;
using System;
using System.Windows;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.CustomParameter;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.PQZBinary;
using FENROBEX.CommonUI.Enums;

namespace FENROBEX.CommonUI.Data
{
   public class MeasurementParamBaseWithQuantity : IEquatable<MeasurementParamBaseWithQuantity>
   {
      public MeasurementParameterBase Parameter;
      public QuantityType Quantity;
      public uint Feeder;
      public System.Guid? Component;
      public Color? Color;

      public MeasurementParamBaseWithQuantity(MeasurementParameterBase parameter, QuantityType quantity, uint feeder = 0, System.Guid? comp = null, Color? color = null)
      {
         Parameter = parameter;
         Quantity = quantity;
         Feeder = feeder;
         Component = comp;
         Color = color;
      }

      public override bool Equals(Object obj)
      {
        var o = obj as MeasurementParamBaseWithQuantity;
        if (o == null) return false;

        // Parameter must be non-null on this instance, otherwise this call throws.
        if (!Parameter.Equals(o.Parameter)) return false;

        if (!Quantity.Equals(o.Quantity)) return false;

        // Feeder 0 acts as a wildcard: feeders 0 and 3 compare equal, while 2 and 3 do not.
        if( Feeder != 0 && o.Feeder != 0 && 
         Feeder != o.Feeder) return false;

        // A null component likewise matches any component.
        if( Component.HasValue && o.Component.HasValue && 
            Component.Value != o.Component.Value)  return false;

         return true;
      }

      public override int GetHashCode()
      {
         // Feeder and Component are left out because they can differ between equal instances;
         // including them would give equal objects different hashes.
         return Parameter.GetHashCode() ^ Quantity.GetHashCode();
      }

      public bool Equals(MeasurementParamBaseWithQuantity other)
      {
         return Equals((Object)other);
      }
   }
}
