/*
 * Pairs two measurement-parameter data sources into one X/Y series for a scatter chart and keeps
 * their visual state in step. Visibility and color set here are stored on the pair and then passed
 * down to both axis sources, with the same sender and raise flag. The pair's own
 * VisualStateUpdatedEvent fires first, when asked. Setting Status always fires the event. Clone
 * builds a new pair from clones of both sources and the two legend names.
 */
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Common;
using System;
using System.Windows.Media;

namespace FENROBEX.CommonUI.Data
{
    public class MeasurementParametersXYDataSource : IDataSourceBase, ICloneable
    {
        /// <summary>
        /// Backing field for Status; it is written only through the Status setter, so every change
        /// raises the visual-state event.
        /// </summary>
        private PQZStatus _status;

        /// <summary>
        /// Series custom name that is displayed as series custom name in legend
        /// </summary>
        public string CustomName { get; set; } = string.Empty;

        /// <summary>
        /// Regression line series custom name that is displayed as series custom name in legend
        /// </summary>
        public string RegressionLineCustomName { get; set; } = string.Empty;

        public MeasurementParametersXYDataSource(MeasurementParameterDataSource xDataSource, 
            MeasurementParameterDataSource yDataSource, string customLegendName = null, string regressionCustomLegendName = null)
        {
            this.XDataSource = xDataSource;
            this.YDataSource = yDataSource;

            // Null or empty names keep the string.Empty defaults, so CustomName and
            // RegressionLineCustomName are not null after construction.
            if (!string.IsNullOrEmpty(customLegendName))
            {
                this.CustomName = customLegendName;
            }

            if (!string.IsNullOrEmpty(regressionCustomLegendName))
            {
                this.RegressionLineCustomName = regressionCustomLegendName;
            }
        }

        public MeasurementParameterDataSource XDataSource { get; private set; }
        public MeasurementParameterDataSource YDataSource { get; private set; }
        public Color? Color { get; set; }
        public bool IsVisible { get; set; }
        public PQZStatus Status
        {
            get => _status;
            // Unlike SetColor and SetIsVisible, this always raises the event and does not pass the
            // status down to XDataSource or YDataSource. The event arguments set the third flag,
            // where SetColor sets the first and SetIsVisible the second.
            set
            {
                _status = value;
                var args = new ChartDataVisualStateUpdatedEventArgs(DataVisualStateUpdatedEventSender.None, false, false, true);
                this.RaiseVisualStateUpdatedEvent(args);
            }
        }
        public void SetIsVisible(bool isVisible, DataVisualStateUpdatedEventSender source = DataVisualStateUpdatedEventSender.None, bool raiseVisualStateUpdatedEvent = false)
        {
            this.IsVisible = isVisible;
            // The pair's event is raised before the two axis sources are updated, so handlers of
            // this event still see the previous visibility on XDataSource and YDataSource.
            if (raiseVisualStateUpdatedEvent)
            {
                var args = new ChartDataVisualStateUpdatedEventArgs(source, false, true, false);
                this.RaiseVisualStateUpdatedEvent(args);
            }

            this.XDataSource.SetIsVisible(isVisible, source, raiseVisualStateUpdatedEvent);
            this.YDataSource.SetIsVisible(isVisible, source, raiseVisualStateUpdatedEvent);
        }

        public void SetColor(Color? color, DataVisualStateUpdatedEventSender source = DataVisualStateUpdatedEventSender.None, bool raiseVisualStateUpdatedEvent = false)
        {
            this.Color = color;
            if (raiseVisualStateUpdatedEvent)
            {
                var args = new ChartDataVisualStateUpdatedEventArgs(source, true, false, false);
                this.RaiseVisualStateUpdatedEvent(args);
            }

            this.XDataSource.SetColor(color,source, raiseVisualStateUpdatedEvent);
            this.YDataSource.SetColor(color,source, raiseVisualStateUpdatedEvent);
        }

        /// <summary>
        /// Reads the color from XDataSource, not from the Color property. After SetColor the two
        /// agree, but assigning Color directly does not change what this returns.
        /// </summary>
        public Color? GetColor()
        {
            return this.XDataSource.Color;
        }

        public event VisualStateUpdated VisualStateUpdatedEvent;

        protected void RaiseVisualStateUpdatedEvent(ChartDataVisualStateUpdatedEventArgs args)
        {
            // Skips raising when nothing has subscribed, since invoking a null delegate would
            // throw NullReferenceException.
            if (this.VisualStateUpdatedEvent != null)
            {
                this.VisualStateUpdatedEvent(this, args);
            }
        }

        public override bool Equals(object obj)
        {
            var item = obj as MeasurementParametersXYDataSource;
            if (item == null)
            {
                return false;
            }

            if (!this.XDataSource.Equals(item.XDataSource))
            {
                return false;
            }

            if (!this.YDataSource.Equals(item.YDataSource))
            {
                return false;
            }
            
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return this.YDataSource.GetHashCode() ^ this.YDataSource.GetHashCode() ^ base.GetHashCode();
        }

        /// <summary>
        /// Only the two sources and the legend names reach the new pair. Color starts null,
        /// IsVisible false, Status at its default, and there are no event subscribers.
        /// </summary>
        public object Clone()
        {
            var cloneX = (MeasurementParameterDataSource)this.XDataSource.Clone();
            var cloneY = (MeasurementParameterDataSource)this.YDataSource.Clone();
            return new MeasurementParametersXYDataSource(cloneX, cloneY, this.CustomName, this.RegressionLineCustomName);
        }
    }
}
