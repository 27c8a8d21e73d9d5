using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using FENROBEX.Data.TOU.Enums;

namespace FENROBEX.Data.TOU.Item
{
    /// <summary>
    /// A tariff of the plan: its ID, name, colour, unit and dated prices. Two tariffs are equal
    /// when their IDs are.
    /// </summary>
    public class TariffData : IEquatable<TariffData>
    {
        public static readonly TariffData Empty = new TariffData() { ID = -1, Name = "Empty" };

        public TariffData()
        {
            Name = string.Empty;
            PriceList = new List<PriceData>();
        }

        public TariffData(int id, string name, string color) : this()
        {
            ID = id;
            Name = name;
            Color = color;
        }

        public int ID { get; set; }

        public string Name { get; set; }

        public string Color { get; set; }

        public TariffUnitType Unit { get; set; }

        public List<PriceData> PriceList { get; set; }

        /// <summary>
        /// The price whose effective start day is the latest one not after the given day; 0 when
        /// every price starts later (or there is none).
        /// </summary>
        public double GetPrice(DateTime timeStamp)
        {
            PriceData price = PriceList
                .Where(p => p.EffectiveStartDate.Date <= timeStamp.Date)
                .OrderBy(p => p.EffectiveStartDate)
                .LastOrDefault();
            return price == null ? 0 : (double)price.Price;
        }

        /// <summary>
        /// Writes the ID, Name, Color and Units attributes that TOUXmlRead parses back; the prices
        /// are added by the caller.
        /// </summary>
        public XmlElement ToXML(string elementName, XmlDocument doc)
        {
            XmlElement element = doc.CreateElement(elementName);
            element.SetAttribute(XmlAttributes.ID.ToString(), ID.ToString());
            element.SetAttribute(XmlAttributes.Name.ToString(), Name);
            element.SetAttribute(XmlAttributes.Color.ToString(), Color);
            element.SetAttribute(XmlAttributes.Units.ToString(), Unit.ToString());
            return element;
        }

        public bool Equals(TariffData other)
        {
            return other != null && ID == other.ID;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as TariffData);
        }

        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }

        public override string ToString()
        {
            return Name + '(' + ID + ')';
        }
    }
}
