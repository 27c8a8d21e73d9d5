/*
 * Logging contract with info, warning and error methods taking plain messages.
 */
namespace FENROBEX.Jalrino.Gateway.Contracts
{
    internal interface ILogger<T>
    {
        void LogInfo(string message);
        void LogWarning(string message);
	    void LogError(string message);
    }
}
