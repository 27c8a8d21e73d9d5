#region Using Directives

using System;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Xsl;
using System.Collections.Generic;
using System.Xml.XPath;

#endregion

namespace FENROBEX.Data.Configurations.Utilities
{
    /// <summary>
    /// Compares the request document against the response document value by value and marks each
    /// value in a copy of the request with a Result attribute.
    /// </summary>
    public class XmlComparer
    {
        private XmlDocument _RequestXml; // Request XML
        private XmlDocument _ResponseXml; // Response XML
        private XmlDocument _ResultXml; //Resulting XML
        private bool _IsEqual;

        public XmlComparer(XmlDocument requestXml, XmlDocument responseXml)
        {
            _RequestXml = requestXml;
            _ResponseXml = responseXml;
            _ResultXml = new XmlDocument();
            // The result starts as a copy of the request, so marks are added to the copy and the
            // request document stays unchanged.
            _ResultXml.LoadXml(_RequestXml.InnerXml);
            _IsEqual = true; // Is Request XML equal to Response XML
        }

        public XmlDocument Compare()
        {
            // This is reset on every call, so IsEqual reflects only the latest comparison.
            _IsEqual = true; // Is Request XML equal to Response XML
            _ResultXml = new XmlDocument();
            _ResultXml.LoadXml(_RequestXml.InnerXml);
            DfsG4KConfigurationFile(_RequestXml.DocumentElement);
            return _ResultXml;
        }

        public XmlDocument CompareG4KConfigurationFile()
        {
            _IsEqual = true; // Is Request XML equal to Response XML
            _ResultXml = new XmlDocument();
            _ResultXml.LoadXml(_RequestXml.InnerXml);
            DfsG4KConfigurationFile(_RequestXml.DocumentElement);
            return _ResultXml;
        }

        public bool IsEqual
        {
            get { return _IsEqual; }
        }

        /// <summary>
        /// Walks the subtree depth first, comparing every node that holds a single text value.
        /// </summary>
        private void Dfs(XmlNode node)
        {
            //Request XML
            VisitXmlNode(node);

            foreach (XmlNode childNode in node.ChildNodes)
            {
                Dfs(childNode);
            }
        }

        /// <summary>
        /// Same walk as Dfs, except that direct children named HEADER are skipped along with their
        /// whole subtree.
        /// </summary>
        private void DfsG4KConfigurationFile(XmlNode node)
        {
            //Request XML
            VisitXmlNode(node);

            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (!childNode.Name.Equals("HEADER"))
                {
                    Dfs(childNode);
                }
            }
        }

        private void VisitXmlNode(XmlNode node)
        {
            //walk the xml document from the current node by str
            if (node.HasChildNodes && node.ChildNodes.Count == 1 && (node.ChildNodes[0].NodeType == XmlNodeType.Text))
            {
                List<PathClass> nodePath = GetNodeXPathClass(node);
                // Get the node we are talking about in the Result XML file
                XmlNode resultNode = FindNodeFromPathClass(nodePath, _ResultXml);
                XmlNode retNode = FindNodeFromPathClass(nodePath, _ResponseXml);

                // A matching element that is missing, empty or has a non-text first child counts
                // as NotFound.
                if (retNode == null || (!retNode.HasChildNodes || retNode.FirstChild.Value == null))
                {
                    AddAttribute(resultNode, "Result", "NotFound");
                    _IsEqual = false;
                }
                else if (resultNode.FirstChild.Value != retNode.FirstChild.Value)
                {
                    AddAttribute(resultNode, "Result", "NotEqual");
                    // Original holds the value from the response, while the element text keeps the
                    // requested value.
                    AddAttribute(resultNode, "Original", retNode.FirstChild.Value);
                    _IsEqual = false;
                }
                else
                {
                    AddAttribute(resultNode, "Result", "Equal");
                }
            }
        }

        //Find this node in the serach xml
        private void TryFindNode(XmlNode RequestedNode, XmlNode SerachNode, out XmlNode FoundNode)
        {
            FoundNode = null;
            XmlAttributeCollection att = RequestedNode.Attributes;
            //Go over ever node in the serach xml
            //Find if it match the path of the SerachNode
            string SerachNodePath = "/" + GetNodeXPathClass(RequestedNode)?.ToString();
            while (SerachNode != null)
            {
                string path = "/" + GetNodeXPathClass(SerachNode)?.ToString();
                if (SerachNodePath.Equals(path))
                {
                    //Match the path, check the attributes, if all match this is the same node
                    if ((RequestedNode.Attributes != null) && att.Count == RequestedNode.Attributes.Count)
                    {
                        //Check the attributes of the nodes
                        bool IsMatch = true;
                        for (int i = 0; i < att.Count; i++)
                        {
                            if (!att[i].Name.Equals(SerachNode.Attributes[i].Name) || !att[i].Value.Equals(SerachNode.Attributes[i].Value))
                            {
                                IsMatch = false;
                                break;
                            }
                        }
                        if (IsMatch)
                        {
                            FoundNode = SerachNode;
                            break;
                        }
                    }
                }
                SerachNode = SerachNode.NextSibling;
            }
            return;
        }

