/*
 * Looks up device parameters by key in a dictionary supplied at construction.
 */
using FENROBEX.Telbetec.Gateway.Models;
using System.Collections.Generic;

namespace FENROBEX.Telbetec.Gateway
{
    public class TelbetecMapping
    {
        private readonly Dictionary<string, TelbetecParameter> _parametersMapping;
        /// <summary>
        /// Keeps the caller's dictionary reference rather than a copy, so later changes to that
        /// dictionary show up in these lookups.
        /// </summary>
        public TelbetecMapping(Dictionary<string, TelbetecParameter> map)
        {
            _parametersMapping = map;
        }
        public bool ContainsKey(string key)
        {
            return _parametersMapping.ContainsKey(key);
        } 
     
        public bool TryGetValue(string paramPQZ, out TelbetecParameter param)
        {
            return _parametersMapping.TryGetValue(paramPQZ, out param);
        }
    }
}
