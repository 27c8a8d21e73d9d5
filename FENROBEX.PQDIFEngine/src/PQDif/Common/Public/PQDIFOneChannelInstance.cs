/*
 * Pairs a channel-definition index with either a dictionary of grouped series instances or a
 * single series-instance list, plus a harmonic frequency, a group ID and a nominal value. The
 * constructor used decides which holder is filled. IsGroupParameter is true only for the
 * dictionary form, and the other holder stays null.
 */
using System.Collections.Generic;

namespace FENROBEX.PQDif.Common.Public
{
    /// <summary>
    /// For each definition we have defined channel instance
    /// It contain all series instances for one channel definition (channel)
    /// </summary>
    public class PQDIFOneChannelInstance
    {
        // Number of Channel Definition (Ex: 3 channel definitions it will be 0, 1, 2)
        public uint  ChannelDefnIdx { get; private set; }

        /// <summary>
        /// Set only by the non-group constructor, so it is null when IsGroupParameter is true.
        /// </summary>
        public PQDIFSeriesInstaces ElmementSeriesInstaces { get; private set; }

        public bool IsGroupParameter { get; private set; }

        /// <summary>
        /// Set only by the group constructor and null otherwise, so readers should check
        /// IsGroupParameter before choosing which holder to read.
        /// </summary>
        public Dictionary<int, PQDIFSeriesInstaces> GroupDataCollection { get; private set; }
        public double FrequencyHarmonicValue { get; private set; }
        public int ChannelGroupID { get; private set; }

        public double Nominal { get; private set; }

        public PQDIFOneChannelInstance(uint ChannelDefnIdx, Dictionary<int, PQDIFSeriesInstaces> groupDataCollection, double frequencyHarmonicValue, int channelGroupID, double nominal)
        {
            this.ChannelDefnIdx  = ChannelDefnIdx;
            this.GroupDataCollection = groupDataCollection;
            this.FrequencyHarmonicValue = frequencyHarmonicValue;
            this.ChannelGroupID  = channelGroupID;
            this.Nominal = nominal;
            this.IsGroupParameter = true;
        }

        public PQDIFOneChannelInstance(uint ChannelDefnIdx, PQDIFSeriesInstaces ElmementSeriesInstaces, double frequencyHarmonicValue, int channelGroupID, double nominal)
        {
            this.ChannelDefnIdx = ChannelDefnIdx;
            this.ElmementSeriesInstaces = ElmementSeriesInstaces;
            this.FrequencyHarmonicValue = frequencyHarmonicValue;
            this.ChannelGroupID = channelGroupID;
            this.Nominal = nominal;
            this.IsGroupParameter = false;
        }
    }
}
