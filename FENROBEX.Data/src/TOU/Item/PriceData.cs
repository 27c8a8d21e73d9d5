using System;
using System.Xml;
using FENROBEX.Data.TOU.Enums;

namespace FENROBEX.Data.TOU.Item
{
    /// <summary>
    /// One price of a tariff and the day from which it applies.
    /// </summary>
    public class PriceData
    {
        public PriceData()
        {
            EffectiveStartDate = DateTime.Today;
        }

        public PriceData(DateTime effectiveStartDate, decimal price)
        {
            EffectiveStartDate = effectiveStartDate;
            Price = price;
        }

        public DateTime EffectiveStartDate { get; set; }

        public decimal Price { get; set; }

        /// <summary>
        /// Writes the StartDateTime and Price attributes that TOUXmlRead parses back.
        /// </summary>
        public XmlElement ToXML(string elementName, XmlDocument doc)
        {
            XmlElement element = doc.CreateElement(elementName);
            element.SetAttribute(XmlAttributes.StartDateTime.ToString(), EffectiveStartDate.ToString());
            element.SetAttribute(XmlAttributes.Price.ToString(), Price.ToString());
            return element;
        }
    }
}
