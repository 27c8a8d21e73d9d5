using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.RecordsContainer
{
    /// <summary>
    /// Used to specify flagging approach for EventsDeltaApproachIterator filtering
    /// </summary>
    public enum FlaggingApproachEnum
    {
        /// <summary>
        /// Resource key prefixes differ between the two members: Common_ here and Investigation_
        /// below.
        /// </summary>
        [LocalizedDescriptionAttribute("Common_FlaggingApproachEnum_Polyphase", "Polyphase")]
        PolyPhase,
        [LocalizedDescriptionAttribute("Investigation_FlaggingApproachEnum_ByChannel", "By channel")]
        ByChannel,
        // Names the server and other parts use.
        None,
        IfAnyIsFlagged,
        MostConservative,
        ByFeeder,
        NoFlagging,
        NEW,
        ByUser,
        Current,
        Deprecated,
        DataFlags,
        HonorTimeStamp
    }
}
