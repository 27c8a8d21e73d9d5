/*
 * Builds a compliance rule table with one row for each parameter that has any limit, across all
 * given rules, plus min/max column captions carrying units. A single maximum value is computed
 * first over every parameter and passed to each row and to the unit-prefix lookup, so all rows and
 * captions share one scale. Units are taken only from the first rule's first parameter and its
 * limit type. GetAllHeaders returns seven headers in a fixed order, with the four min/max captions
 * coming from the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Client.PQModule.Utils;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;
using FENROBEX.Translator;

namespace FENROBEX.Client.PQModule.ViewModels
{
  /// <seealso cref="FENROBEX.Client.PQModule.ViewModels.RuleTableBaseViewModel" />
  public class IntervalRulesViewModel : RuleTableBaseViewModel
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="IntervalRulesViewModel"/> class.
    /// </summary>
    /// <param name="rules">The rules.</param>
    public IntervalRulesViewModel(IEnumerable<ComplianceStatisticRuleSummary> rules)
    {
      // The maximum also covers parameters without limits, which get no row below.
      float? maxValue = GetMaxValue(rules);
      foreach (ComplianceStatisticRuleSummary item in rules)
      {
        foreach (KeyValuePair<MeasurementParameterBase, StatisticSummary> item2 in item.ParamToStatisticRes)
        {
          // Parameters with neither limit are left out of the table.
          if (item2.Value.HasAnyLimit())
          {
            Rules.Add(new RuleMeasurementParameterViewModel(item2.Key, item2.Value, item, maxValue));
          }
        }
      }

      string units = GetUnits(rules);
      string prefix = NumericFormatUtils.GetPrefixKey(maxValue);
      // Percentages are never prefixed; other units get the prefix chosen for the maximum value.
      if (units != "%")
      {
        units = prefix + units;
      }

      string regMin = TranslationManager.Instance.TranslateOrSetDefault("PQ_RulesSummary_RegulationMin", "Regulation Min");
      string regMax = TranslationManager.Instance.TranslateOrSetDefault("PQ_RulesSummary_RegulationMax", "Regulation Max");
      string measMin = TranslationManager.Instance.TranslateOrSetDefault("PQ_RulesSummary_MeasuredMin", "Measured Min");
      string measMax = TranslationManager.Instance.TranslateOrSetDefault("PQ_RulesSummary_MeasuredMax", "Measured Max");

      // No units means plain captions; otherwise the units are bracketed, for example "Regulation
      // Min [%]".
      if (string.IsNullOrEmpty(units))
      {
        RegulationMinCaption = regMin;
        RegulationMaxCaption = regMax;
        MeasuredMinCaption = measMin;
        MeasuredMaxCaption = measMax;
      }
      else
      {
        RegulationMinCaption = regMin + " [" + units + "]";
        RegulationMaxCaption = regMax + " [" + units + "]";
        MeasuredMinCaption = measMin + " [" + units + "]";
        MeasuredMaxCaption = measMax + " [" + units + "]";
      }
    }

    /// <summary>
    /// Gets the maximum value.
    /// </summary>
    /// <param name="rules">The rules.</param>
    /// <returns>System.Nullable&lt;System.Single&gt;.</returns>
    private float? GetMaxValue(IEnumerable<ComplianceStatisticRuleSummary> rules)
    {
      // Starts at null and folds each parameter's statistic maximum through the GetMaxValue
      // extension. With no rules or no parameters, the result stays null.
      float? maxValue = null;
      foreach (ComplianceStatisticRuleSummary item in rules)
      {
        foreach (KeyValuePair<MeasurementParameterBase, StatisticSummary> item2 in item.ParamToStatisticRes)
        {
          float? value = ComplianceExtensions.GetStatisticSummaryMaxValue(item2.Value);
          maxValue = maxValue.GetMaxValue(value);
        }
      }

      return maxValue;
    }

    /// <summary>
    /// Gets the units.
    /// </summary>
    /// <param name="rules">The rules.</param>
    /// <returns>System.String.</returns>
    private string GetUnits(IEnumerable<ComplianceStatisticRuleSummary> rules)
    {
      // No rules means no units.
      if (rules.Any() == false)
      {
        return string.Empty;
      }

      ComplianceStatisticRuleSummary rule = rules.First();
      if (rule.ParamToStatisticRes.Values.Any() == false)
      {
        return string.Empty;
      }

      if (rule.ParamToStatisticRes.Count > 0)
      {
        // Parameters for which IsPFParameter is true get no units.
        if (rule.ParamToStatisticRes.First().Key.IsPFParameter())
        {
          return string.Empty;
        }
      }

      RuleLimitTypeEnum limitType;
      // Only the first parameter's low limit is read, or its high limit when the low one is null,
      // and its limit type is assumed for the whole table.
      StatisticSummary first = rule.ParamToStatisticRes.Values.First();
      (first.LowLimit ?? first.HighLimit).GetLimitForPresentation(out limitType);
      // Absolute limits take the first parameter's own units.
      if (limitType == RuleLimitTypeEnum.Absolute)
      {
        return rule.ParamToStatisticRes.Keys.First().GetUnits();
      }
      else if (limitType == RuleLimitTypeEnum.Percentage)
      {
        // Percentage limits use "%", which the constructor leaves unprefixed.
        return "%";
      }

      // Any other limit type gives no units.
      return string.Empty;
    }

    /// <summary>
    /// Gets or sets the regulation minimum caption.
    /// </summary>
    /// <value>
    /// The regulation minimum caption.
    /// </value>
    public string RegulationMinCaption { get; set; }

    /// <summary>
    /// Gets or sets the measured minimum caption.
    /// </summary>
    /// <value>
    /// The measured minimum caption.
    /// </value>
    public string MeasuredMinCaption { get; set; }

    /// <summary>
    /// Gets or sets the regulation maximum caption.
    /// </summary>
    /// <value>
    /// The regulation maximum caption.
    /// </value>
    public string RegulationMaxCaption { get; set; }

    /// <summary>
    /// Gets or sets the measured maximum caption.
    /// </summary>
    /// <value>
    /// The measured maximum caption.
    /// </value>
    public string MeasuredMaxCaption { get; set; }

    /// <summary>
    ///  Gets all the headers.
    /// </summary>
    /// <returns>System.String[].</returns>
    public override string[] GetAllHeaders()
    {
      // The name, percentage and result captions are translated on each call; the four min/max
      // captions were fixed when the table was built.
      return new string[]
      {
        TranslationManager.Instance.TranslateOrSetDefault("PQ_RulesSummary_ParameterNameCaption", "Parameter name"),
        TranslationManager.Instance.TranslateOrSetDefault("PQ_RulesSummary_PercentageCaption", "Time [%]"),
        this.RegulationMinCaption,
        this.MeasuredMinCaption,
        this.RegulationMaxCaption,
        this.MeasuredMaxCaption, 
        TranslationManager.Instance.TranslateOrSetDefault("PQ_RulesSummary_Result", "Result")
      };
    }
  }
}
