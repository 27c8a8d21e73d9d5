/*
 * Parses a report template XML string into a WordTemplate tree. ReadWordTemplate checks for the
 * WordTemplate root, then reads a Styles block and a Sturcture block, in that order. Each reader
 * method starts on its element's start tag and returns with the reader past the end tag and on the
 * next content node. This lets the methods call one another recursively over one shared XmlReader.
 * Tag names are matched against WordXMLAttributes names, and ConvertToWordElementType maps them to
 * the element types stored in the tree. WordTableData is a separate holder for table column
 * headers and rows of cell text.
 */
using FENROBEX.CommonUI.Enums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace FENROBEX.CommonUI.Data.Investigation.Export
{
    #region Nested Class

    /// <summary>
    /// Holds a table as column header strings plus rows, where each row is a list of cell strings.
    /// </summary>
    public class WordTableData
    {
        #region Auto-Property

        public List<string> ColumnsHeaders { get; set; }

        public List<List<string>> DataRows { get; set; }

        #endregion

        #region CTor

        /// <summary>
        /// Both lists start empty rather than null, so callers can add to them directly.
        /// </summary>
        public WordTableData() 
        {
            this.ColumnsHeaders = new List<string>();
            this.DataRows = new List<List<string>>();
        }

        #endregion
    }


    #endregion

    /// <summary>
    /// Stateless parser. All of its state lives in the XmlReader passed between the private
    /// methods.
    /// </summary>
    public static class WordTemplateXMLUtility
    {
        #region Nested Enum
      
        /// <summary>
        /// Member names double as XML tag names, because the parser compares tags with ToString()
        /// and Enum.TryParse, so renaming a member changes which tag it accepts. The tag matching
        /// is case-sensitive, and Sturcture must be spelled exactly that way in the XML.
        /// </summary>
        private enum WordXMLAttributes
        {
            WordTemplate,
            Styles,
            Style,
            Name,
            FontSize,
            FontWeight,
            Foreground,
            Alignment,
            RightToLeftText,
            WordStyle,
            Sturcture,
            Header,
            Text,
            TextBox,
            TextBlock,
            TextBlockItem,
            Indentation,
            Content,
            Image,
            High,
            Height,
            Width,
            WrapText,
            Footer,
            PageBreak,
            EmptyRows,
            Chart,
            Widget,
            WidgetSettings,
            Mode,
            Wrapping, 
            ChartNumber,
            ChartLayout,
            WidgetLayout,
            View,
            ViewImage,
            ViewNumber,
            None,
            PageNumber,
            TableOfContents,
            PlotLayoutSettings,
            TableLayoutSettings,
            TrendSummarySettings,
            PhasorLayoutSettings,
            HeaderTextStyle,
            BodyTextStyle,
            HeaderBackgroundColor,
            BodyBackgroundColor,
            ShowOutsideBorder,
            ShowInsideHorizontalBorder,
            ShowInsideVerticalBorder,
            Table,
            HeaderRow,
            Row,
            Cell,
            ColSpan,
            SectionBreak,
            SectionDirection,
            SectionOrientation,
            SectionMargins,
            TopMargin,
            BottomMargin,
            LeftMargin,
            RightMargin,
            MarginFromTop,
            MarginFromBottom,
            HorizontalRelativePosition,
            ImageSizeType,
            EventTypeToFilterBy
        }
      

        #endregion

        /// <summary>
        /// Throws FormatException when the root or the first two child elements are not the
        /// expected ones. Styles must come before Sturcture, because each step starts where the one
        /// before it left the reader.
        /// </summary>
        public static WordTemplate ReadWordTemplate(string wordTemplateXML)
        {
            var wordTemplate = new WordTemplate();
            using (var reader = XmlReader.Create(new StringReader(wordTemplateXML)))
            {
                // The first Read plus MoveToContent skips an XML declaration, comments and
                // whitespace, leaving the reader on the root element.
                reader.Read();
                reader.MoveToContent();

                if (reader.Name != WordXMLAttributes.WordTemplate.ToString())
                {
                    throw new FormatException("The root record of the xml is invalid. The root Record should be 'WordTemplate'");
                }

                reader.ReadStartElement(WordXMLAttributes.WordTemplate.ToString());
                reader.MoveToContent();

                // ReadStyles returns with the reader on the next sibling, which ReadStructure then
                // requires to be Sturcture.
                wordTemplate.StylesMap = ReadStyles(reader);

                //start reading the structure
                ReadStructure(reader, wordTemplate);

                //end reading the complete object
                reader.ReadEndElement();
                // After the root end tag there is no more content, so this leaves the reader at
                // the end of the input.
                reader.MoveToContent();
            }
            return wordTemplate;
        }

        /// <summary>
        /// Reads &lt;Styles&gt;&lt;Style
        /// Name="..."&gt;&lt;Prop&gt;value&lt;/Prop&gt;...&lt;/Style&gt;...&lt;/Styles&gt;. Each
        /// child of a Style becomes a property named after its tag, with its text as the value. A
        /// self-closing &lt;Styles/&gt; gives an empty map.
        /// </summary>
        private static Dictionary<string, WordStyle> ReadStyles(XmlReader reader)
        {
            if (reader.Name != WordXMLAttributes.Styles.ToString())
            {
                throw new FormatException("The expected record of the xml is invalid. The root Record should be 'Styles'");
            }

            // An empty element has no separate end tag, so ReadStartElement/ReadEndElement cannot
            // be used here. A single Read moves past it.
            if (reader.IsEmptyElement)
            {
                reader.Read();
                reader.MoveToContent();
                return new Dictionary<string, WordStyle>();
            }

            reader.ReadStartElement(WordXMLAttributes.Styles.ToString());
            reader.MoveToContent();

            // The loop runs while the current node is a Style start tag and stops at the </Styles>
            // end tag.
            var stylesMap = new Dictionary<string, WordStyle>();

            //start reading the styles elements
            while (reader.IsStartElement(WordXMLAttributes.Style.ToString()))
            {
                //reading the style name (attribute)
                reader.MoveToFirstAttribute();
                // MoveToContent on an attribute node returns the reader to the owning Style
                // element. The name is then read with GetAttribute, which does not move the
                // reader. A missing Name attribute gives a null name.
                reader.MoveToContent();

                string name = reader.GetAttribute(WordXMLAttributes.Name.ToString());
                reader.MoveToContent();
                //end reading the name

                // read the style properties
                reader.ReadStartElement(WordXMLAttributes.Style.ToString());
                reader.MoveToContent();

                // Only the style built from the element's properties is stored in the map.
                WordStyle ltrStyle = new WordStyle(name);

                var rtlStyle = new WordStyle(name + "_RTL");
                //start reading the style properties
                while (reader.Name != WordXMLAttributes.Style.ToString())
                {
                    // Reads child elements until the reader reaches the </Style> end tag.
                    // ReadElementString expects each property element to hold only text, for
                    // example <FontSize>12</FontSize> gives the property FontSize = "12".
                    string propertyName = reader.Name;
                    string propertyValue = reader.ReadElementString();

                    ltrStyle.AddStyleProperty(propertyName, propertyValue); 
                    
                    reader.MoveToContent();
                }

                // Consumes </Style>, leaving the reader on the next Style or on </Styles>.
                reader.ReadEndElement();
                reader.MoveToContent();
                //end reading the style properties

                stylesMap[ltrStyle.Name] = ltrStyle;
            }

            // end reading the styles
            reader.ReadEndElement();
            // The map uses indexer assignment, so a second Style with the same name replaces the
            // first.
            reader.MoveToContent();

            return stylesMap;
        }

        /// <summary>
        /// Walks the children of Sturcture until its end tag. Header and Footer go to their own
        /// template properties, and a later one replaces an earlier one. Every other element is
        /// appended to DocumentStructure in file order.
        /// </summary>
        private static void ReadStructure(XmlReader reader, WordTemplate wordTemplate)
        {
            if (reader.Name != WordXMLAttributes.Sturcture.ToString())
            {
                throw new FormatException("The expected record of the xml is invalid. The root Record should be 'Sturcture'");
            }

            reader.ReadStartElement(WordXMLAttributes.Sturcture.ToString());
            reader.MoveToContent();

            // Replaces any earlier list, so the structure is always rebuilt from this XML only.
            wordTemplate.DocumentStructure = new List<WordElementBase>();

            // The loop stops at the </Sturcture> end tag, whose name equals the opening tag's
            // name.
            while (reader.Name != WordXMLAttributes.Sturcture.ToString())
            {
                // Skips nodes whose names are not WordXMLAttributes members, so unknown tags are
                // passed over rather than rejected.
                WordXMLAttributes nextNodeType = ScanToNextValidNode(reader);
                switch (nextNodeType)
                {
                    case WordXMLAttributes.Header:
                        wordTemplate.Header = ReadContainerElement(reader, nextNodeType);
                        break;
                    case WordXMLAttributes.Footer:
                        wordTemplate.Footer = ReadContainerElement(reader, nextNodeType);
                        break;
                    // These tags are read as containers at the top level, so their children can
                    // include further nested elements.
                    case WordXMLAttributes.TextBlock:
                    case WordXMLAttributes.Chart:
                    case WordXMLAttributes.Widget:
                    case WordXMLAttributes.WidgetSettings:
                    case WordXMLAttributes.WidgetLayout:
                    case WordXMLAttributes.View:
                    case WordXMLAttributes.Table:
                        wordTemplate.DocumentStructure.Add(ReadContainerElement(reader, nextNodeType));
                        break;
                    // Section breaks have their own reader because only SectionDirection and
                    // SectionOrientation are treated as properties there.
                    case WordXMLAttributes.SectionBreak:
                        wordTemplate.DocumentStructure.Add(ReadSectionBreak(reader, nextNodeType));
                        break;
                    // Everything else is read as a leaf. At the top level this includes
                    // ChartLayout, which is a container when nested. Tags ReadBasicElement does
                    // not list, such as None, throw NotSupportedException.
                    default:
                        wordTemplate.DocumentStructure.Add(ReadBasicElement(reader, nextNodeType));
                        break;
                }
            }

            reader.ReadEndElement();
            reader.MoveToContent();
        }

        /// <summary>
        /// Advances node by node until the current name parses as a WordXMLAttributes member, then
        /// returns that member without consuming the node. End tags count too, so the result can be
        /// the closing tag of the element being read.
        /// </summary>
        private static WordXMLAttributes ScanToNextValidNode(XmlReader reader)
        {
            WordXMLAttributes nodeType = WordXMLAttributes.None;

            bool valid = false;
            while (!valid)
            {
                // Enum.TryParse also accepts numeric text and comma-separated member names, but
                // XML element names cannot take either form.
                if (Enum.TryParse<WordXMLAttributes>(reader.Name, out nodeType))
                {
                    valid = true;
                }
                else
                {
                    reader.Read();
                    reader.MoveToContent(); 
                }
            }

            return nodeType;
        }

        /// <summary>
        /// Reads one container element recursively. Listed property tags become name/value
        /// properties, listed container tags recurse, and anything else is read as a leaf child.
        /// Children are added in file order.
        /// </summary>
        private static ContainerElement ReadContainerElement(XmlReader reader, WordXMLAttributes nodeType)
        {
            var containerElement = new ContainerElement(ConvertToWordElementType(nodeType));

            // A self-closing container such as <Header/> gives an element with no properties or
            // children.
            if (reader.IsEmptyElement)
            {
                reader.Read();
                reader.MoveToContent();
                return containerElement;
            }

            reader.ReadStartElement(nodeType.ToString());
            reader.MoveToContent();

            // Loops until the reader reaches the end tag whose name matches this container's tag.
            while (reader.Name != nodeType.ToString())
            {
                WordXMLAttributes nextNodeType = ScanToNextValidNode(reader);
                switch (nextNodeType)
                {
                    // Inside a container these tags are simple text properties, for example
                    // <ChartNumber>2</ChartNumber> adds the property ChartNumber = "2". This takes
                    // priority over any leaf handling the same tag has in ReadBasicElement.
                    case WordXMLAttributes.Style:
                    case WordXMLAttributes.Indentation:
                    case WordXMLAttributes.ChartNumber:
                    case WordXMLAttributes.ViewNumber:
                    case WordXMLAttributes.MarginFromTop:
                    case WordXMLAttributes.MarginFromBottom:
                    case WordXMLAttributes.HorizontalRelativePosition:
                    case WordXMLAttributes.ImageSizeType:
                    case WordXMLAttributes.EventTypeToFilterBy:
                        //We can use a fixed list of attributes since we know it is a closed list.
                        string name = reader.Name;
                        string value = reader.ReadElementString();
                        containerElement.AddProperty(name, value);

                        reader.MoveToContent();
                        break;
                    // Nested containers. WidgetSettings is not listed here, so a nested
                    // WidgetSettings is read as a leaf with properties, while at the top level it
                    // is a container.
                    case WordXMLAttributes.TextBlock:
                    case WordXMLAttributes.Chart:
                    case WordXMLAttributes.ChartLayout:
                    case WordXMLAttributes.WidgetLayout:
                    case WordXMLAttributes.Table:
                    case WordXMLAttributes.HeaderRow:
                    case WordXMLAttributes.Row:
                        containerElement.AddElement(ReadContainerElement(reader, nextNodeType));
                        break;
                    case WordXMLAttributes.SectionBreak:
                        containerElement.AddElement(ReadSectionBreak(reader, nextNodeType));
                        break;
                    // Unlisted tags go to ReadBasicElement, which throws NotSupportedException for
                    // tags it does not handle.
                    default:
                        containerElement.AddElement(ReadBasicElement(reader, nextNodeType));
                        break;
                }
            }

            reader.ReadEndElement();
            reader.MoveToContent();

            return containerElement;
        }

        /// <summary>
        /// Reads a SectionBreak. SectionDirection and SectionOrientation become text properties,
        /// and every other child, such as SectionMargins, becomes a leaf child element. A
        /// self-closing &lt;SectionBreak/&gt; gives an empty element.
        /// </summary>
        private static ContainerElement ReadSectionBreak(XmlReader reader, WordXMLAttributes sectionBreak)
        {
            var containerElement = new ContainerElement(ConvertToWordElementType(sectionBreak));

            if (reader.IsEmptyElement)
            {
                reader.Read();
                reader.MoveToContent();
                return containerElement;
            }

            reader.ReadStartElement(sectionBreak.ToString());
            reader.MoveToContent();

            while (reader.Name != sectionBreak.ToString())
            {
                WordXMLAttributes nextNodeType = ScanToNextValidNode(reader);
                switch (nextNodeType)
                {
                    // For example <SectionOrientation>Landscape</SectionOrientation> adds the
                    // property SectionOrientation = "Landscape".
                    case WordXMLAttributes.SectionDirection:
                    case WordXMLAttributes.SectionOrientation:
                        string name = reader.Name;
                        string value = reader.ReadElementString();
                        containerElement.AddProperty(name, value);

                        reader.MoveToContent();
                        break;
                    // SectionMargins has its own label but shares the default path.
                    // ReadBasicElement reads it as an element whose children, such as TopMargin,
                    // become text properties.
                    case WordXMLAttributes.SectionMargins:
                    default:
                        containerElement.AddElement(ReadBasicElement(reader, nextNodeType)); 
                        break;
                 
                }
            }

            reader.ReadEndElement();
            reader.MoveToContent();

            return containerElement;
        }

        /// <summary>
        /// Picks the leaf reader by tag. Tags with text child properties, self-closing tags and
        /// table cells each have their own path. Any other tag throws NotSupportedException, which
        /// stops the whole parse.
        /// </summary>
        private static WordElementBase ReadBasicElement(XmlReader reader, WordXMLAttributes nextNodeType)
        {
            WordElementBase element = null;

            // WidgetSettings, ChartLayout and WidgetLayout appear here and also in the container
            // lists. Which reader handles them depends on where the tag sits, because callers
            // check their own lists first.
            switch (nextNodeType)
            {
                case WordXMLAttributes.Text:
                case WordXMLAttributes.TextBox:
                case WordXMLAttributes.TextBlockItem:
                case WordXMLAttributes.Image:
                case WordXMLAttributes.EmptyRows:
                case WordXMLAttributes.WidgetSettings:
                case WordXMLAttributes.ChartLayout:
                case WordXMLAttributes.WidgetLayout:
                case WordXMLAttributes.ViewImage:
                case WordXMLAttributes.PageNumber:
                case WordXMLAttributes.PlotLayoutSettings:
                case WordXMLAttributes.TableLayoutSettings:
                case WordXMLAttributes.TrendSummarySettings:
                case WordXMLAttributes.PhasorLayoutSettings:
                case WordXMLAttributes.SectionMargins:
                    element = ReadElementWithProperties(reader, nextNodeType);
                    break;
                // These are read as bare markers with no content.
                case WordXMLAttributes.PageBreak:
                case WordXMLAttributes.TableOfContents:
                case WordXMLAttributes.SectionDirection:
                case WordXMLAttributes.SectionOrientation:
                case WordXMLAttributes.TopMargin:
                case WordXMLAttributes.BottomMargin:
                case WordXMLAttributes.LeftMargin:
                case WordXMLAttributes.RightMargin:
                case WordXMLAttributes.ImageSizeType:
                    element = ReadElementWithoutProperties(reader, nextNodeType);
                    break;
                case WordXMLAttributes.Cell:
                    element = ReadCellElement(reader, nextNodeType);
                    break;
                // Also reached for tags that parse as members but have no reader, such as None or
                // Name.
                default:
                    throw new NotSupportedException("Unsupported element type: " + nextNodeType.ToString());
            }

            return element;
        }

        /// <summary>
        /// Creates an element of the mapped type, then steps the reader forward once. Tags with no
        /// mapping, such as TopMargin, get the type None.
        /// </summary>
        private static WordElementBase ReadElementWithoutProperties(XmlReader reader, WordXMLAttributes nextNodeType)
        {
            var element = new WordElementBase(ConvertToWordElementType(nextNodeType));

            // One Read consumes a self-closing tag such as <PageBreak/> completely. This path
            // therefore expects the element to have no content or end tag.
            reader.Read();
            reader.MoveToContent();

            return element;
        }

        /// <summary>
        /// Reads &lt;Tag&gt;&lt;Prop&gt;value&lt;/Prop&gt;...&lt;/Tag&gt;, storing each child's tag
        /// and text as a property. A self-closing tag gives an element with no properties.
        /// </summary>
        private static WordElementBase ReadElementWithProperties(XmlReader reader, WordXMLAttributes nextNodeType)
        {
            var element = new WordElementBase(ConvertToWordElementType(nextNodeType));

            if (reader.IsEmptyElement)
            {
                reader.Read();
                reader.MoveToContent();
                return element;
            }
            //reads the enclosing element i.e. <Image>
            reader.ReadStartElement(nextNodeType.ToString());
            reader.MoveToContent();

            //reads the properties of the element i.e. <Height>......</Height>
            while (reader.Name != nextNodeType.ToString())
            {
                // Runs until the reader reaches this element's end tag. Each child must contain
                // only text, because ReadElementString throws on nested elements.
                string name = reader.Name;
                string value = reader.ReadElementString();
                element.AddProperty(name, value);

                reader.MoveToContent();

            }

            //end reading the element
            reader.ReadEndElement();
            reader.MoveToContent();

            return element;
        }

        /// <summary>
        /// Reads &lt;Cell ColSpan="2" Style="s"&gt;text&lt;/Cell&gt; into ColSpan, Style and
        /// Content properties. Attributes are optional, and an empty cell gives Content = "".
        /// </summary>
        private static WordElementBase ReadCellElement(XmlReader reader, WordXMLAttributes nextNodeType)
        {
            var element = new WordElementBase(ConvertToWordElementType(nextNodeType));
            // The attribute names are WordXMLAttributes members, but they are stored under the
            // matching WordElementPropertyType names, so later code reads them like properties
            // declared as elements.
            if (reader.HasAttributes)
            {
                if (reader.MoveToAttribute(WordXMLAttributes.ColSpan.ToString()))
                {
                    // ReadAttributeValue moves onto the attribute's text node, whose Value is the
                    // attribute text.
                    reader.ReadAttributeValue();
                    var colSpan = reader.Value;
                    //little hack - we reuse this enum because is same as when we declare property inside the report
                    element.AddProperty(WordElementPropertyType.ColSpan.ToString(), colSpan);
                }

                if (reader.MoveToAttribute(WordXMLAttributes.Style.ToString()))
                {
                    reader.ReadAttributeValue();
                    string styleName = reader.Value;
                    //little hack - we reuse this enum because is same as when we declare property inside the report
                    element.AddProperty(WordElementPropertyType.Style.ToString(), styleName);
                }

                // ReadElementString must start on the element node, not on an attribute, so the
                // reader is moved back before reading the text.
                reader.MoveToElement(); //Moves the reader back to the element node.             
            }

            // Reads the cell text and consumes the end tag in one call. It throws if the cell
            // contains child elements.
            string content = reader.ReadElementString(); 
            reader.MoveToContent();
            element.AddProperty(WordElementPropertyType.Content.ToString(), content);

            return element;
        }

        /// <summary>
        /// Maps each tag to the WordElementType member with the same name. Property and margin
        /// tags, such as Style or TopMargin, have no entry and map to None.
        /// </summary>
        private static WordElementType ConvertToWordElementType(WordXMLAttributes wordXMLAttribute)
        {
            WordElementType type = WordElementType.None;

            switch (wordXMLAttribute)
            {
                case WordXMLAttributes.Header:
                    type = WordElementType.Header;
                    break;
                case WordXMLAttributes.Text:
                    type = WordElementType.Text;
                    break;
                case WordXMLAttributes.TextBlock:
                    type = WordElementType.TextBlock;
                    break;
                case WordXMLAttributes.TextBlockItem:
                    type = WordElementType.TextBlockItem;
                    break;
                case WordXMLAttributes.TextBox:
                    type = WordElementType.TextBox;
                    break;
                case WordXMLAttributes.Image:
                    type = WordElementType.Image;
                    break;
                case WordXMLAttributes.Footer:
                    type = WordElementType.Footer;
                    break;
                case WordXMLAttributes.PageBreak:
                    type = WordElementType.PageBreak;
                    break;
                case WordXMLAttributes.EmptyRows:
                    type = WordElementType.EmptyRows;
                    break;
                case WordXMLAttributes.Chart:
                    type = WordElementType.Chart;
                    break;
                case WordXMLAttributes.ChartLayout:
                    type = WordElementType.ChartLayout;
                    break;
                case WordXMLAttributes.Widget:
                    type = WordElementType.Widget;
                    break;
                case WordXMLAttributes.WidgetSettings:
                    type = WordElementType.WidgetSettings;
                    break;
                case WordXMLAttributes.Mode:
                    type = WordElementType.Mode;
                    break;
                case WordXMLAttributes.Wrapping:
                    type = WordElementType.Wrapping;
                    break;
                case WordXMLAttributes.WidgetLayout:
                    type = WordElementType.WidgetLayout;
                    break;
                case WordXMLAttributes.PlotLayoutSettings:
                    type = WordElementType.PlotLayoutSettings;
                    break;
                case WordXMLAttributes.TableLayoutSettings:
                    type = WordElementType.TableLayoutSettings;
                    break;
                case WordXMLAttributes.TrendSummarySettings:
                    type = WordElementType.TrendSummarySettings;
                    break;
                case WordXMLAttributes.PhasorLayoutSettings:
                    type = WordElementType.PhasorLayoutSettings;
                    break;
                case WordXMLAttributes.View:
                    type = WordElementType.View;
                    break;
                case WordXMLAttributes.ViewImage:
                    type = WordElementType.ViewImage;
                    break;
                case WordXMLAttributes.TableOfContents:
                    type = WordElementType.TableOfContents;
                    break;
                case WordXMLAttributes.PageNumber:
                    type = WordElementType.PageNumber;
                    break;
                case WordXMLAttributes.Table:
                    type = WordElementType.Table;
                    break;
                case WordXMLAttributes.HeaderRow:
                    type = WordElementType.HeaderRow;
                    break;
                case WordXMLAttributes.Row:
                    type = WordElementType.Row;
                    break;
                case WordXMLAttributes.Cell:
                    type = WordElementType.Cell;
                    break;
                case WordXMLAttributes.SectionBreak:
                    type = WordElementType.SectionBreak;
                    break;
                case WordXMLAttributes.SectionMargins:
                    type = WordElementType.SectionMargins;
                    break;
                case WordXMLAttributes.SectionDirection:
                    type = WordElementType.SectionDirection;
                    break;
                case WordXMLAttributes.SectionOrientation:
                    type = WordElementType.SectionOrientation;
                    break;
                    
                // None is also the result for Indentation, ChartNumber and ViewNumber, which are
                // only read as properties and never become elements.
                default:
                    type = WordElementType.None;
                    break;
            }

            return type;
        }
    }
}
