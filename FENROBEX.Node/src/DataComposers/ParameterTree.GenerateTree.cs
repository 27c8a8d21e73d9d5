using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using FENROBEX.Node.Common.Data;
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.DataComposers
{
    /// <summary>
    /// Builds the parameter tree (missing from the sources; written from ParameterTree's fields,
    /// constants and callers): the parameters the node's database supports, grouped by their
    /// summary group, each with its PQSCADA code, attributes, phase, computation type and whether
    /// the last device info (topology, technology, nominal I5) makes it visible.
    /// </summary>
    public partial class ParameterTree
    {
        private void GenerateTree()
        {
            InitiateLastDataInfo();

            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("ParameterTree");
            root.SetAttribute("Version", TREE_VERSION);
            root.SetAttribute("Node", _PhysicalName);
            root.SetAttribute("MaxHarmonics", _MaxNumberOfHarmonics);
            doc.AppendChild(root);

            foreach (IGrouping<string, SupportedParameter> group in _DAL.GetSupportedParameters().GroupBy(p => p.ParameterTable))
            {
                XmlElement groupElement = doc.CreateElement("Group");
                groupElement.SetAttribute("Name", group.Key);

                foreach (SupportedParameter parameter in group)
                {
                    List<ParameterCode> codes;
                    try
                    {
                        codes = CodeFactory.GenerateNewCodeItem(parameter.ParameterName);
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                    if (codes.Count == 0)
                    {
                        continue;
                    }

                    ParameterCode code = codes[0];
                    XmlElement parameterElement = doc.CreateElement(PARAMETER);
                    parameterElement.SetAttribute(PQSCADACODE, parameter.ParameterName);
                    parameterElement.SetAttribute(ATTRIBUTES, String.Join(",", codes.Select(c => c.ParameterAttribute.ToString()).Distinct()));
                    if (code is VoltageCurrentCode)
                    {
                        parameterElement.SetAttribute(PHASE, ((VoltageCurrentCode)code).Phase.ToString());
                    }
                    if (code is BinaryBaseCode)
                    {
                        parameterElement.SetAttribute(COMPUTATIONTYPE, ((BinaryBaseCode)code).ComputationType.ToString());
                    }
                    parameterElement.SetAttribute(VISIBLE, GetVisibleStatus(code));
                    parameterElement.InnerText = parameter.ParameterName;
                    groupElement.AppendChild(parameterElement);
                }
                root.AppendChild(groupElement);
            }

            _LastTreeXML = doc.OuterXml;
            _LastTreeID = Guid.NewGuid();
            _IsInvalid = false;
        }

        private string GetVisibleStatus(ParameterCode Code)
        {
            VoltageCurrentCode vcCode = Code as VoltageCurrentCode;
            if (vcCode == null)
            {
                return TRUE;
            }

            switch (Code.Group)
            {
                case CodesGroup.Negative_Unbalance:
                case CodesGroup.Zero_Unbalance:
                case CodesGroup.Positive_Sequence:
                case CodesGroup.Negative_Sequence:
                case CodesGroup.Zero_Sequence:
                    return _VisableUnbalance;
            }

            switch (vcCode.Phase)
            {
                case CodesPhase.L123:
                case CodesPhase.L123Delta:
                case CodesPhase.L123TopologyDependent:
                    return _VisableTotalPower;
                case CodesPhase.LN:
                    return vcCode.VoltageCurrentType == CodesVoltageCurrentType.Current ? _VisibleStatusIN : _VisibleStatusVN;
                case CodesPhase.L5:
                    return vcCode.VoltageCurrentType == CodesVoltageCurrentType.Current ? _VisibleStatusI5 : _VisibleStatusV5;
            }

            bool delta = vcCode.Phase == CodesPhase.L12 || vcCode.Phase == CodesPhase.L23 || vcCode.Phase == CodesPhase.L31;
            bool first = vcCode.Phase == CodesPhase.L1 || vcCode.Phase == CodesPhase.L12;
            switch (vcCode.VoltageCurrentType)
            {
                case CodesVoltageCurrentType.Voltage:
                    return delta ? Or(first ? _VisibleStatusV12 : FALSE, _VisibleStatusVoltageDelta) : Or(first ? _VisibleStatusV1 : FALSE, _VisibleStatusVoltageWYE);
                case CodesVoltageCurrentType.Current:
                    return delta ? _VisibleStatusCurrentDelta : Or(first ? _VisibleStatusI1 : FALSE, _VisibleStatusCurrentWYE);
                case CodesVoltageCurrentType.VoltageAndCurrent:
                    return delta ? Or(first ? _VisibleStatusPowerL12 : FALSE, _VisibleStatusCurrentDelta) : Or(first ? _VisibleStatusPowerL1 : FALSE, _VisibleStatusCurrentWYE);
                default:
                    return TRUE;
            }
        }

        private static string Or(string A, string B)
        {
            return (A == TRUE || B == TRUE) ? TRUE : FALSE;
        }
    }
}
