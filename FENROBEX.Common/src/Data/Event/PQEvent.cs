/*
 * Represents a power-quality event on top of EventBase, adding a phase bit mask, a measured value,
 * a deviation and a quality byte. Raw values are kept as bytes and floats. The string properties
 * turn them into display text chosen by the event code, and ToXML writes an Event element with the
 * raw values in invariant culture. Phase text depends on both the phase bits and the
 * phase-to-phase bit, and ToXML reuses it. Only Quality, Phases, Deviation and Value are data
 * members; the derived properties are not serialized.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FENROBEX.Common.Xml;
using System.Xml;
using System.Runtime.Serialization;

namespace FENROBEX.Common.Data.Event
{
    [DataContractAttribute]
    public class PQEvent : EventBase
    {
        private byte _Phases;

        private float _Deviation;

        private float _Value;
        private byte _Quality;

        /// <summary>
        /// A fresh event uses NaN for Value and Deviation, so ValueString and DeviationString
        /// return empty text. Phases starts with every bit set, so all three phase flags and
        /// IsPhaseToPhase read true and PhasesString gives 12,23,31.
        /// </summary>
        public PQEvent()
        {
            Severity = (byte)0x7F;
            _Quality = (byte)0x7F;
            _Value = float.NaN;
            _Deviation = float.NaN;
            _Phases = 0xFF;
        }

        /// <summary>
        /// Starts at 0x7F like Severity; the setter passes any byte through unchecked.
        /// </summary>
        [DataMemberAttribute]
        public byte Quality
        {
            get
            {
                return _Quality;
            }
            set
            {
                _Quality = value;
            }
        }

        [DataMemberAttribute]
        public byte Phases
        {
            get
            {
                return _Phases;
            }
            set
            {
                _Phases = value;
            }
        }

        public bool IsPhaseI
        {
            get
            {
                return ((_Phases & 0x01) != 0);
            }
        }

        public bool IsPhaseII
        {
            get
            {
                return ((_Phases & 0x02) != 0);
            }
        }

        public bool IsPhaseIII
        {
            get
            {
                return ((_Phases & 0x04) != 0);
            }
        }

        /// <summary>
        /// Joins one label per set phase bit with commas, in phase order: single digits when bit
        /// 0x08 is clear, pairs when it is set. Phases 0x05 gives 1,3 and 0x0D gives 12,31; with
        /// none of the low three bits set the result is empty.
        /// </summary>
        public string PhasesString
        {
            get
            {
                List<string> phaseStrings = new List<string>(3);
                if(IsPhaseI)
                {
                    if(IsPhaseToNatural)
                    {
                        phaseStrings.Add("1");
                    }
                    else
                    {
                        phaseStrings.Add("12");
                    }
                }
                if(IsPhaseII)
                {
                    if(IsPhaseToNatural)
                    {
                        phaseStrings.Add("2");
                    }
                    else
                    {
                        phaseStrings.Add("23");
                    }
                }
                if (IsPhaseIII)
                {
                    if (IsPhaseToNatural)
                    {
                        phaseStrings.Add("3");
                    }
                    else
                    {
                        phaseStrings.Add("31");
                    }
                }
                return string.Join(",", phaseStrings.ToArray());
            }
        }

        public bool IsPhaseToPhase
        {
            get
            {
                return ((_Phases & 0x08) != 0);
            }
        }

        /// <summary>
        /// The exact inverse of IsPhaseToPhase, so one of the two is always true.
        /// </summary>
        public bool IsPhaseToNatural
        {
            get
            {
                return !IsPhaseToPhase;
            }
        }

        [DataMemberAttribute]
        public float Deviation
        {
            get
            {
                return _Deviation;
            }
            set
            {
                _Deviation = value;
            }
        }

        [DataMemberAttribute]
        public float Value
        {
            get
            {
                return _Value;
            }
            set
            {
                _Value = value;
            }
        }

        /// <summary>
        /// Empty for NaN, and empty for rapid voltage changes, unbalance, harmonics and flickering
        /// whatever the deviation. Every other code, including unlisted ones, gets two decimals in
        /// the current culture.
        /// </summary>
        public string DeviationString
        {
            get
            {
                float dev = this.Deviation;
                if(float.IsNaN(dev))
                {
                    return string.Empty;
                }

                switch(_Code)
                {
                    case EventCode.G4K_PQ_FREQ:
                        return dev.ToString("F2");
                    case EventCode.G4K_PQ_VOLT_VARIATION:
                        return dev.ToString("F2");
                    case EventCode.G4K_PQ_VOLT_DIP:
                        return dev.ToString("F2");
                    case EventCode.G4K_PQ_VOLT_SHORT_INTERUPTION:
                        return dev.ToString("F2");
                    case EventCode.G4K_PQ_RAPID_VOLT_CHANGES:
                        return string.Empty;
                    case EventCode.G4K_PQ_VOLT_LONG_INTERUPTION:
                        return dev.ToString("F2");
                    case EventCode.G4K_PQ_OVER_VOLT:
                        return dev.ToString("F2");
                    case EventCode.G4K_PQ_VOLT_UNBALANCE:
                        return string.Empty;
                    case EventCode.G4K_PQ_VOLT_HARMONICS:
                        return string.Empty;
                    case EventCode.G4K_PQ_VOLT_FLICKERING:
                        return string.Empty;
                    default:
                        return dev.ToString("F2");
                }
            }
        }

        /// <summary>
        /// Empty for NaN; otherwise the number of decimals depends on the code. For example, a
        /// frequency value of 50.01234 becomes 50.0123 with four places, while unlisted codes use
        /// the default float format. Formatting uses the current culture, unlike ToXML.
        /// </summary>
        public string ValueString
        {
            get
            {
                float val = this.Value;
                if(float.IsNaN(val))
                {
                    return string.Empty;
                }

                switch(Code)
                {
                    case EventCode.G4K_PQ_FREQ:
                        return val.ToString("F4");
                    case EventCode.G4K_PQ_VOLT_VARIATION:
                        return val.ToString("F2");
                    case EventCode.G4K_PQ_VOLT_DIP:
                        return val.ToString("F2");
                    case EventCode.G4K_PQ_VOLT_SHORT_INTERUPTION:
                        return val.ToString("F2");
                    case EventCode.G4K_PQ_RAPID_VOLT_CHANGES:
                        return val.ToString("F3");
                    case EventCode.G4K_PQ_VOLT_LONG_INTERUPTION:
                        return val.ToString("F2");
                    case EventCode.G4K_PQ_OVER_VOLT:
                        return val.ToString("F2");
                    case EventCode.G4K_PQ_VOLT_UNBALANCE:
                        return val.ToString("F3");
                    case EventCode.G4K_PQ_VOLT_HARMONICS:
                        return val.ToString("F3");
                    case EventCode.G4K_PQ_VOLT_FLICKERING:
                        return val.ToString("F4");
                    default:
                        return val.ToString();
                }
            }
        }

        /// <summary>
        /// Gives the unit text for the listed codes and an empty string for any other code.
        /// </summary>
        public string UnitString
        {
            get
            {
                switch(Code)
                {
                    case EventCode.G4K_PQ_FREQ:
                        return "Hz";
                    case EventCode.G4K_PQ_VOLT_VARIATION:
                        return "Volt";
                    case EventCode.G4K_PQ_VOLT_DIP:
                        return "Volt";
                    case EventCode.G4K_PQ_VOLT_SHORT_INTERUPTION:
                        return "Volt";
                    case EventCode.G4K_PQ_RAPID_VOLT_CHANGES:
                        return "%";
                    case EventCode.G4K_PQ_VOLT_LONG_INTERUPTION:
                        return "Volt";
                    case EventCode.G4K_PQ_OVER_VOLT:
                        return "Volt";
                    case EventCode.G4K_PQ_VOLT_UNBALANCE:
                        return "%";
                    case EventCode.G4K_PQ_VOLT_HARMONICS:
                        return "%";
                    case EventCode.G4K_PQ_VOLT_FLICKERING:
                        return "Plt/Pst";
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Builds an Event element owned by OriginalXml but does not attach it; the caller must
        /// append the returned node. Children follow a fixed order: Code, ID, Severity, Quality,
        /// then the time part, SourceID, optional Phases, Value and Deviation.
        /// </summary>
        public override XmlNode ToXML(XmlDocument OriginalXml)
        {
            XmlNode eventNode = OriginalXml.CreateElement("Event");
            XmlHelpers.AddAtributeToElement(eventNode, "Type", "PQ");

            eventNode.AppendChild(XmlHelpers.CreateElementValue(OriginalXml,
                "Code", _Code.ToString()));

            eventNode.AppendChild(XmlHelpers.CreateElementValue(OriginalXml,
                "ID", ID.ToString(CultureInfo.InvariantCulture)));

            eventNode.AppendChild(XmlHelpers.CreateElementValue(OriginalXml,
                "Severity", Severity.ToString(CultureInfo.InvariantCulture)));

            eventNode.AppendChild(XmlHelpers.CreateElementValue(OriginalXml,
                "Quality", Quality.ToString(CultureInfo.InvariantCulture)));

            // An event whose start equals its end writes one Time element; otherwise both
            // StartTime and EndTime are written. Times are DateTime tick counts, not formatted
            // dates.
            if(StartTime == EndTime)
            {
                eventNode.AppendChild(XmlHelpers.CreateElementValue(OriginalXml,
                    "Time", StartTime.Ticks.ToString(CultureInfo.InvariantCulture)));
            }
            else
            {
                eventNode.AppendChild(XmlHelpers.CreateElementValue(OriginalXml,
                    "StartTime", StartTime.Ticks.ToString(CultureInfo.InvariantCulture)));
                eventNode.AppendChild(XmlHelpers.CreateElementValue(OriginalXml,
                    "EndTime", EndTime.Ticks.ToString(CultureInfo.InvariantCulture)));
            }

            eventNode.AppendChild(XmlHelpers.CreateElementValue(OriginalXml,
                "SourceID", SourceComponentType.ToString()));

            // Phases is left out when none of bits 0x01, 0x02 or 0x04 is set, since PhasesString
            // is then empty.
            string phasesStr = this.PhasesString;
            if(!string.IsNullOrEmpty(phasesStr))
            {
                eventNode.AppendChild(XmlHelpers.CreateElementValue(OriginalXml,
                    "Phases", phasesStr));
            }
            // Written with the invariant culture, so a NaN value appears as the text NaN rather
            // than being omitted.
            eventNode.AppendChild(XmlHelpers.CreateElementValue(OriginalXml,
                "Value", this.Value.ToString(CultureInfo.InvariantCulture)));
            eventNode.AppendChild(XmlHelpers.CreateElementValue(OriginalXml,
                "Deviation", this.Deviation.ToString(CultureInfo.InvariantCulture)));
            return eventNode;
        }
    }
}
