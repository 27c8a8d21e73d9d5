/*
 * Contract exposing a settable flag that marks an element as invalid.
 */
namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    public interface IConfigurationElement
    {
        bool IsInvalid { get; set; }
    }
}
