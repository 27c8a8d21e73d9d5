/*
 * Holds one flicker result: its type, its end time in ticks and six float values for V1, V2, V3,
 * V12, V23 and V31. StartTime is worked out from EndTime and Type rather than stored, and XML
 * writes the record as an XML fragment. Both treat an EndTime equal to DateTime.MinValue.Ticks,
 * which is 0 and also the field's default, as not set.
 */
using System;
using System.Text;
using FENROBEX.Server.Common.Data.Enums;

namespace FENROBEX.Node.Common.Data.ToStorage
{
	public class FlickeringRecord : FENROBEX.Server.Common.Data.DataRecord
	{
		private long _EndTime;
		private FlickeringType _Type;
		private float _Flickering_V1;
		private float _Flickering_V2;
		private float _Flickering_V3;
		private float _Flickering_V12;
		private float _Flickering_V23;
		private float _Flickering_V31;

		public FlickeringType Type
		{
			get{return _Type;}
			set{_Type = value;}
		}

		public float Flickering_V1
		{
			get{return _Flickering_V1;}
			set{_Flickering_V1 = value;}
		}

		public float Flickering_V2
		{
			get{return _Flickering_V2;}
			set{_Flickering_V2 = value;}
		}

		public float Flickering_V3
		{
			get{return _Flickering_V3;}
			set{_Flickering_V3 = value;}
		}

		public float Flickering_V12
		{
			get{return _Flickering_V12;}
			set{_Flickering_V12 = value;}
		}

		public float Flickering_V23
		{
			get{return _Flickering_V23;}
			set{_Flickering_V23 = value;}
		}

		public float Flickering_V31
		{
			get{return _Flickering_V31;}
			set{_Flickering_V31 = value;}
		}

        public long StartTime
        {
            get
            {
                // An unset end time yields MinValue ticks, instead of subtracting a window and
                // getting a negative tick count.
                if (_EndTime == DateTime.MinValue.Ticks)
                    return DateTime.MinValue.Ticks;
                else
                {
                    switch (_Type)
                    {
                        case FlickeringType.PLT:
                            // A PLT window spans two hours, so an EndTime of 10:00 gives a
                            // StartTime of 08:00.
                            return _EndTime - new TimeSpan(2, 0, 0).Ticks;
                        case FlickeringType.PST:
                            // A PST window spans ten minutes, so an EndTime of 10:00 gives 09:50.
                            return _EndTime - new TimeSpan(0, 10, 0).Ticks;
                        default:
                            // Any other Type value throws, so reading StartTime on a set record
                            // requires Type to be PLT or PST.
                            throw new NotSupportedException("Unknwon flickering type: " + _Type.ToString());
                    }
                }
            }
        }

		public long EndTime
		{
			get{return _EndTime;}
			set{_EndTime = value;}
		}

        public string XML
        {
            get
            {
                // An unset end time yields an empty string rather than an element.
                if (_EndTime == DateTime.MinValue.Ticks)
                    return string.Empty;
                else
                {
                    System.Text.StringBuilder sb = new StringBuilder();
                    System.Xml.XmlWriterSettings settings = new System.Xml.XmlWriterSettings();
                    settings.Encoding = Encoding.UTF8;
                    // Fragment conformance lets the writer emit a lone element without an XML
                    // declaration.
                    settings.ConformanceLevel = System.Xml.ConformanceLevel.Fragment;

					using (System.Xml.XmlWriter wr = System.Xml.XmlWriter.Create(sb, settings))
					{
						// Writes one FlickeringParamater element whose children always come in the
						// order EndTime, Type, V1, V2, V3, V12, V23, V31. EndTime is written as
						// raw ticks and Type as its enum name.
						wr.WriteStartElement("FlickeringParamater");
						wr.WriteStartElement("EndTime");
						wr.WriteValue(_EndTime);
						wr.WriteEndElement();
						wr.WriteStartElement("Type");
						wr.WriteValue(_Type.ToString());
						wr.WriteEndElement();
						wr.WriteStartElement("V1");
						wr.WriteValue(_Flickering_V1);
						wr.WriteEndElement();
						wr.WriteStartElement("V2");
						wr.WriteValue(_Flickering_V2);
						wr.WriteEndElement();
						wr.WriteStartElement("V3");
						wr.WriteValue(_Flickering_V3);
						wr.WriteEndElement();
						wr.WriteStartElement("V12");
						wr.WriteValue(_Flickering_V12);
						wr.WriteEndElement();
						wr.WriteStartElement("V23");
						wr.WriteValue(_Flickering_V23);
						wr.WriteEndElement();
						wr.WriteStartElement("V31");
						wr.WriteValue(_Flickering_V31);
						wr.WriteEndElement();
						wr.WriteEndElement();
						wr.Close();
					}

					return sb.ToString();
                }
            }
        }
	}
}
