/*
 * Contract exposing a module's components tree as a read-only TreeViewModel.
 */
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;

namespace FENROBEX.Client.Infrastructers.ViewModels
{
    public interface ITreeBasedViewModule
    {
        TreeViewModel ComponentsTree { get; }
    }
}
