/*
 * Holds one flicker measurement: a type, an end time and six float readings. From these it derives
 * a start time and an XML fragment. StartTime and XML both read the shared _EventTime and _Type
 * fields, so set EndTime and Type before reading either one. Setting EndTime to DateTime.MinValue
 * marks the reading as empty for both derived members.
 */
using System;
using System.Text;
using FENROBEX.Server.Common.Data.Enums;
using System.Xml;

namespace FENROBEX.Node.Common
{
    /// <summary>
    /// One flicker reading per phase and line pair, ending at EndTime. Unset phases stay NaN, and
    /// EventTime starts at DateTime.MaxValue.
    /// </summary>
    public class FlickeringParameter:Parameter
    {
        /*
         * EventTime is the end time
         */
        private DateTime _EventTime;
        /// <summary>
        /// Left at the enum's default until Type is set; StartTime reads it to choose the window
        /// length.
        /// </summary>
        private FlickeringType _Type;
        private float _Flickering_V1;
        private float _Flickering_V2;
        private float _Flickering_V3;
        private float _Flickering_V12;
        private float _Flickering_V23;
        private float _Flickering_V31;

        /// <summary>
        /// The MaxValue start is not the MinValue empty marker, so a new instance still yields a
        /// full XML fragment and a StartTime.
        /// </summary>
        public FlickeringParameter()
        {
            _EventTime = DateTime.MaxValue;
            _Flickering_V1 = float.NaN;
            _Flickering_V2 = float.NaN;
            _Flickering_V3 = float.NaN;
            _Flickering_V12 = float.NaN;
            _Flickering_V23 = float.NaN;
            _Flickering_V31 = float.NaN;
        }

        /// <summary>
        /// Changing Type after EndTime is set moves StartTime, because StartTime is computed on
        /// each read rather than stored.
        /// </summary>
        public FlickeringType Type
        {
            get
            {
                return _Type;
            }
            set
            {
                _Type = value;
            }
        }

        /// <summary>
        /// None of the six reading setters validates its input, so negative, infinite or NaN values
        /// are kept and serialized as given.
        /// </summary>
        public float Flickering_V1
        {
            get
            {
                return _Flickering_V1;
            }
            set
            {
                _Flickering_V1 = value;
            }
        }

        public float Flickering_V2
        {
            get
            {
                return _Flickering_V2;
            }
            set
            {
                _Flickering_V2 = value;
            }
        }

        public float Flickering_V3
        {
            get
            {
                return _Flickering_V3;
            }
            set
            {
                _Flickering_V3 = value;
            }
        }

        public float Flickering_V12
        {
            get
            {
                return _Flickering_V12;
            }
            set
            {
                _Flickering_V12 = value;
            }
        }

        public float Flickering_V23
        {
            get
            {
                return _Flickering_V23;
            }
            set
            {
                _Flickering_V23 = value;
            }
        }

        public float Flickering_V31
        {
            get
            {
                return _Flickering_V31;
            }
            set
            {
                _Flickering_V31 = value;
            }
        }

        /// <summary>
        /// The window length depends on Type: 2 hours for long duration, 10 minutes for short. Any
        /// other type throws. DateTime.MinValue is passed through as "no event".
        /// </summary>
        public DateTime StartTime
        {
            get
            {
                // This check runs before the switch, so an empty reading never throws, whatever
                // its type.
                if (_EventTime == DateTime.MinValue)
                {
                    return DateTime.MinValue;
                }
                switch (_Type)
                {
                    // For example, an EndTime of 12:00 gives a StartTime of 10:00 here and 11:50
                    // for PST.
                    case FlickeringType.PLT:
                        return _EventTime.Subtract(new TimeSpan(2, 0, 0));
                    case FlickeringType.PST:
                        return _EventTime.Subtract(new TimeSpan(0, 10, 0));
                    default:
                        throw new NotSupportedException("Unknwon flickering type: " + _Type);
                }
            }
        }

        /// <summary>
        /// EndTime is the only public way to set _EventTime, and StartTime is derived from it
        /// rather than set on its own.
        /// </summary>
        public DateTime EndTime
        {
            get
            {
                return _EventTime;
            }
            set
            {
                _EventTime = value;
            }
        }

        /// <summary>
        /// Returns an empty string when EndTime is DateTime.MinValue. Otherwise it returns an XML
        /// fragment holding the time as ticks, the type name, and the six values, with NaN written
        /// as the XmlWriter renders it.
        /// </summary>
        public string XML
        {
            get
            {
                // This matches only DateTime.MinValue, so the MaxValue set by the constructor
                // still produces output.
                if (_EventTime == DateTime.MinValue)
                {
                    return string.Empty;
                }
                StringBuilder SB=new StringBuilder();
                XmlWriterSettings xmLset=new XmlWriterSettings();
                xmLset.Encoding = Encoding.UTF8;
                // Fragment conformance means no XML declaration is written, so the result starts
                // directly at the root element.
                xmLset.ConformanceLevel = ConformanceLevel.Fragment;
                using (XmlWriter xmlW=XmlWriter.Create(SB,xmLset))
                {
                    // Any code reading this output must match this exact element name.
                    xmlW.WriteStartElement("FlickeringParamater");
                    {
                        xmlW.WriteStartElement("EventTime");
                        {
                            // Ticks keep full precision but not DateTimeKind, so a reader
                            // rebuilding the time with new DateTime(ticks) gets an unspecified
                            // kind.
                            xmlW.WriteValue(_EventTime.Ticks);
                        }
                        xmlW.WriteEndElement();
                        xmlW.WriteStartElement("Type");
                        {
                            // The enum is written by its member name, not its number, so renaming
                            // a member changes the output.
                            xmlW.WriteValue(_Type.ToString());
                        }
                        xmlW.WriteEndElement();
                        xmlW.WriteStartElement("V1");
                        {
                            xmlW.WriteValue(_Flickering_V1);
                        }
                        xmlW.WriteEndElement();
                        xmlW.WriteStartElement("V2");
                        {
                            xmlW.WriteValue(_Flickering_V2);
                        }
                        xmlW.WriteEndElement();
                        xmlW.WriteStartElement("V3");
                        {
                            xmlW.WriteValue(_Flickering_V3);
                        }
                        xmlW.WriteEndElement();
                        xmlW.WriteStartElement("V12");
                        {
                            xmlW.WriteValue(_Flickering_V12);
                        }
                        xmlW.WriteEndElement();
                        xmlW.WriteStartElement("V23");
                        {
                            xmlW.WriteValue(_Flickering_V23);
                        }
                        xmlW.WriteEndElement();
                        xmlW.WriteStartElement("V31");
                        {
                            xmlW.WriteValue(_Flickering_V31);
                        }
                        xmlW.WriteEndElement();

                    }
                    xmlW.WriteEndElement();
                    // Close flushes the buffered output into SB, so SB.ToString below sees the
                    // complete fragment.
                    xmlW.Close();
                }
                return SB.ToString();
            }
        }

    }

}
