/*
 * Bundles a VirtualChannel and an ItemVisualState, both set by the constructor and writable
 * afterward, so they pass as one argument.
 */
using FENROBEX.Client.Infrastructers.Enums;

namespace FENROBEX.Client.Infrastructers.ViewModels.Preset
{
    public class ChannelChangedArgs
    {
        public ChannelChangedArgs(VirtualChannel ch, ItemVisualState state)
        {
            this.Channel = ch;
            this.State = state;

        }
        public VirtualChannel Channel { get; set; }

        public ItemVisualState State { get; set; }

    }
}
