/*
 * Describes one measured parameter shown from a single server component. It holds the parameter,
 * its quantity, a descriptor with channel, feeder, units and legend names, and the attached item
 * data. Construction falls back to an empty descriptor, and to a color from ParameterColorManager
 * when no color is given. The copy constructor, which both Clone overloads use, clones the
 * parameter, the descriptor and the data. Channel and feeder properties read straight through the
 * descriptor, and GetLegendName joins them with translated captions into a series label. Equality
 * adds parameter and quantity to the base's server URL and component identity.
 */
using System;
using System.Windows.Media;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.ParameterColorManager;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.CustomParameter;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Translator;

namespace FENROBEX.CommonUI.Data
{
   public class MeasurementParameterDataSource : SingleSourceDataSourceBase
   {
      public string CustomName { get; set; } = string.Empty;
      public string RelativeSeriesCustomLegendName { get; set; } = string.Empty;
      public string CumulativeSeriesCustomLegendName { get; set; } = string.Empty;

      private ParameterDescriptor _parameterDescriptor;

      public MeasurementParameterDataSource(string serverURL, Guid compID, MeasurementParameterBase parameter,
         QuantityType quantity, ParameterDescriptor parameterDescriptor, Color? color = null, bool isVisible = true) :
         base(serverURL, compID, color, isVisible)
      {

         Parameter = parameter;
         Quantity = quantity;
         // A null descriptor is replaced with a default one, so the pass-through properties below
         // can read it without their own null checks.
         _parameterDescriptor = parameterDescriptor ?? new ParameterDescriptor();
         // Only an absent color triggers the lookup. An explicit color is kept as the base
         // constructor set it.
         if (color == null)
         {
            Color = ParameterColorManager.ParameterColorManager.Instance.GetColor(parameter);
         }

         // Each custom name stays an empty string unless the descriptor supplies a non-empty one.
         if (_parameterDescriptor != null && !string.IsNullOrEmpty(_parameterDescriptor.CustomName))
         {
            CustomName = _parameterDescriptor.CustomName;
         }
         if (_parameterDescriptor != null && !string.IsNullOrEmpty(_parameterDescriptor.RelativeSeriesCustomLegendName))
         {
            RelativeSeriesCustomLegendName = _parameterDescriptor.RelativeSeriesCustomLegendName;
         }
         if (_parameterDescriptor != null && !string.IsNullOrEmpty(_parameterDescriptor.CumulativeSeriesCustomLegendName))
         {
            CumulativeSeriesCustomLegendName = _parameterDescriptor.CumulativeSeriesCustomLegendName;
         }
      }

      public MeasurementParameterDataSource(MeasurementParameterDataSource other) :
         base(other)
      {
         // The copy gets its own Parameter and descriptor through Clone, so later edits to either
         // do not reach the source.
         Parameter = (MeasurementParameterBase)other.Parameter.Clone();
         Quantity = other.Quantity;
         _parameterDescriptor = (ParameterDescriptor)other._parameterDescriptor.Clone();
         // The base constructor has already copied Color; this branch only refills it from the
         // color manager when the source had none.
         if (other.Color != null)
         {
            Color = other.Color;
         }
         else
         {
            Color = ParameterColorManager.ParameterColorManager.Instance.GetColor(Parameter);
         }

         if (!string.IsNullOrEmpty(other.CustomName))
         {
            CustomName = other.CustomName;
         }
         if (!string.IsNullOrEmpty(other.CumulativeSeriesCustomLegendName))
         {
            CumulativeSeriesCustomLegendName = other.CumulativeSeriesCustomLegendName;
         }
         if (!string.IsNullOrEmpty(other.RelativeSeriesCustomLegendName))
         {
            RelativeSeriesCustomLegendName = other.RelativeSeriesCustomLegendName;
         }

         // Data is duplicated through its own Clone, so a SeriesData source, for example, yields a
         // new SeriesData. Null Data stays null.
         if (other.Data != null)
         {
            Data = (IItemData)other.Data.Clone();
         }
      }

