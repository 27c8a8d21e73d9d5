/*
 * Wraps a PQZ ChunkData together with a map from COMTRADE signal tags to channel indexes inside
 * that chunk. It gives lookups in both directions over that map.
 */
using FENROBEX.Data.Binary.Chunks.Data;
using System;
using System.Collections.Generic;
using FENROBEX.ComtradeEngine.Emuns;

namespace FENROBEX.ComtradeEngine
{
    // This code is used to Convert from COMTRADE and PQZ chunk
    internal class ChunkWrapper
    {
        public ChunkData Chunk { get; set; }
        /// <summary>
        /// Maps a tag to a channel index. The key is unique, but nothing stops two tags from
        /// sharing one index.
        /// </summary>
        public Dictionary<ComtradeSignalsTags, uint> SignalsChannel { get; set; } 

        public ChunkWrapper(ChunkData chunk)
        {
            SignalsChannel = new Dictionary<ComtradeSignalsTags, uint>();
            Chunk = chunk;
        }

        /// <summary>
        /// A linear search over values, because the dictionary is keyed by tag, not by channel.
        /// </summary>
        public bool CheckIfSignalChannelExist(uint signalChannel)
        {
            foreach (var channel in SignalsChannel)
            {
                if (channel.Value == signalChannel)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Reverse lookup. If several tags share the index, the first one found in enumeration
        /// order is returned.
        /// </summary>
        public ComtradeSignalsTags GetSignalTag(uint channIndex)
        {
            foreach (var channel in SignalsChannel)
            {
                if (channel.Value == channIndex)
                {
                    return channel.Key;
                }
            }

            // A missing index is an error rather than a default tag, so callers should check with
            // CheckIfSignalChannelExist first if absence is expected.
            throw new Exception("Signal tag not found");
        }
    }
}
