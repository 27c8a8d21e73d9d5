/*
 * Rebuilds chart data sources from XML, with the reader positioned inside a chart element. Each
 * chart reader creates its typed data source and sets its ID and display name. It then reads any
 * header elements for that chart kind and loops over the repeated item elements, passing each one
 * to a per-item reader and adding the result. The item readers expect elements in a fixed order:
 * an optional element is taken only when `reader.Name` matches at that point, and a required one
 * is read directly. After each element `MoveToContent` runs, so the next name check sees the next
 * element. Empty or unparsable required values throw `FormatException`, while semicolon-separated
 * point and time lists are parsed leniently.
 */
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Compression;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Enums;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.FTP;
using FENROBEX.PQZxml;
using TelroLor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO.Packaging;
using System.Linq;
using System.Windows.Media;
using System.Xml;

namespace FENROBEX.Client.Investigation.Utils
{
    public static partial class InvestigationXMLUtility
    {

        #region read measurement parameters chart data source
        /// <summary>
        /// Reads a measurement-parameters chart whose body is zero or more `ParameterDataSource`
        /// elements. With none, it returns a data source that only has its ID and name set. The
        /// loop stops at the first node that is not a `ParameterDataSource` start tag, which is
        /// normally the chart's end tag, and leaves that node for the caller.
        /// </summary>
        private static ChartDataSourceBase ReadMeasurementParametersChartDataSource(
            XmlReader reader
            , Guid chartID
            , ChartDisplayType chartType
            , string chartName
            , IDataService dataService)
        {
            MeasurementParametersChartDataSource chartDataSourceItem = new MeasurementParametersChartDataSource(chartType);
            chartDataSourceItem.ID = chartID;
            chartDataSourceItem.DisplayName = chartName;
            // `IsStartElement` first calls `MoveToContent`, so whitespace or comments between
            // items do not end the loop early.
            while (reader.IsStartElement(InvestigationXMLAttributes.ParameterDataSource.ToString()))//loop the closing tag of the chart
            {
                //ParameterDataSource
                reader.ReadStartElement(InvestigationXMLAttributes.ParameterDataSource.ToString());
                // Skips whitespace so the item reader starts directly on the first child element,
                // `ServerURL` or `CompID`.
                reader.MoveToContent();

                // The item reader must consume every child of `ParameterDataSource`. Any child it
                // leaves behind makes the following `ReadEndElement` throw an `XmlException`,
                // because the reader would not be on the end tag.
                MeasurementParameterDataSource dsItem = ReadMeasurementParameterDataSource(reader, dataService, chartType);
                chartDataSourceItem.AddDataSourceItem(dsItem);

                // Consumes `</ParameterDataSource>`. The `MoveToContent` after it positions the
                // reader for the next loop test.
                reader.ReadEndElement();
                reader.MoveToContent();
            }
            return chartDataSourceItem;
        }

