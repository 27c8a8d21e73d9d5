namespace FENROBEX.Server.Managers.Events
{
    /// <summary>
    /// WaitingToBeInitiate is 0 and therefore the default status.
    /// </summary>
    public enum SessionStatus : byte
    {
        WaitingToBeInitiate=0,
        WaitForEvent = 1,    //Wait for Event Request/Confirmation
        WaitingForNextRequest = 2, //Wait for Next Request from OPC
        Terminate = 3
    }
}
