/*
 * Holds the scatter event chart options and converts them to and from a '#'-separated string of
 * chart type, area layer type and IEEE 1668 type. The string constructor rejects input whose chart
 * type it cannot read, while blank or unreadable optional parts leave their fields null. Clone
 * gives a copy with its own class list.
 */
using FENROBEX.CommonUI.Data.Investigation.DataSource.Chart.Events;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Events.Enums;
using System;
using System.Collections.Generic;

namespace FENROBEX.CommonUI.Data
{
    public class ScatterEventsChartSettings : ICloneable
    {
        public ScatterEventChartTypeEnum ScatterEventChartType;
        public ChartAreaLayerType? CustomScatterEventAreaType;
        /// <summary>
        /// Not written by ToString and not read by the string constructor; Clone copies it into a
        /// new list.
        /// </summary>
        public IEnumerable<EventClass> CustomScatterEventsClasses;
        public IEEE1668Type? IEEE1668Type;

        public ScatterEventsChartSettings(ScatterEventChartTypeEnum scatterEventChartType)
        {
            this.ScatterEventChartType = scatterEventChartType;
            this.CustomScatterEventAreaType = null;
            this.CustomScatterEventsClasses = null;
            this.IEEE1668Type = null;
        }

        /// <summary>
        /// Expects at least four parts, which ToString always yields thanks to its trailing '#'.
        /// For example, "IEEE1668##Type1#" splits into "IEEE1668", "", "Type1" and "", giving the
        /// IEEE1668 chart type, no area type and Type1. Fewer parts, or a first part that is not a
        /// chart type name, throws ArgumentException.
        /// </summary>
        public ScatterEventsChartSettings(string scatterEventsChartSettingsStr)
        {
            var dataParts = scatterEventsChartSettingsStr.Split(new[] { (char)'#' });
            if (dataParts.Length < 4) throw new ArgumentException(scatterEventsChartSettingsStr);

            ScatterEventChartTypeEnum eventChartType;
            if (!Enum.TryParse(dataParts[0], out eventChartType)) throw new ArgumentException("ScatterEventChartType");
            this.ScatterEventChartType = eventChartType;

            ChartAreaLayerType chartAreaLayerType;
            if (!String.IsNullOrEmpty(dataParts[1]) && Enum.TryParse(dataParts[1], out chartAreaLayerType))
            {
                this.CustomScatterEventAreaType = chartAreaLayerType;
            }
            IEEE1668Type ieeeType;
            if (!String.IsNullOrEmpty(dataParts[2]) && Enum.TryParse(dataParts[2], out ieeeType))
            {
                this.IEEE1668Type = ieeeType;
            }
        }

        public override string ToString()
        {
            var sb = new System.Text.StringBuilder();
            sb.Append(this.ScatterEventChartType.ToString());
            sb.Append("#");

            if (this.CustomScatterEventAreaType.HasValue)
            {
                sb.Append(this.CustomScatterEventAreaType.Value.ToString()); 
            }
            sb.Append("#");

            // Empty optional values still get their '#', so the part positions stay fixed.
            if (IEEE1668Type.HasValue)
            {
                sb.Append(this.IEEE1668Type.ToString());
            }
            sb.Append("#");

            return sb.ToString();
        }

        public object Clone()
        {
            var newSettings = new ScatterEventsChartSettings(this.ScatterEventChartType);
            newSettings.CustomScatterEventAreaType = this.CustomScatterEventAreaType;
            newSettings.IEEE1668Type = this.IEEE1668Type;
            if (this.CustomScatterEventsClasses != null)
            {
                newSettings.CustomScatterEventsClasses = new List<EventClass>(this.CustomScatterEventsClasses);
            }
            return newSettings;
        }
    }
}