        /// <summary>
        /// Reads one parameter item from children in this fixed order: `ServerURL`?, `CompID`,
        /// `Status`?, `Color`?, `IsVisible`?, `Parameter`, `Quantity`?, `Channel`?, `ChannelType`?,
        /// `ChannelName`?, `Units`?, `Feeder`, `FeederName`?, `CustomName`?, the two legend names
        /// (each optional), then the series data. An optional element that appears out of place is
        /// not recognised. The next required read then fails on it with an `XmlException`. The
        /// grid, energy and measurement chart readers all share this method.
        /// </summary>
        private static MeasurementParameterDataSource ReadMeasurementParameterDataSource(
            XmlReader reader
            , IDataService dataService
            , ChartDisplayType chartType)
        {
            // These initial values are the results when optional elements are absent: empty URL,
            // status NONE, no explicit color, visible, and null channel, channel type, channel
            // name, units and feeder name.
            Guid serverID = Guid.Empty;
            string serverURL = string.Empty;
            Guid compID = Guid.Empty;
            PQZStatus status = PQZStatus.NONE;
            MeasurementParameterBase measurementParameter = null;
            QuantityType? quntityType = null;
            uint? channel = null;
            ChannelTypeEnum? channelType = null;
            string channelName = null;
            UnitBase units = null;
            uint feeder = 0;
            string feederName = null;
            string customName = string.Empty;
            string relativeSeriesCustomLegendName = string.Empty;
            string cumulativeSeriesCustomLegendName = string.Empty;

            Color? color = null;
            bool isVisible = true;


            //ServerURL element
            if (reader.Name == InvestigationXMLAttributes.ServerURL.ToString())
            {
                // `ReadElementString(name)` checks the element name and returns its text. It
                // throws if the element contains child elements.
                serverURL = reader.ReadElementString(InvestigationXMLAttributes.ServerURL.ToString()); reader.MoveToContent();
            }

            //CompID element
            string strCompID = reader.ReadElementString(InvestigationXMLAttributes.CompID.ToString()); reader.MoveToContent();
            if (string.IsNullOrEmpty(strCompID))
            {
                throw new FormatException("Component ID value is missing");
            }
            compID = new Guid(strCompID);

            //Status element
            if (reader.Name == InvestigationXMLAttributes.Status.ToString())
            {
                string statusStr = reader.ReadElementString(InvestigationXMLAttributes.Status.ToString()); reader.MoveToContent();
                // `Enum.TryParse` is case-sensitive here and also accepts a plain number such as
                // "3", even one that matches no defined `PQZStatus` member.
                if (string.IsNullOrEmpty(statusStr) || !Enum.TryParse<PQZStatus>(statusStr, out status))
                {
                    throw new FormatException("Status type element is missing");
                }
            }

            //Color element
            if (reader.Name == InvestigationXMLAttributes.Color.ToString())
            {
                string strcolor = reader.ReadElementString(InvestigationXMLAttributes.Color.ToString()); reader.MoveToContent();

                if (string.IsNullOrEmpty(strcolor))
                {
                    throw new FormatException("Color type element is missing");
                }
                // The WPF converter accepts named colors such as "Red" and hex forms such as
                // "#FF336699". Text it cannot recognise makes the conversion throw instead of
                // leaving the color null.
                color = (Color)ColorConverter.ConvertFromString(strcolor);
            }

            //IsVisible element
            if (reader.Name == InvestigationXMLAttributes.IsVisible.ToString())
            {
                string isVisibleStr = reader.ReadElementString(InvestigationXMLAttributes.IsVisible.ToString()); reader.MoveToContent();
                // `bool.TryParse` accepts only "true" or "false", in any letter case, with
                // surrounding spaces allowed. "1" or "yes" therefore throws here.
                if (string.IsNullOrEmpty(isVisibleStr) || !bool.TryParse(isVisibleStr, out isVisible))
                {
                    throw new FormatException("IsVisible type element is missing");
                }
            }

            //Parameter element
            reader.ReadStartElement(InvestigationXMLAttributes.Parameter.ToString());
            reader.MoveToContent();

            // The call must leave the reader on `</Parameter>`, or the `ReadEndElement` that
            // follows throws.
            measurementParameter = PQZxmlReader.ReadMeasurementParameterIDWithoutSplit(reader, null);

            reader.ReadEndElement(); reader.MoveToContent();

            // read Quantity element  
            if (reader.Name == InvestigationXMLAttributes.Quantity.ToString())
            {
                string strQuntityType = reader.ReadElementString(InvestigationXMLAttributes.Quantity.ToString()); reader.MoveToContent();
                QuantityType qType;
                // A present but empty or unknown `Quantity` is an error, while an absent one
                // leaves `quntityType` null.
                if (string.IsNullOrEmpty(strQuntityType) || !Enum.TryParse<QuantityType>(strQuntityType, out qType))
                {
                    throw new FormatException("Quantity type element is missing");
                }
                quntityType = qType;
            }

            // read Channel element  
            if (reader.Name == InvestigationXMLAttributes.Channel.ToString())
            {
                var strChannel = reader.ReadElementString(InvestigationXMLAttributes.Channel.ToString()); reader.MoveToContent();
                if (string.IsNullOrEmpty(strChannel))
                {
                    throw new FormatException("Channel element is missing");
                }

                uint ch;
                // `uint.TryParse` rejects negatives and values above 4294967295. For example, "-1"
                // reaches the throw below, and "3" gives channel 3.
                if (uint.TryParse(strChannel, out ch))
                {
                    channel = ch;
                }
                else
                {
                    throw new FormatException("Can't convert to uint type :" + strChannel);
                }
            }

            // read ChannelType element  
            if (reader.Name == InvestigationXMLAttributes.ChannelType.ToString())
            {
                string strChannelType = reader.ReadElementString(InvestigationXMLAttributes.ChannelType.ToString()); reader.MoveToContent();
                ChannelTypeEnum chType;
                if (string.IsNullOrEmpty(strChannelType) || !Enum.TryParse<ChannelTypeEnum>(strChannelType, out chType))
                {
                    throw new FormatException("Channel type element is missing");
                }
                channelType = chType;
            }

            // read ChannelName  element 
            if (reader.Name == InvestigationXMLAttributes.ChannelName.ToString())
            {
                channelName = reader.ReadElementString(InvestigationXMLAttributes.ChannelName.ToString()); reader.MoveToContent();
            }


            //read Units element  
            if (reader.Name == InvestigationXMLAttributes.Units.ToString())
            {
                string strUnitName = reader.ReadElementString(InvestigationXMLAttributes.Units.ToString()); reader.MoveToContent();
                UnitsEnum stdUnit;
                // An empty or unrecognised unit name is not an error: it becomes a `CustomUnit`
                // holding the raw text. For example, an empty `Units` element yields
                // `CustomUnit("")`, while a `UnitsEnum` member name yields `StandartUnits`.
                if (string.IsNullOrEmpty(strUnitName) || !Enum.TryParse<UnitsEnum>(strUnitName, out stdUnit))
                {
                    //custom unit
                    units = new CustomUnit(strUnitName);
                }
                else
                {
                    units = new StandartUnits(stdUnit);
                }
            }

            // read feeder element
            string strFeeder = reader.ReadElementString(InvestigationXMLAttributes.Feeder.ToString()); reader.MoveToContent();
            if (string.IsNullOrEmpty(strFeeder))
            {
                throw new FormatException("feeder element is missing");
            }

            uint fNum;
            // Same range rule as `Channel`. The value is stored as a plain `uint`, so a parsed 0
            // and an absent feeder cannot both happen, because absence already threw above.
            if (uint.TryParse(strFeeder, out fNum))
            {
                feeder = fNum;
            }
            else
            {
                throw new FormatException("Can't convert to uint type :" + strFeeder);
            }

            if (reader.Name == InvestigationXMLAttributes.FeederName.ToString())
            {
                feederName = reader.ReadElementString(InvestigationXMLAttributes.FeederName.ToString()); reader.MoveToContent();
            }

            // read CustomName element  
            if (reader.Name == InvestigationXMLAttributes.CustomName.ToString())
            {
                customName = reader.ReadElementString(InvestigationXMLAttributes.CustomName.ToString()); reader.MoveToContent();
            }

            // read RelativeSeriesCustomLegendName element
            if (reader.Name == InvestigationXMLAttributes.RelativeSeriesCustomLegendName.ToString())
            {
                relativeSeriesCustomLegendName = reader.ReadElementString(InvestigationXMLAttributes.RelativeSeriesCustomLegendName.ToString()); reader.MoveToContent();
            }

            // read CumulativeSeriesCustomLegendName element
            if (reader.Name == InvestigationXMLAttributes.CumulativeSeriesCustomLegendName.ToString())
            {
                cumulativeSeriesCustomLegendName = reader.ReadElementString(InvestigationXMLAttributes.CumulativeSeriesCustomLegendName.ToString()); reader.MoveToContent();
            }


            //read ParameterData element
            IItemData itemData = ReadMeasurementParameterData(reader, chartType);

            // Nullable values are copied as read, so an absent `Channel`, `ChannelType` or `Units`
            // stays null on the descriptor.
            var paramDescriptor = new ParameterDescriptor();
            paramDescriptor.Channel = channel;
            paramDescriptor.ChannelType = channelType;
            paramDescriptor.ChannelName = channelName;
            paramDescriptor.CustomUnits = units;
            paramDescriptor.Feeder = feeder;
            paramDescriptor.FeederName = feederName;
            paramDescriptor.CustomName = customName;
            paramDescriptor.RelativeSeriesCustomLegendName = relativeSeriesCustomLegendName;
            paramDescriptor.CumulativeSeriesCustomLegendName = cumulativeSeriesCustomLegendName;

            // Quantity is read as nullable; when it is absent the enum default is passed on.
            MeasurementParameterDataSource ds = new MeasurementParameterDataSource(serverURL, compID, measurementParameter, quntityType.GetValueOrDefault(), paramDescriptor, color, isVisible);
            // `Data` and `Status` are not constructor arguments, so they are set after
            // construction.
            ds.Data = itemData;
            ds.Status = status;
            return ds;
        }

