/*
 * Builds Open XML Word content for images and for sections repeated per investigation view. It
 * creates a paragraph holding a picture anchored behind the text, and writes image bytes into
 * package parts while returning the display size in EMUs through ref parameters. It also builds a
 * paragraph of blank line breaks and expands a container element once for each chosen view.
 * CreateViewElements switches the provider's selected view while it renders each view's children
 * through CreateWordElements, then restores the earlier selection. CreateViewImage briefly
 * overrides the view's fit mode and restores it in a finally block.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using FENROBEX.CommonUI.Data.Investigation.Export;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using DrawingWP = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using DW = DocumentFormat.OpenXml.Drawing;
using PIC = DocumentFormat.OpenXml.Drawing.Pictures;
using A = DocumentFormat.OpenXml.Drawing;
using System.ComponentModel;

namespace FENROBEX.CommonUI.Data
{
    public partial class ExportToWord : IExportData
    {
        /// <summary>
        /// Builds a centred paragraph whose single run holds a floating picture; idPart must be the
        /// relationship id of an image part reachable from the part the paragraph goes into,
        /// because the Blip's Embed points at it. The horizontal alignment string is applied
        /// relative to horizontalRelativePosition, while the vertical position is always centred on
        /// the paragraph. The same EMU width and height go into both the anchor Extent and the
        /// picture Transform2D so the frame and the picture agree in size.
        /// </summary>
        private static Paragraph CreateWrapTextBehindImage(string imageFileName, long imageWidthEMU, long imageHeightEMU, string idPart, string horizontalAlignment, DrawingWP.HorizontalRelativePositionValues horizontalRelativePosition)
        {
            // This graphicData URI marks the graphic as a picture; Word reads the nested
            // PIC.Picture element only when the URI matches it.
            var ns = "http://schemas.openxmlformats.org/drawingml/2006/picture";
            var element =
            new DocumentFormat.OpenXml.Wordprocessing.Paragraph(
                new DocumentFormat.OpenXml.Wordprocessing.ParagraphProperties(
                    new DocumentFormat.OpenXml.Wordprocessing.Justification() { Val = DocumentFormat.OpenXml.Wordprocessing.JustificationValues.Center }),
                new DocumentFormat.OpenXml.Wordprocessing.Run(
                    new DocumentFormat.OpenXml.Wordprocessing.Drawing(
                        new DrawingWP.Anchor(
                            new DrawingWP.SimplePosition()
                            {
                                X = 0L,
                                Y = 0L
                            },
                            new DrawingWP.HorizontalPosition(
                                new DrawingWP.HorizontalAlignment(horizontalAlignment)
                            )
                            { RelativeFrom = horizontalRelativePosition },
                            new DrawingWP.VerticalPosition(
                                                    new DrawingWP.VerticalAlignment("center")
                                                   )
                            { RelativeFrom = DrawingWP.VerticalRelativePositionValues.Paragraph },
                            new DrawingWP.Extent()
                            {
                                Cx = imageWidthEMU,
                                Cy = imageHeightEMU
                            },
                            new DrawingWP.EffectExtent()
                            {
                                LeftEdge = 19050L,
                                TopEdge = 0L,
                                RightEdge = 9525,
                                BottomEdge = 0L
                            },
                            new DrawingWP.WrapNone(),
                            new DrawingWP.DocProperties()
                            {
                                Id = 1U,
                                Name = @"Behind Text Wrapping Picture",
                                Description = imageFileName
                            },
                            new DrawingWP.NonVisualGraphicFrameDrawingProperties(
                                    new DW.GraphicFrameLocks() { NoChangeAspect = true }
                                ),
                            new DW.Graphic(
                                new DW.GraphicData(
                                    new PIC.Picture(
                                        new PIC.NonVisualPictureProperties(
                                            new PIC.NonVisualDrawingProperties() { Id = 0U, Name = imageFileName },
                                            new PIC.NonVisualPictureDrawingProperties()
                                            ),
                                            new PIC.BlipFill(
                                                new DW.Blip() { Embed = idPart },
                                                new DW.Stretch(
                            new DW.FillRectangle())),
                        new PIC.ShapeProperties(
                            new DW.Transform2D(
                                new DW.Offset() { X = 0L, Y = 0L },
                                new DW.Extents() { Cx = imageWidthEMU, Cy = imageHeightEMU }),
                            new DW.PresetGeometry(
                                new DW.AdjustValueList()
                                ) { Preset = DW.ShapeTypeValues.Rectangle }))
                    )
                    { Uri = ns })
            )
            {
                // SimplePos is false, so the SimplePosition (0,0) is ignored and the
                // alignment-based positions apply. BehindDoc places the picture under the text,
                // WrapNone keeps the text from flowing around it, and AllowOverlap lets it overlap
                // other floating objects. RelativeHeight sets its z-order among them.
                DistanceFromTop = 0U,
                DistanceFromBottom = 0U,
                DistanceFromLeft = 0U,
                DistanceFromRight = 0U,
                RelativeHeight = 251658240U,
                SimplePos = false,
                BehindDoc = true,
                Locked = false,
                LayoutInCell = false,
                AllowOverlap = true
            })));
            return element;
        }

        /// <summary>
        /// Copies an image file into the part unchanged and reports its display size. Pixel sizes
        /// come from the decoded bitmap unless width or height is positive, in which case that
        /// value is used as a pixel count at the bitmap's own DPI. EMU = pixels / DPI × 914400, the
        /// EMUs per inch; for example, 960 px at 96 DPI gives 10 in, which is 9,144,000 EMU.
        /// </summary>
        public static void FeedImageFilePartWithData(OpenXmlPart part, string imageFilePath, float width, float height, ref long imageWidthEMU, ref long imageHeightEMU)
        {
            byte[] imageStreamData;
            Bitmap bitmap;
            using (var stream = File.OpenRead(imageFilePath))
            {
                imageStreamData = new byte[stream.Length];
                stream.Read(imageStreamData, 0, imageStreamData.Length);
                // The raw read leaves the stream at its end, so it is rewound before the Bitmap
                // decodes it for its dimensions and resolution.
                stream.Seek(0, SeekOrigin.Begin);
                bitmap = new Bitmap(stream);
            }
            float widthResult = bitmap.Width;
            float heightResult = bitmap.Height;

            if (width > 0)
                widthResult = width;
            if (height > 0)
                heightResult = height;

            imageWidthEMU = (long)(widthResult / bitmap.HorizontalResolution * 914400.0f);
            imageHeightEMU = (long)(heightResult / bitmap.VerticalResolution * 914400.0f);

            // The original file bytes are written as they are, so the stored image keeps its
            // source format rather than being re-encoded from the bitmap.
            using (BinaryWriter writer = new BinaryWriter(part.GetStream()))
            {
                writer.Write(imageStreamData);
                writer.Flush();
            }
        }

        /// <summary>
        /// Has the provider render an image into memory, stores those bytes in imagePart, and
        /// computes an EMU size the same way as the file variant, but scaled by DEFAULT_DPI_RATIO.
        /// The width is then capped to the space between the margins, which are given in
        /// centimetres and converted with PIXELS_PER_CENTIMETER. When it is capped, the height
        /// shrinks by the same ratio so the aspect ratio holds; height alone is never capped.
        /// </summary>
        public static void FeedImagePartWithData(IImageProvider chartLayoutProvider, ImagePart imagePart, float width, float height, ref long imageWidthEMU, ref long imageHeightEMU, int? imageNum = null, PageOrientationValues orient = default, double leftMargin = 3.0, double rightMargin = 3.0)
        {
            Bitmap bitmap;

            using (MemoryStream mem = new MemoryStream())
            {
                // A zero width or height is passed as null so the provider picks that dimension
                // itself; imageNum is forwarded as given.
                chartLayoutProvider.GetImage(mem, width == 0 ? (int?)null : (int?)width, height == 0 ? (int?)null : (int?)height, imageNum);

                // The bitmap is decoded from a separate copy, so mem itself can be rewound and
                // handed whole to FeedData afterwards.
                using (MemoryStream mem2 = new MemoryStream())
                {
                    mem.Seek(0, System.IO.SeekOrigin.Begin);
                    mem.CopyTo(mem2);
                    mem2.Seek(0, System.IO.SeekOrigin.Begin);
                    bitmap = new Bitmap(mem2);
                }

                // CopyTo left mem at its end; without this rewind FeedData would store an empty
                // image.
                mem.Seek(0, System.IO.SeekOrigin.Begin);
                imagePart.FeedData(mem);
            }

            float widthResult = bitmap.Width;
            float heightResult = bitmap.Height;
            float mHorizontalResolution = bitmap.HorizontalResolution;
            float mVerticalResolution = bitmap.VerticalResolution;

            if (width > 0)
                widthResult = width;
            if (height > 0)
                heightResult = height;

            imageWidthEMU = (long)(widthResult / mHorizontalResolution * 914400.0f * DEFAULT_DPI_RATIO);
            imageHeightEMU = (long)(heightResult / mVerticalResolution * 914400.0f * DEFAULT_DPI_RATIO);

            // Any orientation other than Landscape, including the default argument, uses the
            // narrower limit. Both limits are pixel widths multiplied by 9525, the EMUs per pixel
            // at 96 DPI. For example, with 3 cm margins the portrait cap is (793.70 − 6 ×
            // PIXELS_PER_CENTIMETER) × 9525 EMU.
            if (orient != PageOrientationValues.Landscape)
            {
                if (imageWidthEMU > (793.7007874015748 - (leftMargin + rightMargin) * PIXELS_PER_CENTIMETER) * 9525)
                {
                    float change_rate = ((float)(793.7007874015748 - (leftMargin + rightMargin) * PIXELS_PER_CENTIMETER) * 9525) / imageWidthEMU;
                    // Here the pixel limit is truncated to a whole number before scaling, so the
                    // capped width can fall slightly below the threshold used in the comparison.
                    imageWidthEMU = (long)(793.7007874015748 - (leftMargin + rightMargin) * PIXELS_PER_CENTIMETER) * (long)9525;
                    imageHeightEMU = (long)(change_rate * imageHeightEMU);
                }
            }
            else
            {
                if (imageWidthEMU > (1122.51968503937 - (leftMargin + rightMargin) * PIXELS_PER_CENTIMETER) * 9525)
                {
                    float change_rate = ((float)(1122.51968503937 - (leftMargin + rightMargin) * PIXELS_PER_CENTIMETER) * 9525) / imageWidthEMU;
                    imageWidthEMU = (long)(1122.51968503937 - (leftMargin + rightMargin) * PIXELS_PER_CENTIMETER) * (long)9525;
                    imageHeightEMU = (long)(change_rate * imageHeightEMU);
                    return;
                }
            }
        }

        /// <summary>
        /// Produces one paragraph, optionally styled, whose run holds RowsNumber line breaks. A
        /// missing RowsNumber, or a value of 1 or less, gives no breaks, so the result is an empty
        /// paragraph occupying one line; "3" gives three breaks. An unparseable value makes
        /// TryParse set the count to 0, which also gives no breaks.
        /// </summary>
        private IEnumerable<OpenXmlElement> CreateEmtyRows(WordElementBase wordElement)
        {
            int rowsNumber = 1;
            Paragraph paragraph = new Paragraph();
            foreach (WordElementPropertyType type in wordElement.GetElementProperties())
            {
                string strValue;
                wordElement.TryGetPropertyValue(type, out strValue);
                switch (type)
                {
                    case WordElementPropertyType.Style:
                        paragraph.ParagraphProperties = new ParagraphProperties() { ParagraphStyleId = new ParagraphStyleId() { Val = strValue } };
                        break;
                    case WordElementPropertyType.RowsNumber:
                        int.TryParse(strValue, out rowsNumber);
                        break;
                }
            }

            if (rowsNumber <= 1)
                rowsNumber = 0;

            var run = new Run();
            for (int iterator = 0; iterator < rowsNumber; iterator++)
            {
                run.Append(new Break());
            }

            paragraph.Append(run);

            return new List<OpenXmlElement>() { paragraph };
        }

        /// <summary>
        /// Expands a container element per view. The ViewNumber property selects views by 1-based
        /// position: "a-b" is an inclusive range, "a-n" runs to the last view, a single number
        /// picks one view, and no property means every view. For each chosen view, in order, every
        /// child is rendered with that view selected and the outputs are concatenated. A
        /// non-container element yields an empty list.
        /// </summary>
        private IEnumerable<OpenXmlElement> CreateViewElements(OpenXmlPart part, WordElementBase wordElement, Dictionary<string, WordStyle> stylesMap, IInvestigationLayoutProvider investigationLayoutProvider)
        {
            List<OpenXmlElement> result = new List<OpenXmlElement>();
            IViewLayoutProvider currentSelectedViewLayoutProvider = investigationLayoutProvider.GetSelectedViewProvider();
            var viewLayoutProviders = investigationLayoutProvider.GetViewProviders();
            var containerElement = wordElement as ContainerElement;
            if (containerElement == null)
            {
                return result;
            }

            // LastOrDefault returns null when there is no section break, and the is-test then
            // fails, so _nextSectionBreak keeps its earlier value instead of being cleared.
            if (containerElement.ElementList.LastOrDefault(x => x.ElementType == WordElementType.SectionBreak) is ContainerElement)
            {
                this._nextSectionBreak = containerElement.ElementList.LastOrDefault(x => x.ElementType == WordElementType.SectionBreak) as ContainerElement;
            }


            string viewNumber = string.Empty;
            if (containerElement.TryGetPropertyValue(WordElementPropertyType.ViewNumber, out viewNumber))
            {
                // Strings with more than one dash, such as "1-2-3", do not split into two parts;
                // they fall to the single-number branch, where parsing fails and nothing is
                // rendered.
                string[] viewOrder = viewNumber.Split('-');
                if (viewOrder != null && viewOrder.Count() == 2)
                {
                    int startRange = 1;
                    int endRange = viewLayoutProviders.Count();

                    if(viewOrder[1].ToLower().Equals("n"))
                    {
                        endRange = viewLayoutProviders.Count();
                    }

                    int tempValue = 0;
                    if (int.TryParse(viewOrder[0], out tempValue))
                    {
                        startRange = tempValue;
                    }
                    // The end value is accepted only when it lies between startRange and the view
                    // count, otherwise the end stays at the last view. With 5 views, "2-4" gives
                    // 2..4, "3-9" gives 3..5, and "4-2" gives 4..5.
                    if (int.TryParse(viewOrder[1], out tempValue) && tempValue >= startRange && tempValue <= viewLayoutProviders.Count())
                    {
                        endRange = tempValue;
                    }

                    // A start of 0 or a start past the last view ("7-n" with 5 views gives 7..5)
                    // renders nothing and leaves the selection untouched, so there is nothing to
                    // restore.
                    if (startRange <= endRange && startRange > 0 && viewLayoutProviders.Count() >= endRange)
                    {
                        for (int iterator = startRange; iterator <= endRange; iterator++)
                        {
                            IViewLayoutProvider viewLayoutProvider = viewLayoutProviders.ElementAt(iterator - 1);
                            investigationLayoutProvider.SelectView(viewLayoutProvider);
                            foreach (WordElementBase insideElement in containerElement.GetAllElements())
                            {
                                var currentWordElement = CreateWordElements(part, insideElement, stylesMap, investigationLayoutProvider, viewLayoutProvider);

                                if (currentWordElement != null && currentWordElement.Count() != 0)
                                {
                                    result.AddRange(currentWordElement);
                                }
                            }
                        }

                        // Restores the view that was selected before the loop, since SelectView
                        // changes shared provider state that later export steps read.
                        investigationLayoutProvider.SelectView(currentSelectedViewLayoutProvider);
                    }
                }
                else
                {
                    int intValue = 0;
                    // The single number is 1-based and must name an existing view; with 5 views
                    // "3" picks the third, while "0" or "6" render nothing.
                    if (int.TryParse(viewNumber, out intValue) && intValue > 0 && viewLayoutProviders.Count() > (intValue - 1))
                    {
                        IViewLayoutProvider viewLayoutProvider = viewLayoutProviders.ElementAt(intValue - 1);
                        investigationLayoutProvider.SelectView(viewLayoutProvider);
                        foreach (WordElementBase insideElement in containerElement.GetAllElements())
                        {
                            var currentWordElement = CreateWordElements(part, insideElement, stylesMap, investigationLayoutProvider, viewLayoutProvider);

                            if (currentWordElement != null && currentWordElement.Count() != 0)
                            {
                                result.AddRange(currentWordElement);
                            }
                        }

                        investigationLayoutProvider.SelectView(currentSelectedViewLayoutProvider);
                    }
                }
            }
            else
            {
                foreach (IViewLayoutProvider viewLayoutProvider in viewLayoutProviders)
                {
                    investigationLayoutProvider.SelectView(viewLayoutProvider);
                    foreach (WordElementBase insideElement in containerElement.GetAllElements())
                    {
                        var currentWordElement = CreateWordElements(part, insideElement, stylesMap, investigationLayoutProvider, viewLayoutProvider);

                        if (currentWordElement != null && currentWordElement.Count() != 0)
                        {
                            result.AddRange(currentWordElement);
                        }
                    }
                }

                // The restore runs even when there are no view providers, so the original
                // selection is reapplied in every case on this path.
                investigationLayoutProvider.SelectView(currentSelectedViewLayoutProvider);
            }



            return result;
        }

        /// <summary>
        /// Renders the current view as an image and returns it in a one-item list, or an empty list
        /// when there is no provider or image creation throws. The ImageSizeType property sets
        /// _imageSizeInCm: "cm" in any letter case gives true, and any other value or a missing
        /// property gives false. A null wordElement leaves the field at its previous value.
        /// </summary>
        private IEnumerable<OpenXmlElement> CreateViewImage(OpenXmlPart part, WordElementBase wordElement, IViewLayoutProvider viewLayoutProvider)
        {
            List<OpenXmlElement> result = new List<OpenXmlElement>();

            if (viewLayoutProvider == null)
            {
                return result;
            }

            if (wordElement != null)
            {
                string strValue;
                if (wordElement.TryGetPropertyValue(WordElementPropertyType.ImageSizeType, out strValue))
                {
                    if (strValue.ToLower() == "cm")
                        _imageSizeInCm = true;
                    else
                        _imageSizeInCm = false;
                }
                else
                {
                    _imageSizeInCm = false;
                }
            }


            // The default here is only a placeholder; the restore in finally runs only when
            // display settings exist, so this value is never written back.
            FitModeEnum bestFitMode = FitModeEnum.BestFitAndEnableScrolling;
            if (viewLayoutProvider.ViewDataSource != null && viewLayoutProvider.ViewDataSource.ViewDisplaySettings != null)
                bestFitMode = viewLayoutProvider.ViewDataSource.ViewDisplaySettings.BestFitMode;

            if (viewLayoutProvider.ViewDataSource != null && viewLayoutProvider.ViewDataSource.ViewDisplaySettings != null)
                viewLayoutProvider.ViewDataSource.ViewDisplaySettings.BestFitMode = FitModeEnum.FitChartsToScreen;
            try
            {
                // Runs with the fit mode forced to FitChartsToScreen and with _imageSizeInCm
                // already set above. Any exception is swallowed, leaving the result empty, while
                // finally still restores the saved fit mode.
                var createdImagePart = CreateImagePart(part, viewLayoutProvider, wordElement);
                result.Add(createdImagePart);
            }
            catch
            { }
            finally
            {
                if (viewLayoutProvider != null && viewLayoutProvider.ViewDataSource != null && viewLayoutProvider.ViewDataSource.ViewDisplaySettings != null)
                    viewLayoutProvider.ViewDataSource.ViewDisplaySettings.BestFitMode = bestFitMode;
            }
            return result;
        }
    }
}
