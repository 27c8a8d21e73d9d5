/*
 * Carries a tag map difference for one server and its optional parent server; the diff object is
 * stored as given, and null is accepted.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Tag;

namespace FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent
{
    public class TagMapUpdatedEventArgs : BaseDataUpdatedEventArgs
    {
        public TagMapDiffData DiffData { get; private set; }

        public TagMapUpdatedEventArgs(ServerCompositeKey serverKey, ServerCompositeKey? parentServerKey, TagMapDiffData diffData)
            : base(serverKey, parentServerKey)
        {
            DiffData = diffData;
        }
    }
}
