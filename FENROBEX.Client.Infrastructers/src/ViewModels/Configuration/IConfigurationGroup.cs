/*
 * Contract for a configuration group that also receives double-click notifications. It is bound to
 * a group name and data source through AssignDataSource, and it can reload and clean up.
 */
using FENROBEX.Client.Infrastructers.Data.Configurations;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    public interface IConfigurationGroup : INotifyDoubleClick
    {
        bool IsEditable { get; set; }
        bool CanNavigate { get; set; }

        string Group { get;  }

        void Reload();

        void CleanUp();

        bool ShouldBeSavedBeforeSwitching { get;  }

        void AssignDataSource(string group, IConfigurationDataSource componentConfigurationDataSource);
    }
}
