/*
 * Defines three Prism events about components on a map. MapComponentSelectedEvent and
 * LineDiagramComponentEvent carry the same payload, a source string with a server key and
 * component ID. RemoveComponentFromElectricalDiagramEvent carries only the key pair. All payload
 * values are readonly fields set in the constructors.
 */
using System;
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Client.Infrastructers.Data;

namespace FENROBEX.Client.Infrastructers.Events.OverviewEvents
{
    #region SelectedComponent

    public class MapComponentSelectedArgs : EventArgs
    {
        /// <summary>
        /// Free-form text naming where the selection came from; nothing here limits its values.
        /// </summary>
        public readonly string Source;
        public readonly ServerCompositeKey ServerKey;
        public readonly Guid ComponentID;

        public MapComponentSelectedArgs(
            string source, 
            ServerCompositeKey serverKey, 
            Guid componentID)
        {
            Source = source;
            ServerKey = serverKey;
            ComponentID = componentID;
        }
    }

    public class MapComponentSelectedEvent : CompositePresentationEvent<MapComponentSelectedArgs>
    {
    }
    #endregion

    #region LineDiagram Component

    /// <summary>
    /// Uses the same MapComponentSelectedArgs as MapComponentSelectedEvent, so one args object can
    /// go out on either; subscribers tell the two apart only by the event they subscribed to.
    /// </summary>
    public class LineDiagramComponentEvent: CompositePresentationEvent<MapComponentSelectedArgs>
    {
    }

    #endregion

    #region Remove Electrical dialog Component
    /// <summary>
    /// The same server key and component ID pair as the selection payload, without the source
    /// string.
    /// </summary>
    public class RemoveComponentFromMapArgs: EventArgs
    {
        public readonly ServerCompositeKey ServerKey;
        public readonly Guid ComponentID;

        public RemoveComponentFromMapArgs(
            ServerCompositeKey serverKey,
            Guid componentID)
        {
            ServerKey = serverKey;
            ComponentID = componentID;
        }
    }

    public class RemoveComponentFromElectricalDiagramEvent: CompositePresentationEvent<RemoveComponentFromMapArgs>
    {
    }

    #endregion
}
