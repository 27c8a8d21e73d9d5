/*
 * Extends the base event with power-quality readings: a phase bit mask, a measured value, a
 * deviation and a quality byte. The string properties turn these into report text, picking decimal
 * places and units by the event code. NaN in Value or Deviation means no reading and renders as an
 * empty string. Phase flags come from the low four bits of Phases, and the phase-to-phase bit
 * decides how PhasesString labels each active phase.
 */
namespace FENROBEX.Server.Common.Data.Event
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    public class PQEvent : EventBase
    {
        #region Ctor
        /// <summary>
        /// Until they are set, Severity and Quality hold 0x7F, both readings are NaN, and Phases is
        /// 255. With Phases at 255 all three phase flags and the phase-to-phase flag read true, so
        /// PhasesString gives "12,23,31".
        /// </summary>
        public PQEvent()
            : base()
        {
            Severity = 0x7F;
            _Quality = 0x7F;
            _Value = float.NaN;
            _Deviation = float.NaN;
            _Phases = ((byte)255);
        }
        #endregion Ctor

        #region Data
        private byte _Phases;
        private float _Deviation;
        private float _Value;
        private byte _Quality;
        #endregion Data

        #region Properties

        [DataMember]
        public byte Quality
        {
            get { return _Quality; }
            set { _Quality = value; }
        }

        [DataMember]
        public byte Phases
        {
            get { return _Phases; }
            set { _Phases = value; }
        }

        /// <summary>
        /// Bits 0x01, 0x02 and 0x04 flag the three phases; no property in this class reads bits
        /// above 0x08.
        /// </summary>
        public bool IsPhaseI
        {
            get { return ((_Phases & 0x01) > 0); }
        }

        public bool IsPhaseII
        {
            get { return ((_Phases & 0x02) > 0); }
        }

        public bool IsPhaseIII
        {
            get { return ((_Phases & 0x04) > 0); }
        }

        public string PhasesString
        {
            get
            {
                List<string> s = new List<string>(3);
                if (IsPhaseI)
                {
                    if (IsPhaseToNatural)
                    {
                        s.Add("1");
                    }
                    else
                    {
                        s.Add("12");
                    }
                }

                if (IsPhaseII)
                {
                    if (IsPhaseToNatural)
                    {
                        s.Add("2");
                    }
                    else
                    {
                        s.Add("23");
                    }
                }

                if (IsPhaseIII)
                {
                    if (IsPhaseToNatural)
                    {
                        s.Add("3");
                    }
                    else
                    {
                        s.Add("31");
                    }
                }

                return String.Join(",", s.ToArray());
            }
        }

        /// <summary>
        /// Bit 0x08 applies to every active phase at once, so the mask cannot label one phase
        /// differently from another.
        /// </summary>
        public bool IsPhaseToPhase
        {
            get { return ((_Phases & 0x08) > 0); }
        }

        public bool IsPhaseToNatural
        {
            get { return !IsPhaseToPhase; }
        }

        [DataMember]
        public float Deviation
        {
            get { return _Deviation; }
            set { _Deviation = value; }
        }

        [DataMember]
        public float Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        /// <summary>
        /// Most codes show two decimals in the current culture. Rapid voltage changes, unbalance,
        /// harmonics and flickering never show a deviation. Example: a dip with deviation -12.3456
        /// gives "-12.35" where the culture uses a dot.
        /// </summary>
        public string DeviationString
        {
            get
            {
                float v = Deviation;
                if (float.IsNaN(v))
                {
                    return string.Empty;
                }
                switch (Code)
                {
                    case EventCode.G4K_PQ_FREQ:
                        return v.ToString("F2");
                    case EventCode.G4K_PQ_VOLT_VARIATION:
                        return v.ToString("F2");
                    case EventCode.G4K_PQ_VOLT_DIP:
                        return v.ToString("F2");
                    case EventCode.G4K_PQ_VOLT_SHORT_INTERUPTION:
                        return v.ToString("F2");
                    case EventCode.G4K_PQ_RAPID_VOLT_CHANGES:
                        return string.Empty;
                    case EventCode.G4K_PQ_VOLT_LONG_INTERUPTION:
                        return v.ToString("F2");
                    case EventCode.G4K_PQ_OVER_VOLT:
                        return v.ToString("F2");
                    case EventCode.G4K_PQ_VOLT_UNBALANCE:
                        return string.Empty;
                    case EventCode.G4K_PQ_VOLT_HARMONICS:
                        return string.Empty;
                    case EventCode.G4K_PQ_VOLT_FLICKERING:
                        return string.Empty;
                    default:
                        return v.ToString("F2");
                }
            }
        }

        /// <summary>
        /// Decimal places depend on the code: four for frequency and flickering, three for rapid
        /// changes, unbalance and harmonics, and two for the voltage levels. Codes not listed,
        /// including voltage impulse, use the general format with no fixed precision. Example: a
        /// frequency of 50.01234 gives "50.0123".
        /// </summary>
        public string ValueString
        {
            get
            {
                float v = Value;
                if (float.IsNaN(v))
                {
                    return string.Empty;
                }
                switch (Code)
                {
                    case EventCode.G4K_PQ_FREQ:
                        return v.ToString("F4");
                    case EventCode.G4K_PQ_VOLT_VARIATION:
                        return v.ToString("F2");
                    case EventCode.G4K_PQ_VOLT_DIP:
                        return v.ToString("F2");
                    case EventCode.G4K_PQ_VOLT_SHORT_INTERUPTION:
                        return v.ToString("F2");
                    case EventCode.G4K_PQ_RAPID_VOLT_CHANGES:
                        return v.ToString("F3");
                    case EventCode.G4K_PQ_VOLT_LONG_INTERUPTION:
                        return v.ToString("F2");
                    case EventCode.G4K_PQ_OVER_VOLT:
                        return v.ToString("F2");
                    case EventCode.G4K_PQ_VOLT_UNBALANCE:
                        return v.ToString("F3");
                    case EventCode.G4K_PQ_VOLT_HARMONICS:
                        return v.ToString("F3");
                    case EventCode.G4K_PQ_VOLT_FLICKERING:
                        return v.ToString("F4");
                    default:
                        return v.ToString();
                }
            }
        }

        /// <summary>
        /// No NaN check is made here, so a unit comes back even when there is no reading. Codes
        /// outside the list give an empty string.
        /// </summary>
        public string UnitString
        {
            get
            {
                switch (Code)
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
                    case EventCode.G4K_PQ_VOLT_IMPULSE:
                        return "Volt";
                    default:
                        return string.Empty;
                }
            }
        }
        #endregion Properties
    }
}