        /// <summary>
        /// Dispatches on the current element name to one of four data shapes: `SeriesData`,
        /// `StatisticsData`, `CyclicHistogramData` or `SummaryData`. If none matches, nothing is
        /// consumed and null is returned, leaving the reader on that element for the caller.
        /// </summary>
        private static IItemData ReadMeasurementParameterData(XmlReader reader, ChartDisplayType chartType)
        {
            IItemData item = null;
            // With status reading on, point strings hold value;status pairs. Otherwise every token
            // is a value.
            bool readPointStatus = chartType == ChartDisplayType.Scatter; //In the Wave form View (Scatter Chart) the points read with data value status.
            #region SeriesData element
            if (reader.Name == InvestigationXMLAttributes.SeriesData.ToString())
            {
                reader.ReadStartElement(InvestigationXMLAttributes.SeriesData.ToString()); reader.MoveToContent();
                // `GalleryType` is the mandatory first child of `SeriesData`. A missing or
                // unparsable value throws before any points are read.
                string galleryTypeStr = reader.ReadElementString(InvestigationXMLAttributes.GalleryType.ToString()); reader.MoveToContent();
                GalleryType galleryType;
                if (string.IsNullOrEmpty(galleryTypeStr) || !Enum.TryParse<GalleryType>(galleryTypeStr, out galleryType))
                {
                    throw new FormatException("Gallery type element is missing");
                }

                // The list stays null when the `Points` element is absent. An empty `Points`
                // element instead gives an empty list.
                List<Point> points = null;
                if (reader.Name == InvestigationXMLAttributes.Points.ToString())
                {
                    string pointsStr = reader.ReadElementString(InvestigationXMLAttributes.Points.ToString()); reader.MoveToContent();

                    points = ParsePointsFromString(pointsStr, readPointStatus);
                }

                List<Point> maxPoints = null;
                if (reader.Name == InvestigationXMLAttributes.MaxPoints.ToString())
                {
                    string pointsStr = reader.ReadElementString(InvestigationXMLAttributes.MaxPoints.ToString()); reader.MoveToContent();

                    maxPoints = ParsePointsFromString(pointsStr, readPointStatus);
                }

                // `Nominal` is read after both point lists and before `</SeriesData>`, so the
                // element order inside `SeriesData` is `GalleryType`, `Points`?, `MaxPoints`?,
                // `Nominal`.
                float nominal = ReadFloat(reader, InvestigationXMLAttributes.Nominal);

                reader.ReadEndElement(); reader.MoveToContent();

                // The fully qualified name selects the `CommonUI` `SeriesData` type and avoids any
                // clash with other imported namespaces.
                FENROBEX.CommonUI.Data.SeriesData data = new FENROBEX.CommonUI.Data.SeriesData(galleryType);

                data.AssignData(points, maxPoints, false, 2000, null);

                data.Nominal = nominal;
                item = data;
            }
            #endregion SeriesData element
            #region StatisticsData element
            else if (reader.Name == InvestigationXMLAttributes.StatisticsData.ToString())
            {
                //StatisticsData can be empty 4/23/2017 TFS555428
                if (reader.IsEmptyElement)
                {
                    // A self-closing `<StatisticsData/>` has no end tag, so the start/end pair in
                    // the other branch would fail on it. A single `Read` steps past it and `item`
                    // stays null.
                    reader.Read(); reader.MoveToContent();
                }
                else
                {
                    reader.ReadStartElement(InvestigationXMLAttributes.StatisticsData.ToString()); reader.MoveToContent();
                    item = ReadStatisticsData(reader);
                    reader.ReadEndElement(); reader.MoveToContent();
                }
            }
            #endregion StatisticsData element
            #region CyclicHistogramData
            else if (reader.Name == InvestigationXMLAttributes.CyclicHistogramData.ToString())
            {
                //CyclicHistogramData can be empty
                if (reader.IsEmptyElement)
                {
                    // Same handling as empty statistics data: the empty element is skipped and no
                    // item is produced.
                    reader.Read(); reader.MoveToContent();
                }
                else
                {
                    reader.ReadStartElement(InvestigationXMLAttributes.CyclicHistogramData.ToString()); reader.MoveToContent();
                    item = ReadCyclicHistogramData(reader);
                    reader.ReadEndElement(); reader.MoveToContent();
                }
            }
            #endregion CyclicHistogramData
            #region Summary data
            else if (reader.Name == InvestigationXMLAttributes.SummaryData.ToString())
            {
                //SummaryData can be empty
                if (reader.IsEmptyElement)
                {
                    // Same handling for an empty `SummaryData` element; the method then returns
                    // null.
                    reader.Read(); reader.MoveToContent();
                }
                else
                {
                    reader.ReadStartElement(InvestigationXMLAttributes.SummaryData.ToString()); reader.MoveToContent();
                    item = ReadSummaryData(reader);
                    reader.ReadEndElement(); reader.MoveToContent();
                }
            }
            #endregion Summary data
            return item;
        }

