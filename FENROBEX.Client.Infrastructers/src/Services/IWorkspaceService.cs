/*
 * Contract to load and save a workspace, typed only as object.
 */
namespace FENROBEX.Client.Infrastructers.Services
{
    public interface IWorkspaceService
    {
        object LoadWorkspace();
        void SaveWorkspace(object workspace);
    }
}
