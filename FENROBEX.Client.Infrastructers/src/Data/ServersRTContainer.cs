/*
 * Tracks requested realtime measurement parameters per server URL; each URL owns a
 * ServerRTContainer that holds them per component. Containers are created on first add or reset
 * and dropped from the map as soon as a removal or reset leaves them empty. Every map access, and
 * the container call made with it, runs under one lock. Add and remove swallow any exception,
 * while ResetRTValues lets exceptions reach its caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Client.Infrastructers.Data.RTData;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Measurements;

namespace FENROBEX.Client.Infrastructers.Data
{
    public class ServersRTContainer
    {
        /// <summary>
        /// Keyed by URL with the default string comparer, so URLs differing only in case get
        /// separate containers.
        /// </summary>
        Dictionary<String, ServerRTContainer> _serversMap;
        Object _lock = new Object();
        public ServersRTContainer()
        {
            _serversMap = new Dictionary<String, ServerRTContainer>();
        }
        /// <summary>
        /// Creates the server container on first use of url; any failure, including a null url, is
        /// swallowed.
        /// </summary>
        public void AddRTValue(String url, Guid component, MeasurementParameterBase param)
        {
            try
            {
                ServerRTContainer server = null;
                // The add is made under the lock, so a remover cannot drop the server entry
                // between the lookup and the add.
                lock (_lock)
                {
                    if (_serversMap.TryGetValue(url, out server) == false)
                    {
                        server = new ServerRTContainer(url);
                        _serversMap[url] = server;
                    }
                    server.AddParameter(component, param);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Drops every parameter of component on that server and removes the server entry when
        /// nothing is left; an unknown url does nothing.
        /// </summary>
        public void RemoveComponent(String url, Guid component)
        {
            try
            {
                ServerRTContainer server = null;
                lock (_lock)
                {
                    if (_serversMap.TryGetValue(url, out server) == false)
                    {
                        return;
                    }
                    server.RemoveComponent(component);

                    if (server.IsEmpty())
                    {
                        _serversMap.Remove(url);
                    }
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Removes one parameter, with the same empty-server cleanup as RemoveComponent; an unknown
        /// url does nothing.
        /// </summary>
        public void RemoveRTValue(String url, Guid component, MeasurementParameterBase param)
        {
            try
            {
                ServerRTContainer server = null;
                lock (_lock)
                {
                    if (_serversMap.TryGetValue(url, out server) == false)
                    {
                        return;
                    }
                    server.RemoveParameter(component, param);

                    if (server.IsEmpty())
                    {
                        _serversMap.Remove(url);
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Returns a new list of the current containers, so later map changes do not alter it; the
        /// containers in it are the live objects.
        /// </summary>
        public IEnumerable<ServerRTContainer> GetRTParametersPerServer()
        {
            List<ServerRTContainer> rtContainers = new List<ServerRTContainer>();
            lock (_lock)
            {
                rtContainers.AddRange(_serversMap.Values);
            }
            return rtContainers;
        }

        /// <summary>
        /// Null when no container exists for url; the caller uses the result outside the lock.
        /// </summary>
        public ServerRTContainer GetServerContainer(String url)
        {
            ServerRTContainer server = null;
            lock (_lock)
            {
                _serversMap.TryGetValue(url, out server);
            }
            return server;
        }
        public void RemoveServerContainer(String url)
        {
            lock (_lock)
            {
                _serversMap.Remove(url);
            }
        }

        
        /// <summary>
        /// Passes component's parameter set to the server container's ResetParameters and returns
        /// what that reports. A reset on a new URL that leaves the container empty creates it and
        /// removes it again within the same lock.
        /// </summary>
        public IEnumerable<MeasurementParameterBase> ResetRTValues(String rootURL,Guid componentID, IEnumerable<MeasurementParameterBase> parameterToRequest)
        {
            ServerRTContainer server = null;
            lock (_lock)
            {
                if (_serversMap.TryGetValue(rootURL, out server) == false)
                {
                    server = new ServerRTContainer(rootURL);
                    _serversMap[rootURL] = server;
                }
                HashSet<MeasurementParameterBase> parameterToRequestContainer = null;
                // Null or empty input is passed on as null; Count() enumerates the sequence, and
                // the HashSet collapses duplicate parameters.
                if ((parameterToRequest != null) && (parameterToRequest.Count() > 0))
                {
                    parameterToRequestContainer = new HashSet<MeasurementParameterBase>(parameterToRequest);
                }
                var returnRequest = server.ResetParameters(componentID, parameterToRequestContainer);
                if (server.IsEmpty())
                {
                    _serversMap.Remove(rootURL);
                }
                return returnRequest;
            }
        }
    }
}
