/*
 * Turns per-parameter compliance statistics into XML, and reads a full compliance summary back
 * from XML. The category, probability, sequence and wind-farm probability writers walk the rule's
 * ParamToStatisticRes map and cast each value to the summary type of that rule. For each entry
 * they emit one MeasureParam element that carries a Code attribute and a fixed sequence of child
 * elements, inside an element the caller has already opened. Parsing starts at
 * ParseComplianceFullSummaryString or ParseComplianceFullSummaryStream, which wrap their input in
 * a reader and pass it to ParseComplianceResultString. That method reads the header fields in
 * order, picks the plain or wind-farm layout from the name of the next element, and then relies on
 * ParseComplianceData for the shared fields and the Prm list. Both directions use Single.MaxValue
 * as the marker for undefined data availability and write it as NOT_DEFINED, so the two sides must
 * change together.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using TelroLor;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.PowerQuality;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;
using FENROBEX.PowerQuality.Priredor.Results;
using FENROBEX.PQZxml;

namespace FENROBEX.PowerQuality
{
  public partial class PowerQualityUtility
  {
    /// <summary>
    /// Writes one MeasureParam element per map entry. An empty map writes nothing. Every value must
    /// be a CategorySummary, or the cast throws InvalidCastException partway through, leaving the
    /// elements written so far in the writer. Unlike the probability writers, it adds no
    /// TimePercent element.
    /// </summary>
    private static void CategoryRuleToXML(ComplianceStatisticRuleSummary statisticRuleResult, XmlWriter writer)
    {
      foreach (var stanRuleRes in statisticRuleResult.ParamToStatisticRes)
      {
        CategorySummary curCateg = (CategorySummary)stanRuleRes.Value;
        writer.WriteStartElement(ResultProperty.MeasureParam.ToString());
        writer.WriteStartAttribute(ResultProperty.Code.ToString());
        // The Code attribute text comes from the parameter key through BuidCodeFromParameter. It
        // is what identifies the parameter when the element is read back.
        writer.WriteValue(stanRuleRes.Key.BuidCodeFromParameter());
        writer.WriteEndAttribute();

        writer.WriteElementString(ResultProperty.Result.ToString(), curCateg.Result.ToString());
        // ResultTag is optional in the output. When the tag is null the element is left out
        // entirely, so anything reading this layout must not expect ResultTag at a fixed position.
        if (curCateg.ResultTag != null)
        {
          writer.WriteElementString(ResultProperty.ResultTag.ToString(), curCateg.ResultTag.ToString());
        }

        // Single.MaxValue marks an availability that could not be computed. It is written as the
        // NOT_DEFINED text rather than as a huge number, and ParseComplianceResultString turns
        // that text back into Single.MaxValue.
        if (curCateg.DataAvailablePercent == Single.MaxValue)
        {
          writer.WriteElementString(ResultProperty.DataAvailabilityPercent.ToString(), NOT_DEFINED);
        }
        else
        {
          // The "R" round-trip format with the invariant culture writes, for example, 97.25f as
          // "97.25" whatever the thread culture is. Single.Parse with InvariantCulture then
          // recovers exactly the same float. Under a comma-decimal culture a plain ToString would
          // write "97,25" instead.
          writer.WriteElementString(ResultProperty.DataAvailabilityPercent.ToString(), curCateg.DataAvailablePercent.ToString("R", CultureInfo.InvariantCulture));
        }

        writer.WriteElementString(ResultProperty.NonFlagedDataAvailablePercent.ToString(), curCateg.NonFlagedDataAvailablePercent.ToString("R", CultureInfo.InvariantCulture));

        // These counts are integers written with a plain ToString, so their text is a run of
        // digits with no group separators.
        writer.WriteElementString(ResultProperty.NumOfIntervals.ToString(), curCateg.NumOfIntervalsInFullDataCase.ToString());
        writer.WriteElementString(ResultProperty.AvailableIntervals.ToString(), curCateg.AvailableDataIntervalsNum.ToString());
        writer.WriteElementString(ResultProperty.AvailableNotFlagedIntervals.ToString(), curCateg.AvailableNotFluggedNum.ToString());
        writer.WriteElementString(ResultProperty.MeasuredMaxVal.ToString(), curCateg.MeasuredMaxVal.ToString("R", CultureInfo.InvariantCulture));
        writer.WriteElementString(ResultProperty.MeasuredMinVal.ToString(), curCateg.MeasuredMinVal.ToString("R", CultureInfo.InvariantCulture));
        
        // Closes the MeasureParam element opened at the top of the loop. Start and end calls must
        // stay paired, or the next parameter's element would nest inside this one.
        writer.WriteEndElement();
      }
    }

    private static void MinMaxRuleToXML(ComplianceStatisticRuleSummary statisticRuleResult, XmlWriter writer)
    {
    }

    private static void AvgRuleToXML(ComplianceStatisticRuleSummary statisticRuleResult, XmlWriter writer)
    {
    }

    /// <summary>
    /// TimePercent is written once, straight into the enclosing element, before any MeasureParam.
    /// It is not repeated per parameter, and it uses the invariant culture without the "R" format.
    /// Every map value must be a ProbSummary.
    /// </summary>
    private static void ProbRuleToXML(ComplianceStatisticRuleSummary statisticRuleResult, XmlWriter writer)
    {
      writer.WriteElementString(ResultProperty.TimePercent.ToString(), statisticRuleResult.TimePercentLimit.ToString(CultureInfo.InvariantCulture));
      foreach (var stanRuleRes in statisticRuleResult.ParamToStatisticRes)
      {
        ProbSummary curProb = (ProbSummary)stanRuleRes.Value;
        writer.WriteStartElement(ResultProperty.MeasureParam.ToString());
        writer.WriteStartAttribute(ResultProperty.Code.ToString());
        writer.WriteValue(stanRuleRes.Key.BuidCodeFromParameter());
        writer.WriteEndAttribute();

        writer.WriteElementString(ResultProperty.Result.ToString(), curProb.Result.ToString());
        if (curProb.DataAvailablePercent == Single.MaxValue)
        {
          writer.WriteElementString(ResultProperty.DataAvailabilityPercent.ToString(), NOT_DEFINED);
        }
        else
        {
          writer.WriteElementString(ResultProperty.DataAvailabilityPercent.ToString(), curProb.DataAvailablePercent.ToString("R", CultureInfo.InvariantCulture));
        }

        writer.WriteElementString(ResultProperty.NonFlagedDataAvailablePercent.ToString(), curProb.NonFlagedDataAvailablePercent.ToString("R", CultureInfo.InvariantCulture));
        writer.WriteElementString(ResultProperty.NumOfIntervals.ToString(), curProb.NumOfIntervalsInFullDataCase.ToString());
        writer.WriteElementString(ResultProperty.AvailableIntervals.ToString(), curProb.AvailableDataIntervalsNum.ToString());
        writer.WriteElementString(ResultProperty.AvailableNotFlagedIntervals.ToString(), curProb.AvailableNotFluggedNum.ToString());
        writer.WriteElementString(ResultProperty.ValidNum.ToString(), curProb.ValidNum.ToString());
        writer.WriteElementString(ResultProperty.NotValidNum.ToString(), curProb.NonValidNum.ToString());
        writer.WriteElementString(ResultProperty.ValidDataPercent.ToString(), curProb.ValidDataPercent.ToString("R", CultureInfo.InvariantCulture));
        // At most one of Nominal or AvgForLimit is written, chosen by the high limit's type. Both
        // hold the same NominalOrAvg value. For any other limit type neither element appears.
        if (curProb.HighLimit.ComplianceLimitType == ComplianceLimitTypeEnum.NominalPercentLimit)
        {
          writer.WriteElementString(ResultProperty.Nominal.ToString(), curProb.NominalOrAvg.ToString("R", CultureInfo.InvariantCulture));
        }
        else if (curProb.HighLimit.ComplianceLimitType == ComplianceLimitTypeEnum.AveragePercentLimit)
        {
          writer.WriteElementString(ResultProperty.AvgForLimit.ToString(), curProb.NominalOrAvg.ToString("R", CultureInfo.InvariantCulture));
        }

        // ProbMinHighStatus carries the status itself. The two probability values follow only when
        // that status is Fail and are absent otherwise. Note that the ProbMinVal element holds
        // ProbLowVal.
        writer.WriteElementString(ResultProperty.ProbMinHighStatus.ToString(), curProb.ProbLowHighStatus.ToString());
        if (curProb.ProbLowHighStatus == ComplianceResultEnum.Fail)
        {
          writer.WriteElementString(ResultProperty.ProbHighVal.ToString(), curProb.ProbHighVal.ToString("R", CultureInfo.InvariantCulture));
          writer.WriteElementString(ResultProperty.ProbMinVal.ToString(), curProb.ProbLowVal.ToString("R", CultureInfo.InvariantCulture));
        }
        writer.WriteElementString(ResultProperty.MeasuredMaxVal.ToString(), curProb.MeasuredMaxVal.ToString("R", CultureInfo.InvariantCulture));
        writer.WriteElementString(ResultProperty.MeasuredMinVal.ToString(), curProb.MeasuredMinVal.ToString("R", CultureInfo.InvariantCulture));

        // Single.MaxValue on the high limit, and Single.MinValue on the low limit, mean no limit
        // was calculated. These are written as the invariant text "NaN", not as the marker values.
        // For example, a high limit of 253 with no low limit gives HighLimitCalculated "253" and
        // LowLimitCalculated "NaN".
        if (curProb.HighLimit.CalculatedLimit != Single.MaxValue)
        {
          writer.WriteElementString(ResultProperty.HighLimitCalculated.ToString(), curProb.HighLimit.CalculatedLimit.ToString("R", CultureInfo.InvariantCulture));
        }
        else
        {
          // Single.NaN formatted with the invariant culture gives "NaN", which Single.Parse with
          // the same culture reads back as NaN.
          writer.WriteElementString(ResultProperty.HighLimitCalculated.ToString(), Single.NaN.ToString(CultureInfo.InvariantCulture));
        }

        if (curProb.LowLimit.CalculatedLimit != Single.MinValue)
        {
          writer.WriteElementString(ResultProperty.LowLimitCalculated.ToString(), curProb.LowLimit.CalculatedLimit.ToString("R", CultureInfo.InvariantCulture));
        }
        else
        {
          writer.WriteElementString(ResultProperty.LowLimitCalculated.ToString(), Single.NaN.ToString(CultureInfo.InvariantCulture));
        }
        writer.WriteEndElement();
      }
    }

    /// <summary>
    /// Uses the probability layout without TimePercent and without the probability status and
    /// values. It adds the allowed and maximum counts of sequence fails instead. Every map value
    /// must be a SequenceSummary, or the cast throws.
    /// </summary>
    private static void SequenceRuleToXML(ComplianceStatisticRuleSummary statisticRuleResult, XmlWriter writer)
    {
      foreach (var stanRuleRes in statisticRuleResult.ParamToStatisticRes)
      {
        SequenceSummary curSequ = (SequenceSummary)stanRuleRes.Value;
        writer.WriteStartElement(ResultProperty.MeasureParam.ToString());
        writer.WriteStartAttribute(ResultProperty.Code.ToString());
        writer.WriteValue(stanRuleRes.Key.BuidCodeFromParameter());
        writer.WriteEndAttribute();

        writer.WriteElementString(ResultProperty.Result.ToString(), curSequ.Result.ToString());
        if (curSequ.DataAvailablePercent == Single.MaxValue)
        {
          writer.WriteElementString(ResultProperty.DataAvailabilityPercent.ToString(), NOT_DEFINED);
        }
        else
        {
          writer.WriteElementString(ResultProperty.DataAvailabilityPercent.ToString(), curSequ.DataAvailablePercent.ToString("R", CultureInfo.InvariantCulture));
        }

        writer.WriteElementString(ResultProperty.NonFlagedDataAvailablePercent.ToString(), curSequ.NonFlagedDataAvailablePercent.ToString("R", CultureInfo.InvariantCulture));
        writer.WriteElementString(ResultProperty.NumOfIntervals.ToString(), curSequ.NumOfIntervalsInFullDataCase.ToString());
        writer.WriteElementString(ResultProperty.AvailableIntervals.ToString(), curSequ.AvailableDataIntervalsNum.ToString());
        writer.WriteElementString(ResultProperty.AvailableNotFlagedIntervals.ToString(), curSequ.AvailableNotFluggedNum.ToString());
        writer.WriteElementString(ResultProperty.ValidNum.ToString(), curSequ.ValidNum.ToString());
        writer.WriteElementString(ResultProperty.NotValidNum.ToString(), curSequ.NonValidNum.ToString());
        writer.WriteElementString(ResultProperty.ValidDataPercent.ToString(), curSequ.ValidDataPercent.ToString("R", CultureInfo.InvariantCulture));
        // Same rule as the probability writer: the high limit's type decides whether NominalOrAvg
        // is written as Nominal, as AvgForLimit, or not at all.
        if (curSequ.HighLimit.ComplianceLimitType == ComplianceLimitTypeEnum.NominalPercentLimit)
        {
          writer.WriteElementString(ResultProperty.Nominal.ToString(), curSequ.NominalOrAvg.ToString("R", CultureInfo.InvariantCulture));
        }
        else if (curSequ.HighLimit.ComplianceLimitType == ComplianceLimitTypeEnum.AveragePercentLimit)
        {
          writer.WriteElementString(ResultProperty.AvgForLimit.ToString(), curSequ.NominalOrAvg.ToString("R", CultureInfo.InvariantCulture));
        }

        // Both sequence-fail counts are formatted with the invariant culture so their text does
        // not depend on the thread culture.
        writer.WriteElementString(ResultProperty.AllowedNumSequenceFails.ToString(), curSequ.AllowedNumSequenceFails.ToString(CultureInfo.InvariantCulture));
        writer.WriteElementString(ResultProperty.MaxNumOfSequenceFails.ToString(), curSequ.MaxNumOfSequenceFails.ToString(CultureInfo.InvariantCulture));

        writer.WriteElementString(ResultProperty.MeasuredMaxVal.ToString(), curSequ.MeasuredMaxVal.ToString("R", CultureInfo.InvariantCulture));
        writer.WriteElementString(ResultProperty.MeasuredMinVal.ToString(), curSequ.MeasuredMinVal.ToString("R", CultureInfo.InvariantCulture));

        // Unset limits are written as "NaN" here too, with Single.MaxValue checked for the high
        // limit and Single.MinValue for the low limit.
        if (curSequ.HighLimit.CalculatedLimit != Single.MaxValue)
        {
          writer.WriteElementString(ResultProperty.HighLimitCalculated.ToString(), curSequ.HighLimit.CalculatedLimit.ToString("R", CultureInfo.InvariantCulture));
        }
        else
        {
          writer.WriteElementString(ResultProperty.HighLimitCalculated.ToString(), Single.NaN.ToString(CultureInfo.InvariantCulture));
        }

        if (curSequ.LowLimit.CalculatedLimit != Single.MinValue)
        {
          writer.WriteElementString(ResultProperty.LowLimitCalculated.ToString(), curSequ.LowLimit.CalculatedLimit.ToString("R", CultureInfo.InvariantCulture));
        }
        else
        {
          writer.WriteElementString(ResultProperty.LowLimitCalculated.ToString(), Single.NaN.ToString(CultureInfo.InvariantCulture));
        }

        writer.WriteEndElement();
      }
    }

    private static void PriredorProbRuleToXML(ComplianceStatisticRuleSummary statisticRuleResult, XmlWriter writer)
    {
      // As in ProbRuleToXML, TimePercent is written once into the enclosing element, ahead of
      // every MeasureParam.
      writer.WriteElementString(ResultProperty.TimePercent.ToString(), statisticRuleResult.TimePercentLimit.ToString(CultureInfo.InvariantCulture));
      foreach (var stanRuleRes in statisticRuleResult.ParamToStatisticRes)
      {
        // Each entry must be a PriredorSummary. The layout matches the probability rule, with
        // FarmContribution and AlfaFactor appended at the end of the element.
        var curProb = (PriredorSummary)stanRuleRes.Value;
        writer.WriteStartElement(ResultProperty.MeasureParam.ToString());
        writer.WriteStartAttribute(ResultProperty.Code.ToString());
        writer.WriteValue(stanRuleRes.Key.BuidCodeFromParameter());
        writer.WriteEndAttribute();

        writer.WriteElementString(ResultProperty.Result.ToString(), curProb.Result.ToString());
        if (curProb.DataAvailablePercent == Single.MaxValue)
        {
          writer.WriteElementString(ResultProperty.DataAvailabilityPercent.ToString(), NOT_DEFINED);
        }
        else
        {
          writer.WriteElementString(ResultProperty.DataAvailabilityPercent.ToString(), curProb.DataAvailablePercent.ToString("R", CultureInfo.InvariantCulture));
        }

        writer.WriteElementString(ResultProperty.NonFlagedDataAvailablePercent.ToString(), curProb.NonFlagedDataAvailablePercent.ToString("R", CultureInfo.InvariantCulture));
        writer.WriteElementString(ResultProperty.NumOfIntervals.ToString(), curProb.NumOfIntervalsInFullDataCase.ToString());
        writer.WriteElementString(ResultProperty.AvailableIntervals.ToString(), curProb.AvailableDataIntervalsNum.ToString());
        writer.WriteElementString(ResultProperty.AvailableNotFlagedIntervals.ToString(), curProb.AvailableNotFluggedNum.ToString());
        writer.WriteElementString(ResultProperty.ValidNum.ToString(), curProb.ValidNum.ToString());
        writer.WriteElementString(ResultProperty.NotValidNum.ToString(), curProb.NonValidNum.ToString());
        writer.WriteElementString(ResultProperty.ValidDataPercent.ToString(), curProb.ValidDataPercent.ToString("R", CultureInfo.InvariantCulture));

        if (curProb.HighLimit.ComplianceLimitType == ComplianceLimitTypeEnum.NominalPercentLimit)
        {
          writer.WriteElementString(ResultProperty.Nominal.ToString(), curProb.NominalOrAvg.ToString("R", CultureInfo.InvariantCulture));
        }
        else if (curProb.HighLimit.ComplianceLimitType == ComplianceLimitTypeEnum.AveragePercentLimit)
        {
          writer.WriteElementString(ResultProperty.AvgForLimit.ToString(), curProb.NominalOrAvg.ToString("R", CultureInfo.InvariantCulture));
        }

        writer.WriteElementString(ResultProperty.ProbMinHighStatus.ToString(), curProb.ProbLowHighStatus.ToString());
        // The high and low probability values are written only when the status is Fail, matching
        // the probability writer.
        if (curProb.ProbLowHighStatus == ComplianceResultEnum.Fail)
        {
          writer.WriteElementString(ResultProperty.ProbHighVal.ToString(), curProb.ProbHighVal.ToString("R", CultureInfo.InvariantCulture));
          writer.WriteElementString(ResultProperty.ProbMinVal.ToString(), curProb.ProbLowVal.ToString("R", CultureInfo.InvariantCulture));
        }

        writer.WriteElementString(ResultProperty.MeasuredMaxVal.ToString(), curProb.MeasuredMaxVal.ToString("R", CultureInfo.InvariantCulture));
        writer.WriteElementString(ResultProperty.MeasuredMinVal.ToString(), curProb.MeasuredMinVal.ToString("R", CultureInfo.InvariantCulture));

        // Unset calculated limits become "NaN" text, using the same markers as the other writers.
        if (curProb.HighLimit.CalculatedLimit != Single.MaxValue)
        {
          writer.WriteElementString(ResultProperty.HighLimitCalculated.ToString(), curProb.HighLimit.CalculatedLimit.ToString("R", CultureInfo.InvariantCulture));
        }
        else
        {
          writer.WriteElementString(ResultProperty.HighLimitCalculated.ToString(), Single.NaN.ToString(CultureInfo.InvariantCulture));
        }

        if (curProb.LowLimit.CalculatedLimit != Single.MinValue)
        {
          writer.WriteElementString(ResultProperty.LowLimitCalculated.ToString(), curProb.LowLimit.CalculatedLimit.ToString("R", CultureInfo.InvariantCulture));
        }
        else
        {
          writer.WriteElementString(ResultProperty.LowLimitCalculated.ToString(), Single.NaN.ToString(CultureInfo.InvariantCulture));
        }

        writer.WriteElementString(ResultProperty.FarmContribution.ToString(), curProb.FarmContribution.ToString("R", CultureInfo.InvariantCulture));
        writer.WriteElementString(ResultProperty.AlfaFactor.ToString(), curProb.AlfaFactor.ToString("R", CultureInfo.InvariantCulture));

        writer.WriteEndElement();
      }
    }

    /// <summary>
    /// Reads the XML from a string and returns whatever ParseComplianceResultString builds. The
    /// reader is disposed when parsing ends, and any parse or format exception passes to the caller
    /// unchanged.
    /// </summary>
    public static ComplianceSummary ParseComplianceFullSummaryString(String XMLString)
    {
      ComplianceSummary parsedFullComplianceSummary = null;
      using (XmlTextReader reader = new XmlTextReader(new StringReader(XMLString)))
      {
        // With no resolver, the reader does not fetch external resources such as DTDs or entities
        // that the document refers to.
        reader.XmlResolver = null;
        parsedFullComplianceSummary = ParseComplianceResultString(reader);
      }

      return parsedFullComplianceSummary;
    }

    /// <summary>
    /// Reading starts at the stream's current position. XmlReader.Create's default settings do not
    /// close the input, so disposing the reader leaves the stream open for the caller to dispose.
    /// </summary>
    public static ComplianceSummary ParseComplianceFullSummaryStream(Stream XMLStream)
    {
      ComplianceSummary parsedFullComplianceSummary = null;
      using (XmlReader reader = XmlReader.Create(XMLStream))
      {
        parsedFullComplianceSummary = ParseComplianceResultString(reader);
      }

      return parsedFullComplianceSummary;
    }

    /// <summary>
    /// Reads strictly by position: root start tag, compliance name, overall result, availability,
    /// then either layout. Each ReadElementString consumes one element in document order, so the
    /// elements must appear in exactly this order. The reader must be on or before the root start
    /// tag.
    /// </summary>
    public static ComplianceSummary ParseComplianceResultString(XmlReader reader)
    {
      reader.ReadStartElement();
      // ReadElementString throws XmlException if the current element holds anything but simple
      // text. It leaves the reader just after the element it read.
      String complianceName = reader.ReadElementString();

      ComplianceResultEnum complianceResultEnum;
      // The TryParse result is not checked. If the text matches no member, complianceResultEnum
      // keeps the enum's default value (zero), and numeric text is accepted as the underlying
      // value.
      Enum.TryParse<ComplianceResultEnum>(reader.ReadElementString(), out complianceResultEnum);

      // Mirrors the writers' marker. The NOT_DEFINED text leaves Single.MaxValue in place, while
      // text such as "98.5" becomes 98.5f through the invariant culture.
      Single dataAvailablePercent = Single.MaxValue;
      String availStr = reader.ReadElementString();
      if (availStr != NOT_DEFINED)
      {
        dataAvailablePercent = Single.Parse(availStr, CultureInfo.InvariantCulture);
      }

      // The element after the data-availability value decides the layout. Only the wind-farm
      // variant writes ProdStartComplianceTime at this position, so seeing that name here routes
      // to ParsePriredorData, and any other name means the common layout follows directly.
      // MoveToContent skips whitespace and comments so that Name reports the next element rather
      // than a text node.
      reader.MoveToContent();
      String nodeName = reader.Name;
      if (nodeName.Equals(ResultProperty.ProdStartComplianceTime.ToString()))
      {
        return ParsePriredorData(complianceName, complianceResultEnum, dataAvailablePercent, reader);
      }
      else
      {
        // These locals are filled only by ParseComplianceData's out parameters, in the order that
        // method reads them.
        PQZDateTime startComplianceTime;
        PQZDateTime endComplianceTime;
        UInt32 source;
        UInt32 feeder;
        UInt32 network;
        Single networkNominal;
        PQZTimeSpan slidiningWindow;
        TopologyEnum complianceTopologyEnum;
        Boolean isNeedTotalEventsTableSummary;
        Version complianceVersion;
        String reportImagePath;
        PQZTimeSpan evaluationPeriodTimeSpan;
        Boolean isComplianceRunOnRightNetworkNominalAndToplogy;
        int maxNumOfEventsToShowDetails;
        ConfigurationParameterAndValueContainer configuationsForCompliance;

        Dictionary<TimeRangeInTicks, ComplianceResultEnum> timeRangeToComplianceResBasedOnDataExistance;
        List<ComplianceBaseParamSummary> parsedStatisticSummaryList;

        ParseComplianceData(reader,
          out startComplianceTime,
          out endComplianceTime,
          out source,
          out feeder,
          out network,
          out networkNominal,
          out slidiningWindow,
          out complianceTopologyEnum,
          out isNeedTotalEventsTableSummary,
          out complianceVersion,
          out reportImagePath,
          out evaluationPeriodTimeSpan,
          out isComplianceRunOnRightNetworkNominalAndToplogy,
          out maxNumOfEventsToShowDetails,
          out configuationsForCompliance,
          out timeRangeToComplianceResBasedOnDataExistance,
          out parsedStatisticSummaryList);

        // Builds the plain summary. The constructor's argument order differs from the order in
        // which the fields were read, so arguments must be matched by meaning and not by reading
        // position.
        return new ComplianceSummary(complianceName,
          complianceResultEnum,
          dataAvailablePercent,
          reportImagePath,
          evaluationPeriodTimeSpan,
          complianceVersion,
          startComplianceTime,
          endComplianceTime,
          networkNominal,
          network,
          feeder,
          source,
          complianceTopologyEnum,
          slidiningWindow,
          isNeedTotalEventsTableSummary,
          timeRangeToComplianceResBasedOnDataExistance,
          parsedStatisticSummaryList,
          configuationsForCompliance,
          maxNumOfEventsToShowDetails,
          isComplianceRunOnRightNetworkNominalAndToplogy);
      }
    }

    /// <summary>
    /// Reads the wind-farm fields that come before the common layout, then the common layout
    /// itself, and builds a ComplianceSummaryPriredor from both.
    /// </summary>
    private static ComplianceSummary ParsePriredorData(String complianceName, ComplianceResultEnum complianceResultEnum, Single dataAvailablePercent, XmlReader reader)
    {
      // The seven wind-farm values are read strictly in this order: production start ticks,
      // production end ticks, production winds count, other production winds count, turbine count,
      // average power percent limit, topology. A missing or reordered element throws
      // FormatException or ends up in the wrong field.
      PQZDateTime otherProductionStartTime = PQZDateTime.MinValue;
      PQZDateTime otherProductionEndTime = PQZDateTime.MinValue;
      UInt32 numOfProductionsWinds = 0;
      UInt32 numOfOtherProductionsWinds = 0;
      UInt32 numberOfTurbines = 0;
      Single averagePowerPercentLimit;
      // The caller has already positioned the reader on ProdStartComplianceTime. This call skips
      // any whitespace or comments still in front of it.
      reader.MoveToContent();
      // The start and end times are stored as Int64 tick counts. Text that is not an integer, or a
      // value out of range, makes Int64.Parse throw.
      Int64 prodStartTimetickTimeEvent = Int64.Parse(reader.ReadElementString());
      Int64 prodEndTimetickTimeEvent = Int64.Parse(reader.ReadElementString());
      otherProductionStartTime = new PQZDateTime(prodStartTimetickTimeEvent);
      otherProductionEndTime = new PQZDateTime(prodEndTimetickTimeEvent);
      // UInt32.Parse rejects negative text such as "-1" with an OverflowException, so the counts
      // must be zero or more.
      numOfProductionsWinds = UInt32.Parse(reader.ReadElementString());
      numOfOtherProductionsWinds = UInt32.Parse(reader.ReadElementString());
      numberOfTurbines = UInt32.Parse(reader.ReadElementString());
      // The average power limit is parsed with the invariant culture to match the writers' number
      // format.
      averagePowerPercentLimit = Single.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);

      TopologyEnum otherProductionTopology;
      // As with the result enum, unmatched topology text leaves the default value and is not
      // reported.
      Enum.TryParse<TopologyEnum>(reader.ReadElementString(), out otherProductionTopology);

      PQZDateTime startComplianceTime;
      PQZDateTime endComplianceTime;
      UInt32 source;
      UInt32 feeder;
      UInt32 network;
      Single networkNominal;
      PQZTimeSpan slidiningWindow;
      TopologyEnum complianceTopologyEnum;
      Boolean isNeedTotalEventsTableSummary;
      Version complianceVersion;
      String reportImagePath;
      PQZTimeSpan evaluationPeriodTimeSpan;
      Boolean isComplianceRunOnRightNetworkNominalAndToplogy;
      int maxNumOfEventsToShowDetails;
      ConfigurationParameterAndValueContainer configuationsForCompliance;
      Dictionary<TimeRangeInTicks, ComplianceResultEnum> timeRangeToComplianceResBasedOnDataExistance;
      List<ComplianceBaseParamSummary> parsedStatisticSummaryList;
      // After the wind-farm fields, the same common layout follows as in the plain variant, so the
      // same reader continues without any repositioning.
      ParseComplianceData(reader,
        out startComplianceTime,
        out endComplianceTime,
        out source,
        out feeder,
        out network,
        out networkNominal,
        out slidiningWindow,
        out complianceTopologyEnum,
        out isNeedTotalEventsTableSummary,
        out complianceVersion,
        out reportImagePath,
        out evaluationPeriodTimeSpan,
        out isComplianceRunOnRightNetworkNominalAndToplogy,
        out maxNumOfEventsToShowDetails,
        out configuationsForCompliance,
        out timeRangeToComplianceResBasedOnDataExistance,
        out parsedStatisticSummaryList);

      // Note the argument order: the turbine count comes before the other production winds count,
      // which comes before the production winds count. This is the reverse of the order in which
      // the last three were read.
      return new ComplianceSummaryPriredor(complianceName,
        complianceResultEnum,
        dataAvailablePercent,
        reportImagePath,
        evaluationPeriodTimeSpan,
        complianceVersion,
        startComplianceTime,
        endComplianceTime,
        networkNominal,
        network,
        feeder,
        source,
        complianceTopologyEnum,
        otherProductionStartTime,
        otherProductionEndTime,
        averagePowerPercentLimit,
        numberOfTurbines,
        numOfOtherProductionsWinds,
        numOfProductionsWinds,
        otherProductionTopology,
        slidiningWindow,
        isNeedTotalEventsTableSummary,
        timeRangeToComplianceResBasedOnDataExistance,
        parsedStatisticSummaryList,
        configuationsForCompliance,
        maxNumOfEventsToShowDetails,
        isComplianceRunOnRightNetworkNominalAndToplogy);
    }

    /// <summary>
    /// Reads the layout shared by both summary variants, from the start time through to the end of
    /// the input. Required elements are read by position. The optional ReportImagePath,
    /// IsNeedToShowDataAvailability and ComplianceConfigurations elements are detected by peeking
    /// at the current element name. Every out parameter is assigned on any path that returns
    /// normally.
    /// </summary>
    private static void ParseComplianceData(XmlReader reader,
      out PQZDateTime startComplianceTime,
      out PQZDateTime endComplianceTime,
      out UInt32 source,
      out UInt32 feeder,
      out UInt32 network,
      out Single networkNominal,
      out PQZTimeSpan slidiningWindow,
      out TopologyEnum complianceTopologyEnum,
      out Boolean isNeedTotalEventsTableSummary,
      out Version complianceVersion,
      out String reportImagePath,
      out PQZTimeSpan evaluationPeriodTimeSpan,
      out Boolean isComplianceRunOnRightNetworkNominalAndToplogy,
      out int maxNumOfEventsToShowDetails,
      out ConfigurationParameterAndValueContainer configuationsForCompliance,
      out Dictionary<TimeRangeInTicks, ComplianceResultEnum> timeRangeToComplianceResBasedOnDataExistance,
      out List<ComplianceBaseParamSummary> complianceParamResultList)
    {
      // Start and end times arrive as tick counts, and each is wrapped in a PQZDateTime.
      Int64 startCompTimetickTimeEvent = Int64.Parse(reader.ReadElementString());
      startComplianceTime = new PQZDateTime(startCompTimetickTimeEvent);
      Int64 endCompTimetickTimeEvent = Int64.Parse(reader.ReadElementString());
      endComplianceTime = new PQZDateTime(endCompTimetickTimeEvent);
      source = UInt32.Parse(reader.ReadElementString());
      feeder = UInt32.Parse(reader.ReadElementString());
      network = UInt32.Parse(reader.ReadElementString());
      // The network nominal is parsed with the invariant culture, matching how floats are written
      // here.
      networkNominal = Single.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
      // The sliding window arrives as a tick count and is wrapped in a PQZTimeSpan.
      Int64 slidiningWindowTicks = Int64.Parse(reader.ReadElementString());
      slidiningWindow = new PQZTimeSpan(slidiningWindowTicks);
      Enum.TryParse<TopologyEnum>(reader.ReadElementString(), out complianceTopologyEnum);
      isNeedTotalEventsTableSummary = Boolean.Parse(reader.ReadElementString());
      String version = reader.ReadElementString();
      // Version needs at least major and minor parts. For example, "4.2.1" gives major 4, minor 2
      // and build 1, while "4" or non-numeric text makes the constructor throw.
      complianceVersion = new Version(version);

      // Optional element pattern: MoveToContent steps over whitespace so that Name shows the next
      // element. When that name is not ReportImagePath, the path stays null and nothing is
      // consumed.
      reportImagePath = null;
      reader.MoveToContent();
      if (reader.Name.Equals(ResultProperty.ReportImagePath.ToString()))
        reportImagePath = reader.ReadElementString(ResultProperty.ReportImagePath.ToString());

      // The evaluation period is required at this position and is read as ticks, just like the
      // sliding window.
      Int64 evaluationPeriodTimeSpanTicks = Int64.Parse(reader.ReadElementString());
      evaluationPeriodTimeSpan = new PQZTimeSpan(evaluationPeriodTimeSpanTicks);

      reader.MoveToContent();
      // When present, this element is read and parsed but the value is passed over. Consuming it
      // keeps the next positional read on the network and topology flag.
      if(reader.Name.Equals(ResultProperty.IsNeedToShowDataAvailability.ToString()))  
        Boolean.Parse(reader.ReadElementString());

      
      isComplianceRunOnRightNetworkNominalAndToplogy = Boolean.Parse(reader.ReadElementString());
      maxNumOfEventsToShowDetails = int.Parse(reader.ReadElementString());

      reader.MoveToContent();
      // When ComplianceConfigurations is absent, or its text is empty, the container stays null.
      // Otherwise the text is handed to PQZxmlReader with no protocol mapping.
      String protocolConfig = String.Empty;
      configuationsForCompliance = null;
      if (reader.Name == ResultProperty.ComplianceConfigurations.ToString())
      {
        protocolConfig = reader.ReadElementString();
        if (!String.IsNullOrEmpty(protocolConfig))
        {
          configuationsForCompliance = PQZxmlReader.ReadConfigurationAndValueContainer(protocolConfig, (ProtocolMapping)null);
        }
      }

      // The interval map is read from the reader's current position, which is just after the
      // configurations element when present, or after the maximum event count otherwise.
      timeRangeToComplianceResBasedOnDataExistance = ParseIntervalResultBasedOnDataExistanceMap(reader);

      // The list is never null. It stays empty when no Prm element follows.
      complianceParamResultList = new List<ComplianceBaseParamSummary>();
      reader.MoveToContent();
      // The current node is checked before looping. MoveToContent may already have placed the
      // reader on the first Prm, and the loop's first Read would move past it.
      if (reader.Name.Equals(ResultProperty.Prm.ToString()))
      {
        ComplianceBaseParamSummary parsedStatisticSummary = ParseParamSummaryStr(reader);
        complianceParamResultList.Add(parsedStatisticSummary);
      }
      // Reads until the end of the input and parses every later element named Prm at any depth,
      // ignoring all other nodes. The reader is therefore at the end of the document when this
      // method returns.
      while (reader.Read())
      {
        if (reader.NodeType == XmlNodeType.Element)
        {
          if (reader.Name == ResultProperty.Prm.ToString())
          {
            ComplianceBaseParamSummary parsedStatisticSummary = ParseParamSummaryStr(reader);
            complianceParamResultList.Add(parsedStatisticSummary);
          }
        }
      }
    }
  }
}
