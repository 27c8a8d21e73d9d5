/*
 * Hook for setting up an object after deserialization, given arguments.
 */
namespace FENROBEX.Data.Common
{
    public interface IInitializeAfterDeSerialization
    {
        void InitializeAfterDeSerialization(params object[] args);
    }
}