        /// <summary>
        /// Parses a semicolon-separated list of invariant-culture floats. The final token is never
        /// parsed, so the format expects a trailing ';'. For example, "1.5;2;3;" splits into four
        /// tokens and yields three points. In status mode, "1.5;Normal;2.0;Bad;" yields (1.5,
        /// Normal) and (2.0, Normal) if "Bad" is not a `DataValueStatus` name.
        /// </summary>
        private static List<Point> ParsePointsFromString(string pointsStr, bool readPointStatus)
        {
            List<Point> points = new List<Point>();
            try
            {
                string[] tokens = pointsStr.Split(new char[] { ';' });

                if (readPointStatus)
                {
                    // Steps two tokens at a time, and the bound makes sure `tokens[i + 1]` exists.
                    // An odd leftover value token without a status is ignored.
                    for (int i = 0; i < tokens.Length - 1; i += 2)
                    {
                        // `InvariantCulture` means '.' is the decimal separator whatever the
                        // user's locale is, so "1,5" fails to parse.
                        float x = float.Parse(tokens[i], CultureInfo.InvariantCulture);
                        Point p = new Point(x, DataValueStatus.Normal);
                        DataValueStatus pointStatus;
                        // An unknown status text keeps the point at `Normal` instead of failing
                        // the parse.
                        if (Enum.TryParse(tokens[i + 1], out pointStatus))
                            p.Status = pointStatus;
                        points.Add(p);
                    }
                }
                else
                {
                    // Any parse failure jumps to the empty catch below. For "1;abc;3;" only the
                    // point 1 is returned, and the remaining tokens are silently dropped.
                    for (int i = 0; i < tokens.Length - 1; i++)
                    {
                        float x = float.Parse(tokens[i], CultureInfo.InvariantCulture);
                        Point p = new Point(x, DataValueStatus.Normal);
                        points.Add(p);
                    }
                }
            }
            catch
            { }

            // Never null. A null input string throws inside the try and also yields an empty list.
            return points;
        }
        #endregion read measurement parameters chart data source