        // Overload for string attribute value
        private static void AddAttribute(XmlNode parentNode, string attributeName, string attributeValue)
        {
            XmlAttribute attribute = parentNode.OwnerDocument.CreateAttribute(attributeName);
            attribute.InnerText = attributeValue;
            parentNode.Attributes.SetNamedItem(attribute);
        }

        /// <summary>
        /// One step of a path, holding the element name and its attributes, which are matched
        /// against the other document.
        /// </summary>
        private class PathClass
        {
            public string NodeName;
            public XmlAttributeCollection NodeAttributes;

            public PathClass(string mNodeName, XmlAttributeCollection mNodeAttributes)
            {
                NodeName = mNodeName;
                NodeAttributes = mNodeAttributes;
            }
        }

        /// <summary>
        /// this function will return the string of node path in the tree - without the value
        /// </summary>
        /// <param name="node">The node</param>
        /// <returns>node path in the xml tree</returns>
        private List<PathClass> GetNodeXPathClass(XmlNode node)
        {
            List<PathClass> Path = new List<PathClass>();
            // Collects names from the node up to the top-level element, so the list runs leaf
            // first and root last.
            while (!node.ParentNode.Name.Equals("#document"))
            {
                if (!node.Name.Equals("#text"))
                {
                    PathClass temp = new PathClass(node.Name, node.Attributes);
                    Path.Add(temp);
                }

                node = node.ParentNode;
            }

            // The top-level element is added after the loop because the loop stops before it.
            if (!node.Name.Equals("#text"))
            {
                PathClass temp = new PathClass(node.Name, node.Attributes);
                Path.Add(temp);
            }

            return Path;
        }

        //Check is two node are identical
        private bool IsAtrributesEqual(XmlAttributeCollection FirstAttributes, XmlAttributeCollection SecondAttributes)
        {
            // Two attribute collections match only if they hold the same names with the same
            // values, in any order.
            if (FirstAttributes.Count != SecondAttributes.Count)
            {
                return false;
            }

            Dictionary<string, string> FirstAttributeDic = new Dictionary<string, string>();
            foreach (XmlAttribute attr in FirstAttributes)
            {
                FirstAttributeDic.Add(attr.Name, attr.Value);
            }

            foreach (XmlAttribute attr in SecondAttributes)
            {
                string FirstAttributeName = attr.Name;
                string FirstAttributeValue = string.Empty; //Not Found return empty string
                bool IsFound = FirstAttributeDic.TryGetValue(FirstAttributeName, out FirstAttributeValue);
                // An attribute whose name is missing from the first collection counts as not equal.
                if (!IsFound || FirstAttributeValue != attr.Value)
                {
                    return false;
                }
            }
            return true;
        }

        // this function is used to walk on xml tree for specific node
        // the RootNode MUST be the root of XML Document
        private XmlNode FindNodeFromPathClass(List<PathClass> Path, XmlDocument XML)
        {
            // If the document has something in front of the root element, such as an XML
            // declaration, the root is taken to be the next sibling.
            XmlNode Root = XML.FirstChild;
            if (Root.NextSibling != null)
            {
                Root = Root.NextSibling;
            }
            // The path is stored leaf first, so the walk starts at its last entry.
            int Index = Path.Count - 1;
            do
            {
                string nodeName = Path[Index].NodeName;
                XmlAttributeCollection nodeAttributes = Path[Index].NodeAttributes;
                //If name and attributes are the same or this is the root
                if ((nodeName == Root.Name && IsAtrributesEqual(nodeAttributes, Root.Attributes)) || (Root.Name == "CONFIG_FILE"))
                {
                    //Check if we reach the end of the path
                    if (Index == 0)
                    {
                        return Root;
                    }
                    else //check if this node have children and move forword to next node in path list
                    {
                        if (!Root.HasChildNodes)
                            return null;
                        // The first child that matches the next step is taken, so when siblings
                        // share a name and attributes, only the first of them is ever found.
                        Root = Root.ChildNodes[0];
                        Index--;
                    }
                }
                else
                {
                    //continue this node siblings
                    Root = Root.NextSibling;
                }
            } while ((Index >= 0) && (Root != null));
            return null;
        }
    }
}
