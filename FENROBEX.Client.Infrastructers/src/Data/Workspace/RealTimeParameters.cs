/*
 * XML-persisted record of the real-time measurement parameters selected per component on one
 * server. ServerRTParametersContainer holds a URL and a list of ComponentRTContainer entries, each
 * keyed by a component Guid. Parameters are stored as XML strings produced by PQZxmlWriter. Adding
 * a parameter creates the component entry on demand. Removal writes the parameter again and
 * deletes the matching string, then drops the component once its list is empty.
 */
using FENROBEX.Data.Measurements;
using FENROBEX.PQZxml;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace FENROBEX.Client.Infrastructers.Data.Workspace
{
    [Serializable]
    [XmlType]
    public class ComponentContainers
    {
        public ComponentContainers()
        {
            Components = new List<ComponentRTContainer>();
        }
        [XmlElement]
        public List<ComponentRTContainer> Components { get; set; }

        /// <summary>
        /// Linear search for the first component with the Guid. When none matches, Find yields null
        /// and the method returns false.
        /// </summary>
        public bool TryGetComponentRTContainer(Guid id, out ComponentRTContainer component)
        {
            component = Components.Find(p => p.ComponentID == id);
            return component != null;
        }
    }

    [Serializable]
    [XmlType]
    public class ComponentRTContainer
    {
        [XmlAttribute]
        public Guid ComponentID { get; set; }

        [XmlElement]
        public List<string> Parameters { get; set; }

        public ComponentRTContainer()
        {
            this.Parameters = new List<string>();
        }

        internal void RemoveParameter(MeasurementParameterBase parameter)
        {
            // Removal works only if the writer produces the same string as when the parameter was
            // added. List.Remove drops just the first equal string, so a parameter added twice
            // needs two removals.
            string parameterXML = PQZxmlWriter.WriteMeasurementsParameter(parameter, false);
            this.Parameters.Remove(parameterXML);
        }

        internal bool IsEmpty()
        {
            return this.Parameters.Count == 0;
        }
    }

    [Serializable]
    [XmlType]
    public class RealTimeParameters
    {
        public RealTimeParameters()
        {

        }
    }

    [Serializable]
    [XmlType]
    public class ServerRTParametersContainer
    {
        public ServerRTParametersContainer()
        {
            Components = new ComponentContainers();
        }
        [XmlAttribute]
        public string URL { get; set; }

        /// <summary>
        /// Without an XmlElement attribute, this public property is still written as a child
        /// element named Components by default.
        /// </summary>
        public ComponentContainers Components { get; set; }

        internal void AddParameterToComponent(Guid componentID, MeasurementParameterBase parameter)
        {
            ComponentRTContainer component = Components.Components.Find(p => p.ComponentID == componentID);
            if (component == null)
            {
                component = new ComponentRTContainer();
                component.ComponentID = componentID;
                Components.Components.Add(component);
            }

            string xmlValue = PQZxmlWriter.WriteMeasurementsParameter(parameter, false);
            // There is no duplicate check, so adding the same parameter twice stores two identical
            // strings.
            component.Parameters.Add(xmlValue);
        }

        internal void RemoveRTParameter(Guid componentID, MeasurementParameterBase parameter)
        {
            ComponentRTContainer componenet = Components.Components.Find(p => p.ComponentID == componentID);
            if (componenet == null)
                return;

            componenet.RemoveParameter(parameter);
            // Dropping a component once its last parameter is gone keeps empty components out of
            // the XML and lets IsEmpty become true.
            if (componenet.IsEmpty())
                Components.Components.Remove(componenet);
        }

        internal bool IsEmpty()
        {
            return Components.Components.Count == 0;
        }

        internal void RemoveComponent(Guid componentID)
        {
            ComponentRTContainer container = Components.Components.Find(p => p.ComponentID == componentID);
            // If no component matches, Find returns null, and List.Remove(null) removes nothing.
            Components.Components.Remove(container);
        }
    }
}
