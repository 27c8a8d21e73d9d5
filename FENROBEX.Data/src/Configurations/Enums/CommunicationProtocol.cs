/*
 * Byte-backed transport kinds numbered 0 to 3, each tagged with a localization key and display
 * text; the zero default is Tcp.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.Configurations.Enums
{
    public enum CommunicationProtocol : byte

    {
        [LocalizedDescription("Common_CommunicationProtocol_TCP", "TCP")]
        Tcp = 0,
        [LocalizedDescription("Common_CommunicationProtocol_UDP", "UDP")]
        Udp = 1,
        [LocalizedDescription("Common_CommunicationProtocol_Serial", "Serial")]
        Serial = 2,
        [LocalizedDescription("Common_CommunicationProtocol_File", "File")]
        File = 3
    }
}
