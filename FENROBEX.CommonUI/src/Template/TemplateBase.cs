using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Events.Enums;
using System.Collections.Generic;
using System.Linq;
namespace FENROBEX.CommonUI.Template
{
    /// <summary>
    /// Base class for all template types.
    /// </summary>
    public abstract class TemplateBase : IParametersTemplate
    {

        /// <summary>
        /// At most one container per topology. DEFAULT is the fallback for any topology that has no
        /// entry of its own.
        /// </summary>
        private Dictionary<TemplateTopologyEnum, TemplateTopologyContainer> _topologyMap;

        public abstract string Name { get; set; }

        public ParametersTemplateType TemplateType { get; private set; }

        public TemplateBase(ParametersTemplateType templateType)
        {
            TemplateType = templateType;
            _topologyMap = new Dictionary<TemplateTopologyEnum, TemplateTopologyContainer>();
        }

        /// <summary>
        /// Associates given container with given topology.
        /// </summary>
        /// <param name="container">given container.</param>
        /// <param name="topology">given topology.</param>
        public void AddTopology(TemplateTopologyContainer container, TemplateTopologyEnum topology)
        {
            _topologyMap[topology] = container;
        }

        /// <summary>
        /// Gets charts for given topology
        /// </summary>
        /// <param name="topology">given topology</param>
        /// <returns><see cref="TemplateTopologyContainer"/></returns>
        public TemplateTopologyContainer GetCharts(TemplateTopologyEnum topology)
        {
            TemplateTopologyContainer result;
            if (!_topologyMap.TryGetValue(topology, out result))
            {
                if (!_topologyMap.TryGetValue(TemplateTopologyEnum.DEFAULT, out result))
                    result = TemplateTopologyContainer.Empty;
            }
            return result;
        }

        /// <summary>
        /// Gets all topologies
        /// </summary>
        /// <returns></returns>
        public IEnumerable<TemplateTopologyContainer> GetAllTopologies()
        {
            return new List<TemplateTopologyContainer>(_topologyMap.Values);
        }

        /// <summary>
        /// Given template will be overridden in case if topology is equal.
        /// </summary>
        /// <param name="other">given template</param>
        public void Merge(TemplateBase other)
        {
            if (other != null)
            {
                // A template holding only DEFAULT replaces all topologies. Otherwise entries are
                // merged per topology and the others are kept.
                if (other._topologyMap.Count == 1)
                {
                    if (other._topologyMap.First().Value.Topology == TemplateTopologyEnum.DEFAULT)
                        _topologyMap.Clear();
                }

                foreach (var entry in other._topologyMap.Values)
                {
                    // Empty containers never overwrite existing ones, so they cannot clear a
                    // topology.
                    if (!entry.IsEmpty)
                        _topologyMap[entry.Topology] = entry;
                }
            }
        }

        /// <summary>
        /// Gets all events we have established in our ParameterTemplate
        /// </summary>
        /// <returns>all event types</returns>
        public HashSet<EventClass> GetAllEvents()
        {
            HashSet<EventClass> result = new HashSet<EventClass>();
            foreach (TemplateTopologyContainer container in _topologyMap.Values)
            {
                if (container.Events != null)
                {
                    foreach (EventClass eventClass in container.Events)
                    {
                        result.Add(eventClass);
                    }
                }
            }
            return result;
        }
    }
}