      public MeasurementParameterBase Parameter { get; set; }
      /// <summary>
      /// True only for the two analog channel types. A missing channel type counts as not analog.
      /// </summary>
      public bool IsAnalogIO
      {
         get
         {
            if (ChannelType == null)
            {
               return false;
            }

            switch (ChannelType.Value)
            {
               case ChannelTypeEnum.AnalogInputA:
               case ChannelTypeEnum.AnalogOutputA:
                  return true;
               default:
                  return false;
            }
         }

      }
      /// <summary>
      /// The setter is private; Clone(QuantityType) changes it through an object initializer on a
      /// fresh copy.
      /// </summary>
      public QuantityType Quantity { get; private set; }
      public uint? Channel { get { return _parameterDescriptor.Channel; } }
      public ChannelTypeEnum? ChannelType { get { return _parameterDescriptor.ChannelType; } }
      public string ChannelName { get { return _parameterDescriptor.ChannelName; } }
      public uint Feeder { get { return _parameterDescriptor.Feeder; } }
      public string FeederName { get { return _parameterDescriptor.FeederName; } }
      /// <summary>
      /// With custom units in the descriptor, standard units show their enum description and other
      /// units show their Name. Otherwise the code from UnitsUtility is shown as a UnitsEnum
      /// description when it parses as one, else as the raw code.
      /// </summary>
      public string Units
      {
         get
         {
            var customUnits = _parameterDescriptor.CustomUnits;
            if (customUnits != null)
            {
               if (customUnits is StandartUnits)
               {
                  return (customUnits as StandartUnits).Units.Description();
               }
               return customUnits.Name;
            }

            var unitCode = UnitsUtility.GetUnitsCode(Parameter, ChannelType);

            UnitsEnum unitEnum;
            // Enum.TryParse also accepts numeric strings, so a code made of digits parses to an
            // enum value.
            if (Enum.TryParse(unitCode, out unitEnum))
            {
               return unitEnum.Description();
            }

            return unitCode;
         }
      }
      public UnitBase CustomUnits { get { return _parameterDescriptor.CustomUnits; } }

      public IItemData Data { get; set; }

      /// <summary>
      /// The limit lives in the descriptor, so a value set here shows in later GetDescriptor
      /// copies. GetLegendName appends it.
      /// </summary>
      public float? TimePercentLimit
      {
         get { return _parameterDescriptor?.TimePercentLimit; }
         set
         {
            if (_parameterDescriptor != null)
            {
               _parameterDescriptor.TimePercentLimit = value;
            }
         }
      }

      public virtual void AssignData(IComponentData componentData)
      {
      }

      /// <summary>
      /// Unlike Units, this returns the custom units' Name even for standard units, and otherwise
      /// the raw utility code, with no conversion to a description.
      /// </summary>
      public string GetUnitsCode()
      {
         if (_parameterDescriptor.CustomUnits == null)
         {
            return UnitsUtility.GetUnitsCode(Parameter, ChannelType);
         }
         return _parameterDescriptor.CustomUnits.Name;
      }

      public string GetFeederNameOrSetDefault()
      {
         // Only a null name falls back; an empty string is returned as is. With the default
         // caption, feeder 2 gives "Feeder 2".
         return FeederName ?? TranslationManager.Instance.TranslateOrSetDefault("Common_Feeder", "Feeder") + " " + Feeder;
      }

      public string GetChannelNameOrSetDefault()
      {
         // Channel is nullable; when it is null, the fallback text ends with the caption and a
         // trailing space.
         return ChannelName ?? TranslationManager.Instance.TranslateOrSetDefault("Common_Channel", "Channel") + " " + Channel;
      }

      public ParameterDescriptor GetDescriptor()
      {
         // A copy is returned, so callers cannot change this source's descriptor through it.
         return _parameterDescriptor.Clone() as ParameterDescriptor;
      }

      public override bool Equals(Object obj)
      {
         var o = obj as MeasurementParameterDataSource;
         if (o == null) return false;
         return Equals(o);
      }

      public bool Equals(MeasurementParameterDataSource other)
      {
         if (other == null) return false;

         // Parameter must be non-null. After parameter and quantity, the base check compares
         // server URL and component ID.
         if (!Parameter.Equals(other.Parameter)) return false;

         if (!Quantity.Equals(other.Quantity)) return false;

         return base.Equals(other);
      }

      public override int GetHashCode()
      {
         // XORs the same three parts that Equals compares, so equal sources hash alike.
         return Parameter.GetHashCode() ^ Quantity.GetHashCode() ^ base.GetHashCode();
      }

      public override object Clone()
      {
         return new MeasurementParameterDataSource(this);
      }

      public MeasurementParameterDataSource Clone(QuantityType type)
      {
         // Copies everything, including cloned data, and then swaps in the requested quantity.
         return new MeasurementParameterDataSource(this) { Quantity = type };
      }

