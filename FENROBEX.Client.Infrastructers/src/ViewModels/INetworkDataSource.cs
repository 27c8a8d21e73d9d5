/*
 * Contract for a network configuration source that allocates and releases channel and feeder IDs,
 * renames and removes virtual channels, lists the available physical channels per tag, and raises
 * VirtualChanged.
 */
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using FENROBEX.Data.Configurations.Enums;
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.Infrastructers.ViewModels
{
    public interface INetworkDataSource
    {
        /// <summary>
        /// IDs are unsigned throughout, so no channel or feeder ID is negative.
        /// </summary>
        IEnumerable<uint> GetAvailablePhysicalIDs(TagConfigEnum selectedTag);

        uint GetAvailableFirstVirtualChannelID();
        uint GetFirstAvailableVoltageChannel();

        void RemoveChannel(VirtualChannel virtualChannel);
        bool HasVoltagePhysicalChannels();
        bool HasCurrentPhysicalChannels();
        uint GetAvailableFeederID();
        void FireVirtualChanneChange(VirtualChannel channel,Enums.ItemVisualState state);
        void UpdateValues(object sender, ConfigurationUpdateArgs e);
        void DeleteNetwork(NetworkNodeViewModel networkNodeViewModel);

        string GetPhysicalChannelName(uint physicalChannelID);

        void RemoveFeederID(uint feederID);

        IEnumerable<uint> GetAvailableVirtualChannels();

        event EventHandler VirtualChanged;

        void ChangeIDOfChannel(uint oldID, uint newID, VirtualChannel virtualChannel);

        /// <summary>
        /// Both parameters are optional, with channel defaulting to null and oldId to 0, so an
        /// explicit 0 looks the same as an omitted ID.
        /// </summary>
        void NotifyOnVirtualChannelChanged(VirtualChannel channel = null, uint oldId = 0);
    }
}
