/*
 * Names for electrical mapping data, numbered implicitly from FeedersNames at 0 to Units at 64.
 * Because the values come from position, inserting or moving a name renumbers everything after it,
 * so any stored numeric value would then point to a different name.
 */
namespace FENROBEX.Data.Configurations.Utilities
{
    public enum ElectricalXMLAttributes
    {
      FeedersNames,

        SystemMapping,

        ChannelsTypesMapping,

        ChannelsPhasesMapping,

        ChannelsNamesMapping,

        ChannelNameMap,

        ChannelTypesMap,

        ChannelPhasesMap,

        ChannelTypesList,

        PhasesList,

        NameList,

        Phase,

        ChannelTypeAndTime,

        PhaseAndTime,

        NameAndTime,

        ChannelID,

        ElecricalMapping,

        NetworkMapping,

        MapList,

        NetworkMap,

        NetworkID,

        Topology,

        StartTime,

        EndTime,

        TagAndChannelsList,

        TagAndChannels,

        Tag,

        Channels,

        AllExistingChannels,

       FeedersWithoutNetworkMapping,

        FeederMappingList,

        FeederMapping,

        FeederMap,

        FeederID,

       VirtualToPhysicalsMapping,

       VirtualChannelsToPhysicalsChannels,

       VirtualToPhysicalsByTimes,

       VirtualToPhysicals,

       /// <summary>
       /// PhysicalID, PhysicalFactor and PhysicalCompGuid each come in four lettered slots, A to D,
       /// occupying values 38 to 49 in that order.
       /// </summary>
       PhysicalID_A,

       PhysicalID_B,

       PhysicalID_C,

       PhysicalID_D,

       PhysicalFactor_A,

       PhysicalFactor_B,

       PhysicalFactor_C,

       PhysicalFactor_D,

       PhysicalCompGuid_A,

       PhysicalCompGuid_B,

       PhysicalCompGuid_C,

       PhysicalCompGuid_D,

        Name,

        Map,

        ChannelsTypes,

        ChannelTypeMap,

        ChannelTagMap,

        ChannelAndTag,

        ChannelAndName,

        Type,

        Networks,

        NetworksAndFeeder,

        Network,

        Feeders,

        Feeder,

        ID,

      Units

    }
}
