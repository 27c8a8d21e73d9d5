/*
 * Contract for a chart data source whose visibility and color can change, with an event that
 * announces those changes. The Set methods take the sender of the change and a flag; by default
 * the sender is None and no event is raised, so callers must ask for notification.
 */
using System.Windows.Media;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Common;
using Microsoft.Practices.Prism.ViewModel;

namespace FENROBEX.CommonUI.Data
{
    public delegate void VisualStateUpdated(IDataSourceBase source, ChartDataVisualStateUpdatedEventArgs args);

    public interface IDataSourceBase
    {
        void SetIsVisible(bool isVisible,
            DataVisualStateUpdatedEventSender source = DataVisualStateUpdatedEventSender.None,
            bool raiseVisualStateUpdatedEvent = false);

        void SetColor(Color? color,
            DataVisualStateUpdatedEventSender source = DataVisualStateUpdatedEventSender.None,
            bool raiseVisualStateUpdatedEvent = false);

        Color? GetColor();

        Color? Color { get; set; }
        bool IsVisible { get; set; }
        PQZStatus Status { get; set; }

        event VisualStateUpdated VisualStateUpdatedEvent;
    }
}
