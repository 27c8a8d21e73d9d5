/*
 * Plain data shape that ParameterAttribureData serializes with Newtonsoft.Json into an attribute's
 * Prompt and reads back from it.
 */
using System;
using System.Drawing;

namespace FENROBEX.Client.OverviewModule.Data
{
    public class ParameterAttribureJsonData
    {
        public Guid ComponentID { get; set; }
        public string ParameterCode { get; set; }
        public string DisplayName { get; set; }
        public Color ErrorColor { get; set; }
        public Color ConnectedColor { get; set; }
        public Color EventColor { get; set; }
        public float MaxThreshold { get; set; }
        public float MinThreshold { get; set; }
        public double FontSize { get; set; }
        /// <summary>
        /// Defaults to true, so JSON that lacks this property deserializes as movable.
        /// </summary>
        public bool IsMoveble { get; set; } = true;
    }
}
