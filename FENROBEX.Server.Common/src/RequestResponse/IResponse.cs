namespace FENROBEX.Server.Common.RequestResponse
{
    /// <summary>
    /// Implemented by every response that a ResponseItem carries back to the requester.
    /// </summary>
    public interface IResponse
    {
    }
}
