/*
 * Builds parts of a Word document with the Open XML SDK: it trims trailing break material from a
 * finished document stream, creates a page-number paragraph, and turns an image element
 * description into a paragraph with an embedded picture. For images, CreateImageElement reads the
 * element's properties (style, path, size, wrap, position), expands the path token, maps the file
 * extension to an image part type and adds an image part under the given main, header or footer
 * part. It then fills that part and passes the part's relationship id to CreateImage, which picks
 * the inline or behind-text builder. Image sizing relies on the shared _imageSizeInCm field.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing.Pictures;
using DocumentFormat.OpenXml.Office.CustomUI;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Validation;
using DocumentFormat.OpenXml.Wordprocessing;
using FENROBEX.CommonUI.Data.Investigation.Export;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Enums.Export;
using FENROBEX.CommonUI.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Xml.Linq;

namespace FENROBEX.CommonUI.Data
{
    public partial class ExportToWord : IExportData
    {
        /// <summary>
        /// Strips trailing section-break and page-break material from the end of a Word package
        /// held in the stream, editing it in place. Any exception while opening or editing is
        /// logged and swallowed, so the caller gets no signal of failure.
        /// </summary>
        private void RemoveLastBlankPageFromDoc(Stream stream)
        {
            try
            {
                // Opening with editing enabled means changes are saved into the same stream when
                // the using block disposes the document, so the stream must support writing.
                using (var document = WordprocessingDocument.Open(stream, true))
                {
                    // Descendants is lazy, so every Last() and Count() below re-walks the current
                    // tree; after a removal, Last() already returns the new final match without
                    // rebuilding the query.
                    var paragraphsArray = document.MainDocumentPart.GetXDocument().Descendants(W.p);
                    // Each pass can remove one trailing element holding section properties and
                    // then one page-break-only element, and passes repeat until the last element
                    // carries neither or no elements remain.
                    while (paragraphsArray != null && paragraphsArray.Count() > 0)
                    {
                        // The grandparent of a W.sectPr found under W.pPr is the element that owns
                        // those properties, so the whole last element in paragraphsArray is
                        // removed, not just its section settings.
                        paragraphsArray.Last().Descendants(W.pPr).Descendants(W.sectPr)
                                            .Select(x => x.Parent.Parent).Remove();

                        // Only a page-type W.br whose grandparent has exactly two descendant
                        // elements qualifies, namely the break's run and the break itself; a
                        // grandparent with any further content, such as text or properties, is
                        // kept.
                        paragraphsArray.Last().Descendants(W.r).Descendants(W.br).
                                            Where(x => ((string)x.Attribute(W.type)) == "page" && x.Parent.Parent.Descendants().Count() == 2)
                                           .Select(x => x.Parent.Parent).Remove();

                        // These lookups repeat both removal queries on the new last element; when
                        // neither finds anything the end of the document is clean and the loop
                        // stops, otherwise another pass runs.
                        var lastSectionPr = paragraphsArray.Last().Descendants(W.pPr).Descendants(W.sectPr)
                                           .Select(x => x.Parent.Parent).FirstOrDefault();
                        var lastBr = paragraphsArray.Last().Descendants(W.r).Descendants(W.br).
                                            Where(x => ((string)x.Attribute(W.type)) == "page" && x.Parent.Parent.Descendants().Count() == 2)
                                            .Select(x => x.Parent.Parent).FirstOrDefault();
                        if (lastSectionPr == null && lastBr == null)
                            break;
                    }

		    // PutXDocument writes the edited XML tree back to the main part; it has to run inside
		    // the using block, before disposal saves the package, or the removals are lost.
		    document.MainDocumentPart.PutXDocument();
                }
            }
            catch (Exception ex)
            {
                // Failures such as a stream that is not a valid Word package end here after
                // logging.
                UILoggerUtils.LogException(ex);
            }
        }

        #region CreatingImages
        /// <summary>
        /// Builds a single paragraph holding a PAGE field, so Word shows the current page number
        /// wherever the paragraph is placed. The run text "1" is only the cached field result shown
        /// until Word updates the field; NoProof turns proofing off for that run.
        /// </summary>
        private IEnumerable<OpenXmlElement> CreatePageNumber(WordElementBase wordElement)
        {
            Paragraph para = new Paragraph(
              new SimpleField(
                new Run(
                new RunProperties(new NoProof()),
                new DocumentFormat.OpenXml.Wordprocessing.Text("1"))
              )
              { Instruction = " PAGE   \\* MERGEFORMAT " });

            // Only the Style property has an effect: its value becomes the paragraph style id, and
            // if Style appears more than once the last one wins because each assignment replaces
            // ParagraphProperties. Other properties are ignored.
            foreach (var elementType in wordElement.GetElementProperties())
            {
                wordElement.TryGetPropertyValue(elementType, out string value);
                if (elementType == WordElementPropertyType.Style)
                    para.ParagraphProperties = new ParagraphProperties { ParagraphStyleId = new ParagraphStyleId { Val = value } };
            }

            // Returned as a one-item list to match the IEnumerable<OpenXmlElement> shape that
            // CreateImageElement also returns.
            List<OpenXmlElement> result = new List<OpenXmlElement>();
            result.Add(para);
            return result;
        }

        /// <summary>
        /// Turns one image element description into a paragraph containing an embedded picture and
        /// adds the picture's bytes as a new image part under the given part. Returns null, not an
        /// empty list, when the path does not point to an existing file, the extension is not a
        /// supported image type, or the part is not a main document, header or footer part, so
        /// callers must check for null.
        /// </summary>
        private IEnumerable<OpenXmlElement> CreateImageElement(OpenXmlPart part, WordElementBase wordElement, Dictionary<string, WordStyle> stylesMap)
        {
            ParagraphProperties p = null;
            // Jpeg is only a placeholder; result stays false until the file's extension is
            // recognized, and without that the method returns null.
            ImagePartType imgType = ImagePartType.Jpeg;
            FileInfo finfo = null;
            bool result = false;
            // EMU sizes start at 0 and are filled in by FeedImageFilePartWithData through its ref
            // parameters.
            long imageWidthEMU = 0;
            long imageHeightEMU = 0;
            float imgWidth = 0;
            float imgHeight = 0;
            WordWrappingTextType wordWrappingType = WordWrappingTextType.Inline;
            DocumentFormat.OpenXml.Drawing.Wordprocessing.HorizontalRelativePositionValues horizontalRelativePosition = DocumentFormat.OpenXml.Drawing.Wordprocessing.HorizontalRelativePositionValues.Margin;
            // Alignment used when no Style property supplies one; it is lowered before being
            // passed to CreateImage.
            string horizontalAlignment = "center";

            double leftMargin = 3, rightMargin = 3, topMargin = 3, bottomMargin = 3;

            // _imageSizeInCm is a field shared across calls, so it is reset here; otherwise a
            // previous image's centimetre setting would carry into an element that sets no size
            // type.
            _imageSizeInCm = false;
            PageOrientationValues nextSectionPageOrieNtation = PageOrientationValues.Portrait;
            if (_nextSectionBreak != null)
            {
                foreach (var element in _nextSectionBreak.GetAllElements())
                {
                    if (element.ElementType == WordElementType.SectionMargins)
                    {
                        foreach (var propertyType in element.GetElementProperties())
                        {
                            switch (propertyType)
                            {
                                case WordElementPropertyType.LeftMargin:
                                    string leftMaringAsString;
                                    if (element.TryGetPropertyValue(propertyType, out leftMaringAsString))
                                    {
                                        if (!double.TryParse(leftMaringAsString, out leftMargin))
                                        {
                                            leftMargin = 3;
                                        }
                                    }
                                    else
                                        leftMaringAsString = string.Empty;
                                    break;
                                case WordElementPropertyType.RightMargin:
                                    string rightMaringAsString;
                                    if (element.TryGetPropertyValue(propertyType, out rightMaringAsString))
                                    {
                                        if (!double.TryParse(rightMaringAsString, out rightMargin))
                                        {
                                            rightMargin = 3;
                                        }
                                    }
                                    else
                                        rightMaringAsString = string.Empty;
                                    break;
                                case WordElementPropertyType.TopMargin:
                                    string topMaringAsString;
                                    if (element.TryGetPropertyValue(propertyType, out topMaringAsString))
                                    {
                                        if (!double.TryParse(topMaringAsString, out topMargin))
                                        {
                                            topMargin = 3;
                                        }
                                    }
                                    else
                                        topMaringAsString = string.Empty;

                                    break;
                                case WordElementPropertyType.BottomMargin:
                                    string bottomMaringAsString;
                                    if (element.TryGetPropertyValue(propertyType, out bottomMaringAsString))
                                    {
                                        if (!double.TryParse(bottomMaringAsString, out bottomMargin))
                                        {
                                            bottomMargin = 3;
                                        }
                                    }
                                    else
                                        bottomMaringAsString = string.Empty;

                                    break;
                            }
                        }
                    }
                }

                foreach (var propertyType in _nextSectionBreak.GetElementProperties())
                {                  
                    if (propertyType == WordElementPropertyType.SectionOrientation)
                    {
                        string nextSectionPageOrieNtationAsString;
                        if (_nextSectionBreak.TryGetPropertyValue(propertyType, out nextSectionPageOrieNtationAsString))
                        {
                            if (!Enum.TryParse(nextSectionPageOrieNtationAsString, out nextSectionPageOrieNtation))
                            {
                                nextSectionPageOrieNtation = PageOrientationValues.Portrait;
                            }
                        }
                        else
                            nextSectionPageOrieNtationAsString = string.Empty;
                    }
                }
            }


            // Properties are applied in the order GetElementProperties returns them; a later
            // duplicate overwrites an earlier one, and a property with no stored value is treated
            // as an empty string.
            foreach (var propertyType in wordElement.GetElementProperties())
            {
                if (!wordElement.TryGetPropertyValue(propertyType, out string value))
                    value = string.Empty;
                switch (propertyType)
                {
                    case WordElementPropertyType.Style:
                        p = new ParagraphProperties { ParagraphStyleId = new ParagraphStyleId { Val = value } };
                        WordStyle st = null;
                        // When the style is not in the map, or defines no alignment, alignment
                        // stays at the "center" default.
                        if (stylesMap.TryGetValue(value, out st))
                        {
                            if (!st.TryGetPropertyValue(WordStylePropertyType.Alignment, out horizontalAlignment) || horizontalAlignment == null)
                                horizontalAlignment = "center";
                        }
                        break;
                    case WordElementPropertyType.Path:
                        // The [ProgramData] token is expanded before the existence check, so
                        // stored paths can be based on BaseDir; a file that does not exist leaves
                        // finfo null and the method later returns null.
                        value = ReplaceStandartNamesWithActualValuesInPath(value);
                        if (File.Exists(value))
                        {
                            finfo = new FileInfo(value);
                            // result is true only for extensions
                            // ConvertFileExtensionStringToImagePartType knows; for example
                            // "photo.tiff" gives false and no image is added.
                            result = ConvertFileExtensionStringToImagePartType(finfo.Extension, out imgType);
                        }
                        break;

                    case WordElementPropertyType.Width:
                        string imageMeasureUnit;
                        // The unit is read here directly rather than relying on the ImageSizeType
                        // case, so the conversion is right whichever order Width and ImageSizeType
                        // arrive in; the comparison ignores case, so "CM" also counts.
                        if (wordElement.TryGetPropertyValue(WordElementPropertyType.ImageSizeType, out imageMeasureUnit))
                        {
                            if (imageMeasureUnit.ToLower() == "cm")
                            {
                                _imageSizeInCm = true;
                            }
                            else
                            {
                                _imageSizeInCm = false;
                            }
                        }
                        else
                        {
                            _imageSizeInCm = false;
                        }
                        // Parsed with the invariant culture, so "2.5" means two and a half on any
                        // system locale. With unit "cm" and value "4", the width becomes 4 *
                        // PIXELS_PER_CENTIMETER; otherwise the number is kept as given. A value
                        // that does not parse sets imgWidth to 0.
                        if (float.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out imgWidth))
                        {
                            if(_imageSizeInCm)
                                imgWidth = (float)(imgWidth * PIXELS_PER_CENTIMETER);
                        }
                        break;

                    // High and Height are handled alike, with the same unit check and conversion
                    // as Width; an unparsable value sets imgHeight to 0.
                    case WordElementPropertyType.High:
                    case WordElementPropertyType.Height:
                        if (wordElement.TryGetPropertyValue(WordElementPropertyType.ImageSizeType, out imageMeasureUnit))
                        {
                            if (imageMeasureUnit.ToLower() == "cm")
                            {
                                _imageSizeInCm = true;
                            }
                            else
                            {
                                _imageSizeInCm = false;
                            }
                        }
                        else
                        {
                            _imageSizeInCm = false;
                        }
                        if (float.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out imgHeight))
                        {
                            if (_imageSizeInCm)
                                imgHeight = (float)(imgHeight * PIXELS_PER_CENTIMETER);
                        }
                        break;

                    case WordElementPropertyType.WrapText:
                        // This Enum.TryParse is case-sensitive and an unknown name falls back to
                        // Inline; any value other than Inline or Behind later makes CreateImage
                        // throw NotSupportedException.
                        if (Enum.TryParse(value, out wordWrappingType) == false)
                            wordWrappingType = WordWrappingTextType.Inline;
                        break;

                    case WordElementPropertyType.HorizontalRelativePosition:
                    // Only the exact string "Page" anchors the image to the page; any other value,
                    // including "page", keeps the margin default.
                    if (value == "Page")
                        horizontalRelativePosition = DocumentFormat.OpenXml.Drawing.Wordprocessing.HorizontalRelativePositionValues.Page;
                    break;
                    case WordElementPropertyType.ImageSizeType:
                    var imageSizeType = value;
                    // Width and Height re-read the unit themselves, so this case only sets the
                    // shared flag's value left after the loop.
                    if (imageSizeType.ToLower() == "cm")
                    {
                        _imageSizeInCm = true;
                    }
                    else
                    {
                        _imageSizeInCm = false;
                    }
                    break;
                    default:
                        break;
                }
            }
            // Returns null when no existing file with a supported extension was found.
            if (finfo == null || !result)
                return null;

            ImagePart picpart = null;
            // The image part is added under the same part that will hold the paragraph, so the
            // relationship id resolves there; any other part type returns null before anything is
            // added.
            if (part is MainDocumentPart)
                picpart = (part as MainDocumentPart).AddImagePart(imgType);
            else if (part is HeaderPart)
                picpart = (part as HeaderPart).AddImagePart(imgType);
            else if (part is FooterPart)
                picpart = (part as FooterPart).AddImagePart(imgType);
            else return null;

            // Fills the new image part from the file, passing imgWidth and imgHeight (0 when none
            // was parsed), and receives the width and height in EMU through the ref arguments.
            FeedImageFilePartWithData(picpart, finfo.FullName, imgWidth, imgHeight, ref imageWidthEMU, ref imageHeightEMU);

            // The relationship id from GetIdOfPart is what the picture's blip embeds, linking the
            // drawing to the bytes just stored. Alignment is lowered, so a style giving "Center"
            // arrives as "center".
            Paragraph paragraphWithImage = CreateImage(
                    finfo.Name,
                    imageWidthEMU,
                    imageHeightEMU,
                    part.GetIdOfPart(picpart),
                    wordWrappingType,
                    horizontalAlignment.ToLower(),
                    horizontalRelativePosition);

            // Style properties replace the builder's whole paragraph properties, so for an inline
            // image the centred justification is dropped and the named style decides alignment.
            if (p != null)
                paragraphWithImage.ParagraphProperties = p;

            return new List<OpenXmlElement>() { paragraphWithImage };
        }

        /// <summary>
        /// Replaces every "[ProgramData]" token, which is the enum member's name in brackets, with
        /// BaseDir; for example "[ProgramData]\img\logo.png" becomes BaseDir followed by
        /// "\img\logo.png". Text without the token is returned unchanged.
        /// </summary>
        private string ReplaceStandartNamesWithActualValuesInPath(string text, IViewLayoutProvider viewLayoutProvider = null, IChartLayoutProvider chartLayoutProvider = null)
        {
            var ProgramDataParameter = "[" + ExportStandardNames.ProgramData.ToString() + "]";
            if (text.Contains(ProgramDataParameter))
                text = text.Replace(ProgramDataParameter, BaseDir);
            return text;
        }

        /// <summary>
        /// Walks up from currentPath, or from the process's current directory when it is null, to
        /// the first directory holding a .sln file. Returns null if the root is passed without
        /// finding one. GetFiles looks only at each directory itself, not its subfolders.
        /// </summary>
        private static DirectoryInfo TryGetSolutionDirectoryInfo(string currentPath = null)
        {
            var directory = new DirectoryInfo(currentPath ?? Directory.GetCurrentDirectory());
            while (directory != null && !directory.GetFiles("*.sln").Any())
                directory = directory.Parent;
            return directory;
        }


        /// <summary>
        /// Maps a FileInfo-style extension, dot included and in any letter case, to an image part
        /// type; for example ".PNG" gives Png and true. Unknown or empty extensions return false
        /// with the out value left at Jpeg, which callers must not use.
        /// </summary>
        private bool ConvertFileExtensionStringToImagePartType(string fileExtension, out ImagePartType imagePartType)
        {
            imagePartType = ImagePartType.Jpeg;
            bool result = true;
            switch (fileExtension.ToLower())
            {
                case ".png":
                    imagePartType = ImagePartType.Png;
                    break;
                case ".jpeg":
                case ".jpg":
                    imagePartType = ImagePartType.Jpeg;
                    break;
                case ".gif":
                    imagePartType = ImagePartType.Gif;
                    break;
                case ".bmp":
                    imagePartType = ImagePartType.Bmp;
                    break;
                case ".ico":
                    imagePartType = ImagePartType.Icon;
                    break;
                default:
                    result = false;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Chooses the builder by wrap type: Inline ignores alignment and relative position, while
        /// Behind passes both on to CreateWrapTextBehindImage. Any other value throws
        /// NotSupportedException.
        /// </summary>
        private static Paragraph CreateImage(string imageFileName, long imageWidthEMU, long imageHeightEMU, string idPart,
            WordWrappingTextType wrapTextType, string horizontalAlignment = "center",
            DocumentFormat.OpenXml.Drawing.Wordprocessing.HorizontalRelativePositionValues horizontalRelativePosition = DocumentFormat.OpenXml.Drawing.Wordprocessing.HorizontalRelativePositionValues.Margin)
        {
            switch (wrapTextType)
            {
                case WordWrappingTextType.Inline:
                    return CreateInlineImage(imageFileName, imageWidthEMU, imageHeightEMU, idPart);
                case WordWrappingTextType.Behind:
                    return CreateWrapTextBehindImage(imageFileName, imageWidthEMU, imageHeightEMU, idPart, horizontalAlignment, horizontalRelativePosition);
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Builds a paragraph with one run containing an inline DrawingML picture sized
        /// imageWidthEMU by imageHeightEMU, and writes that size to both the inline extent and the
        /// shape transform. The blip refers to the image by the relationship id idPart, so that id
        /// must come from the part that will contain the paragraph. Stretch with FillRectangle
        /// scales the picture to fill these bounds, and NoChangeAspect asks Word to keep the ratio
        /// when the picture is resized by hand.
        /// </summary>
        private static Paragraph CreateInlineImage(string imageFileName, long imageWidthEMU, long imageHeightEMU, string idPart)
        {
            var infoList = new DocumentFormat.OpenXml.Wordprocessing.Drawing(
                    new DocumentFormat.OpenXml.Drawing.Wordprocessing.Inline(
                        new DocumentFormat.OpenXml.Drawing.Wordprocessing.Extent() { Cx = imageWidthEMU, Cy = imageHeightEMU },
                        new DocumentFormat.OpenXml.Drawing.Wordprocessing.EffectExtent()
                        {
                            LeftEdge = 19050L,
                            TopEdge = 0L,
                            RightEdge = 9525L,
                            BottomEdge = 0L
                        },
                        new DocumentFormat.OpenXml.Drawing.Wordprocessing.DocProperties()
                        {
                            Id = (UInt32Value)1U,
                            Name = "Inline Text Wrapping Picture",
                            Description = imageFileName
                        },
                        new DocumentFormat.OpenXml.Drawing.Wordprocessing.NonVisualGraphicFrameDrawingProperties(new DocumentFormat.OpenXml.Drawing.GraphicFrameLocks { NoChangeAspect = true }),
                        new DocumentFormat.OpenXml.Drawing.Graphic(
                            new DocumentFormat.OpenXml.Drawing.GraphicData(
                            new DocumentFormat.OpenXml.Drawing.Pictures.Picture(
                                    new DocumentFormat.OpenXml.Drawing.Pictures.NonVisualPictureProperties(
                                        new DocumentFormat.OpenXml.Drawing.Pictures.NonVisualDrawingProperties()
                                        {
                                            Id = (UInt32Value)0U,
                                            Name = imageFileName
                                        },
                                        new DocumentFormat.OpenXml.Drawing.Pictures.NonVisualPictureDrawingProperties()),
                                    new DocumentFormat.OpenXml.Drawing.Pictures.BlipFill(
                                        new DocumentFormat.OpenXml.Drawing.Blip() { Embed = idPart },
                                        new DocumentFormat.OpenXml.Drawing.Stretch(new DocumentFormat.OpenXml.Drawing.FillRectangle())),
                                    new DocumentFormat.OpenXml.Drawing.Pictures.ShapeProperties(
                                        new DocumentFormat.OpenXml.Drawing.Transform2D(
                                            new DocumentFormat.OpenXml.Drawing.Offset() { X = 0L, Y = 0L },
                                            new DocumentFormat.OpenXml.Drawing.Extents() { Cx = imageWidthEMU, Cy = imageHeightEMU }),
                                            new DocumentFormat.OpenXml.Drawing.PresetGeometry(new DocumentFormat.OpenXml.Drawing.AdjustValueList()) { Preset = DocumentFormat.OpenXml.Drawing.ShapeTypeValues.Rectangle }))
                            ) { Uri = "http://schemas.openxmlformats.org/drawingml/2006/picture" }))
                        {
                            // Zero distances leave no extra space between the inline picture and
                            // the surrounding text.
                            DistanceFromTop = (UInt32Value)0U,
                            DistanceFromBottom = (UInt32Value)0U,
                            DistanceFromLeft = (UInt32Value)0U,
                            DistanceFromRight = (UInt32Value)0U,
                        });

            // The image paragraph is centred by default; CreateImageElement replaces these
            // properties when a Style is given.
            var element =
                    new DocumentFormat.OpenXml.Wordprocessing.Paragraph(
                        new ParagraphProperties(new Justification { Val = JustificationValues.Center }),
                        new DocumentFormat.OpenXml.Wordprocessing.Run(
                            infoList)
                        );
            return element;
        }
        #endregion Images
    }
}
