/*
 * Groups a channel container and an item container into one object. Both are created in the
 * constructor and exposed through read-only properties, so callers fill them through the returned
 * references.
 */
using FENROBEX.Data.Binary.Chunks.Info.Channels;

namespace FENROBEX.Data.Binary.Chunks.Info
{
    public class ChunkInfo
    {
        #region Private Variables
        ChannelInfoContainer _ChannelContainer;
        ItemInfoContainer _ItemInfoContoiner;
        #endregion

        #region Public Properties
        public ChannelInfoContainer ChannelContainer { get { return _ChannelContainer; } }
        public ItemInfoContainer ItemsContainer { get { return _ItemInfoContoiner; } }
        #endregion

        public ChunkInfo()
        {
            _ChannelContainer = new ChannelInfoContainer();
            _ItemInfoContoiner = new ItemInfoContainer();
        }
    }
}
