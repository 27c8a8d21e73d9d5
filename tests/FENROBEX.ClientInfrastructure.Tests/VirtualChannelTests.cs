using System;
using System.Collections.Generic;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.ViewModels;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using FENROBEX.Data.Configurations.Enums;
using Xunit;

namespace FENROBEX.ClientInfrastructure.Tests
{
    public class VirtualChannelTests
    {
        // A preset with the physical channels 1 to 4 free for every tag.
        private class Preset : INetworkDataSource
        {
            public IEnumerable<uint> GetAvailablePhysicalIDs(TagConfigEnum selectedTag) { return new uint[] { 1, 2, 3, 4 }; }
            public uint GetAvailableFirstVirtualChannelID() { return 1; }
            public uint GetFirstAvailableVoltageChannel() { return 1; }
            public void RemoveChannel(VirtualChannel virtualChannel) { }
            public bool HasVoltagePhysicalChannels() { return true; }
            public bool HasCurrentPhysicalChannels() { return true; }
            public uint GetAvailableFeederID() { return 1; }
            public void FireVirtualChanneChange(VirtualChannel channel, ItemVisualState state) { }
            public void UpdateValues(object sender, ConfigurationUpdateArgs e) { }
            public void DeleteNetwork(NetworkNodeViewModel networkNodeViewModel) { }
            public string GetPhysicalChannelName(uint physicalChannelID) { return "CH" + physicalChannelID; }
            public void RemoveFeederID(uint feederID) { }
            public IEnumerable<uint> GetAvailableVirtualChannels() { return new uint[0]; }
            public event EventHandler VirtualChanged { add { } remove { } }
            public void ChangeIDOfChannel(uint oldID, uint newID, VirtualChannel virtualChannel) { }
            public void NotifyOnVirtualChannelChanged(VirtualChannel channel = null, uint oldId = 0) { }
        }

        [Fact]
        public void PickingAnotherSecondPhysicalChannelKeepsTheFactorTheUserGaveIt()
        {
            var channel = new VirtualChannel(new Preset(), TagConfigEnum.NotConfigured, true);
            channel.PhysicalChannel1 = 1;
            channel.PhysicalChannel2 = 2;
            channel.Factor2 = 2.5f;

            channel.PhysicalChannel2 = 3;

            Assert.Equal(2.5f, channel.Factor2);
        }
    }
}
