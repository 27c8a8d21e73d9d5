namespace FENROBEX.Server.Managers.Requests
{
    /// <summary>
    /// Protocol a client names in StandardConfigurationEnum.CommunicationProtocol (a byte) when it
    /// sends files to a push component; the request manager accepts only SolidCapVersionOne there
    /// (CheckCompatibilityWithPush). No sender exists in this tree, so the number is this server's own.
    /// </summary>
    public enum CommunicationProtocolType : byte
    {
        SolidCapVersionOne = 1
    }
}
