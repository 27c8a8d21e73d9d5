/*
 * Contract pairing a view name with a region name, both exposed as read-only strings.
 */
namespace FENROBEX.Client.Infrastructure.Behaviors
{
    public interface IViewRegionRegistration
    {
        string ViewName { get; }
        string RegionName { get; }
    }
}
