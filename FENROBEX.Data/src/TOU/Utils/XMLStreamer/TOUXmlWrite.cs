/*
 * Serializes a TOUConfigurationData object into an XML document and writes it to a stream that the
 * caller supplies. The constructor only stores the data and the stream. WriteXML then creates a
 * fresh XmlDocument, adds the declaration and a Calendar root, and fills the root with a
 * Configuration section and then a Plan section. The Plan section is built by a chain of private
 * writers for tariffs, shifts, seasons, charges and templates, and the charge writers go down into
 * season groups, daily records and step ranges. WriteBinary can then append a Base64 Binary node
 * to the root, and Save emits the finished document. Both depend on WriteXML having run first,
 * because every writer works on the shared _XmlDoc field.
 */
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Item;
using FENROBEX.Data.TOU.Item.PlanRecord;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace FENROBEX.Data.TOU.Utils.XMLStreamer
{
    /// <summary>
    /// Holds one configuration and one output stream per instance. The expected call order is
    /// WriteXML, then optionally WriteBinary, then Save.
    /// </summary>
    public class TOUXmlWrite
    {
        /// <summary>
        /// Created by WriteXML and shared by every writer method. It stays null until WriteXML
        /// runs, so calling WriteBinary or Save first fails on a null reference.
        /// </summary>
        private XmlDocument _XmlDoc;
        /// <summary>
        /// The stream is stored but not owned here: Save flushes it and never closes it, so the
        /// caller disposes it.
        /// </summary>
        private Stream _OutputStream;
        private TOUConfigurationData _Data;
        /// <summary>
        /// Written as the Version attribute of the Calendar root. It is separate from the "1.0"
        /// literal in the XML declaration, even though both currently hold the same text.
        /// </summary>
        private string _Version;
        private const string XML_VERSION = "1.0";

        /// <summary>
        /// Does no validation and no writing; a null data object only surfaces later, when WriteXML
        /// dereferences it.
        /// </summary>
        public TOUXmlWrite(TOUConfigurationData data, Stream output)
        {
            this._Data = data;
            this._OutputStream = output;
            this._Version = XML_VERSION;
        }
        #region Write

        /// <summary>
        /// Starts writing
        /// </summary>
        public void WriteXML()
        {
            // Any exception raised while building, including the NotSupportedException from
            // WritePlanRecords and the seven-day check, is rethrown as a plain Exception with the
            // original kept as InnerException. Callers that need the specific type must inspect
            // InnerException.
            try
            {
                // Each call starts a new document, so calling WriteXML again discards everything
                // built before, including any Binary node added by WriteBinary.
                this._XmlDoc = new XmlDocument();
                // The declaration is appended before the root element so that it comes first in
                // the saved output. Save(Stream) also uses its UTF-8 encoding when writing bytes.
                XmlDeclaration xmlDeclaration = _XmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);

                _XmlDoc.AppendChild(xmlDeclaration);

                // BuildRoot must run first: WriteConfiguration and WritePlan append to
                // DocumentElement, which is null until the Calendar element exists.
                this.BuildRoot();
                this.WriteConfiguration();
                this.WritePlan();
            }
            catch (Exception ex)
            {
                throw new Exception("Xml Proccess Failure", ex);
            }
        }

        /// <summary>
        /// add binary encoded to base64
        /// </summary>
        /// <param name="stream"></param>
        public void WriteBinary(Stream stream)
        {
            // Not wrapped in the try block, so failures here reach the caller unwrapped. The node
            // is appended after Plan, so the Binary node comes last under the root.
            XmlNode node = _XmlDoc.CreateElement(XmlNodes.Binary.ToString());
            XmlElement nodeData = _XmlDoc.CreateElement("Data");
            // The whole stream is read into memory from position zero, whatever its current
            // position. Length and Position throw NotSupportedException on streams that cannot
            // seek.
            byte[] binString = new byte[stream.Length];
            stream.Position = 0;
            stream.Read(binString, 0, (int)stream.Length);
            // Base64 turns every 3 input bytes into 4 characters and pads the last group. For
            // example, 10 bytes become 16 characters: three full groups give 12 characters, and
            // the final byte gives 4 more with two '=' signs.
            nodeData.InnerText = Convert.ToBase64String(binString);
            node.AppendChild(nodeData);
            _XmlDoc.DocumentElement.AppendChild(node);
        }

        /// <summary>
        /// Saves the document to the output stream
        /// </summary>
        public void Save()
        {
            try
            {
                // With PreserveWhitespace set to false, XmlDocument.Save writes the document
                // indented rather than as one continuous line.
                _XmlDoc.PreserveWhitespace = false;
                _XmlDoc.Save(_OutputStream);
                // Flushing pushes buffered bytes to the underlying stream. The stream is left open
                // and positioned after the document.
                _OutputStream.Flush();
            }
            catch (Exception ex)
            {
                // Save uses the same wrapping as WriteXML, so an I/O error arrives as
                // InnerException of a generic Exception.
                throw new Exception("Xml Proccess Failure", ex);
            }
        }

        /// <summary>
        /// Encodes a string to base 64 to by written into a xml
        /// </summary>
        /// <param name="toEncode"></param>
        private string EncodeTo64(string toEncode)
        {
            // The UTF-8 bytes of the text are Base64-encoded, so "hello" becomes "aGVsbG8=". A
            // null input throws inside GetBytes.
            return System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(toEncode));
        }

        /// <summary>
        /// Builds the Root node
        /// </summary>
        private void BuildRoot()
        {
            // The root name is a fixed literal rather than an XmlNodes value. Appending a second
            // root to the same document throws, which is why BuildRoot is only reached through
            // WriteXML, right after a new document is created.
            XmlElement rootNode = this._XmlDoc.CreateElement("Calendar");
            rootNode.SetAttribute(XmlAttributes.Version.ToString(), this._Version);
            // The ID attribute is the configuration's TouConfigurationID as text.
            rootNode.SetAttribute(XmlAttributes.ID.ToString(), this._Data.TouConfigurationID.ToString());

            this._XmlDoc.AppendChild(rootNode);
        }

        /// <summary>
        /// Writes the Data of the Configuration
        /// </summary>
        private void WriteConfiguration()
        {
            // The Configuration element is attached to the root before it is filled; its children
            // keep the fixed order CalendarName, BillingDay, WeekStartsAt, Decription, Currency.
            XmlElement configurationNode = this._XmlDoc.CreateElement(XmlNodes.Configuration.ToString());
            this._XmlDoc.DocumentElement.AppendChild(configurationNode);

            XmlElement calendarNameNode = this._XmlDoc.CreateElement(XmlNodes.CalendarName.ToString());
            // InnerText stores the value as literal text, so markup characters are escaped on
            // save.
            calendarNameNode.InnerText = this._Data.ConfigurationCollection.CalendarName.ToString();
            configurationNode.AppendChild(calendarNameNode);

            XmlElement billingDayNode = this._XmlDoc.CreateElement(XmlNodes.BillingDay.ToString());
            // The numeric and enum values here are assigned through InnerXml as their ToString
            // text, unlike CalendarName and Description, which use InnerText.
            billingDayNode.InnerXml = this._Data.ConfigurationCollection.BillingDay.ToString();
            configurationNode.AppendChild(billingDayNode);

            XmlElement weekStartsAtNode = this._XmlDoc.CreateElement(XmlNodes.WeekStartsAt.ToString());
            weekStartsAtNode.InnerXml = this._Data.ConfigurationCollection.WeekStartAt.ToString();
            configurationNode.AppendChild(weekStartsAtNode);

            XmlElement decriptionNode = this._XmlDoc.CreateElement(XmlNodes.Decription.ToString());
            // A null Description still produces an empty Decription element, so a reader always
            // finds all five configuration children.
            if (this._Data.ConfigurationCollection.Description != null)
                decriptionNode.InnerText = this._Data.ConfigurationCollection.Description.ToString();
            configurationNode.AppendChild(decriptionNode);

            XmlElement currencyNode = this._XmlDoc.CreateElement(XmlNodes.Currency.ToString());
            currencyNode.InnerXml = this._Data.ConfigurationCollection.Currency.ToString();
            configurationNode.AppendChild(currencyNode);
        }

        /// <summary>
        /// writes a charge season group node
        /// </summary>
        /// <param name="data"></param>
        /// <param name="calcMeth"></param>
        /// <param name="root"></param>
        private void WriteGroup(ChargeSeasonAndSpecialDaysData data, ChargeCalcMethEnum calcMeth, XmlNode root)
        {
            // Each call writes one Group wrapper holding a single GroupElement. Its Size attribute
            // and its children depend on the calculation method.
            XmlElement groupNode = this._XmlDoc.CreateElement(XmlNodes.Group.ToString());
            XmlElement groupElement = this._XmlDoc.CreateElement("GroupElement");

            // Only TOU and Steps are handled. Any other calculation method leaves GroupElement
            // empty, with no Size attribute, but it is still appended.
            switch (calcMeth)
            {
                case ChargeCalcMethEnum.TOU:
                    // For TOU, DayAndStepsGroupData must really be a DailyGroupData. Otherwise the
                    // as-cast yields null and reading DaysSetNumber throws.
                    DailyGroupData dG = data.DayAndStepsGroupData as DailyGroupData;
                    groupElement.SetAttribute(XmlAttributes.Size.ToString(), dG.DaysSetNumber.ToString());
                    this.BuildDayGroupNodes(dG, groupElement, data.WeekStructureValue);
                    break;
                case ChargeCalcMethEnum.Steps:
                    // For Steps, the group data must be a RageGroupData, for the same reason as
                    // the TOU branch.
                    RageGroupData rG = data.DayAndStepsGroupData as RageGroupData;
                    groupElement.SetAttribute(XmlAttributes.Size.ToString(), rG.DaysSetNumber.ToString());
                    BuildStepGroupNode(rG, groupElement);
                    break;
            }

            groupNode.AppendChild(groupElement);
            root.AppendChild(groupNode);
        }

        /// <summary>
        /// Build the Day Records Information for a Day Charge
        /// </summary>
        /// <param name="dG"></param>
        /// <param name="groupElement"></param>
        private void BuildDayGroupNodes(DailyGroupData dG, XmlElement groupElement, WeekStructure weekStructureValue)
        {
            #region weekStructure Logic

            // The Sunday-start and Monday-start variants map to the same Type value, so the week
            // start is not recorded on GroupElement. The caller's WeekStructure attribute on
            // Season or SpecialDays keeps the full value.
            switch (weekStructureValue)
            {
                case WeekStructure.AllDaysIdenticalWeekStartsAtSunday:
                case WeekStructure.AllDaysIdenticalWeekStartsAtMonday:
                    // All days identical
                    groupElement.SetAttribute(XmlAttributes.Type.ToString(), WeekStructureEnum.AllDaysIdentical.ToString());
                    this.BuildDayGroupNodeAllDaysIdentical(dG, groupElement);
                    return;

                case WeekStructure.BusinessDaysAndWeekEndWeekStartsAtSunday:
                case WeekStructure.BusinessDaysAndWeekEndWeekStartsAtMonday:
                    // sun-thurs same, fri-sat same
                    groupElement.SetAttribute(XmlAttributes.Type.ToString(), WeekStructureEnum.WeekdaysAndWeekends.ToString());
                    // Weekdays is written before Weekends. Each is a single representative day,
                    // not one record per calendar day.
                    BuildDayGroupNodeWeekdays(dG, groupElement);
                    BuildDayGroupNodeWeekends(dG, groupElement);
                    return;
                case WeekStructure.AllDaysDifferentWeekStartsAtSunday:
                case WeekStructure.AllDaysDifferentWeekStartsAtMonday:
                    // All days different
                    groupElement.SetAttribute(XmlAttributes.Type.ToString(), WeekStructureEnum.AllDaysDifferent.ToString());
                    BuildDayGroupNodeAllDaysDifferent(dG, groupElement);
                    return;
                // For these two structures and any unlisted value, nothing is added: GroupElement
                // keeps only its Size attribute, with no Type and no DailyRecord children.
                case WeekStructure.BusinessDaysFriSat:
                case WeekStructure.BusinessDaysSatSun:
                default:
                    return;
            }

            #endregion weekStructure Logic
        }

        /// <summary>
        /// Builds a DailyRecord Node with the Weekends day from the <paramref name="dG"/>
        /// and adds it to the <paramref name="groupElement">GroupElement Node</paramref>.
        /// </summary>
        /// <param name="dG">DailyGroupData</param>
        /// <param name="groupElement">XmlElement</param>
        private void BuildDayGroupNodeWeekends(DailyGroupData dG, XmlElement groupElement)
        {
            XmlElement dailyRecordNode = this._XmlDoc.CreateElement("DailyRecord");
            dailyRecordNode.SetAttribute(XmlAttributes.Type.ToString(), WeekStructureEnum.Weekends.ToString());

            // The weekend's representative day is looked up relative to the billing week start day
            // from the configuration, so changing that setting can change which day's parts are
            // written.
            DailyRecordData dailyRecord = dG.GetDataOfFirstDayOfWeekend(this._Data.ConfigurationCollection.GetBillingWeekStartDay());
            this.BuildDayParts(dailyRecord, dailyRecordNode);

            groupElement.AppendChild(dailyRecordNode);
        }

        /// <summary>
        /// Builds a DailyRecord Node with the Weekdays day from the <paramref name="dG"/>
        /// and adds it to the <paramref name="groupElement">GroupElement Node</paramref>.
        /// </summary>
        /// <param name="dG">DailyGroupData</param>
        /// <param name="groupElement">XmlElement</param>
        private void BuildDayGroupNodeWeekdays(DailyGroupData dG, XmlElement groupElement)
        {
            XmlElement dailyRecordNode = this._XmlDoc.CreateElement("DailyRecord");
            dailyRecordNode.SetAttribute(XmlAttributes.Type.ToString(), WeekStructureEnum.Weekdays.ToString());

            // Unlike the weekend lookup, this call gets no week start day from the configuration.
            DailyRecordData dailyRecord1 = dG.GetDataOfFirstDayOfWeek();
            BuildDayParts(dailyRecord1, dailyRecordNode);

            groupElement.AppendChild(dailyRecordNode);
        }

        /// <summary>
        /// Builds a Group node for the WeekStructure AllDaysDifferent
        /// </summary>
        /// <param name="group"></param>
        /// <param name="groupNode"></param>
        private void BuildDayGroupNodeAllDaysDifferent(DailyGroupData group, XmlElement groupNode)
        {
            // i is the position within the week and becomes the offset added to the billing week
            // start day when naming each record.
            int i = 0;
            DayType weekStartAtDay = this._Data.ConfigurationCollection.GetBillingWeekStartDay();

            foreach (DailyRecordData data in group.DayCollection)
            {
                // The check runs at the top of each pass, so the eighth entry throws before
                // anything is written for it. The seven records already appended are lost anyway,
                // because WriteXML wraps and rethrows.
                if (i > 6)
                    throw new Exception("More Than 7 days in week - strange!!!!!!!!!");
                XmlElement dailyRecordNode = this._XmlDoc.CreateElement("DailyRecord");
                // The start day's numeric value plus the position is passed to
                // DateTimeManipulations.Mod with 7, cast to DayOfWeek, and named through the
                // DaysOfWeek enum. For example, a start value of 1 at position 6 gives a sum of 7
                // before Mod. The ID therefore depends on DayCollection being ordered from the
                // billing week start.
                dailyRecordNode.SetAttribute(XmlAttributes.ID.ToString(), Enum.GetName(typeof(DaysOfWeek), (DayOfWeek)DateTimeManipulations.Mod((int)weekStartAtDay + i, 7)).ToString());
                this.BuildDayParts(data, dailyRecordNode);
                groupNode.AppendChild(dailyRecordNode);
                i++;
            }
        }

        /// <summary>
        /// Builds A DailyRecord node with the begin, end and tariff
        /// </summary>
        /// <param name="dR"></param>
        /// <param name="DailyRecordNode"></param>
        private void BuildDayParts(DailyRecordData dR, XmlElement DailyRecordNode)
        {
            // Every DayPart gets Begin, End and TariffID children in that order. Unlike step
            // parts, a null Tariff is not guarded and would throw.
            int i = 1;
            foreach (DayPartData dPData in dR.DayPartCollection)
            {
                XmlElement dayPartNode = this._XmlDoc.CreateElement("DayPart");
                XmlElement beginNode = this._XmlDoc.CreateElement(XmlNodes.Begin.ToString());
                beginNode.InnerXml = dPData.Start.ToString();
                dayPartNode.AppendChild(beginNode);

                XmlElement endNode = this._XmlDoc.CreateElement(XmlNodes.End.ToString());
                endNode.InnerXml = dPData.End.ToString();
                dayPartNode.AppendChild(endNode);

                XmlElement tariffIDNode = this._XmlDoc.CreateElement(XmlNodes.TariffID.ToString());
                tariffIDNode.InnerXml = dPData.Tariff.ID.ToString();
                dayPartNode.AppendChild(tariffIDNode);
                DailyRecordNode.AppendChild(dayPartNode);
                i++;
            }
        }

        /// <summary>
        /// Builds a Group Node for the weekstructure AllDaysIdentical
        /// </summary>
        /// <param name="dG"></param>
        /// <param name="groupElement"></param>
        private void BuildDayGroupNodeAllDaysIdentical(DailyGroupData dG, XmlElement groupElement)
        {
            XmlElement dailyRecordNode = this._XmlDoc.CreateElement("DailyRecord");

            // A null group, a null collection or an empty collection leaves GroupElement without
            // any DailyRecord, though its Type attribute is already set. Only the first day is
            // written, since all days are the same in this structure.
            if (dG != null && dG.DayCollection != null && dG.DayCollection.Count > 0)
            {
                this.BuildDayParts(dG.DayCollection.First(), dailyRecordNode);
                groupElement.AppendChild(dailyRecordNode);
            }
        }

        /// <summary>
        /// Writes a group with steps as Element
        /// </summary>
        /// <param name="group"></param>
        /// <param name="groupNode"></param>
        private void BuildStepGroupNode(RageGroupData group, XmlElement groupNode)
        {
            // Built before the emptiness check, but it is only appended at the end, so an empty or
            // null RangeCollection adds no StepsRecord at all.
            XmlElement stepRecordNode = this._XmlDoc.CreateElement(XmlNodes.StepsRecord.ToString());

            if (group.RangeCollection == null || group.RangeCollection.Count == 0)
                return;

            // Only the first range record is serialized. Any further records in RangeCollection
            // are not written.
            RageRecordData rR = group.RangeCollection.First();

            int i = 1;
            foreach (RangeData rData in rR.RangePartCollection)
            {
                XmlElement stepPartNode = this._XmlDoc.CreateElement("StepPart");

                XmlElement fromNode = this._XmlDoc.CreateElement(XmlNodes.From.ToString());
                fromNode.InnerXml = rData.From.ToString();
                stepPartNode.AppendChild(fromNode);

                XmlElement toNode = this._XmlDoc.CreateElement(XmlNodes.To.ToString());
                toNode.InnerXml = rData.To.ToString();
                stepPartNode.AppendChild(toNode);

                // A step part without a tariff is written with just From and To, so readers must
                // treat TariffID as optional here.
                if (rData.Tariff != null)
                {
                    XmlElement tariffNode = this._XmlDoc.CreateElement(XmlNodes.TariffID.ToString());
                    tariffNode.InnerXml = rData.Tariff.ID.ToString();
                    stepPartNode.AppendChild(tariffNode);
                }

                stepRecordNode.AppendChild(stepPartNode);
                i++;
            }

            groupNode.AppendChild(stepRecordNode);
        }

        /// <summary>
        /// Writes an Element for the one Charge list
        /// </summary>
        /// <param name="root"></param>
        private void WriteCharges(XmlNode root)
        {
            // The Charges element is always appended to Plan, even when it has no children.
            XmlNode chargesNode = this._XmlDoc.CreateElement(XmlNodes.Charges.ToString());

            foreach (PlanChargeData data in this._Data.ChargeCollection.Items)
            {
                // Null entries in the charge collection are skipped without leaving any element
                // behind.
                if (data != null)
                {
                    XmlElement chargeNode = this._XmlDoc.CreateElement(XmlNodes.ChargeElement.ToString());
                    chargeNode.SetAttribute(XmlAttributes.ID.ToString(), data.ID.ToString());
                    // A null Name throws here, because ToString is called on it.
                    chargeNode.SetAttribute(XmlAttributes.Name.ToString(), data.Name.ToString());

                    // Stays null when the charge type is not one of the five handled cases, or
                    // when ChargeData is not the class that the type implies. The charge is then
                    // written with only its ID and Name attributes.
                    XmlElement chargeTypeNode = null;

                    switch (data.ChargeType)
                    {
                        case ChargeTypeEnum.Consumption:
                            ChargeConsumptionData cosData = data.ChargeData as ChargeConsumptionData;
                            if (cosData != null)
                                chargeTypeNode = this.WriteChargeConsumption(cosData);
                            break;
                        case ChargeTypeEnum.Demand:
                            ChargeDemandData dData = data.ChargeData as ChargeDemandData;
                            if (dData != null)
                                chargeTypeNode = this.WriteChargeDemand(dData);
                            break;
                        case ChargeTypeEnum.Fix:
                            ChargeFixData fData = data.ChargeData as ChargeFixData;
                            if (fData != null)
                                chargeTypeNode = this.WriteChargeFix(fData);
                            break;
                        case ChargeTypeEnum.Tax:
                            ChargeTaxData tData = data.ChargeData as ChargeTaxData;
                            if (tData != null)
                                chargeTypeNode = this.WriteChargeTax(tData);
                            break;
                        case ChargeTypeEnum.Penalties:
                            ChargePenaltiesData pData = data.ChargeData as ChargePenaltiesData;
                            if (pData != null)
                                chargeTypeNode = this.WriteChargePenalties(pData);
                            break;
                    }

                    if (chargeTypeNode != null)
                        chargeNode.AppendChild(chargeTypeNode);
                    chargesNode.AppendChild(chargeNode);
                }
            }

            root.AppendChild(chargesNode);
        }

        /// <summary>
        /// Writes the charge penalties node.
        /// </summary>
        /// <param name="penaltiesData">The penalties data.</param>
        /// <returns></returns>
        private XmlElement WriteChargePenalties(ChargePenaltiesData penaltiesData)
        {
            // The PenaltyParameter attribute is always written. The children depend on that
            // parameter and on the runtime class of PenaltyParamenterData.
            var chargePenaltiesNode = _XmlDoc.CreateElement(XmlNodes.ChargePenalties.ToString());
            chargePenaltiesNode.SetAttribute(XmlAttributes.PenaltyParameter.ToString(), penaltiesData.PenaltyParameter.ToString());

            switch (penaltiesData.PenaltyParameter)
            {
                case ChargeTypeEnum.Consumption:
                case ChargeTypeEnum.Demand:
                    // Consumption and Demand penalties produce ChargeUnits, then a StepsRecord
                    // range, then the list of selected charges, in that order.
                    if (penaltiesData.PenaltyParamenterData is ChargePenaltiesConsumptionDemandData)
                    {
                        var comsuptionDemandData = penaltiesData.PenaltyParamenterData as ChargePenaltiesConsumptionDemandData;
                        var chargeUnitsNode = _XmlDoc.CreateElement(XmlNodes.ChargeUnits.ToString());
                        chargeUnitsNode.SetAttribute(XmlAttributes.Units.ToString(), comsuptionDemandData.Unit.ToString());
                        chargePenaltiesNode.AppendChild(chargeUnitsNode);

                        chargePenaltiesNode.AppendChild(MakeRangeElement(comsuptionDemandData));
                        chargePenaltiesNode.AppendChild(MakeSelectedChargesElement(comsuptionDemandData.SelecedChargesID));
                    }
                    break;
                // Custom penalties produce a Condition element that holds Formulas, followed by
                // the selected-charges list. Any other parameter value, or data of a mismatched
                // class, leaves the node with just its attribute.
                case ChargeTypeEnum.Custom:
                    if (penaltiesData.PenaltyParamenterData is ChargePenaltiesCustomData)
                    {
                        var customData = penaltiesData.PenaltyParamenterData as ChargePenaltiesCustomData;
                        var penaltiConditionNode = _XmlDoc.CreateElement(XmlNodes.Condition.ToString());

                        penaltiConditionNode.SetAttribute(XmlAttributes.Parameter.ToString(), customData.Unit.ToString());
                        penaltiConditionNode.SetAttribute(XmlAttributes.RelationalOperator.ToString(), customData.RelationalOperator.ToString());

                        // The three between-style operators need a second bound, so they also
                        // write SecondValue. Every other operator writes Value only.
                        switch (customData.RelationalOperator)
                        {
                            case RelationalOperatorEnum.IsBetweenAndEqual:
                            case RelationalOperatorEnum.IsBetween:
                            case RelationalOperatorEnum.IsNotBetween:
                                penaltiConditionNode.SetAttribute(XmlAttributes.Value.ToString(), customData.Value.ToString());
                                penaltiConditionNode.SetAttribute(XmlAttributes.SecondValue.ToString(), customData.SecondValue.ToString());
                                break;
                            default:
                                penaltiConditionNode.SetAttribute(XmlAttributes.Value.ToString(), customData.Value.ToString());
                                break;
                        }

                        var formulasNode = _XmlDoc.CreateElement(XmlNodes.Formulas.ToString());

                        // Each Formula carries its own ArithmeticOperator, and each of its
                        // Statements becomes one Statement element in collection order.
                        foreach (var formula in customData.Formulas)
                        {
                            var formulaNode = _XmlDoc.CreateElement(XmlNodes.Formula.ToString());
                            formulaNode.SetAttribute(XmlAttributes.ArithmeticOperator.ToString(), formula.ArithmeticOperator.ToString());

                            foreach (var statement in formula.Statements)
                            {
                                var statementNode = _XmlDoc.CreateElement(XmlNodes.Statement.ToString());
                                statementNode.SetAttribute(XmlAttributes.FirstParamenterType.ToString(), statement.FirstParameterType.ToString());

                                // FirstValue is written only for a literal first parameter. For
                                // other first parameter types, only the type name is recorded.
                                if (statement.FirstParameterType == StatementParameterTypeEnum.Value)
                                {
                                    statementNode.SetAttribute(XmlAttributes.FirstValue.ToString(), statement.FirstValue.ToString());
                                }

                                statementNode.SetAttribute(XmlAttributes.ArithmeticOperator.ToString(), statement.ArithmeticOperator.ToString());
                                statementNode.SetAttribute(XmlAttributes.SecondParameterType.ToString(), statement.SecondParameterType.ToString());

                                // A literal second parameter writes SecondValue and a tariff
                                // writes that tariff's ID. Any other type writes neither, leaving
                                // only SecondParameterType.
                                switch (statement.SecondParameterType)
                                {
                                    case StatementParameterTypeEnum.Value:
                                        statementNode.SetAttribute(XmlAttributes.SecondValue.ToString(), statement.SecondValue.ToString());
                                        break;
                                    case StatementParameterTypeEnum.Tariff:
                                        statementNode.SetAttribute(XmlAttributes.TariffID.ToString(), statement.Tariff.ID.ToString());
                                        break;
                                }

                                // Written on every statement, including the last one in a formula,
                                // so readers must decide whether the last statement's value is
                                // ignored.
                                statementNode.SetAttribute(XmlAttributes.ArithmeticOperatorBetweenStatements.ToString(), statement.ArithmeticOperatorBetweenStatements.ToString());

                                formulaNode.AppendChild(statementNode);
                            }
                            formulasNode.AppendChild(formulaNode);
                        }

                        penaltiConditionNode.AppendChild(formulasNode);
                        chargePenaltiesNode.AppendChild(penaltiConditionNode);
                        chargePenaltiesNode.AppendChild(MakeSelectedChargesElement(customData.SelecedChargesID));
                    }
                    break;
            }
            return chargePenaltiesNode;
        }

        /// <summary>
        /// Makes node for selected charges.
        /// </summary>
        /// <param name="selectedCharges">The selected charges.</param>
        /// <returns></returns>
        private XmlNode MakeSelectedChargesElement(HashSet<int> selectedCharges)
        {
            // It shares the Charges element name with the top-level charge list, but it sits
            // inside ChargePenalties and holds only Charge ID references.
            var chargesNode = _XmlDoc.CreateElement(XmlNodes.Charges.ToString());

            // Elements follow the HashSet's enumeration order, which HashSet does not define, so
            // the order of the IDs in the output is not guaranteed. A null set throws.
            foreach (int each in selectedCharges)
            {
                var chargeNode = _XmlDoc.CreateElement(XmlNodes.Charge.ToString());
                chargeNode.SetAttribute(XmlAttributes.ID.ToString(), each.ToString());
                chargesNode.AppendChild(chargeNode);
            }

            return chargesNode;
        }

        /// <summary>
        /// makes node for reference or step range of {from: to:}
        /// Note: Node is for consumption or demand declarations
        /// </summary>
        /// <param name="penaltyConspDemandData">The penalty consumption or demand data.</param>
        /// <returns></returns>
        private XmlElement MakeRangeElement(ChargePenaltiesConsumptionDemandData penaltyConspDemandData)
        {
            RangeData data = penaltyConspDemandData.PenaltyRangeData;

            // It reuses the StepsRecord name, but From, To and TariffID sit directly under it
            // rather than inside StepPart elements as BuildStepGroupNode writes them.
            XmlElement stepRecordNode = this._XmlDoc.CreateElement(XmlNodes.StepsRecord.ToString());

            XmlElement fromNode = this._XmlDoc.CreateElement(XmlNodes.From.ToString());
            fromNode.InnerXml = data.From.ToString();
            stepRecordNode.AppendChild(fromNode);

            XmlElement toNode = this._XmlDoc.CreateElement(XmlNodes.To.ToString());
            toNode.InnerXml = data.To.ToString();
            stepRecordNode.AppendChild(toNode);

            // This tests the same object held in data. As with step parts, a missing tariff simply
            // omits TariffID.
            if (penaltyConspDemandData.PenaltyRangeData.Tariff != null)
            {
                XmlElement tariffNode = this._XmlDoc.CreateElement(XmlNodes.TariffID.ToString());
                tariffNode.InnerXml = data.Tariff.ID.ToString();
                stepRecordNode.AppendChild(tariffNode);
            }

            return stepRecordNode;
        }

        /// <summary>
        /// Writes the charge tax node
        /// </summary>
        /// <param name="taxData"></param>
        /// <returns></returns>
        private XmlElement WriteChargeTax(ChargeTaxData taxData)
        {
            XmlElement xmlTax = this._XmlDoc.CreateElement(XmlNodes.ChargeTax.ToString());
            // Tax charges carry only a tariff reference, and a null Tariff throws here.
            xmlTax.SetAttribute(XmlAttributes.TariffID.ToString(), taxData.Tariff.ID.ToString());

            return xmlTax;
        }

        /// <summary>
        /// Writes the charge fix node
        /// </summary>
        /// <param name="fixData"></param>
        /// <returns></returns>
        private XmlElement WriteChargeFix(ChargeFixData fixData)
        {
            XmlElement xmlFix = this._XmlDoc.CreateElement(XmlNodes.ChargeFix.ToString());

            // Fix charges carry a unit and a tariff reference. The Tariff must be non-null.
            xmlFix.SetAttribute(XmlAttributes.Units.ToString(), fixData.Unit.ToString());
            xmlFix.SetAttribute(XmlAttributes.TariffID.ToString(), fixData.Tariff.ID.ToString());

            return xmlFix;
        }

        /// <summary>
        /// Write the charge Consumption Node
        /// </summary>
        /// <param name="consmpData"></param>
        /// <returns></returns>
        private XmlElement WriteChargeConsumption(ChargeConsumptionData consmpData)
        {
            XmlElement consmpNode = this._XmlDoc.CreateElement(XmlNodes.ChargeConsumption.ToString());
            // CalcMeth is written as an attribute and also passed to every WriteGroup call below,
            // so it decides whether each season group is day-based or step-based.
            consmpNode.SetAttribute(XmlAttributes.CalculationMethod.ToString(), consmpData.CalcMeth.ToString());
            consmpNode.SetAttribute(XmlAttributes.Units.ToString(), consmpData.Unit.ToString());

            XmlElement seasonsNode = this._XmlDoc.CreateElement(XmlNodes.ChargeSeasons.ToString());
            // Seasons are written before special days, and each list is wrapped in its own
            // container even when the list is empty.
            foreach (ChargeSeasonAndSpecialDaysData csData in consmpData.SeasonDataList)
            {
                XmlElement currentSeason = this._XmlDoc.CreateElement(XmlNodes.Season.ToString());
                // The ID is that of the selected season or special day, linking this charge back
                // to the Season elements written earlier in SeasonAndSpecialDays.
                currentSeason.SetAttribute(XmlAttributes.ID.ToString(), csData.SelectdSeasonOrSpecialDay.ID.ToString());
                currentSeason.SetAttribute(XmlAttributes.WeekStructure.ToString(), csData.WeekStructureValue.ToString());

                this.WriteGroup(csData, consmpData.CalcMeth, currentSeason);
                seasonsNode.AppendChild(currentSeason);
            }

            consmpNode.AppendChild(seasonsNode);

            // Special days get the same shape as seasons but with a SpecialDays element name
            // inside ChargeSpecials.
            XmlElement specialDaysNode = this._XmlDoc.CreateElement(XmlNodes.ChargeSpecials.ToString());
            foreach (ChargeSeasonAndSpecialDaysData sData in consmpData.SpecialDataList)
            {
                XmlElement currentSpecialDay = this._XmlDoc.CreateElement(XmlNodes.SpecialDays.ToString());
                currentSpecialDay.SetAttribute(XmlAttributes.ID.ToString(), sData.SelectdSeasonOrSpecialDay.ID.ToString());
                currentSpecialDay.SetAttribute(XmlAttributes.WeekStructure.ToString(), sData.WeekStructureValue.ToString());

                this.WriteGroup(sData, consmpData.CalcMeth, currentSpecialDay);
                specialDaysNode.AppendChild(currentSpecialDay);
            }

            consmpNode.AppendChild(specialDaysNode);

            return consmpNode;
        }

        /// <summary>
        /// Write the charge demand node
        /// </summary>
        /// <param name="demandData"></param>
        /// <returns></returns>
        private XmlElement WriteChargeDemand(ChargeDemandData demandData)
        {
            XmlElement demandNode = this._XmlDoc.CreateElement(XmlNodes.ChargeDemand.ToString());
            demandNode.SetAttribute(XmlAttributes.Units.ToString(), demandData.Unit.ToString());
            demandNode.SetAttribute(XmlAttributes.DemandCalculation.ToString(), demandData.DemandCalculation.ToString());

            // RoloverMonths is only meaningful for the XMonth calculation, so for other
            // calculations the attribute is absent rather than written with a default.
            if (demandData.DemandCalculation == ChargeDemandCalcEnum.XMonth)
                demandNode.SetAttribute(XmlAttributes.RoloverMonths.ToString(), demandData.RoloverMonths.ToString());

            XmlElement seasonsNode = this._XmlDoc.CreateElement(XmlNodes.ChargeSeasons.ToString());
            foreach (ChargeSeasonAndSpecialDaysData csData in demandData.SeasonDataList)
            {
                XmlElement currentSeason = this._XmlDoc.CreateElement(XmlNodes.Season.ToString());
                currentSeason.SetAttribute(XmlAttributes.ID.ToString(), csData.SelectdSeasonOrSpecialDay.ID.ToString());
                currentSeason.SetAttribute(XmlAttributes.WeekStructure.ToString(), csData.WeekStructureValue.ToString());

                // Demand charges are always written as step groups, so their group data must be
                // RageGroupData whatever their week structure says.
                this.WriteGroup(csData, ChargeCalcMethEnum.Steps, currentSeason);
                seasonsNode.AppendChild(currentSeason);
            }

            demandNode.AppendChild(seasonsNode);

            XmlElement specialDaysNode = this._XmlDoc.CreateElement(XmlNodes.ChargeSpecials.ToString());
            foreach (ChargeSeasonAndSpecialDaysData sData in demandData.SpecialDataList)
            {
                XmlElement currentSpecialDay = this._XmlDoc.CreateElement(XmlNodes.SpecialDays.ToString());
                currentSpecialDay.SetAttribute(XmlAttributes.ID.ToString(), sData.SelectdSeasonOrSpecialDay.ID.ToString());
                currentSpecialDay.SetAttribute(XmlAttributes.WeekStructure.ToString(), sData.WeekStructureValue.ToString());

                this.WriteGroup(sData, ChargeCalcMethEnum.Steps, currentSpecialDay);
                specialDaysNode.AppendChild(currentSpecialDay);
            }

            demandNode.AppendChild(specialDaysNode);

            return demandNode;
        }

        /// <summary>
        /// Write The part of the <see cref="PlanRecord"/> that contains
        /// the PlanRecordSeasons
        /// </summary>
        /// <param name="root"></param>
        private void WritePlanRecords(XmlNode root)
        {
            // Every entry in Seasons must be a PlanRecordSeasonData. Any other record type throws
            // NotSupportedException, which WriteXML then wraps, stopping the whole write.
            XmlNode seasonAndSpecialDaysNode = this._XmlDoc.CreateElement(XmlNodes.SeasonAndSpecialDays.ToString());
            foreach (PlanRecordBaseData record in this._Data.Seasons)
            {
                PlanRecordSeasonData sData = record as PlanRecordSeasonData;
                if (sData == null)
                    throw new NotSupportedException("Not Supported Type: " + record.GetType().ToString());

                this.WritePlanRecordSeason(sData, seasonAndSpecialDaysNode);
            }
            root.AppendChild(seasonAndSpecialDaysNode);
        }

        /// <summary>
        /// Write a PlanRecordSeason into xml
        /// </summary>
        /// <param name="PlanRecordSeason"></param>
        /// <param name="PlanRecordsNode"></param>
        private void WritePlanRecordSeason(PlanRecordSeasonData PlanRecordSeason, XmlNode PlanRecordsNode)
        {
            // Each plan season becomes a Season element with ID and Name attributes, followed by
            // StartDay, EndDay, Priority and an optional Group child.
            XmlElement planRecordNode = this._XmlDoc.CreateElement(XmlNodes.Season.ToString());
            planRecordNode.SetAttribute(XmlAttributes.ID.ToString(), PlanRecordSeason.ID.ToString());
            planRecordNode.SetAttribute(XmlAttributes.Name.ToString(), PlanRecordSeason.Name);

            string currentColor;

            // A null Color is replaced by a fixed default string, so the Color attribute is always
            // present.
            if (PlanRecordSeason.Color == null)
                currentColor = "#00000000";
            else
                currentColor = PlanRecordSeason.Color.ToString();

            planRecordNode.SetAttribute(XmlAttributes.Color.ToString(), currentColor);

            // The element names passed here become the wrapper names, and both wrappers get
            // identically named children, so readers tell start from end by the parent name.
            this.WriteSeasonStartDateTime("StartDay", PlanRecordSeason, planRecordNode);
            this.WriteSeasonEndDateTime("EndDay", PlanRecordSeason, planRecordNode);

            XmlElement priorityNode = this._XmlDoc.CreateElement("Priority");
            priorityNode.InnerXml = PlanRecordSeason.Priority.ToString();
            planRecordNode.AppendChild(priorityNode);

            // The Group child is written only when a group object is set, and it holds just that
            // group's ID.
            if (PlanRecordSeason.GroupObj != null)
            {
                XmlElement groupFkNode = this._XmlDoc.CreateElement("Group");
                groupFkNode.InnerXml = PlanRecordSeason.GroupObj.ID.ToString();
                planRecordNode.AppendChild(groupFkNode);
            }

            PlanRecordsNode.AppendChild(planRecordNode);
        }

        #region Write Plan Structure

        /// <summary>
        /// Begins writing a Plan - Season and Charges
        /// </summary>
        private void WritePlan()
        {
            // The Plan element is filled completely and attached to the root only at the end.
            XmlNode planElement = this._XmlDoc.CreateElement(XmlNodes.Plan.ToString());

            // Tariffs and shifts are written before seasons and charges, so the tariff IDs that
            // charges and day parts reference are defined earlier in the same Plan.
            this.WriteTariff(planElement);
            this.WriteShifts(planElement);

            this.WritePlanRecords(planElement);

            this.WriteCharges(planElement);

            // Templates come last in Plan.
            this.WriteTemplates(planElement);

            this._XmlDoc.DocumentElement.AppendChild(planElement);
        }

        /// <summary>
        /// Writes the shifts as xml
        /// </summary>
        /// <param name="planRoot"></param>
        private void WriteShifts(XmlNode planRoot)
        {
            XmlElement shiftsNode = this._XmlDoc.CreateElement(XmlNodes.Shift.ToString());
            foreach (ShiftData Shifts in this._Data.Shifts.Items)
            {
                // AppendChild accepts only nodes created by the same XmlDocument, which is why
                // _XmlDoc is passed to ToXML.
                XmlElement shiftNode = Shifts.ToXML(XmlNodes.ShiftElement.ToString(), this._XmlDoc);
                shiftsNode.AppendChild(shiftNode);
            }
            planRoot.AppendChild(shiftsNode);
        }

        /// <summary>
        /// Write all Prices with their Tariff
        /// </summary>
        /// <param name="planRoot"></param>
        private void WriteTariff(XmlNode planRoot)
        {
            XmlElement tariffNode = this._XmlDoc.CreateElement(XmlNodes.Tariff.ToString());

            foreach (TariffData tData in this._Data.TariffCollection.Items)
            {
                // Each tariff's own element comes from TariffData.ToXML. A Prices child holding
                // one PriceElement per price is then added to it.
                XmlElement singleTariffNode = tData.ToXML(XmlNodes.TariffElement.ToString(), this._XmlDoc);
                XmlElement singlePriceNode = this._XmlDoc.CreateElement(XmlNodes.Prices.ToString());

                foreach (PriceData p in tData.PriceList)
                {
                    this._XmlDoc.CreateElement(XmlNodes.Prices.ToString());
                    XmlElement singlePrice = p.ToXML(XmlNodes.PriceElement.ToString(), this._XmlDoc);
                    singlePriceNode.AppendChild(singlePrice);
                }

                singleTariffNode.AppendChild(singlePriceNode);
                tariffNode.AppendChild(singleTariffNode);
            }

            planRoot.AppendChild(tariffNode);
        }

        /// <summary>
        /// Writes the template collection as TemplateElement nodes named by their Name attribute.
        /// Templates that are neither DailyRecordData nor RageRecordData are skipped without any
        /// element.
        /// </summary>
        private void WriteTemplates(XmlNode planRoot)
        {
            XmlElement templatesNode = this._XmlDoc.CreateElement(XmlNodes.Templates.ToString());
            foreach (BaseRecordData template in this._Data.TemplatesCollection)
            {
                if (template is DailyRecordData)
                {
                    DailyRecordData dailyRecordTemlate = template as DailyRecordData;
                    // Day templates use the same DayPart, Begin, End and TariffID shape as
                    // BuildDayParts, so a template can be read like a daily record. A null Tariff
                    // throws.
                    XmlElement dailyRecordNode = this._XmlDoc.CreateElement(XmlNodes.TemplateElement.ToString());
                    dailyRecordNode.SetAttribute("Name", dailyRecordTemlate.Name);
                    foreach (DayPartData dP in dailyRecordTemlate.DayPartCollection)
                    {
                        XmlElement dayPartNode = this._XmlDoc.CreateElement(XmlNodes.DayPart.ToString());
                        XmlElement beginNode = this._XmlDoc.CreateElement(XmlNodes.Begin.ToString());
                        beginNode.InnerXml = dP.Start.ToString();
                        dayPartNode.AppendChild(beginNode);
                        XmlElement endNode = this._XmlDoc.CreateElement(XmlNodes.End.ToString());
                        endNode.InnerXml = dP.End.ToString();
                        dayPartNode.AppendChild(endNode);
                        XmlElement tariffNode = this._XmlDoc.CreateElement(XmlNodes.TariffID.ToString());
                        tariffNode.InnerXml = dP.Tariff.ID.ToString();
                        dayPartNode.AppendChild(tariffNode);
                        dailyRecordNode.AppendChild(dayPartNode);
                    }
                    templatesNode.AppendChild(dailyRecordNode);
                }
                else if (template is RageRecordData)
                {
                    // Range templates use RangePart elements, not the StepPart name used for
                    // charge steps, and, unlike step parts, they always require a Tariff.
                    RageRecordData rageRecordTemlate = template as RageRecordData;
                    XmlElement rageRecordNode = this._XmlDoc.CreateElement(XmlNodes.TemplateElement.ToString());
                    rageRecordNode.SetAttribute("Name", rageRecordTemlate.Name);
                    foreach (RangeData r in rageRecordTemlate.RangePartCollection)
                    {
                        XmlElement rangePartNode = this._XmlDoc.CreateElement(XmlNodes.RangePart.ToString());
                        XmlElement fromNode = this._XmlDoc.CreateElement(XmlNodes.From.ToString());
                        fromNode.InnerXml = r.From.ToString();
                        rangePartNode.AppendChild(fromNode);
                        XmlElement toNode = this._XmlDoc.CreateElement(XmlNodes.To.ToString());
                        toNode.InnerXml = r.To.ToString();
                        rangePartNode.AppendChild(toNode);
                        XmlElement tariffNode = this._XmlDoc.CreateElement(XmlNodes.TariffID.ToString());
                        tariffNode.InnerXml = r.Tariff.ID.ToString();
                        rangePartNode.AppendChild(tariffNode);
                        rageRecordNode.AppendChild(rangePartNode);
                    }
                    templatesNode.AppendChild(rageRecordNode);
                }
            }

            planRoot.AppendChild(templatesNode);
        }
        #endregion Write Plan Structure

        #endregion Write

        #region helper writes

        /// <summary>
        /// Writes a start-of-season block whose element name is given by type, recording the same
        /// moment both as a culture-formatted date and as ticks.
        /// </summary>
        private void WriteSeasonStartDateTime(string type, PlanRecordSeasonData PlanRecordSeason, XmlElement root)
        {
            XmlElement writeroot = this._XmlDoc.CreateElement(type);

            XmlElement startDayDayType = this._XmlDoc.CreateElement("DateType");
            startDayDayType.InnerXml = PlanRecordSeason.StartDateType.ToString();
            writeroot.AppendChild(startDayDayType);

            DateTime start;
            start = PlanRecordSeason.TimePeriod.StartTime;
            XmlElement startDayCalendarType = this._XmlDoc.CreateElement("CalendarDate");
            // DateTime.ToString() uses the current culture, so this text differs between machines
            // with different regional settings.
            startDayCalendarType.InnerXml = start.ToString();
            writeroot.AppendChild(startDayCalendarType);

            XmlElement startDayTicks = this._XmlDoc.CreateElement("Ticks");
            // Ticks are a culture-independent count of 100-nanosecond intervals, so one whole day
            // adds 864,000,000,000. This is the value a reader can parse exactly.
            startDayTicks.InnerXml = start.Ticks.ToString();
            writeroot.AppendChild(startDayTicks);

            XmlElement startDayDayAppearanceType = this._XmlDoc.CreateElement("DayAppearance");
            startDayDayAppearanceType.InnerXml = PlanRecordSeason.StartDayAppearance.ToString();
            writeroot.AppendChild(startDayDayAppearanceType);

            XmlElement startWeekDayType = this._XmlDoc.CreateElement("WeekDayType");
            // The start block takes the week start day and start month, while the end block reads
            // the matching end-day and end-month properties.
            startWeekDayType.InnerXml = PlanRecordSeason.SelectedWeekStartDay.ToString();
            writeroot.AppendChild(startWeekDayType);

            XmlElement startMonthType = this._XmlDoc.CreateElement("MonthType");
            startMonthType.InnerXml = PlanRecordSeason.SelectedStartMonthName.ToString();
            writeroot.AppendChild(startMonthType);

            root.AppendChild(writeroot);
        }

        /// <summary>
        /// Mirrors WriteSeasonStartDateTime for the end of the season, writing the same child
        /// elements in the same order.
        /// </summary>
        private void WriteSeasonEndDateTime(string type, PlanRecordSeasonData PlanRecordSeason, XmlElement root)
        {
            XmlElement writeroot = this._XmlDoc.CreateElement(type);

            XmlElement endDateType = this._XmlDoc.CreateElement("DateType");
            endDateType.InnerXml = PlanRecordSeason.EndDateType.ToString();
            writeroot.AppendChild(endDateType);

            DateTime end;
            // The end is taken from TimePeriod.EndTime, and like the start it is written both as
            // culture text and as ticks.
            end = PlanRecordSeason.TimePeriod.EndTime;

            XmlElement endDayCalendarType = this._XmlDoc.CreateElement("CalendarDate");
            endDayCalendarType.InnerXml = end.ToString();
            writeroot.AppendChild(endDayCalendarType);

            XmlElement endDayTicks = this._XmlDoc.CreateElement("Ticks");
            endDayTicks.InnerXml = end.Ticks.ToString();
            writeroot.AppendChild(endDayTicks);

            XmlElement endDayDayAppearanceType = this._XmlDoc.CreateElement("DayAppearance");
            endDayDayAppearanceType.InnerXml = PlanRecordSeason.EndDayAppearance.ToString();
            writeroot.AppendChild(endDayDayAppearanceType);

            XmlElement endWeekDayType = this._XmlDoc.CreateElement("WeekDayType");
            endWeekDayType.InnerXml = PlanRecordSeason.SelectedWeekEndDay.ToString(); ;
            writeroot.AppendChild(endWeekDayType);

            XmlElement endMonthType = this._XmlDoc.CreateElement("MonthType");
            endMonthType.InnerXml = PlanRecordSeason.SelectedEndMonthName.ToString();
            writeroot.AppendChild(endMonthType);

            root.AppendChild(writeroot);
        }

        #endregion helper writes
    }
}
