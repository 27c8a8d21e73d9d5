// Stand-in for GSF.Communication (Grid Solutions Framework; no registry serves it).
namespace GSF.Communication
{
    public enum TransportProtocol
    {
        Tcp,
        Udp,
        Serial,
        File,
    }
}
