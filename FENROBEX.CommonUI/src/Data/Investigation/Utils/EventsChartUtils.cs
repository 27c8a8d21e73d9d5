/*
 * Builds maps from id to display name for the channels and feeders that appear in events, with one
 * overload per source: a ComponentEventsContainer or an EventsSeriesDataSource. Names come from
 * the SystemElectricalMap; an id the map cannot name gets a translated "Channel" or "Feeder"
 * prefix plus the number. Without an electrical map, every method returns an empty dictionary
 * rather than default names. The container-based feeder method also filters feeders against the
 * map's available feeders, while the series-based one lists every feeder it finds.
 */
using FENROBEX.CommonUI.Data.Investigation;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Events;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.CommonUI.Data.Investigation.Utils
{
    public static class EventsChartUtils
    {
        /// <summary>
        /// With getChannelsOnlyForEventsWithoutFeeders true (the default), only the channels from
        /// GetChannelsFromPQEvenstNotDefineNetworkAndFeeders are listed; false takes every event
        /// channel.
        /// </summary>
        public static Dictionary<int, string> GetChannelsWithNames(ComponentEventsContainer eventsContainer, SystemElectricalMap systemElectricalMap, bool getChannelsOnlyForEventsWithoutFeeders = true)
        {
            Dictionary<int, string> channelsWithNames = new Dictionary<int, string>();

            if (systemElectricalMap == null)
            {
                // A null map returns before eventsContainer is touched.
                return channelsWithNames;
            }

            HashSet<int> channels;
            if (getChannelsOnlyForEventsWithoutFeeders)
            {
                channels = eventsContainer.GetChannelsFromPQEvenstNotDefineNetworkAndFeeders();
            }
            else
            {
                channels = eventsContainer.GetEventsChannels();
            }
                       
            foreach (var item in channels)
            {
                string channelName;
                // The int channel is cast to uint for the map lookup. With the default text, an
                // unmapped channel 3 becomes "Channel 3".
                if (!systemElectricalMap.TryGetChannelName((uint)item,out channelName))
                {
                    channelName = TranslationManager.Instance.TranslateOrSetDefault("Common_Channel", "Channel") + " " + item.ToString();
                }
                // The channels come from a HashSet, so Add never meets a duplicate key.
                channelsWithNames.Add(item, channelName);
            }

            return channelsWithNames;
        }

        /// <summary>
        /// Same logic as the container overload, reading the channels from the events series
        /// instead.
        /// </summary>
        public static Dictionary<int, string> GetChannelsWithNames(EventsSeriesDataSource eventsSeries, SystemElectricalMap systemElectricalMap, bool getChannelsOnlyForEventsWithoutFeeders = true)
        {
            Dictionary<int, string> channelsWithNames = new Dictionary<int, string>();

            if (systemElectricalMap == null)
            {
                return channelsWithNames;
            }

            HashSet<int> channels;
            if (getChannelsOnlyForEventsWithoutFeeders)
            {
                channels = eventsSeries.GetChannelsFromPQEvenstNotDefineNetworkAndFeeders();
            }
            else
            {
                channels = eventsSeries.GetEventsChannels();
            }
            

            foreach (var item in channels)
            {
                string channelName;
                if (!systemElectricalMap.TryGetChannelName((uint)item, out channelName))
                {
                    channelName = TranslationManager.Instance.TranslateOrSetDefault("Common_Channel", "Channel") + " " + item.ToString();
                }
                channelsWithNames.Add(item, channelName);
            }

            return channelsWithNames;
        }

        public static Dictionary<uint, string> GetFeedersWithNames(ComponentEventsContainer eventsContainer, SystemElectricalMap systemElectricalMap)
        {
            Dictionary<uint, string> feedersWithNames = new Dictionary<uint, string>();

            if (systemElectricalMap == null)
            {
                return feedersWithNames;
            }
           
            HashSet<uint> networksOfEvents;
            HashSet<uint> feedersOfEvents;
            // Only the feeder set is used below; the network set is filled but not read.
            eventsContainer.GetPQEventsNetworkAndFeeders(out networksOfEvents, out feedersOfEvents);
            IEnumerable<EventDataSource> registeredEvents;    
            foreach (var targetFeederID in feedersOfEvents)
            {
                registeredEvents = eventsContainer.GetEventsDataSourceList();
                bool shouldAddFeeder = false;
                // shouldAddFeeder becomes true if any PQ event listing the target feeder either
                // has it among the map's available feeders or references none of the available
                // feeders at all. Events that are not PQ events are skipped.
                foreach (EventDataSource eventDataSource in registeredEvents)
                {
                    PQEvent pqEvent = eventDataSource.Event as PQEvent;
                    if (pqEvent == null)
                    {
                        continue;
                    }

                    var availableFeeders = systemElectricalMap.GetAvailableFeeders();
                    if (pqEvent.Feeders.Contains(targetFeederID))
                    {
                        if (availableFeeders.Contains(targetFeederID))
                        {
                            shouldAddFeeder = true;
                        }
                        else
                        {
                            //Check if thre is at least 1 feeder missing in the electrical mapping , or even any feeders at all so we can add them
                            bool breakAvailableFeederLoop = false;
                            // Example with available feeders {1, 2}: an event listing {5} has
                            // neither, so feeder 5 is added. An event listing {1, 5} contains 1,
                            // so that event does not add feeder 5, though feeder 1 is added
                            // through the branch above.
                            foreach (var availableFeederID in availableFeeders)
                            {
                                if (pqEvent.Feeders.Contains(availableFeederID))
                                {
                                    breakAvailableFeederLoop = true;
                                }
                            }
                            if (!breakAvailableFeederLoop)
                            {
                                shouldAddFeeder = true;
                            }
                        }
                    }
                }
                if (shouldAddFeeder)
                {
                    string feederName;
                    // A feeder the map cannot name gets the translated "Feeder" prefix and its id,
                    // for example "Feeder 7".
                    if (!systemElectricalMap.TryGetFeederName(targetFeederID, out feederName))
                    {
                        feederName = TranslationManager.Instance.TranslateOrSetDefault("Common_Feeder", "Feeder") + " " + targetFeederID.ToString();
                    }
                    feedersWithNames.Add(targetFeederID, feederName);
                }                
            }           
            return feedersWithNames;
        }

        public static Dictionary<uint, string> GetFeedersWithNames(EventsSeriesDataSource eventsSeries, SystemElectricalMap systemElectricalMap)
        {
            Dictionary<uint, string> feedersWithNames = new Dictionary<uint, string>();

            if (systemElectricalMap == null)
            {
                return feedersWithNames;
            }
            
            HashSet<uint> networksOfEvents;
            HashSet<uint> feedersOfEvents;
            eventsSeries.GetPQEventsNetworkAndFeeders(out networksOfEvents, out feedersOfEvents);
            // Unlike the container overload, every feeder from the series events is listed, with
            // no check against the map's available feeders.
            foreach (var feeder in feedersOfEvents)
            {
                string feederName;
                if (!systemElectricalMap.TryGetFeederName(feeder, out feederName))
                {
                    feederName = TranslationManager.Instance.TranslateOrSetDefault("Common_Feeder", "Feeder") + " " + feeder.ToString();
                }
                feedersWithNames.Add(feeder, feederName);
            }

            return feedersWithNames;
        }
    }
}
