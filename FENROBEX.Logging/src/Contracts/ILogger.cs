/*
 * Declares a generic logging contract with info, error and warning message methods.
 */
namespace FENROBEX.Logging.Contracts
{
    public interface ILogger<T>
    {
        void LogInfo(string message);
        void LogError(string message);
        void LogWarning(string message);
    }
}
