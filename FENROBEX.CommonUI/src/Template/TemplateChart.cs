/*
 * Holds one chart's type, optional layout and ordered parameter codes; Parameters starts as an
 * empty list, so AddParameter works without setup.
 */
using System.Collections.Generic;

namespace FENROBEX.CommonUI.Template
{
    public class TemplateChart
    {
        public TemplateChart(string chartType)
        {
            ChartType = chartType;
            Parameters = new List<string>();
        }

        public string ChartType { get; set; }

        public string ChartLayout { get; set; }

        public List<string> Parameters { get; set; }

        public void AddParameter(string p)
        {
            Parameters.Add(p);
        }
    }
}