        #region read grid chart data source

        /// <summary>
        /// Reads a grid chart: an optional `UseViewResolution`, then a mandatory `Resolution`, then
        /// an optional `TimeVector`, then the `ParameterDataSource` items. Items are split into two
        /// collections by their quantity.
        /// </summary>
        private static ChartDataSourceBase ReadGridChartDataSource(
            XmlReader reader
            , Guid chartID
            , ChartDisplayType chartType
            , string chartName
            , IDataService dataService
        )
        {
            bool useViewResolution = true;

            GridChartDataSource gridDataSource = new GridChartDataSource(chartType);
            gridDataSource.ID = chartID;
            gridDataSource.DisplayName = chartName;
            SyncInterval syncInterval = null;

            if (reader.Name == InvestigationXMLAttributes.UseViewResolution.ToString())
            {
                string tmp = reader.ReadElementString(InvestigationXMLAttributes.UseViewResolution.ToString()); reader.MoveToContent();
                // `bool.TryParse` sets its out value to false on failure. Unparsable text such as
                // "yes" therefore turns view resolution off instead of keeping the initial true.
                bool.TryParse(tmp, out useViewResolution);
                gridDataSource.UseViewResolution = useViewResolution;
            }

            string syncIntervalStr = reader.ReadElementString(InvestigationXMLAttributes.Resolution.ToString()); reader.MoveToContent();
            if (string.IsNullOrEmpty(syncIntervalStr))
            {
                throw new FormatException("SyncInterval element is missing");
            }
            double d;
            // Numeric text is tried first: with `NumberStyles.Any` and the invariant culture,
            // "900" or "1.5E3" become a numeric `SyncInterval`. Only non-numeric text falls
            // through to the `IntervalSynchronized` member names.
            if (double.TryParse(syncIntervalStr, NumberStyles.Any, CultureInfo.InvariantCulture, out d))
            {
                syncInterval = new SyncInterval(d);
            }
            else
            {
                IntervalSynchronized ins;
                // Enum parsing is case-sensitive here. A name that is neither a number nor a
                // member throws `FormatException("SyncInterval")`.
                if (Enum.TryParse(syncIntervalStr, out ins))
                {
                    syncInterval = new SyncInterval(ins);
                }
                else
                    throw new FormatException("SyncInterval");
            }
            gridDataSource.Resolution = syncInterval;

            #region TimeVector element
            if (reader.Name == InvestigationXMLAttributes.TimeVector.ToString())
            {
                string timeVectorStr = reader.ReadElementString(InvestigationXMLAttributes.TimeVector.ToString()); reader.MoveToContent();

                // When `TimeVector` is absent, the property keeps whatever value the new
                // `GridChartDataSource` was given.
                gridDataSource.TimeVector = ParseTimeVectorFromString(timeVectorStr);

            }
            #endregion TimeVector element

            #region ParameterDataSource element

            // Each item goes through the shared measurement item reader with the grid's chart
            // type, so a `Scatter`-only point-status format never applies here unless the chart
            // type is `Scatter`.
            while (reader.IsStartElement(InvestigationXMLAttributes.ParameterDataSource.ToString()))
            {
                // ParameterDataSource element
                reader.ReadStartElement(InvestigationXMLAttributes.ParameterDataSource.ToString());
                reader.MoveToContent();
                // An item whose `Quantity` element was absent carries the `QuantityType` default
                // value into the test below.
                MeasurementParameterDataSource dsItem = ReadMeasurementParameterDataSource(reader, dataService, chartType);
                //add the data source to the appropriate Location
                if (dsItem.Quantity != QuantityType.PercentileInterval)
                {
                    // Items of every quantity other than `PercentileInterval` are treated as
                    // regular grid series.
                    gridDataSource.AddDataSourceItem(dsItem);
                }
        
                else
                {
                    //adding to percentile extreme range items
                    gridDataSource.AddPercentileDSItem(dsItem);
                }
                // Consumes `</ParameterDataSource>` after either branch, so the loop keeps reading
                // regardless of where the item was stored.
                reader.ReadEndElement();
                reader.MoveToContent();
               
            }
            #endregion ParameterDataSource element

            return gridDataSource;
        }

