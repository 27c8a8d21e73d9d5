/*
 * Extension helpers for building and reading XmlNode trees: adding child elements with text or
 * number lists, adding and reading attributes, and finding direct children by name.
 */
namespace FENROBEX.Server.Common.Xml
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Xml;


    public static class XmlNodeExtender
    {
        #region XmlNode

        public static XmlElement AddElement(this XmlNode XNode, string Name)
        {
            XmlElement GetOne;

            // An XmlDocument has no OwnerDocument, so it must create the element itself; any other
            // node uses its owner document to create it.
            if (XNode is XmlDocument)
            {
                GetOne = (XNode as XmlDocument).CreateElement(Name);
            }
            else
            {
                GetOne = XNode.OwnerDocument.CreateElement(Name);
            }
            XNode.AppendChild(GetOne);
            return GetOne;
        }

        public static XmlElement AddElement(this XmlNode XNode, string Name, string Value)
        {
            XmlElement GetOne = XNode.AddElement(Name);
            // Takes the document from the new element, so this also works when called on an
            // XmlDocument.
            GetOne.AppendChild(GetOne.OwnerDocument.CreateTextNode(Value));
            return GetOne;
        }

        /// <summary>
        /// Each number becomes a child "d" element in list order, written with the invariant
        /// culture. Example: [1, 20] gives
        /// &lt;Name&gt;&lt;d&gt;1&lt;/d&gt;&lt;d&gt;20&lt;/d&gt;&lt;/Name&gt;, and an empty list
        /// gives an empty element.
        /// </summary>
        public static XmlElement AddElement(this XmlNode XNode, string Name, List<long> Data)
        {
            XmlElement GetOne = XNode.AddElement(Name);
            for (int i = 0; i < Data.Count; i++)
            {

                GetOne.AddElement("d", Data[i].ToString(CultureInfo.InvariantCulture));
            }
            return GetOne;
        }

        public static XmlElement AddElement(this XmlNode XNode, string Name, List<float> Data)
        {
            XmlElement GetOne = XNode.AddElement(Name);
            for (int i = 0; i < Data.Count; i++)
            {
                float v  = Data[i];
                // Infinities are written as NaN, so readers meet a single non-numeric marker. A
                // value of 1.5 is written as "1.5" in every culture.
                if (Single.IsInfinity(v))
                {
                    v = Single.NaN;
                }
                string s = v.ToString(CultureInfo.InvariantCulture);
                GetOne.AddElement("d", s);
            }
            return GetOne;
        }

        public static void AddAtribute(this XmlNode XNode, string AttributeName, string AttributeValue)
        {
            XmlAttribute GetOne = XNode.OwnerDocument.CreateAttribute(AttributeName);
            GetOne.Value = AttributeValue;
            // Append first removes any attribute of the same name before adding the new one, so
            // the last value wins.
            XNode.Attributes.Append(GetOne);
        }

        public static string GetAttribute(this XmlNode XNode, string AttributeName)
        {
            var XAtt = XNode.Attributes[AttributeName];
            if (XAtt == null)
            {
                return null;
            }
            return XAtt.Value;
        }

        /// <summary>
        /// Searches direct children only, by exact, case-sensitive name, and returns a filled list
        /// rather than a lazy query.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<XmlNode> GetNodes(this XmlNode XNode, string NodeName)
        {
            System.Collections.Generic.List<XmlNode> GetOne = new System.Collections.Generic.List<XmlNode>();
            foreach (XmlNode N in XNode.ChildNodes)
            {
                if (N.Name == NodeName)
                {
                    GetOne.Add(N);
                }
            }
            return GetOne;
        }

        public static XmlNode GetFirstNode(this XmlNode XNode, string NodeName)
        {
            foreach (XmlNode N in XNode.ChildNodes)
            {
                if (N.Name == NodeName)
                {
                    return N;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null when the child is missing but an empty string when it is present and empty.
        /// InnerText joins all descendant text.
        /// </summary>
        public static string GetElementValue(this XmlNode XNode, string ElementName)
        {
            XmlNode N = XNode.GetFirstNode(ElementName);
            if (N == null)
            {
                return null;
            }
            return N.InnerText;
        }
        #endregion XmlNode
    }
}
