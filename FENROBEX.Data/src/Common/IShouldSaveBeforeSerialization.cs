/*
 * Hook an object implements to store state before serialization.
 */
namespace FENROBEX.Data.Common
{
    public interface IShouldSaveBeforeSerialization
    {
        void SaveBeforeSerialization();
    }
}
