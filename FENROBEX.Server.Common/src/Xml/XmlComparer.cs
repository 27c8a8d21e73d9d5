/*
 * Compares a request XML document with a response document leaf by leaf and returns an annotated
 * copy of the request. Compare walks the request depth first. For each element whose only child is
 * text, it builds a name-and-attribute path up to the root and finds the matching node in both the
 * copy and the response. It then marks the copy with a Result attribute. IsEqual turns false at
 * the first missing or differing leaf. CompareG4KConfigurationFile does the same but skips the
 * root children named HEADER.
 */
namespace FENROBEX.Server.Common.Xml
{
    using System;
    using System.Collections.Generic;
    using System.Xml;

    public class XmlComparer
    {
        /// <summary>
        /// One step of a node path: the element name and its live attribute collection, which is
        /// later compared by content.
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

        private XmlDocument _RequestXml;
        private XmlDocument _ResponseXml;
        /// <summary>
        /// Annotated copy of the request, rebuilt by each compare call so that marks from an
        /// earlier run never build up.
        /// </summary>
        private XmlDocument _ResultXml;
        /// <summary>
        /// Stays true until a compare finds a missing or differing leaf, so reading IsEqual before
        /// any compare gives true.
        /// </summary>
        private bool _IsEqual;

        public XmlComparer(XmlDocument requestXml, XmlDocument responseXml)
        {
            _RequestXml = requestXml;
            _ResponseXml = responseXml;
            _ResultXml = new XmlDocument();
            _ResultXml.LoadXml(_RequestXml.InnerXml);
            _IsEqual = true;
        }

        public XmlDocument Compare()
        {
            _IsEqual = true;
            _ResultXml = new XmlDocument();
            // Reloading from InnerXml gives a separate document, so the request itself is never
            // marked.
            _ResultXml.LoadXml(_RequestXml.InnerXml);
            // Starts at the root element, whatever top-level nodes come before it.
            Dfs(_RequestXml.DocumentElement);
            return _ResultXml;
        }

        public XmlDocument CompareG4KConfigurationFile()
        {
            _IsEqual = true;
            _ResultXml = new XmlDocument();
            _ResultXml.LoadXml(_RequestXml.InnerXml);
            DfsG4KConfigurationFile(_RequestXml.DocumentElement);
            return _ResultXml;
        }

        public bool IsEqual
        {
            get { return _IsEqual; }
        }

        private void Dfs(XmlNode node)
        {
            VisitXmlNode(node);
            foreach (XmlNode child in node.ChildNodes)
            {
                Dfs(child);
            }
        }

        private void DfsG4KConfigurationFile(XmlNode node)
        {
            VisitXmlNode(node);
            foreach (XmlNode child in node.ChildNodes)
            {               
                // Only the root's direct HEADER children are skipped; deeper levels go through the
                // plain walk, which skips nothing.
                if (!child.Name.Equals("HEADER"))
                    Dfs(child);
            }
        }

        private void VisitXmlNode(XmlNode node)
        {
            // Only elements whose sole child is text are compared. Elements with child elements or
            // mixed content are only walked through. Text nodes reached by the walk have no
            // children and do nothing.
            if (node.HasChildNodes && node.ChildNodes.Count == 1 &&
                node.ChildNodes[0].NodeType == XmlNodeType.Text)
            {
                List<PathClass> path = GetNodeXPathClass(node);
                System.Xml.XmlNode ResultNode = FindNodeFromPathClass(path, _ResultXml);
                System.Xml.XmlNode ResponseNode = FindNodeFromPathClass(path, _ResponseXml);

                // Example: request <A>5</A> with response <A>6</A> marks the copy as <A
                // Result="NotEqual" Original="6">5</A>. A response with no A, or an empty A, gives
                // Result="NotFound". Values are compared as exact strings.
                if ((ResponseNode == null) || (ResponseNode.HasChildNodes == false) || (ResponseNode.FirstChild.Value == null))
                {
                    AddAttribute(ResultNode, "Result", "NotFound");
                    _IsEqual = false;
                    return;
                }
                else
                {
                    if (ResultNode.FirstChild.Value != ResponseNode.FirstChild.Value)
                    {
                        AddAttribute(ResultNode, "Result", "NotEqual");
                        AddAttribute(ResultNode, "Original", ResponseNode.FirstChild.Value);
                        _IsEqual = false;
                        return;
                    }
                    else
                    {
                        AddAttribute(ResultNode, "Result", "Equal");
                    }

                }
            }

        }


