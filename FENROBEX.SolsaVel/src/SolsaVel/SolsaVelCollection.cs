/*
 * Keeps a lock-guarded registry of SolsaVelBase components keyed by physical name, alongside a
 * parallel map of serializable file descriptors and a map from aliases to physical names. Add
 * fills the component and descriptor maps together under one lock, and Remove and Clear empty them
 * together, so the two stay keyed alike. TryGetComponent and Contains look a name up as a physical
 * name first and only then as an alias. LoadFromFile is static and only reads a descriptor list
 * from XML; it fills no instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Server.Common.SolsaVel;
using System.Xml.Serialization;
using FENROBEX.Server.Common.Xml;
using FENROBEX.Logger;
using System.Security;

namespace FENROBEX.SolsaVel
{
    public class SolsaVelCollection
    {
        #region Members
        /// <summary>
        /// Keyed by each component's PhysicalName as read when Add ran.
        /// </summary>
        private Dictionary<string, SolsaVelBase> _Components = null;
        /// <summary>
        /// One descriptor per component, under the same key as in _Components.
        /// </summary>
        private Dictionary<string, ComponentFileDescriptor> _ComponentsFileDescriptor = null;
        /// <summary>
        /// Alias to physical name; several aliases may point at one physical name, since AddAlias
        /// only checks that the alias key is unused.
        /// </summary>
        private Dictionary<string, string> _Aliases = null;
        /// <summary>
        /// Taken by the indexer, Add, Remove, the two lookups, Components, Sites, Nodes and Clear.
        /// </summary>
        private object _SyncLock = new object();
        #endregion
        #region Ctor
        public SolsaVelCollection()
        {
            _Components = new Dictionary<string, SolsaVelBase>();
            _Aliases = new Dictionary<string, string>();
            _ComponentsFileDescriptor = new Dictionary<string, ComponentFileDescriptor>();
        }
        #endregion
        #region Properties
        /// <summary>
        /// Accepts physical names only, with no alias resolution; a missing key surfaces as a plain
        /// Exception carrying the name.
        /// </summary>
        public SolsaVelBase this[string PhysicalName]
        {
            get
            {
                lock (_SyncLock)
                {
                    try
                    {
                        return _Components[PhysicalName];
                    }
                    catch (KeyNotFoundException)
                    {
                        throw new Exception("Component whith physicl name " + PhysicalName + " does not exist");
                    }
                }
            }
        }
        #region Serialization
        /// <summary>
        /// Public fields and a parameterless constructor let XmlSerializer write and read this
        /// record of where a component's data lives.
        /// </summary>
        [Serializable]
        public class ComponentFileDescriptor
        {
            public ComponentFileDescriptor()
            {
                // Strings start empty, so a new descriptor carries no nulls before it is filled.
                this.PhysicalName = string.Empty;
                this.BaseDirectory = string.Empty;
                this.ConnectionString = string.Empty;
            }
            public string PhysicalName;
            public string BaseDirectory;
            public FENROBEX.DBFramework.DataSourceType DataSourceType;
            public SolsaVelType ComponentType;
            public string ConnectionString;
        }
        /// <summary>
        /// Root type that LoadFromFile deserializes, wrapping the descriptor list.
        /// </summary>
        [Serializable]
        public class ComponentFileDescriptorCollection
        {
            public List<ComponentFileDescriptor> Collection;

            /// <summary>
            /// Copies the dictionary's values in its enumeration order.
            /// </summary>
            public ComponentFileDescriptorCollection(Dictionary<string, ComponentFileDescriptor> Input)
            {
                Collection = new List<ComponentFileDescriptor>(Input.Count);
                foreach (ComponentFileDescriptor CompFile in Input.Values)
                {
                    Collection.Add(CompFile);
                }
            }

            /// <summary>
            /// Needed by XmlSerializer; Collection stays null until deserialization sets it.
            /// </summary>
            public ComponentFileDescriptorCollection()
            {
            }
        }
        #endregion
        #endregion
        #region Methods
        public void Add(SolsaVelBase Component)
        {
            if (Component == null)
            {
                throw new ArgumentNullException("Component");
            }
            ComponentFileDescriptor compFileDesc;

            lock (_SyncLock)
            {
                // A duplicate PhysicalName throws here, before any descriptor is built, so neither
                // map gains a half-added entry.
                _Components.Add(Component.PhysicalName, Component);

                compFileDesc = new ComponentFileDescriptor();
                compFileDesc.PhysicalName = Component.PhysicalName;
                compFileDesc.BaseDirectory = Component.DataRootDirectory;
                compFileDesc.ConnectionString = Component.DatabaseConnectionString;
                // The data source type is always SqlServer, whatever the component reports.
                compFileDesc.DataSourceType = FENROBEX.DBFramework.DataSourceType.SqlServer;
                compFileDesc.ComponentType = Component.SolsaVelType;

                // Same key as the component entry above, so Remove and Clear can drop both by
                // physical name.
                _ComponentsFileDescriptor.Add(compFileDesc.PhysicalName, compFileDesc);
            }


        }
        /// <summary>
        /// These checks run without taking _SyncLock. An alias equal to an existing physical name
        /// is accepted, but lookups match the physical name first, so that alias is never reached
        /// through them.
        /// </summary>
        public void AddAlias(string PhysicalName, string Alais)
        {
            if (string.IsNullOrEmpty(PhysicalName))
            {
                throw new ArgumentNullException("PhysicalName");
            }
            if (string.IsNullOrEmpty(Alais))
            {
                throw new ArgumentNullException("Alais");
            }
            if (!_Components.ContainsKey(PhysicalName))
            {
                throw new ArgumentException("Component " + PhysicalName + " was not found");
            }
            if (_Aliases.ContainsKey(Alais))
            {
                throw new ArgumentException("Alias " + Alais + " already exists");
            }
            _Aliases.Add(Alais, PhysicalName);
        }

        public void Remove(string PhysicalName)
        {
            if (string.IsNullOrEmpty(PhysicalName))
            {
                throw new ArgumentNullException("PhysicalName");
            }

            string RemovedAlias;

            lock (_SyncLock)
            {
                // Unknown names leave the maps unchanged, because Dictionary.Remove just returns
                // false.
                _Components.Remove(PhysicalName);
                _ComponentsFileDescriptor.Remove(PhysicalName);

                RemovedAlias = null;
                // When several aliases point at PhysicalName, RemovedAlias holds the last one
                // enumerated, and only that alias is removed.
                foreach (KeyValuePair<string, string> entry in _Aliases)
                {
                    if (entry.Value == PhysicalName)
                    {
                        RemovedAlias = entry.Key;
                    }
                }
                if (!string.IsNullOrEmpty(RemovedAlias))
                {
                    _Aliases.Remove(RemovedAlias);
                }
            }
        }

        /// <summary>
        /// Example: with alias "A" mapped to "P1", Name "A" misses _Components, resolves to "P1"
        /// through _Aliases, and returns the component stored under "P1". On false, Component is
        /// null.
        /// </summary>
        public bool TryGetComponent(string Name, out SolsaVelBase Component)
        {
            bool retVal = false;
            string Alias;

            lock(_SyncLock)
            {
                if (_Components.TryGetValue(Name, out Component))
                {
                    retVal = true;
                }
                else if(_Aliases.TryGetValue(Name,out Alias) && _Components.TryGetValue(Alias, out Component))
                {
                    retVal = true;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Same resolution order as TryGetComponent, answering only whether that lookup would
        /// succeed.
        /// </summary>
        public bool Contains(string Name)
        {
            bool retVal = false;

            lock (_SyncLock)
            {
                if (_Components.ContainsKey(Name))
                {
                    retVal = true;
                }
                else if (_Aliases.ContainsKey(Name) && _Components.ContainsKey(_Aliases[Name]))
                {
                    retVal = true;
                }
            }
            return retVal;
        }

        
        /// <summary>
        /// Static; returns whatever XmlSerializationUtils produces and leaves every instance
        /// untouched.
        /// </summary>
        public static ComponentFileDescriptorCollection LoadFromFile(string FullFileName)
        {
            if(string.IsNullOrEmpty(FullFileName))
            {
                throw new ArgumentNullException("FullFileName");
            }
            ComponentFileDescriptorCollection retVal = null;

            retVal = XmlSerializationUtils.DeserializeFromFile<ComponentFileDescriptorCollection>(FullFileName);

            return retVal;
        }
        #endregion


        public ICollection<string> PhysicalNames
        {
            get
            {
                // Returns a copied list, so callers may enumerate it while the collection changes;
                // no lock is taken here.
                return _Components.Keys.ToList<string>();
            }
        }

        public ICollection<string> ComponentsNeedingUpgrade
        {
            get
            {
                List<string> retVal = new List<string>();
                // Walks the copied names and reads each component's Status through _Components,
                // keeping those at DatabaseOfOlderVersion.
                foreach (string physicalName in this.PhysicalNames)
                {
                    if (_Components[physicalName].Status == SolsaVelStatus.DatabaseOfOlderVersion)
                    {
                        retVal.Add(physicalName);
                    }
                }
                return retVal;
            }
        }

        public ICollection<SolsaVelBase> Components
        {
            get 
            {
                ICollection<SolsaVelBase> retVal;
                lock (_SyncLock)
                {
                    // Copied under the lock, so callers enumerate without holding it.
                    retVal = _Components.Values.ToList();
                }
                return retVal;
            }
        }

        public ICollection<SolsaVelBase> Sites
        {
            get
            {
                ICollection<SolsaVelBase> retVal;
                lock (_SyncLock)
                {
                    // Keeps only components whose type is Site, copied under the lock.
                    retVal = _Components.Values.Where<SolsaVelBase>(comp => comp.SolsaVelType == SolsaVelType.Site).ToList();
                }
                return retVal;
            }
        }

        public ICollection<SolsaVelBase> Nodes
        {
            get
            {
                ICollection<SolsaVelBase> retVal;
                lock (_SyncLock)
                {
                    // Keeps only components whose type is PNode.
                    retVal = _Components.Values.Where<SolsaVelBase>(comp => comp.SolsaVelType == SolsaVelType.PNode).ToList();
                }
                return retVal;
            }
        }

        
        public void Clear()
        {
            // Empties all three maps under one lock, so no alias or descriptor outlives its
            // component.
            lock(_SyncLock)
            {
                _Components.Clear();
                _ComponentsFileDescriptor.Clear();
                _Aliases.Clear();
            }
        }
    }
}
