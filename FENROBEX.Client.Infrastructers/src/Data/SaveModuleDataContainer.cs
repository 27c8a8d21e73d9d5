/*
 * Keeps one process-wide set of tokens for views or modules that report unsaved data, and
 * HasUnsavedData stays true while any token remains. A token added twice is stored once, so a
 * single RemoveNotification clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Client.Infrastructers.Data
{
    public class SaveModuleDataContainer
    {
        private static SaveModuleDataContainer _instance;

        /// <summary>
        /// The static constructor creates the single instance before its first use, and the private
        /// constructor blocks the creation of any other.
        /// </summary>
        static SaveModuleDataContainer()
        {
            _instance = new SaveModuleDataContainer();
        }

        public static SaveModuleDataContainer Instance
        {
            get { return _instance; }
        }

        private SaveModuleDataContainer()
        {
            _unsavedDataIndicator = new HashSet<Guid>();
        }

        public void Clear()
        {
            _unsavedDataIndicator.Clear();
        }

        public bool HasUnsavedData()
        {
            return _unsavedDataIndicator.Count > 0;
        }

        public void AddNotification(Guid token)
        {
            if (!_unsavedDataIndicator.Contains(token))
            {
                _unsavedDataIndicator.Add(token);
            }
        }

        public void RemoveNotification(Guid token)
        {
            _unsavedDataIndicator.Remove(token);
        }

        private HashSet<Guid> _unsavedDataIndicator;
    }
}