      /// <summary>
      /// The label is built per parameter kind. Network feeder parameters get group, optional
      /// phase, harmonic, calculation base, quantity, component and feeder. Channel parameters get
      /// group and channel name in place of phase and feeder. Custom parameters get a translated
      /// group name and always show the calculation base. Any other kind starts from an empty
      /// string. A time percent limit is appended in every case.
      /// </summary>
      public string GetLegendName(string componentName = null,
         bool isDisplayFeeder = false,
         bool displayPhase = true,
         bool displayCalcBase = true,
         bool displayQuntity = true)
      {
         string legendName = string.Empty;

         if (Parameter is NetworkFeederMeasurementParameter)
         {
            var nfParam = Parameter as NetworkFeederMeasurementParameter;
            legendName = nfParam.Group.Description();
            // The phase is skipped when it is not applicable, even if displayPhase is true.
            if (displayPhase && nfParam.Phase != PhaseMeasurementEnum.PhaseNotApplicable)
            {
               legendName += " " + nfParam.Phase.Description();
            }
            if (Parameter.IsHarmonicParameter)
            {
               var trnslHarm = TranslationManager.Instance.TranslateOrSetDefault("Common_HarmonicCaption", "Harmonic");

               // A single harmonic number takes precedence over a range. With the default caption,
               // harmonic 5 appends " Harmonic 5", and a range of 2 to 40 appends " Harmonic
               // 2-40".
               if (Parameter.HarmonicNum != null)
               {
                  legendName += ' ' + trnslHarm + ' ' + Parameter.HarmonicNum.Value;
               }
               else if (Parameter.MinimumHarmonicNum != null
                  && Parameter.MaximumHarmonicNum != null)
               {
                  legendName += ' ' + trnslHarm + ' ' + Parameter.MinimumHarmonicNum.Value
                     + '-' + Parameter.MaximumHarmonicNum.Value;
               }
            }
            if (displayCalcBase)
            {
               legendName += " (" + nfParam.CalcultionBase.Description() + ")";
            }
            if (displayQuntity)
            {
               legendName += " " + Quantity.Description();
            }
            if (!string.IsNullOrEmpty(componentName))
            {
               legendName += ", " + componentName;
            }

            // The feeder is joined with ", " when no component name was added and with " - " after
            // one, giving for example "..., Comp - Feeder 1".
            if (isDisplayFeeder)
            {
               if (string.IsNullOrEmpty(componentName))
               {
                  legendName += ", ";
               }
               else
               {
                  legendName += " - ";
               }
               legendName += GetFeederNameOrSetDefault();
            }
         }
         else if (Parameter is ChannelMeasurementParameter)
         {
            var chParam = Parameter as ChannelMeasurementParameter;
            // A channel name comes from the descriptor or the translated fallback. The options for
            // phase and feeder do not apply to this branch.
            legendName = chParam.Group.Description() + " " + GetChannelNameOrSetDefault();
            if (Parameter.IsHarmonicParameter)
            {
               var trnslHarm = TranslationManager.Instance.TranslateOrSetDefault("Common_HarmonicCaption", "Harmonic");

               if (Parameter.HarmonicNum != null)
               {
                  legendName += ' ' + trnslHarm + ' ' + Parameter.HarmonicNum.Value;
               }
               else if (Parameter.MinimumHarmonicNum != null
                  && Parameter.MaximumHarmonicNum != null)
               {
                  legendName += ' ' + trnslHarm + ' ' + Parameter.MinimumHarmonicNum.Value
                     + '-' + Parameter.MaximumHarmonicNum.Value;
               }
            }
            if (displayCalcBase)
            {
               legendName += " (" + chParam.CalcultionBase.Description() + ")";
            }
            if (displayQuntity)
            {
               legendName += " " + Quantity.Description();
            }
            if (!string.IsNullOrEmpty(componentName))
            {
               legendName += ", " + componentName;
            }

         }
         else if (Parameter is CustomMeasurementParameter)
         {
            // This branch always includes the calculation base and responds only to displayQuntity
            // and componentName.
            legendName = TranslationManager.Instance.Translate(Parameter.GetGroupName(), null).ToString() + " (" + Parameter.CalcultionBase.Description() + ")";
            if (displayQuntity)
            {
               legendName += " " + Quantity.Description();
            }
            if (!string.IsNullOrEmpty(componentName))
            {
               legendName += ", " + componentName;
            }
         }
         // Appended after whichever branch ran; a limit of 95 adds " - 95%".
         if (TimePercentLimit != null)
         {
            legendName += " - " + TimePercentLimit + "%";
         }
         return legendName;
      }
   }
}
