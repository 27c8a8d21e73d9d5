/*
 * Describes a node in a tree of request components. Each node has names, a component type, a data
 * source type, a logical parent name, four coordinate values and child nodes of the same type. It
 * can be serialized as a data contract or written by ToXml, which calls itself on each child to
 * produce nested Component elements.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Runtime.Serialization;
using System.Globalization;

namespace FENROBEX.Server.Common.RequestResponse.Utils
{
    [DataContract, ToXmlCollectionTagName("Components")]
    public class RequestComponentInfo : IXmlResponse
    {
        private String _PhysicalName;
        private String _VirtualName;
        private SolsaVel.SolsaVelType _ComponentType;
        private FENROBEX.DBFramework.DataSourceType _DataSourceType;
        private String _LogicalParent;
        private List<RequestComponentInfo> _Children;
        private Double _X1;
        private Double _Y1;
        private Double _X2;
        private Double _Y2;

        /// <summary>
        /// The children list is created here so that ToXml can read its Count without a null check.
        /// </summary>
        public RequestComponentInfo()
        {
            _Children = new List<RequestComponentInfo>();
        }

        /// <summary>
        /// The given children are copied into a new list, so adding to or removing from the
        /// caller's list afterwards does not change this node. A null argument gives an empty list.
        /// DataSourceType and the coordinates are not set here and keep their default values.
        /// </summary>
        public RequestComponentInfo(
            String PhysicalName, String VirtualName, SolsaVel.SolsaVelType ComponentType,
            string LogicalParent, List<RequestComponentInfo> Children
            )
        {
            _PhysicalName = PhysicalName;
            _VirtualName = VirtualName;
            _ComponentType = ComponentType;
            _LogicalParent = LogicalParent;
            _Children = new List<RequestComponentInfo>();
            if (Children != null)
                _Children.AddRange(Children);
        }

        [DataMember]
        public String PhysicalName { get { return _PhysicalName; } set { _PhysicalName = value; } }
        [DataMember]
        public String VirtualName { get { return _VirtualName; } set { _VirtualName = value; } }

        [DataMember]
        public FENROBEX.DBFramework.DataSourceType DataSourceType { get { return _DataSourceType; } set { _DataSourceType = value; } }

        [DataMember]
        public SolsaVel.SolsaVelType ComponentType { get { return _ComponentType; } set { _ComponentType = value; } }

        [DataMember]
        public String LogicalParent { get { return _LogicalParent; } set { _LogicalParent = value; } }

        [DataMember]
        public List<RequestComponentInfo> Children { get { return _Children; } private set { _Children = value; } }

        [DataMember]
        public Double X1 { get { return _X1; } set { _X1 = value; } }
        [DataMember]
        public Double Y1 { get { return _Y1; } set { _Y1 = value; } }
        [DataMember]
        public Double X2 { get { return _X2; } set { _X2 = value; } }
        [DataMember]
        public Double Y2 { get { return _Y2; } set { _Y2 = value; } }

        /// <summary>
        /// Writes one Component element. PhysicalName and ComponentType are always written as
        /// attributes, while VirtualName and LogicalParent are written only when non-empty.
        /// DataSourceType is not written. Children go inside a Components wrapper only when there
        /// is at least one child.
        /// </summary>
        public void ToXml(XmlWriter Writer)
        {
            Writer.WriteStartElement("Component");

            Writer.WriteAttributeString("PhysicalName", _PhysicalName);
            if (!String.IsNullOrEmpty(_VirtualName)) Writer.WriteAttributeString("VirtualName", _VirtualName);
            Writer.WriteAttributeString("ComponentType", _ComponentType.ToString());
            if (!String.IsNullOrEmpty(_LogicalParent)) Writer.WriteAttributeString("LogicalParent", _LogicalParent);

            if (_Children.Count > 0)
            {
                Writer.WriteStartElement("Components");
                foreach (RequestComponentInfo Child in _Children)
                {
                    Child.ToXml(Writer);
                }
                Writer.WriteEndElement();
            }

            // The invariant culture always gives a '.' decimal separator, whatever the server's
            // regional settings.
            Writer.WriteElementString("X1", _X1.ToString(CultureInfo.InvariantCulture));
            Writer.WriteElementString("Y1", _Y1.ToString(CultureInfo.InvariantCulture));
            Writer.WriteElementString("X2", _X2.ToString(CultureInfo.InvariantCulture));
            Writer.WriteElementString("Y2", _Y2.ToString(CultureInfo.InvariantCulture));

            Writer.WriteEndElement();
        }
    }
}
