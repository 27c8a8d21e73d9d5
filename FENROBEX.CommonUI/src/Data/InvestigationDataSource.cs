using FENROBEX.Translator;
using System;
using System.Collections.Generic;

namespace FENROBEX.CommonUI.Data
{
    /// <summary>
    /// A logical class defining an Investigation on which different Views can be viewed.
    /// </summary>
    public class InvestigationDataSource : IDisposable
    {
        private string _displayName;
        private bool _isSelected;
        private HashSet<Tuple<string, Guid>> _selectedComponents;

        //For IDisposable Pattern
        private bool disposed = false;

        /// <summary>
        /// Public Ctor
        /// </summary>
        /// <param name="selectedComponents"></param>
        public InvestigationDataSource(HashSet<Tuple<string, Guid>> selectedComponents)
        {
            // The set is held by reference, not copied, so AddComponent also changes the caller's
            // set and the caller's later changes show up here.
            _selectedComponents = selectedComponents;
            ViewDataSources = new List<InvestigationViewDataSource>();
            ID = Guid.NewGuid();
            // The name starts out default and SetDefaultName writes the field directly so this
            // flag stays true until a user-set name arrives through DisplayName.
            IsDisplayNameDeafault = true;
        }

        #region Properties

        /// <summary>
        /// Get/Set of external display name for this view, i.e. what will be displayed to the user.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return _displayName;
            }
            set
            {
                // Assigning the current name again leaves IsDisplayNameDeafault untouched, so only
                // a real change marks the name as user-chosen.
                if (value != _displayName)
                {
                    _displayName = value;
                    IsDisplayNameDeafault = false;
                }
            }
        }

        /// <summary>
        /// Gets the boolean representing whether this view display name is a default name.
        /// </summary>
        public bool IsDisplayNameDeafault { get; private set; }

        /// <summary>
        /// Gets/Sets whether this view is selected in the navigator or not.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
            }
        }

        /// <summary>
        /// Gets a unique id identifying the current view
        /// </summary>
        public Guid ID { get; set; }

        /// <summary>
        /// Gets a mapping of component ID to some descriptive name
        /// </summary>
        public Dictionary<Guid, string> ComponentsNamesMap { get; set; }

        /// <summary>
        /// Contains each component's corresponding map of the electrical infrastructure.
        /// </summary>
        public Dictionary<Guid, FENROBEX.Data.Configurations.ElectricalMapping.SystemElectricalMap> SystemElectricalMapPerComponent { get; set; }

        #endregion Properties

        #region ChildCharts
        public List<InvestigationViewDataSource> ViewDataSources { get; private set; }

        #endregion ChildCharts

        #region Public Functions

        /// <summary>
        /// Sets a default name indicating how many panes were opened together with this one.
        /// </summary>
        /// <param name="nextValidFreeSheetIndex"></param>
        public void SetDefaultName(int nextValidFreeSheetIndex)
        {
            // Bypasses the DisplayName setter so the name still counts as default; with index 3
            // and no translation the result is "Investigation 3".
            _displayName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_DefaultInvestigationTabCaption", "Investigation") + " " +
                                nextValidFreeSheetIndex.ToString();
        }

        /// <summary>
        /// Gets a copy of the components selected for this investigation.
        /// </summary>
        /// <returns></returns>
        public HashSet<Tuple<string, Guid>> GetInvestigationComponents()
        {
            // Returns a new set so callers cannot change the investigation's components through
            // it, though the tuples inside are shared.
            return new HashSet<Tuple<string, Guid>>(_selectedComponents);
        }

        /// <summary>
        /// Groups the selected components by server name, e.g. ("A",g1),("A",g2),("B",g3) gives
        /// A-&gt;{g1,g2}, B-&gt;{g3}; an empty selection gives an empty dictionary.
        /// </summary>
        public Dictionary<string, HashSet<Guid>> GetInvestigationServersWithComponents()
        {
            Dictionary<string, HashSet<Guid>> serversWithComponents = new Dictionary<string, HashSet<Guid>>();
            foreach (Tuple<string, Guid> serverComp in _selectedComponents)
            {
                if (serversWithComponents.ContainsKey(serverComp.Item1))
                {
                    serversWithComponents[serverComp.Item1].Add(serverComp.Item2);
                }
                else
                {
                    serversWithComponents[serverComp.Item1] = new HashSet<Guid> { serverComp.Item2 };
                }
            }
            return serversWithComponents;
        }

        public void AddComponent(Tuple<string, Guid> component)
        {
            // A tuple already in the set is ignored, since HashSet compares Tuple values by their
            // items.
            _selectedComponents.Add(component);
        }
        #endregion

        #region IDisposable Implementation
        // Protected implementation of Dispose pattern.
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;

            // Only a flag is set; there are no resources to release, so repeated Dispose calls do
            // nothing further.
            disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
