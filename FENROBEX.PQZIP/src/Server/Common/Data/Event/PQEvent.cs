/*
 * Power-quality event built on EventBase, holding trigger time, duration, standard, quality,
 * value, deviation and a bit mask of affected phases. Display properties format these:
 * PhasesString decodes the mask into phase labels, and DeviationString, ValueString and UnitString
 * choose a number format or unit from the inherited event Code. Unset Value and Deviation are NaN
 * and show as empty text, so a missing number is not shown as zero.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace FENROBEX.Server.Common.Data.Event
{
    public class PQEvent : EventBase
    {
        #region Private Fields

        /// <summary>
        /// Bit mask: bit 0 is phase I, bit 1 phase II, bit 2 phase III, and bit 3 marks
        /// phase-to-phase; nothing here reads the higher bits.
        /// </summary>
        private byte _Phases;
        /// <summary>
        /// NaN in this field or in _Value means "no number"; the string properties turn NaN into
        /// empty text.
        /// </summary>
        private float _Deviation;
        private float _Value;
        private byte _Quality;
        /// <summary>
        /// Stays TimeSpan.Zero unless it is set.
        /// </summary>
        private TimeSpan _Duration;

        #endregion

        #region Constructors

        /// <summary>
        /// Severity and Quality start at 127 (255 &gt;&gt; 1), Value and Deviation start at NaN,
        /// and Phases starts at 0xFF. With every bit set, all three phase flags and IsPhaseToPhase
        /// read true, so PhasesString gives "12,23,31" until Phases is assigned.
        /// </summary>
        public PQEvent()
        {
            Severity = byte.MaxValue >> 1;
            _Quality = byte.MaxValue >> 1;
            _Value = float.NaN;
            _Deviation = float.NaN;
            _Phases = byte.MaxValue;
        }

        #endregion

        #region Public Properties

        public EventStandard Standard { get; set; }
        public DateTime TriggerTime { get; set; }

        public byte Quality
        {
            get { return _Quality; }
            set { _Quality = value; }
        }

        public TimeSpan Duration
        {
            get { return _Duration; }
            set { _Duration = value; }
        }

        public byte Phases
        {
            get { return _Phases; }
            set { _Phases = value; }
        }

        public bool IsPhaseI { get { return (_Phases & 0x01) > 0; } }
        public bool IsPhaseII { get { return (_Phases & 0x02) > 0; } }
        public bool IsPhaseIII { get { return (_Phases & 0x04) > 0; } }

        /// <summary>
        /// Joins the flagged phases with commas. Bit 3 chooses the labels for all phases at once:
        /// 1/2/3 when clear, 12/23/31 when set. For example, 0x0B (bits 0, 1, 3) gives "12,23",
        /// 0x04 gives "3", and a mask with no phase bits gives an empty string.
        /// </summary>
        public string PhasesString
        {
            get
            {
                var phases = new List<string>(3);

                if (IsPhaseI)
                {
                    if (IsPhaseToNatural)
                        phases.Add("1");
                    else
                        phases.Add("12");
                }

                if (IsPhaseII)
                {
                    if (IsPhaseToNatural)
                        phases.Add("2");
                    else
                        phases.Add("23");
                }

                if (IsPhaseIII)
                {
                    if (IsPhaseToNatural)
                        phases.Add("3");
                    else
                        phases.Add("31");
                }

                return string.Join(",", phases.ToArray());
            }
        }


        /// <summary>
        /// IsPhaseToNatural is the negation of IsPhaseToPhase, so exactly one of the two is true.
        /// </summary>
        public bool IsPhaseToPhase { get { return (_Phases & 0x08) > 0; } }
        public bool IsPhaseToNatural { get { return !IsPhaseToPhase; } }

        public float Deviation
        {
            get { return _Deviation; }
            set { _Deviation = value; }
        }

        public float Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        /// <summary>
        /// Empty for NaN. Rapid voltage changes, unbalance, harmonics and flicker always return
        /// empty, even when a deviation is set. Every other code, including unlisted ones through
        /// the default branch, gives two decimals: 3.14159 becomes "3.14", with the current
        /// culture's decimal separator.
        /// </summary>
        public string DeviationString
        {
            get
            {
                var dev = Deviation;
                if (float.IsNaN(dev))
                    return string.Empty;

                switch (Code)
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
        /// Empty for NaN. Otherwise the decimals depend on the code: four for frequency and
        /// flicker, three for rapid changes, unbalance and harmonics, two for the voltage-level
        /// events. Unlisted codes use a plain ToString with no fixed decimal count, so 50 shows as
        /// "50.0000" for frequency but "50" under the default branch.
        /// </summary>
        public string ValueString
        {
            get
            {
                var val = Value;
                if (float.IsNaN(val))
                    return string.Empty;

                switch (Code)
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
        /// Gives a unit for the code even when Value is NaN. Rapid changes, unbalance and harmonics
        /// report "%". Impulse is listed here as "Volt" but falls to the default branch in the two
        /// formatting properties. Any other code returns empty text.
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

        #endregion
    }
}