        /// <summary>
        /// Parses semicolon-separated `long` values into `PQZDateTime` entries. As with points, the
        /// last token is skipped, so "100;200;" gives two entries. A bad token stops parsing and
        /// returns the entries read before it, and any input without a separator gives an empty
        /// list.
        /// </summary>
        private static List<PQZDateTime> ParseTimeVectorFromString(string timeVectorStr)
        {
            List<PQZDateTime> timeVector = new List<PQZDateTime>();
            try
            {
                string[] tokens = timeVectorStr.Split(new char[] { ';' });

                for (int i = 0; i < tokens.Length - 1; i++)
                {
                    // Uses the default integer style, which allows a sign and surrounding spaces
                    // but no decimal point or thousands separator.
                    long l = long.Parse(tokens[i], CultureInfo.InvariantCulture);
                    PQZDateTime time = new PQZDateTime(l);
                    timeVector.Add(time);

                }
            }
            catch
            { }

            return timeVector;
        }


        #endregion read grid chart data source


        #region read energy chart data source

        /// <summary>
        /// Reads an energy chart: a mandatory `EnergyChartLayoutType` element followed by zero or
        /// more `ParameterDataSource` items, all added to the single item collection.
        /// </summary>
        private static ChartDataSourceBase ReadEnergyParametersChartDataSource(
             XmlReader reader
                    , Guid chartID
                    , ChartDisplayType chartType
                    , string chartName
            , IDataService dataService)
        {
            EnergyParametersChartDataSource EnergyChartDataSource = new EnergyParametersChartDataSource(chartType);
            EnergyChartDataSource.ID = chartID;
            EnergyChartDataSource.DisplayName = chartName;

            #region EnergyChartLayoutType
            // The layout element must be the first child. If another element appears first,
            // `ReadElementString` throws an `XmlException`.
            string layoutTypeStr = reader.ReadElementString(InvestigationXMLAttributes.EnergyChartLayoutType.ToString()); reader.MoveToContent();
            EnergyChartLayoutType layoutType;
            if (string.IsNullOrEmpty(layoutTypeStr) || !Enum.TryParse<EnergyChartLayoutType>(layoutTypeStr, out layoutType))
            {
                throw new FormatException("Energy chart layout type element is missing");
            }
            EnergyChartDataSource.EnergyChartLayout = layoutType;
            // The layout came from the stored XML, so the chart is marked as using a non-default
            // layout even if the stored value matches the default.
            EnergyChartDataSource.IsDefaultChartLayout = false;
            #endregion EnergyChartLayoutType

            #region EnergyDataSource element

            // Unlike the grid reader, quantities are not inspected here, so `PercentileInterval`
            // items are added like any other.
            while (reader.IsStartElement(InvestigationXMLAttributes.ParameterDataSource.ToString()))
            {
                // ParameterDataSource element
                reader.ReadStartElement(InvestigationXMLAttributes.ParameterDataSource.ToString());
                reader.MoveToContent();
                MeasurementParameterDataSource dsItem = ReadMeasurementParameterDataSource(reader, dataService, chartType);
                //add the data source to the appropriate Location
                EnergyChartDataSource.AddDataSourceItem(dsItem);



                // Consumes `</ParameterDataSource>`. Leftover children from the item reader would
                // make this throw.
                reader.ReadEndElement();
                reader.MoveToContent();
                
            }
            #endregion EnergyDataSource element

            return EnergyChartDataSource;
        }
        #endregion read energy chart data source

