/*
 * Keeps real-time measurement parameters grouped by server, with one container per URL, and the
 * container holds the parameters per component. Matching uses exact string equality, so URLs that
 * differ only in case go to separate containers. Adding creates a container on first use. Removing
 * a parameter drops the container once its IsEmpty returns true; RemoveComponent never drops it,
 * and RemoveServer always drops it.
 */
using FENROBEX.Data.Measurements;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Client.Infrastructers.Data.Workspace.RT_parameters
{
    [Serializable]
    [System.Xml.Serialization.XmlType]
    public class ServerRTParameters
    {
        public ServerRTParameters()
        {
            // Starts with an empty list so that the lookups below never have to handle a null
            // list.
            ServerRTParametersContainers = new List<ServerRTParametersContainer>();          
        }

        public List<ServerRTParametersContainer> ServerRTParametersContainers { get; set; }

        public void AddRTParameter(string URL, Guid componentID, MeasurementParameterBase parameter)
        {
            ServerRTParametersContainer container = null;
            // AddRTParameter only creates a container when none matches, so each URL has at most
            // one container from this path.
            container = ServerRTParametersContainers.FirstOrDefault(p => p.URL == URL);
            if (container == null)
            {
                container = new ServerRTParametersContainer();
                container.URL = URL;
                ServerRTParametersContainers.Add(container);
            }

            container.AddParameterToComponent(componentID, parameter); 
            
        }

        public void RemoveRTParameter(string URL, Guid componentID, MeasurementParameterBase parameter)
        {
            ServerRTParametersContainer container = null;
            container = ServerRTParametersContainers.FirstOrDefault(p => p.URL == URL);
            if (container == null)
            {
                return;
            }

            // Does nothing when the URL is unknown; the container is removed only after the
            // parameter removal leaves it empty.
            container.RemoveRTParameter(componentID, parameter);

            if (container.IsEmpty())
            {
                ServerRTParametersContainers.Remove(container);
            }

        }

        public void RemoveComponent(string URL, Guid componentID)
        {
            ServerRTParametersContainer container = null;
            container = ServerRTParametersContainers.FirstOrDefault(p => p.URL == URL);
            if (container == null)
            {
                return;
            }

            // Unlike RemoveRTParameter, this leaves the container in the list even if it is now
            // empty.
            container.RemoveComponent(componentID);

        }



        public void RemoveServer(string URL )
        {
            ServerRTParametersContainer container = ServerRTParametersContainers.FirstOrDefault(p => p.URL == URL);
            if (container != null)
            {
                ServerRTParametersContainers.Remove(container);
            }

        }
    }
}