        private void TryFindNode(XmlNode RequestedNode, XmlNode SerachNode, out XmlNode FoundNode)
        {
            FoundNode = null;
            XmlAttributeCollection Atributes = RequestedNode.Attributes;

            string InCaseNodepath = "/" + GetNodeXPathClass(RequestedNode);

            while (SerachNode != null)
            {
                string GarbageNodePath = "/" + GetNodeXPathClass(SerachNode);

                if (InCaseNodepath.Equals(GarbageNodePath))
                {
                    if (RequestedNode.Attributes != null && Atributes.Count == RequestedNode.Attributes.Count)
                    {
                        bool NotEqual = false;
                        for (int index = 0; index < Atributes.Count; index++)
                        {
                            if ((!Atributes[index].Name.Equals(SerachNode.Attributes[index].Name))
                                || (!Atributes[index].Value.Equals(SerachNode.Attributes[index].Value)))
                            {
                                NotEqual = true;
                                break;
                            }
                        }

                        if (NotEqual == false)
                        {
                            FoundNode = SerachNode;
                            return;
                        }
                    }
                }

                SerachNode = SerachNode.NextSibling;

            }
        }

        private static void AddAttribute(XmlNode parentNode, string attributeName, string attributeValue)
        {
            XmlAttribute xmlAttribute = parentNode.OwnerDocument.CreateAttribute(attributeName);
            xmlAttribute.InnerText = attributeValue;
            // SetNamedItem replaces an attribute of the same name, so a request attribute called
            // Result or Original is overwritten in the copy.
            parentNode.Attributes.SetNamedItem(xmlAttribute);
        }

        /// <summary>
        /// The path runs leaf first and root last, skipping text nodes. The loop stops once the
        /// parent is the document node, and the root is then added after it. Example: a VALUE
        /// inside GROUP inside ROOT gives [VALUE, GROUP, ROOT].
        /// </summary>
        private List<PathClass> GetNodeXPathClass(XmlNode node)
        {
            List<PathClass> nodePath = new List<PathClass>();

            while (!node.ParentNode.Name.Equals("#document"))
            {
                if (!node.Name.Equals("#text"))
                {
                    PathClass pathClass = new PathClass(node.Name, node.Attributes);
                    nodePath.Add(pathClass);
                }
                node = node.ParentNode;
            }
            if (!node.Name.Equals("#text"))
            {
                PathClass pathClass = new PathClass(node.Name, node.Attributes);
                nodePath.Add(pathClass);
            }

            return nodePath;
        }

        /// <summary>
        /// Order-insensitive attribute match. An attribute whose name is missing counts as a
        /// mismatch.
        /// </summary>
        private bool IsAtrributesEqual(XmlAttributeCollection FirstAttributes, XmlAttributeCollection SecondAttributes)
        {
            // Example: {a=1, b=2} and {b=2, a=1} match because order is ignored, while {a=1} and
            // {a=1, b=2} fail on the count.
            if (FirstAttributes.Count != SecondAttributes.Count)
            {
                return false;
            }


            Dictionary<string, string> Atributes = new Dictionary<string, string>();
            foreach (XmlAttribute Attribute in FirstAttributes)
            {
                Atributes.Add(Attribute.Name, Attribute.Value);
            }


            foreach (XmlAttribute Attribute in SecondAttributes)
            {
                string Key = Attribute.Name;
                string Val = string.Empty;
                bool IsFound = Atributes.TryGetValue(Key, out Val);

                if (!IsFound || Val != Attribute.Value)
                {
                    return false;
                }
            }


            return true;
        }

        private XmlNode FindNodeFromPathClass(List<PathClass> Path, XmlDocument XML)
        {
            // If the first node has a sibling, the search starts at that sibling, so a leading
            // node such as an XML declaration is passed over.
            XmlNode XmlNode = XML.FirstChild;
            if (XmlNode.NextSibling != null)
            {
                XmlNode = XmlNode.NextSibling;
            }
            // The path is stored leaf first, so the walk starts at its last entry, the root, and
            // counts down to the leaf at index 0.
            int PathIndex = Path.Count - 1;

            do
            {
                string Name = Path[PathIndex].NodeName;
                XmlAttributeCollection XmlAttributes = Path[PathIndex].NodeAttributes;

                // A node named CONFIG_FILE matches whatever path entry it meets. The search takes
                // the first match at each level and descends into it without backtracking. If the
                // next entry is not among that node's children, the result is null.
                if ((Name == XmlNode.Name && IsAtrributesEqual(XmlAttributes, XmlNode.Attributes) == true) || XmlNode.Name == "CONFIG_FILE")
                {
                    if (PathIndex == 0)
                    {
                        return XmlNode;
                    }
                    else
                    {
                        if (XmlNode.HasChildNodes == true)
                        {
                            XmlNode = XmlNode.ChildNodes[0];
                            PathIndex--;
                        }
                        else
                        {
                            return null;
                        }
                    }
                }
                else
                {
                    XmlNode = XmlNode.NextSibling;
                }
            } while ((PathIndex >= 0) && (XmlNode != null));

            return null;
        }
    }
}