        #region read events chart data source
        /// <summary>
        /// Reads an events chart. Default columns are applied first, and the optional
        /// `EventChartSettings` block is read only when the chart type is `Event`. The
        /// `EventDataSource` items follow, and `UpdateTotal` runs once after all items are added.
        /// For any other chart type, an `EventChartSettings` element is not consumed. It also stops
        /// the item loop, because it is not an `EventDataSource`.
        /// </summary>
        private static ChartDataSourceBase ReadEventsChartDataSource(
                    XmlReader reader
                    , Guid chartID
                    , ChartDisplayType chartType
                    , string chartName
            , IDataService dataService)
        {
            
            EventsChartDataSource chartDataSourceItem = new EventsChartDataSource(chartType);
            // Defaults are filled in before the settings are read. A stored `VisibleColumns` list
            // then replaces them entirely, because it assigns a new list.
            CheckDefaultColumnsToDisplay(chartDataSourceItem);
            chartDataSourceItem.ID = chartID;
            chartDataSourceItem.DisplayName = chartName;

            #region EventChartSettings element
            // The settings children must appear in the order `GetSystemEvents`, `GetPQEvents`,
            // `GetIOEvents`, `GetCustomEvents`, `VisibleColumns`. An out-of-order child stays
            // unread and makes `ReadEndElement` throw.
            if (chartType == ChartDisplayType.Event && reader.Name == InvestigationXMLAttributes.EventChartSettings.ToString())
            {
                reader.ReadStartElement(InvestigationXMLAttributes.EventChartSettings.ToString());
                reader.MoveToContent();
                if (reader.Name == InvestigationXMLAttributes.GetSystemEvents.ToString())
                {
                    // Only the presence of the element matters; its text is discarded.
                    // `<GetSystemEvents>false</GetSystemEvents>` still enables system events.
                    reader.ReadElementString(InvestigationXMLAttributes.GetSystemEvents.ToString());
                    reader.MoveToContent();
                    chartDataSourceItem.GetSystemEvents = true;

                }
                if (reader.Name == InvestigationXMLAttributes.GetPQEvents.ToString())
                {
                    reader.ReadElementString(InvestigationXMLAttributes.GetPQEvents.ToString());
                    reader.MoveToContent();
                    chartDataSourceItem.GetPQEvents = true;
                }
                if (reader.Name == InvestigationXMLAttributes.GetIOEvents.ToString())
                {
                    reader.ReadElementString(InvestigationXMLAttributes.GetIOEvents.ToString());
                    reader.MoveToContent();
                    chartDataSourceItem.GetIOEvents = true;
                }
                if (reader.Name == InvestigationXMLAttributes.GetCustomEvents.ToString())
                {
                    reader.ReadElementString(InvestigationXMLAttributes.GetCustomEvents.ToString());
                    reader.MoveToContent();
                    chartDataSourceItem.GetCustomEvents = true;
                }
                if (reader.Name == InvestigationXMLAttributes.VisibleColumns.ToString())
                {
                    var columnsStr = reader.ReadElementString(InvestigationXMLAttributes.VisibleColumns.ToString());
                    // Every '$'-separated token is kept, including empty ones. "A$B" gives ["A",
                    // "B"], and an empty element gives a list with one empty string.
                    string[] Str = columnsStr.Split(new char[] { '$' });
                    chartDataSourceItem.ColumnsToDisplay = Str.ToList();
                    reader.MoveToContent();
                   
                }
                // Consumes `</EventChartSettings>`. The `MoveToContent` after it lets the item
                // loop test the next element.
                reader.ReadEndElement();
                reader.MoveToContent();
            }
            #endregion EventChartSettings element

            #region EventDataSource element
            while (reader.IsStartElement(InvestigationXMLAttributes.EventDataSource.ToString()))
            {
                // EventDataSource element
                reader.ReadStartElement(InvestigationXMLAttributes.EventDataSource.ToString());
                reader.MoveToContent();
                // Each item's children are consumed by the event item reader, and the closing tag
                // is consumed below.
                EventDataSource dsItem = ReadEventDataSource(reader, dataService);
                //add the data source to the appropriate Location

                chartDataSourceItem.AddDataSourceItem(dsItem);
                
                reader.ReadEndElement();
                reader.MoveToContent();

            }
            #endregion EventDataSource element

            // Called once after the loop, so it sees every added item.
            chartDataSourceItem.UpdateTotal();

            return chartDataSourceItem;
        }
        /// <summary>
        /// Fills an empty `ColumnsToDisplay` list from the workspace's '$'-separated default
        /// string, skipping the first token. For example, "X$Date$Type" adds "Date" and "Type". A
        /// single token such as "X" adds nothing, and a non-empty list is left untouched.
        /// </summary>
        public static void CheckDefaultColumnsToDisplay(EventsChartDataSource chartDataSource)
        {
            if (chartDataSource != null)
            {
                if (FENROBEXClientWorkspace.Instance.DefaultColumnsToDisplayEventChart != string.Empty)
                {
                    if(chartDataSource.ColumnsToDisplay!=null)
                    {
                        if(chartDataSource.ColumnsToDisplay.Count==0) 
                        {
                            var strcoulmns = FENROBEXClientWorkspace.Instance.DefaultColumnsToDisplayEventChart;
                            string[] Ccoulmns = strcoulmns.Split(new char[] { '$' });

                            // With one or fewer tokens there is nothing after the skipped first
                            // token to add.
                            if (Ccoulmns.Count() > 1)
                            {
                                for (int i = 1; i < Ccoulmns.Count(); i++)
                                {
                                    chartDataSource.ColumnsToDisplay.Add(Ccoulmns[i]);
                                }

                            }
                        }                    

                    }
                }

            }
        }

