/*
 * Object-kind codes stored in a byte, numbered by position from physicalComponents at 0 to
 * SpecificComponent at 45.
 */
namespace FENROBEX.Data.RecordsContainer
{
    public enum ObjectType : byte
    {
        physicalComponents,//0
        RemoteComponents,
        AllComponents,
        DirectlyConnectedRemoteServers,
        AllRemoteServers,//4
        AddOns,
        Users,//6
        Groups,
        AllTasks,//8
        Tasks,
        VirtualComponents,//10
        PhysicalAndVirtualComponents,
        SelectedComponents,
        AllComponentsWithCoordinates,
        Component,
        Server,
        // Names the server and other parts use.
        PhysicalComponent,
        VirtualComponent,
        PhysicalAndVirtualComponent,
        RemoteComponent,
        AllComponent,
        ComponentsFilter,
        ValidateLocation,
        RemoteServer,
        PowerQualityDevice,
        PowerQualityMachine,
        GeneralPurposeComponent,
        ConnectionPoint,
        LoadSide,
        CTSide,
        PTSide,
        Export,
        User,
        Group,
        Task,
        SingleComponent,
        Site,
        MeasurementPoint,
        Monitor,
        ComponentAndChildren,
        Object,
        System,
        ComponentStatus,
        LogicalComponent,
        ConfigurationParameters,
        /// <summary>
        /// SpecificComponent is 45; a member appended after it gets 46, while inserting one earlier
        /// shifts every later code.
        /// </summary>
        SpecificComponent
    }
}
