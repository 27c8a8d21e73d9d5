/*
 * Provides static helpers for the export. These convert colours between WPF and GDI+, redraw an
 * image at a new pixel size, and resolve a component's display name with a translated fallback.
 * They also reduce a set of measurement parameters to one chart status. Each helper stands alone
 * and keeps no state.
 */
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Common;
using FENROBEX.Tasks.ExportBasedOnTemplateTask.Layout;
using FENROBEX.Tasks.ExportBasedOnTemplateTask.Layout.Enums;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;

namespace FENROBEX.Tasks.ExportBasedOnTemplateTask.Utils
{
    public static class BasedOnTemplateTaskUtils
    {

        /// <summary>
        /// Convert color from System.Windows.Media.Color to System.Drawing.Color
        /// </summary>
        /// <param name="mediaColor"></param>
        /// <returns></returns>
        public static System.Drawing.Color ConvertMediaColorToDrawingColor(this System.Windows.Media.Color mediaColor)
        {
            // Copies alpha and the three channels byte for byte, so the conversion loses nothing
            // in either direction.
            return System.Drawing.Color.FromArgb(mediaColor.A, mediaColor.R, mediaColor.G, mediaColor.B);
        }

        /// <summary>
        /// Convert color from System.Drawing.Color to System.Windows.Media.Color
        /// </summary>
        /// <param name="drawingColor"></param>
        /// <returns></returns>
        public static System.Windows.Media.Color ConvertDrawingColorToMediaColor(this System.Drawing.Color drawingColor)
        {
            return System.Windows.Media.Color.FromArgb(drawingColor.A, drawingColor.R, drawingColor.G, drawingColor.B);
        }

        /// <summary>
        /// Stretches the whole source onto exactly width × height, so the aspect ratio is not kept.
        /// The dpi argument changes only the stored resolution metadata, not the pixel size. The
        /// caller owns the returned Bitmap, and the source is not disposed.
        /// </summary>
        public static Image ResizeImage(Image image, Int32 width, Int32 height, Nullable<float> dpi)
        {
            Rectangle destRect = new Rectangle(0, 0, width, height);
            Bitmap destImage = new Bitmap(width, height);

            if (dpi.HasValue)
            {
                destImage.SetResolution(dpi.Value, dpi.Value);
            }
            else
            {
                // With no dpi given, the source's own horizontal and vertical resolutions are
                // copied.
                destImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);
            }

            using (Graphics graphics = Graphics.FromImage(destImage))
            {

                // SourceCopy overwrites destination pixels instead of blending with them, which is
                // correct because the new bitmap starts empty.
                graphics.CompositingMode = CompositingMode.SourceCopy;
                graphics.CompositingQuality = CompositingQuality.HighQuality;
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = SmoothingMode.HighQuality;
                graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;

                using (ImageAttributes wrapMode = new ImageAttributes())
                {
                    // Mirrored tiling gives the bicubic filter real pixels beyond the source
                    // edges, so the borders of the result do not fade toward transparency.
                    wrapMode.SetWrapMode(WrapMode.TileFlipXY);
                    graphics.DrawImage(image, destRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, wrapMode);
                }
            }

            return destImage;
        }

        /// <summary>
        /// Looks in order at the chart source, then the investigation's name map, then the
        /// translated "N/A". If the chart source gives no name and the map is null, the method
        /// returns whatever TryGetComponentName left in componentName.
        /// </summary>
        public static string GetComponentName(Guid compID, ChartDataSourceBase chartDataSource)
        {
            string componentName = string.Empty;
            chartDataSource.TryGetComponentName(compID, out componentName);
            if (string.IsNullOrEmpty(componentName) && chartDataSource.ParentViewDataSource.ParentInvestigationDataSource.ComponentsNamesMap != null)
            {
                if (!chartDataSource.ParentViewDataSource.ParentInvestigationDataSource.ComponentsNamesMap.TryGetValue(compID, out componentName) || string.IsNullOrEmpty(componentName))
                {
                    // Covers both an id missing from the map and an id mapped to an empty name.
                    componentName = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_NotAvailable", "N/A");
                }
            }
            return componentName;
        }

        /// <summary>
        /// Set chart status
        /// </summary>
        public static ChartDataStatus SetChartStatus(this IEnumerable<MeasurementParameterDataSource> allParams)
        {
            //get all parameter that are ok - status = 0
            IEnumerable<MeasurementParameterDataSource> parametersThatAreOK = allParams.Where(x => x.Status == PQZStatus.OK);

            //get all the parameters that are not ok
            IEnumerable<MeasurementParameterDataSource> invalidParameters = allParams.Except(parametersThatAreOK);

            //take the total count
            int invalidParamsCount = invalidParameters.Count();

            // For example, 3 parameters with 2 OK give PartialFail, 0 OK give Fail, and all OK
            // give OK. An empty input has no invalid parameters, so it also gives OK.
            ChartDataStatus status = ChartDataStatus.OK;
            if (invalidParamsCount == 0)
            {
                status = ChartDataStatus.OK;
            }
            else if (parametersThatAreOK == null || parametersThatAreOK.Count() == 0)
            {
                status = ChartDataStatus.Fail;
            }
            else
            {
                status = ChartDataStatus.PartialFail;
            }
            return status;
        }

    }
}
