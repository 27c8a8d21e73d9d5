using System;
using System.Collections.Generic;
using FENROBEX.Client.Infrastructers.Data;

namespace FENROBEX.Client.Infrastructers.Events.ComponentTreeEvents
{
    /// <summary>
    /// Defines 'DropEventsOnComponentArgsEvent' event arguments.
    /// </summary>
    public class DropEventsOnComponentArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DropEventsOnComponentArgs"/>
        /// class with the passed in <paramref name="serverKey"/>, <paramref name="componentKey"/>,
        /// and <paramref name="files"/> files.
        /// </summary>
        /// <param name="serverKey">The compound key of the component's server.</param>
        /// <param name="componentKey">The component's unique key.</param>
        /// <param name="files">The files to drop.</param>
        public DropEventsOnComponentArgs(ServerCompositeKey serverKey, Guid componentKey, IEnumerable<string> files)
        {
            // The files sequence is stored as given, not copied, so later changes to the source
            // collection show through.
            ServerKey = serverKey;
            ComponentKey = componentKey;
            FilesToDrop = files;
        }

        #region Properties

        /// <summary>
        /// Gets the compound key of the component's server.
        /// </summary>
        public ServerCompositeKey ServerKey { get; private set; }

        /// <summary>
        /// Gets the component's unique key.
        /// </summary>
        public Guid ComponentKey { get; private set; }

        /// <summary>
        /// Gets the <see cref="IEnumerable{T}"/> of files that are to be dropped.
        /// </summary>
        public IEnumerable<string> FilesToDrop { get; private set; }

        #endregion // End of 'Properties' region.
    }
}
