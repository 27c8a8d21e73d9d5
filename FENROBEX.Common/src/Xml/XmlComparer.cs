using System;
using System.Xml;

namespace FENROBEX.Common.Xml
{
    /// <summary>
    /// Compares two XML documents node by node.
    /// Every leaf node of the request document is looked up in the response document by its XPath,
    /// and the matching node of the result document gets a "Result" attribute
    /// (Equal, NotEqual or NotFound).
    /// </summary>
    public class XmlComparer
    {
        private XmlDocument _RequestXml = null;
        private XmlDocument _ResponseXml = null;
        private XmlDocument _ResultXml = null;
        private bool _IsEqual;

        /// <summary>
        /// create the xml comparer
        /// </summary>
        /// <param name="requestXml" >the request xml</param>
        /// <param name="responseXml">the respose xml</param>
        public XmlComparer(XmlDocument requestXml, XmlDocument responseXml)
        {
            _RequestXml = requestXml;
            _ResponseXml = responseXml;

            _ResultXml = new XmlDocument();
            // The result is a separate document parsed from the request's markup, so the
            // attributes added during Compare never change the request.
            _ResultXml.LoadXml(_RequestXml.InnerXml);
            _IsEqual = true;
        }

        /// <summary>
        /// compares the two xml documents.
        /// </summary>
        /// <returns>a result xml document</returns>
        public XmlDocument Compare()
        {
            _IsEqual = true;
            // Starts at the root element, whatever top-level nodes come before it.
            Dfs(_RequestXml.DocumentElement);
            return _ResultXml;
        }

        public bool IsEqual
        {
            get
            {
                return _IsEqual;
            }
        }
        /// <summary>
        /// dfs traverser thru the node
        /// </summary>
        /// <param name="node"> the start node to visit</param>
        private void Dfs(XmlNode node)
        {
            VisitXmlNode(node);
            foreach (XmlNode tmp_node in node.ChildNodes)
            {
                Dfs(tmp_node);
            }
        }

        /// <summary>
        /// compares the node of the source document with the target document
        /// </summary>
        /// <param name="node" >the node to visit</param>
        private void VisitXmlNode(XmlNode node)
        {
            // Only leaf nodes are compared. For a text node the path is its parent element's, so
            // <a><b>1</b></a> compares "/a/b", and the attributes go on element b.
            if (!node.HasChildNodes && node.NodeType != XmlNodeType.Comment)
            {
                string xPath = "/" + GetNodeXPath(node);
                Console.WriteLine(node.Value + " - " + xPath);
                // The path has no position index, so repeated sibling elements with the same name
                // all resolve to the first one in each document.
                XmlNode responseNode = _ResponseXml.SelectSingleNode(xPath);
                if (responseNode == null)
                {
                    AddAttribute(_ResultXml.SelectSingleNode(xPath), "Result",
                                 "NotFound");
                    _IsEqual = false;
                }
                else if (!responseNode.InnerText.Equals(node.InnerText))
                {
                    AddAttribute(_ResultXml.SelectSingleNode(xPath), "Result",
                                 "NotEqual");
                    AddAttribute(_ResultXml.SelectSingleNode(xPath), "Response",
                                 responseNode.InnerText);
                    _IsEqual = false;
                }
                else
                {
                    AddAttribute(_ResultXml.SelectSingleNode(xPath), "Result",
                                 "Equal");
                }
            }
        }
        /// <summary>
        /// SetNamedItem replaces an existing attribute with the same name. The node must be an
        /// element, because only elements have an attribute collection.
        /// </summary>
        private static void AddAttribute(XmlNode parentNode, string attributeName,
                string attributeValue)
        {
            XmlAttribute attr = parentNode.OwnerDocument.CreateAttribute(attributeName);
            attr.InnerText = attributeValue;
            parentNode.Attributes.SetNamedItem(attr);
        }

        /// <summary>
        /// Builds the path from the root element down. Text and other non-element nodes add no step of their own.
        /// </summary>
        private string GetNodeXPath(XmlNode node)
        {
            if (node.ParentNode.Name.Equals("#document"))
            {
                return node.Name;
            }
            if (node.NodeType != XmlNodeType.Element)
            {
                return GetNodeXPath(node.ParentNode);
            }
            return GetNodeXPath(node.ParentNode) + "/" + node.Name;
        }
    }
}