        /// <summary>
        /// Reads one event item from `ServerURL`?, `CompID`, `Status`?, `Color`?, `IsVisible`?,
        /// `Event`?, with the same parsing rules as the measurement item reader. An absent `Event`
        /// element leaves `evt` null, and the data source is still created with it.
        /// </summary>
        private static EventDataSource ReadEventDataSource(
               XmlReader reader
               , IDataService dataService)
        {
            Guid serverID = Guid.Empty;
            string serverURL = string.Empty;
            Guid compID = Guid.Empty;
            PQZStatus status = PQZStatus.NONE;
            EventBase evt = null;
            Color? color = null;
            bool isVisible = true;

            //ServerURL element
            if (reader.Name == InvestigationXMLAttributes.ServerURL.ToString())
            {
                serverURL = reader.ReadElementString(InvestigationXMLAttributes.ServerURL.ToString()); reader.MoveToContent();
            }

            //CompID element
            string strCompID = reader.ReadElementString(InvestigationXMLAttributes.CompID.ToString()); reader.MoveToContent();
            if (string.IsNullOrEmpty(strCompID))
            {
                throw new FormatException("Component ID value is missing");
            }
            // A non-GUID `CompID` makes this constructor throw a `FormatException`, the same as an
            // empty one.
            compID = new Guid(strCompID);

            //Status element
            if (reader.Name == InvestigationXMLAttributes.Status.ToString())
            {
                string statusStr = reader.ReadElementString(InvestigationXMLAttributes.Status.ToString()); reader.MoveToContent();
                if (string.IsNullOrEmpty(statusStr) || !Enum.TryParse<PQZStatus>(statusStr, out status))
                {
                    throw new FormatException("Status type element is missing");
                }
            }

            //Color element
            if (reader.Name == InvestigationXMLAttributes.Color.ToString())
            {
                string strcolor = reader.ReadElementString(InvestigationXMLAttributes.Color.ToString()); reader.MoveToContent();
                if (string.IsNullOrEmpty(strcolor))
                {
                    throw new FormatException("Color type element is missing");
                }
                color = (Color)ColorConverter.ConvertFromString(strcolor);
            }

            //IsVisible element
            if (reader.Name == InvestigationXMLAttributes.IsVisible.ToString())
            {
                string isVisibleStr = reader.ReadElementString(InvestigationXMLAttributes.IsVisible.ToString()); reader.MoveToContent();
                if (string.IsNullOrEmpty(isVisibleStr) || !bool.TryParse(isVisibleStr, out isVisible))
                {
                    throw new FormatException("IsVisible type element is missing");
                }
            }

            //Event element
            if (reader.Name == InvestigationXMLAttributes.Event.ToString())
            {
                // `PQZxmlReader` reads the event as a `BasicEvent` request. It is expected to
                // leave the reader on `</EventDataSource>` for the caller's `ReadEndElement`.
                evt = PQZxmlReader.ReadEvent(reader, EventRequestTypeEnum.BasicEvent, null);
            }


            EventDataSource ds = new EventDataSource(serverURL, compID, evt, color, isVisible);
            // `Status` is not a constructor argument and is assigned afterwards, as in the
            // measurement item reader.
            ds.Status = status;
            return ds;
        }

        /// <summary>
        /// Parses comma-separated `EventClass` names. The last token is skipped, so the input needs
        /// a trailing ','; "a,b," checks "a" and "b". Empty or unknown names are skipped instead of
        /// failing.
        /// </summary>
        private static List<EventClass> ParseEventsClassesFromString(string eventsClassesStr)
        {
            List<EventClass> list = new List<EventClass>();
            try
            {
                string[] tokens = eventsClassesStr.Split(new char[] { ',' });

                for (int i = 0; i < tokens.Length - 1; i++)
                {
                    EventClass ec;
                    if (!string.IsNullOrEmpty(tokens[i]) && Enum.TryParse(tokens[i], out ec))
                    {
                        list.Add(ec);
                    }
                }
            }
            catch
            { }

            return list;
        }
        #endregion read events chart data source


        #region read scatter events chart data source

        /// <summary>
        /// Reads a scatter events chart. Its settings are read first, because the constructor
        /// requires them. An optional `CustomName` follows, then zero or more
        /// `EventsSeriesDataSource` items.
        /// </summary>
        private static ChartDataSourceBase ReadScatterEventsChartDataSource(
            XmlReader reader
            , Guid chartID
            , ChartDisplayType chartType
            , string chartName
            , IDataService dataService
        )
        {
            ScatterEventsChartSettings settings = ReadScatterEventsChartSettings(reader, chartType);
            ScatterEventsChartDataSource chartDataSourceItem = new ScatterEventsChartDataSource(chartType, settings);
            chartDataSourceItem.ID = chartID;
            chartDataSourceItem.DisplayName = chartName;
            // `string.Equals` here is an ordinal, case-sensitive comparison, the same as the `==`
            // tests elsewhere.
            if (reader.Name.Equals(InvestigationXMLAttributes.CustomName.ToString()))
            {
                string customName = reader.ReadElementString(InvestigationXMLAttributes.CustomName.ToString()); reader.MoveToContent();
                chartDataSourceItem.CustomName = customName;
            }
            // The loop ends at the first node that is not an `EventsSeriesDataSource` start tag,
            // leaving it for the caller.
            while (reader.IsStartElement(InvestigationXMLAttributes.EventsSeriesDataSource.ToString()))
            {
                //EventsSeriesDataSource
                reader.ReadStartElement(InvestigationXMLAttributes.EventsSeriesDataSource.ToString());
                reader.MoveToContent();

                // The series reader must consume all children so that `ReadEndElement` below lands
                // on `</EventsSeriesDataSource>`.
                EventsSeriesDataSource dsItem = ReadEventSeriesDataSource(reader, dataService);
                chartDataSourceItem.AddDataSourceItem(dsItem);

                reader.ReadEndElement();
                reader.MoveToContent();

            }

            return chartDataSourceItem;
        }
        #endregion read scatter events chart data source



    }
}
