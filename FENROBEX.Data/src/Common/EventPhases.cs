/*
 * Stores a selection of event phases in two forms: a bit mask byte and a set of EventsPhasesEnum
 * values. Each constructor fills one form and derives the other. ConvertByteToNames splits set
 * bits into enum values, and ConvertNamesToByte ORs the values together. After construction no
 * member keeps the two forms in step. Equality rests on the byte alone, and GetPhasesAsTags turns
 * the set into voltage or current tag configurations.
 */
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events.Enums;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Data.Common
{
    public class EventPhases
    {
        private byte _bytePhases;

        public byte BytePhases
        {
            get { return _bytePhases; }
        }

        /// <summary>
        /// The getter hands out this live set, so adding to or removing from it does not change
        /// BytePhases.
        /// </summary>
        private HashSet<EventsPhasesEnum> _namePhases;

        public HashSet<EventsPhasesEnum> NamePhases
        {
            get { return _namePhases; }
        }

        public EventPhases(byte bytePhases)
        {
            _namePhases = new HashSet<EventsPhasesEnum>();
            _bytePhases = bytePhases;
            ConvertByteToNames();
        }

        /// <summary>
        /// Keeps the caller's set instance rather than a copy, so later edits to that set change
        /// NamePhases but leave the byte as computed here. A null set makes the foreach in
        /// ConvertNamesToByte throw.
        /// </summary>
        public EventPhases(HashSet<EventsPhasesEnum> namePhases)
        {
            _namePhases = namePhases;
            ConvertNamesToByte();
        }
        public EventPhases()
        {
            _bytePhases = 0;
            _namePhases = new HashSet<EventsPhasesEnum>();
        }

        /// <summary>
        /// Two instances are equal when their bytes match; the name sets are not compared, and any
        /// object that is not an EventPhases gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            EventPhases phasesObj = obj as EventPhases;
            if (phasesObj == null) { return false; }
            if (!_bytePhases.Equals(phasesObj.BytePhases)) { return false; }
            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Joins the enum names with commas and trims the trailing comma; for example, PH1 and PH3
        /// give "PH1,PH3" in the set's enumeration order. An empty set gives an empty string.
        /// </summary>
        public override string ToString()
        {
            string retStr = string.Empty;
            foreach (EventsPhasesEnum phase in _namePhases)
            {
                retStr += phase.ToString() + ",";
            }
            if (retStr.Count() > 0)
            {
                retStr = retStr.Remove(retStr.Count() - 1);
            }
            return retStr;
        }

        /// <summary>
        /// Maps each phase to a voltage tag or a current tag depending on isVoltage. GND_FREQUENCY
        /// maps to FREQUENCY in both cases, and phases with no case here add nothing. Because the
        /// result is a set, no tag appears twice.
        /// </summary>
        public HashSet<TagConfigEnum> GetPhasesAsTags(bool isVoltage)
        {
            HashSet<TagConfigEnum> tagConfigsFromPhases = new HashSet<TagConfigEnum>();
            if (isVoltage)
            {
                foreach (EventsPhasesEnum phase in _namePhases)
                {
                    switch (phase)
                    {
                        case EventsPhasesEnum.PH1:
                            tagConfigsFromPhases.Add(TagConfigEnum.V1N);
                            break;
                        case EventsPhasesEnum.PH2:
                            tagConfigsFromPhases.Add(TagConfigEnum.V2N);
                            break;
                        case EventsPhasesEnum.PH3:
                            tagConfigsFromPhases.Add(TagConfigEnum.V3N);
                            break;
                        case EventsPhasesEnum.NE:
                            tagConfigsFromPhases.Add(TagConfigEnum.VN);
                            break;
                        case EventsPhasesEnum.GND_FREQUENCY:
                            tagConfigsFromPhases.Add(TagConfigEnum.FREQUENCY);
                            break;
                        case EventsPhasesEnum.PH12:
                            tagConfigsFromPhases.Add(TagConfigEnum.V12);
                            break;
                        case EventsPhasesEnum.PH23:
                            tagConfigsFromPhases.Add(TagConfigEnum.V23);
                            break;
                        case EventsPhasesEnum.PH31:
                            tagConfigsFromPhases.Add(TagConfigEnum.V31);
                            break;
                    }
                }
            }
            else
            {
                foreach (EventsPhasesEnum phase in _namePhases)
                {
                    switch (phase)
                    {
                        case EventsPhasesEnum.PH1:
                            tagConfigsFromPhases.Add(TagConfigEnum.I1);
                            break;
                        case EventsPhasesEnum.PH2:
                            tagConfigsFromPhases.Add(TagConfigEnum.I2);
                            break;
                        case EventsPhasesEnum.PH3:
                            tagConfigsFromPhases.Add(TagConfigEnum.I3);
                            break;
                        case EventsPhasesEnum.NE:
                            tagConfigsFromPhases.Add(TagConfigEnum.IN);
                            break;
                        case EventsPhasesEnum.GND_FREQUENCY:
                            tagConfigsFromPhases.Add(TagConfigEnum.FREQUENCY);
                            break;
                        case EventsPhasesEnum.PH12:
                            tagConfigsFromPhases.Add(TagConfigEnum.I12);
                            break;
                        case EventsPhasesEnum.PH23:
                            tagConfigsFromPhases.Add(TagConfigEnum.I23);
                            break;
                        case EventsPhasesEnum.PH31:
                            tagConfigsFromPhases.Add(TagConfigEnum.I31);
                            break;
                    }
                }
            }
            return tagConfigsFromPhases;
        }

        #region private function
        /// <summary>
        /// ORs the numeric value of every enum in the set into one byte and stores it in
        /// _bytePhases; for example, values 1 and 4 give 5. Each value is cast to byte, so only its
        /// low eight bits count.
        /// </summary>
        private byte ConvertNamesToByte()
        {
            byte bytePhases = 0;
            foreach (EventsPhasesEnum phase in _namePhases)
            {
                bytePhases |= (byte)phase;
            }

            _bytePhases = bytePhases;
            return _bytePhases;
        }

        /// <summary>
        /// Adds one enum value to _namePhases for each set bit of _bytePhases, reading bits from
        /// the least significant upward. Bit i becomes 2^i, so byte 5 yields the values 1 and 4. It
        /// needs _namePhases to be created first, which the byte constructor does before calling
        /// it.
        /// </summary>
        private HashSet<EventsPhasesEnum> ConvertByteToNames()
        {
            // Finds the position of all the set bits. 
            BitArray bitArray = new BitArray(new byte[] { _bytePhases });
            for (int i = 0; i < bitArray.Length; i++)
            {
                if (bitArray.Get(i))
                {
                    EventsPhasesEnum phase = (EventsPhasesEnum)(byte)Math.Pow(2, (double)i);
                    _namePhases.Add(phase);
                }
            }
            return _namePhases;
        }
        #endregion
    }
}
