/*
 * Turns a custom energy dashboard into an XML string and rebuilds a CustomDashboardDatasource from
 * such a string. WriteEnergyDashboard writes the root settings, the selected feeders and the
 * feeder parameters, then one element per widget container, handing each widget to a writer for
 * its type. ReadEnergyDash walks the same tree with a forward-only XmlReader and passes each
 * nested section to a helper that reads it down to its closing tag. Reading shares state through
 * static fields: the ResolutionObject built from the root elements and the compare offset are used
 * later, when widgets are created. Root settings must therefore come before Widgets, which is the
 * order the writer uses.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Xml;
using FENROBEX.Client.EnergyModule.Data;
using FENROBEX.Client.EnergyModule.Data.Enums;
using FENROBEX.Client.EnergyModule.Data.Widgets;
using FENROBEX.Client.EnergyModule.ViewModel;
using FENROBEX.Client.EnergyModule.ViewModel.Wizard.Widgets;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Data.EnergyModule;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.StandardParameter;
using TelroLor;

namespace FENROBEX.Client.EnergyModule.Utils
{
    /// <summary>
    /// The Xml File Structure will have the Following Order
    /// 
    /// -Name
    /// -Resolution
    /// -Components And Feeders
    ///     -Set of Server, ComponentID, FeederID
    /// -Feeders Parameters (For Network Feeder Parameters in the Dashborad)
    /// -Widgets
    ///     -Search by Index to store the Location of the widgets
    ///     -Widget (Id, Type)
    ///         -Widget Parameters
    ///         -Series , each widget has a series for each Selected Parameters
    /// </summary>
    public static class EnergyXMLUtility
    {
        #region Members

        /// <summary>
        /// Joins a billing comparison's billing ID, billing name and charge ID into one element
        /// text on write, and splits that text back on read. A ';' inside a billing name adds extra
        /// parts, which moves the charge ID out of the third slot.
        /// </summary>
        private static char SPLIT_STRING_CHAR = ';';

        /// <summary>
        /// Ticks from which ReadWidgets builds the PQZDateTime it appends to every rebuilt widget's
        /// ChartTimeVector.
        /// </summary>
        private static long PQZStartQueryTicks = 0;
        /// <summary>
        /// ReadEnergyDash fills this from the CompareToOffset element, and ReadWidgets gives it to
        /// every widget as its CompareOffset. As a static field it is not reset between reads, so a
        /// document without that element keeps whatever value an earlier read left.
        /// </summary>
        private static long PQZCompareOffsetTicks = 0;

        // Identify Energy Widget Data For Saving
        private enum EnergyXMLAttributes
        {
            /// <summary>
            /// The ToString() of each member is the element name that both the writer and the
            /// reader use. Renaming a member therefore changes the XML format, and dashboards saved
            /// under the old name stop matching for that element.
            /// </summary>
            EnergyDashboard,
            ID,
            NetworkFeeder,
            Name,
            IsLastActive,
            Widgets,
            WidgetContainer,
            Parameters,
            Type,
            Server,
            ComponentsAndFeeders,
            ComponentID,
            FeederID,
            FeedersParameters,
            ComponentAndFeeder,
            ParameterData,
            BillingID,
            Phase,
            ChargeID,
            EnergyParameterGroup,
            Widget,
            Charge,
            //Table Data
            GroupedBy,
            PivotBy,
            Display,
            //Series
            Series,
            Units,
            /// <summary>
            /// Nothing in this class writes UnitCaption. ReadWidgetSeries only consumes the element
            /// so that it passes through the walk without effect.
            /// </summary>
            UnitCaption,
            Points,
            Point,
            Value,
            Label,
            Color,
            //New Data
            SeriesData,
            Resolution,
            SubResolution,
            CompareToResolution,
            PieSeriesData,
            TableData,
            CompareTo,
            Rows,
            Row,
            Tariff,
            Quantity,
            Cost,
            Currency,
            LastActiveIndex,

            /// <summary>
            /// Start and end of a custom period, stored as raw PQZ tick counts rather than
            /// formatted times and rebuilt through the PQZDateTime tick constructor.
            /// </summary>
            CustomPQZTicksStart,
            CustomPQZTicksEnd,
            BillingName,
            ChargeName,
            CompareSeries,
            ComparedQuantity,
            ComparedCost,

            /// <summary>
            /// The four Query elements hold PQZDateTime.ToString() output and are read back with
            /// PQZDateTime.TryParse. CompareToOffset holds a raw tick count.
            /// </summary>
            QueryStartTime,
            QueryEndTime,
            QueryCompareStartTime,
            QueryCompareEndTime,
            CompareToOffset
        }

        /// <summary>
        /// Written as the Type element of each SeriesData. It tells the reader whether to create a
        /// SeriesDateTime or a SeriesCategory before that series' points are read.
        /// </summary>
        enum SeriesType
        {
            TimeSeries,
            CategorySeries,
        }

        #endregion

        /// <summary>
        /// Created anew at the start of each ReadEnergyDash and filled from the root elements.
        /// ReadWidgets gives this same instance to every widget it builds, so all widgets of one
        /// loaded dashboard share one resolution object.
        /// </summary>
        private static ResolutionObject _resolutionObject;

        #region Write XML

        /// <summary>
        /// Builds the XML document in a MemoryStream and returns it as a string. isUTF8 chooses
        /// UTF-8 or UTF-16 for the bytes written, and the writer also names that encoding in the
        /// XML declaration.
        /// </summary>
        public static string WriteEnergyDashboard(CustomDashboardViewModel dashboardViewModel, bool isUTF8 = true)
        {

            string toReturnFromMethod = string.Empty;
            Encoding encoding;
            System.IO.MemoryStream mem = new System.IO.MemoryStream();
            // The datasource supplies the name, ID, resolution, feeders and the first widget's
            // offset. The widgets themselves are written from dashboardViewModel.Widgets, which
            // keeps their container layout.
            CustomDashboardDatasource customDashboardDatasource = dashboardViewModel.GetCustomDashboardDatasource();


            if (isUTF8)
                encoding = new UTF8Encoding();
            else
                encoding = new UnicodeEncoding();

            // Disposing the writer flushes it and closes mem. MemoryStream.ToArray still works on
            // a closed stream, so the return statement reads the bytes from that copy.
            using (XmlTextWriter writer = new XmlTextWriter(mem, encoding))
            {
                // Indented output puts a whitespace node after each element. The reader loops call
                // Read after every ReadElementString, and with this layout that extra Read lands
                // on whitespace instead of stepping past the next element's start tag.
                writer.Formatting = Formatting.Indented;

                //Start Document
                writer.WriteStartDocument();

                // Create the root element
                // Start Energy Dashborad 
                writer.WriteStartElement(EnergyXMLAttributes.EnergyDashboard.ToString());
                {
                    if (customDashboardDatasource.Name != null)
                        writer.WriteElementString(EnergyXMLAttributes.Name.ToString(), customDashboardDatasource.Name);

                    if (customDashboardDatasource.DatasourceID != null)
                        writer.WriteElementString(EnergyXMLAttributes.ID.ToString(), customDashboardDatasource.DatasourceID.ToString());

                    // Always written, as bool.ToString() giving True or False, which bool.TryParse
                    // accepts when reading.
                    writer.WriteElementString(EnergyXMLAttributes.IsLastActive.ToString(), customDashboardDatasource.IsSelected.ToString());

                    // Energy Dashboard Resolution
                    if (customDashboardDatasource.Resolution != null)
                    {
                        // Written as enum names. On read, ReadWidgets copies SubResolution into
                        // each widget's own Resolution.
                        writer.WriteElementString(EnergyXMLAttributes.Resolution.ToString(), customDashboardDatasource.Resolution.Resolution.ToString());
                        writer.WriteElementString(EnergyXMLAttributes.SubResolution.ToString(), customDashboardDatasource.Resolution.SubResolution.ToString());

                        writer.WriteElementString(EnergyXMLAttributes.QueryStartTime.ToString(), customDashboardDatasource.Resolution.StartQuery.ToString());
                        writer.WriteElementString(EnergyXMLAttributes.QueryEndTime.ToString(), customDashboardDatasource.Resolution.EndQuery.ToString());
                        
                        // The compare elements appear only when CompareTo is set. The reader sets
                        // CompareTo back to true only after it parses CompareToResolution, so the
                        // flag is carried through the file by that element alone.
                        if (customDashboardDatasource.Resolution.CompareTo)
                        {
                            writer.WriteElementString(EnergyXMLAttributes.CompareToResolution.ToString(), customDashboardDatasource.Resolution.CompareToResolution.ToString());
                            writer.WriteElementString(EnergyXMLAttributes.QueryCompareStartTime.ToString(), customDashboardDatasource.Resolution.StartCompareQuery.ToString());
                            writer.WriteElementString(EnergyXMLAttributes.QueryCompareEndTime.ToString(), customDashboardDatasource.Resolution.EndCompareQuery.ToString());

                            //Write the compare offset of the first widget
                            if (customDashboardDatasource.Widgets.Count > 0)
                            {
                                // Only the first widget's CompareOffset is saved, and only when
                                // its ChartTimeVector holds at least one point. On read, that one
                                // value becomes the CompareOffset of every widget.
                                WidgetDataSource widgetData = customDashboardDatasource.Widgets.First();
                                if (widgetData.ChartTimeVector.Count > 0)
                                    writer.WriteElementString(EnergyXMLAttributes.CompareToOffset.ToString(), widgetData.CompareOffset.TicksTelroLor.ToString());
                            }

                        }

                        // Write PQZ format start & end query
                        if (customDashboardDatasource.Resolution.SubResolution == Resolution.CustomPeriod)
                        {
                            // CustomStart and CustomEnd are nullable. Each one is written only
                            // when it has a value, and only for the CustomPeriod sub-resolution.
                            if (customDashboardDatasource.Resolution.CustomStart != null)
                                writer.WriteElementString(EnergyXMLAttributes.CustomPQZTicksStart.ToString(), customDashboardDatasource.Resolution.CustomStart.Value.TicksTelroLor.ToString());

                            if (customDashboardDatasource.Resolution.CustomEnd != null)
                                writer.WriteElementString(EnergyXMLAttributes.CustomPQZTicksEnd.ToString(), customDashboardDatasource.Resolution.CustomEnd.Value.TicksTelroLor.ToString());
                        }
                    }

                    // Write Components and Feeders
                    WriteComponentsAndFeeders(customDashboardDatasource, writer);

                    // Write Feeders Parameters
                    WriteFeedersParameters(customDashboardDatasource, writer);

                    // Start Widgets
                    writer.WriteStartElement(EnergyXMLAttributes.Widgets.ToString());
                    {
                        // Write each widget container
                        foreach (var widget in dashboardViewModel.Widgets)
                        {
                            // Each container becomes one WidgetContainer element. On read,
                            // containers count as rows and the widgets inside each one count as
                            // columns, so the order of elements sets the layout.
                            writer.WriteStartElement(EnergyXMLAttributes.WidgetContainer.ToString());
                            WriteEnergyWidget(widget, writer);
                            writer.WriteEndElement(); //Widget Container End
                        }
                    }
                    writer.WriteEndElement(); //Widgets End

                }
                //End Energy Document
                writer.WriteEndDocument();
            }


            // A StreamReader decodes the bytes. It defaults to UTF-8 and switches encoding when
            // the bytes begin with a byte-order mark, so both isUTF8 choices come back as text.
            return new System.IO.StreamReader(new System.IO.MemoryStream(mem.ToArray())).ReadToEnd();
        }

        /// <summary>
        /// Writes one NetworkFeeder element per selected feeder parameter, using its ToString().
        /// ReadFeederParametes passes that text back to MeasurementParameterFactory, so the two
        /// must agree on the text form.
        /// </summary>
        private static void WriteFeedersParameters(CustomDashboardDatasource ds, XmlTextWriter writer)
        {
            //Feeders Parameters
            writer.WriteStartElement(EnergyXMLAttributes.FeedersParameters.ToString());
            {
                foreach (var parameters in ds.SelectedFeedersParameters)
                {
                    writer.WriteElementString(EnergyXMLAttributes.NetworkFeeder.ToString(), parameters.ToString());
                }
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes every widget of one container as a Widget element: ID and Type first, then the
        /// body for its type. Type must come before the body because ReadWidgets creates the widget
        /// object when it reads Type, and later branches cast that object. Widget types outside the
        /// switch get only ID and Type.
        /// </summary>
        private static void WriteEnergyWidget(CustomWidgetContainerViewModel view, XmlTextWriter writer)
        {
            foreach (var widgetView in view.CurrentWidgets)
            {
                //Start Widget
                writer.WriteStartElement(EnergyXMLAttributes.Widget.ToString());
                {
                    //Widget Data
                    var widgetData = widgetView.WidgetData.Item2;

                    //Write Widget ID & Type
                    writer.WriteElementString(EnergyXMLAttributes.ID.ToString(), widgetData.WidgetID.ToString());
                    writer.WriteElementString(EnergyXMLAttributes.Type.ToString(), widgetData.WidgetType.ToString());

                    switch (widgetData.WidgetType)
                    {
                        case WidgetType.Trends:
                            WriteTrendWidget(widgetData, writer);
                            break;
                        case WidgetType.Bars:
                            WriteBarsWidget(widgetData, writer);
                            break;
                        case WidgetType.Pie:
                            WritePieWidget(widgetData, writer);
                            break;
                        case WidgetType.Table:
                            WriteTableWidget(widgetData, writer);

                            // A table widget stores its displayed DataTable, schema included, in
                            // TableData after the Parameters block. The reader skips forward to a
                            // NewDataSet element and lets DataTable.ReadXml rebuild the table. The
                            // view is cast to CustomTableWidgetViewModel, so a Table widget needs
                            // that view model.
                            writer.WriteStartElement(EnergyXMLAttributes.TableData.ToString());
                            (widgetView as CustomTableWidgetViewModel).ParametersTable.WriteXml(writer, XmlWriteMode.WriteSchema);
                            writer.WriteEndElement();

                            break;
                        case WidgetType.Billing:
                            // This call takes the view model rather than the data, because the
                            // per-billing tables come from the view's Billings.
                            WriteBillingWidget(widgetView, writer);
                            break;

                        default:
                            break;
                    }
                }
                // End Widget
                writer.WriteEndElement();

            }
        }

        /// <summary>
        /// Writes the selected billing tab index, the charge comparisons and then one TableData
        /// element per billing. When the data is not WidgetBillingData it returns before writing,
        /// which leaves the Widget element with only ID and Type.
        /// </summary>
        private static void WriteBillingWidget(CustomWidgetBaseViewModel widget, XmlTextWriter writer)
        {
            var widgetData = widget.WidgetData.Item2 as WidgetBillingData;
            var widgetView = widget as CustomBillingWidgetViewModel;

            if (widgetData == null)
                return;

            // write last active tab
            writer.WriteElementString(EnergyXMLAttributes.LastActiveIndex.ToString(), widgetData.SelectedBillingIndex.ToString());

            //Write Parameters
            writer.WriteStartElement(EnergyXMLAttributes.Parameters.ToString());
            {
                foreach (BillingComparisonData parameter in widgetData.Comparisons)
                {
                    writer.WriteStartElement(EnergyXMLAttributes.ParameterData.ToString());
                    {
                        // Each charge is flattened to billingID;billingName;chargeID. For example,
                        // a billing named Main with charge 7 gives guid;Main;7, and
                        // ReadWidgetBillingTableParameters splits that into three parts.
                        writer.WriteElementString(EnergyXMLAttributes.Charge.ToString(), string.Format("{0}{1}{2}{3}{4}", parameter.Charge.Item1.Item1.ToString(), SPLIT_STRING_CHAR, parameter.Charge.Item1.Item2.ToString(), SPLIT_STRING_CHAR, parameter.Charge.Item2.ToString()));
                        // CompareTo is optional, and the reader leaves CompareToCharge unset when
                        // it is missing.
                        if (parameter.CompareToCharge != null)
                            writer.WriteElementString(EnergyXMLAttributes.CompareTo.ToString(), string.Format("{0}{1}{2}{3}{4}", parameter.CompareToCharge.Item1.Item1.ToString(), SPLIT_STRING_CHAR, parameter.CompareToCharge.Item1.Item2.ToString(), SPLIT_STRING_CHAR, parameter.CompareToCharge.Item2.ToString()));
                    }
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();

            // Write charges data
            foreach (var data in widgetView.Billings)
            {
                // On read, each billing's TableData is stored under its BillingID and Name
                // together. Two billings with the same pair therefore end up in one map entry, and
                // the later one wins.
                writer.WriteStartElement(EnergyXMLAttributes.TableData.ToString());
                {
                    writer.WriteElementString(EnergyXMLAttributes.Name.ToString(), data.DisplayName);
                    writer.WriteElementString(EnergyXMLAttributes.BillingID.ToString(), data.GetBillingID().ToString());
                    writer.WriteStartElement(EnergyXMLAttributes.Rows.ToString());
                    {
                        foreach (BaseBillingRowData row in data.Rows)
                        {
                            // Each row is treated as a SimpleBillingRowData. For any other row
                            // type the as cast yields null, and the lines below dereference it.
                            SimpleBillingRowData simpleData = row as SimpleBillingRowData;
                            writer.WriteStartElement(EnergyXMLAttributes.Row.ToString());
                            {
                                writer.WriteElementString(EnergyXMLAttributes.Charge.ToString(), simpleData.ChargeName);
                                writer.WriteElementString(EnergyXMLAttributes.Tariff.ToString(), simpleData.TariffName);
                                // Optional row fields are written only when they are present. On
                                // read, a missing Quantity or Cost becomes 0.0, while a missing
                                // ComparedQuantity or ComparedCost stays null. Only the compared
                                // values keep their absence through the file.
                                if (!string.IsNullOrEmpty(simpleData.ChargeUnits))
                                    writer.WriteElementString(EnergyXMLAttributes.Units.ToString(), simpleData.ChargeUnits);
                                if (simpleData.Quantity != null)
                                    writer.WriteElementString(EnergyXMLAttributes.Quantity.ToString(), simpleData.Quantity.ToString());
                                if (simpleData.ComparedQuantity != null)
                                    writer.WriteElementString(EnergyXMLAttributes.ComparedQuantity.ToString(), simpleData.ComparedQuantity.ToString());
                                if (simpleData.Total != null)
                                    writer.WriteElementString(EnergyXMLAttributes.Cost.ToString(), simpleData.Total.ToString());
                                if (simpleData.ComparedTotal != null)
                                    writer.WriteElementString(EnergyXMLAttributes.ComparedCost.ToString(), simpleData.ComparedTotal.ToString());
                                if (!string.IsNullOrEmpty(simpleData.ChargeType))
                                    writer.WriteElementString(EnergyXMLAttributes.Type.ToString(), simpleData.ChargeType);
                                if (!string.IsNullOrEmpty(simpleData.Currency))
                                    writer.WriteElementString(EnergyXMLAttributes.Currency.ToString(), simpleData.Currency);

                            }
                            writer.WriteEndElement();
                        }
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }

        }

        /// <summary>
        /// Writes only the Parameters block of a table widget; WriteEnergyWidget writes its
        /// DataTable afterwards. Each ParameterData carries the parameter group, the measurement
        /// parameter text, and then either a Charge sub-element or a Phase, depending on the group.
        /// </summary>
        private static void WriteTableWidget(WidgetDataSource widgetData, XmlTextWriter writer)
        {
            var widget = widgetData as WidgetTableData;

            if (widget == null)
                return;

            //Write Parameters
            writer.WriteStartElement(EnergyXMLAttributes.Parameters.ToString());
            {
                foreach (SelectedParametersData parameter in widget.SelectedParameters)
                {
                    writer.WriteStartElement(EnergyXMLAttributes.ParameterData.ToString());
                    {
                        writer.WriteElementString(EnergyXMLAttributes.EnergyParameterGroup.ToString(), parameter.ParameterGroup.ToString());
                        writer.WriteElementString(EnergyXMLAttributes.NetworkFeeder.ToString(), parameter.MeasurementParameter.ToString());

                        // For the Charge group, PhaseCharge is expected to be a ChargeViewModel,
                        // and for every other group a PhaseViewModel. The as casts give null
                        // otherwise, and the next lines read from the result.
                        if (parameter.ParameterGroup == EnergyParameterType.Charge)
                        {
                            var param = parameter.PhaseCharge as ChargeViewModel;
                            writer.WriteStartElement(EnergyXMLAttributes.Charge.ToString());
                            {
                                writer.WriteElementString(EnergyXMLAttributes.BillingID.ToString(), param.Billing.Item1.ToString());
                                writer.WriteElementString(EnergyXMLAttributes.BillingName.ToString(), param.Billing.Item2.ToString());
                                writer.WriteElementString(EnergyXMLAttributes.ChargeID.ToString(), param.ChargeIdAndName.Item1.ToString());
                                writer.WriteElementString(EnergyXMLAttributes.ChargeName.ToString(), param.ChargeIdAndName.Item2.ToString());
                            }
                            writer.WriteEndElement();
                        }
                        else
                        {
                            var param = parameter.PhaseCharge as PhaseViewModel;
                            // ReadWidgetsParameters never reads Phase. It recovers the phase from
                            // the measurement parameter in NetworkFeeder instead.
                            writer.WriteElementString(EnergyXMLAttributes.Phase.ToString(), param.Phase.ToString());
                        }

                    }
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Uses the same Parameters layout as the trend widget, plus GroupedBy, and is followed by
        /// the main and compare series. On read, the parameters come back as
        /// BarsSelectedParametersData and are copied field by field into PieSelectedParametersData.
        /// </summary>
        private static void WritePieWidget(WidgetDataSource widgetData, XmlTextWriter writer)
        {
            var widget = widgetData as WidgetPieData;

            if (widget == null)
                return;

            //Write Parameters
            writer.WriteStartElement(EnergyXMLAttributes.Parameters.ToString());
            {
                foreach (PieSelectedParametersData parameter in widget.SelectedParameters)
                {
                    writer.WriteStartElement(EnergyXMLAttributes.ParameterData.ToString());
                    {
                        writer.WriteElementString(EnergyXMLAttributes.GroupedBy.ToString(), parameter.GroupedBy.ToString());

                        writer.WriteElementString(EnergyXMLAttributes.EnergyParameterGroup.ToString(), parameter.ParameterGroup.ToString());
                        writer.WriteElementString(EnergyXMLAttributes.NetworkFeeder.ToString(), parameter.MeasurementParameter.ToString());

                        if (parameter.ParameterGroup == EnergyParameterType.Charge)
                        {
                            var param = parameter.PhaseCharge as ChargeViewModel;
                            writer.WriteStartElement(EnergyXMLAttributes.Charge.ToString());
                            {
                                writer.WriteElementString(EnergyXMLAttributes.BillingID.ToString(), param.Billing.Item1.ToString());
                                writer.WriteElementString(EnergyXMLAttributes.BillingName.ToString(), param.Billing.Item2.ToString());
                                writer.WriteElementString(EnergyXMLAttributes.ChargeID.ToString(), param.ChargeIdAndName.Item1.ToString());
                                writer.WriteElementString(EnergyXMLAttributes.ChargeName.ToString(), param.ChargeIdAndName.Item2.ToString());
                            }
                            writer.WriteEndElement();
                        }
                        else
                        {
                            var param = parameter.PhaseCharge as PhaseViewModel;
                            writer.WriteElementString(EnergyXMLAttributes.Phase.ToString(), param.Phase.ToString());
                        }

                    }
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();

            // Write Data Series
            WriteEnergySeries(widget.EnergySeries, writer);
            WriteEnergySeries(widget.EnergyCompareToSeries, writer, true);
        }

        /// <summary>
        /// Adds GroupedBy, PivotBy and Display to each parameter. This is the only writer that
        /// emits PivotBy and Display, and the reader sets each arrangement only when its text
        /// parses as a WidgetParameterArrangement name.
        /// </summary>
        private static void WriteBarsWidget(WidgetDataSource widgetData, XmlTextWriter writer)
        {
            var widget = widgetData as WidgetBarsData;

            if (widget == null)
                return;

            //Write Parameters
            writer.WriteStartElement(EnergyXMLAttributes.Parameters.ToString());
            {
                foreach (BarsSelectedParametersData parameter in widget.SelectedParameters)
                {
                    writer.WriteStartElement(EnergyXMLAttributes.ParameterData.ToString());
                    {
                        writer.WriteElementString(EnergyXMLAttributes.GroupedBy.ToString(), parameter.GroupedBy.ToString());
                        writer.WriteElementString(EnergyXMLAttributes.PivotBy.ToString(), parameter.PivotBy.ToString());
                        writer.WriteElementString(EnergyXMLAttributes.Display.ToString(), parameter.Display.ToString());

                        writer.WriteElementString(EnergyXMLAttributes.EnergyParameterGroup.ToString(), parameter.ParameterGroup.ToString());
                        writer.WriteElementString(EnergyXMLAttributes.NetworkFeeder.ToString(), parameter.MeasurementParameter.ToString());

                        if (parameter.ParameterGroup == EnergyParameterType.Charge)
                        {
                            var param = parameter.PhaseCharge as ChargeViewModel;
                            writer.WriteStartElement(EnergyXMLAttributes.Charge.ToString());
                            {
                                writer.WriteElementString(EnergyXMLAttributes.BillingID.ToString(), param.Billing.Item1.ToString());
                                writer.WriteElementString(EnergyXMLAttributes.BillingName.ToString(), param.Billing.Item2.ToString());
                                writer.WriteElementString(EnergyXMLAttributes.ChargeID.ToString(), param.ChargeIdAndName.Item1.ToString());
                                writer.WriteElementString(EnergyXMLAttributes.ChargeName.ToString(), param.ChargeIdAndName.Item2.ToString());
                            }
                            writer.WriteEndElement();
                        }
                        else
                        {
                            var param = parameter.PhaseCharge as PhaseViewModel;
                            writer.WriteElementString(EnergyXMLAttributes.Phase.ToString(), param.Phase.ToString());
                        }

                    }
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();

            // Write Data Series
            WriteEnergySeries(widget.EnergySeries, writer);
            WriteEnergySeries(widget.EnergyCompareToSeries, writer, true);
        }

        /// <summary>
        /// Writes each trend parameter with its group, measurement parameter and charge or phase.
        /// It then writes the main series under Series and the compare series under CompareSeries;
        /// each block is left out when its list is null or empty.
        /// </summary>
        private static void WriteTrendWidget(WidgetDataSource widgetData, XmlTextWriter writer)
        {
            var widget = widgetData as WidgetTrendsData;

            if (widget == null)
                return;

            //Write Parameters
            writer.WriteStartElement(EnergyXMLAttributes.Parameters.ToString());
            {
                foreach (SelectedParametersData parameter in widget.SelectedParameters)
                {
                    writer.WriteStartElement(EnergyXMLAttributes.ParameterData.ToString());
                    {
                        writer.WriteElementString(EnergyXMLAttributes.EnergyParameterGroup.ToString(), parameter.ParameterGroup.ToString());
                        writer.WriteElementString(EnergyXMLAttributes.NetworkFeeder.ToString(), parameter.MeasurementParameter.ToString());

                        if (parameter.ParameterGroup == EnergyParameterType.Charge)
                        {
                            var param = parameter.PhaseCharge as ChargeViewModel;
                            writer.WriteStartElement(EnergyXMLAttributes.Charge.ToString());
                            {
                                writer.WriteElementString(EnergyXMLAttributes.BillingID.ToString(), param.Billing.Item1.ToString());
                                writer.WriteElementString(EnergyXMLAttributes.BillingName.ToString(), param.Billing.Item2.ToString());
                                writer.WriteElementString(EnergyXMLAttributes.ChargeID.ToString(), param.ChargeIdAndName.Item1.ToString());
                                writer.WriteElementString(EnergyXMLAttributes.ChargeName.ToString(), param.ChargeIdAndName.Item2.ToString());
                            }
                            writer.WriteEndElement();
                        }
                        else
                        {
                            var param = parameter.PhaseCharge as PhaseViewModel;
                            writer.WriteElementString(EnergyXMLAttributes.Phase.ToString(), param.Phase.ToString());
                        }

                    }
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();

            // Write Data Series
            WriteEnergySeries(widget.EnergySeries, writer);
            WriteEnergySeries(widget.EnergyCompareToSeries, writer, true);
        }

        /// <summary>
        /// Wraps a list of chart series in a Series or a CompareSeries element, chosen by
        /// isCompareSeries. When the list is null or empty nothing is written, and the reader then
        /// never assigns that series property.
        /// </summary>
        private static void WriteEnergySeries(IEnumerable<SeriesBase> series, XmlTextWriter writer, bool isCompareSeries = false)
        {
            if (series == null || series.Count() == 0)
                return;

            if (!isCompareSeries)
                writer.WriteStartElement(EnergyXMLAttributes.Series.ToString());
            else
                writer.WriteStartElement(EnergyXMLAttributes.CompareSeries.ToString());
            {
                foreach (SeriesBase serie in series)
                {
                    writer.WriteStartElement(EnergyXMLAttributes.SeriesData.ToString());
                    {

                        // Check if this is time series or category series and write Element accordingly
                        if (serie is SeriesDateTime)
                            writer.WriteElementString(EnergyXMLAttributes.Type.ToString(), SeriesType.TimeSeries.ToString());
                        else if (serie is SeriesCategory)
                            writer.WriteElementString(EnergyXMLAttributes.Type.ToString(), SeriesType.CategorySeries.ToString());

                        // A series that is neither SeriesDateTime nor SeriesCategory gets no Type
                        // element and no points. ReadWidgetSeries creates a series object only
                        // when it reads Type, so it has nothing to fill for such a series.
                        writer.WriteElementString(EnergyXMLAttributes.Name.ToString(), serie.Name.ToString());
                        writer.WriteElementString(EnergyXMLAttributes.Units.ToString(), serie.Units);

                        // Color is written only when it is not null. The reader defaults a missing
                        // Color to an empty string.
                        if (serie.Color != null)
                            writer.WriteElementString(EnergyXMLAttributes.Color.ToString(), serie.Color.ToString());

                        writer.WriteStartElement(EnergyXMLAttributes.Points.ToString());
                        {
                            // Check if this is time series or category series and write Element accordingly
                            if (serie is SeriesDateTime)
                            {
                                var dateSerie = serie as SeriesDateTime;
                                // Points are paired by index, and Values sets the count, so
                                // TimeStamps must have at least as many entries as Values. Labels
                                // use the timestamp's ToString() and are parsed back with
                                // PQZDateTime.TryParse.
                                for (int i = 0; i < dateSerie.Values.Count; i++)
                                {
                                    writer.WriteStartElement(EnergyXMLAttributes.Point.ToString());
                                    writer.WriteElementString(EnergyXMLAttributes.Label.ToString(), dateSerie.TimeStamps[i].ToString());
                                    // Values are written with ToString() and read with
                                    // double.TryParse, both under the current culture.
                                    writer.WriteElementString(EnergyXMLAttributes.Value.ToString(), dateSerie.Values[i].ToString());
                                    writer.WriteEndElement();
                                }
                            }
                            else if (serie is SeriesCategory)
                            {
                                var categorySerie = serie as SeriesCategory;
                                // Category points pair Labels[i] with Values[i] in the same way,
                                // so Labels needs at least Values.Count entries.
                                for (int i = 0; i < categorySerie.Values.Count; i++)
                                {
                                    writer.WriteStartElement(EnergyXMLAttributes.Point.ToString());
                                    writer.WriteElementString(EnergyXMLAttributes.Label.ToString(), categorySerie.Labels[i].ToString());
                                    writer.WriteElementString(EnergyXMLAttributes.Value.ToString(), categorySerie.Values[i].ToString());
                                    writer.WriteEndElement();
                                }
                            }
                        }
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes each selected feeder tuple as Server, ComponentID and FeederID, taken from Item1,
        /// Item2 and Item3. GetSelectedFeeders reads them back into a string, Guid and uint tuple
        /// in the same order.
        /// </summary>
        private static void WriteComponentsAndFeeders(CustomDashboardDatasource ds, XmlTextWriter writer)
        {
            //Component And Feeder
            writer.WriteStartElement(EnergyXMLAttributes.ComponentsAndFeeders.ToString());
            {
                foreach (var feeder in ds.SelectedFeeders)
                {
                    writer.WriteStartElement(EnergyXMLAttributes.ComponentAndFeeder.ToString());
                    {
                        writer.WriteElementString(EnergyXMLAttributes.Server.ToString(), feeder.Item1.ToString());

                        writer.WriteElementString(EnergyXMLAttributes.ComponentID.ToString(), feeder.Item2.ToString());

                        writer.WriteElementString(EnergyXMLAttributes.FeederID.ToString(), feeder.Item3.ToString());
                    }
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
        }
        #endregion

        #region Read XML        
        /// <summary>
        /// Parses a dashboard XML string into a new CustomDashboardDatasource. If the root element
        /// is not EnergyDashboard, it throws a FormatException. Below the root, each known element
        /// is matched by name, and whole sections (feeders, feeder parameters, widgets) are
        /// consumed by helper readers, so their inner Name or ID elements never reach this loop.
        /// Unrecognised elements are stepped over.
        /// </summary>
        public static CustomDashboardDatasource ReadEnergyDash(string energyXML, IDataService dataService)
        {
            Guid dashboardID = Guid.Empty;
            string name = string.Empty;
            List<WidgetDataSource> widgets = new List<WidgetDataSource>();
            List<NetworkFeederMeasurementParameter> feedersParameters = new List<NetworkFeederMeasurementParameter>();
            List<Tuple<string, Guid, uint>> selectedFeeders = new List<Tuple<string, Guid, uint>>();
            PQZDateTime startQuery, queryTime;
            // These locals serve only as out targets. The values stored in the result come from
            // _resolutionObject, which keeps its own defaults for any element that is missing or
            // fails to parse.
            Resolution resolution = Resolution.Day;
            Resolution subResolution = Resolution.Today;
            Resolution compareToResolution = Resolution.PreviousPeriod;
            long customStartTicks = 0;
            long customEndTicks = 0;
            // A new instance for each call, because ReadWidgets attaches this object to every
            // widget. Reusing the previous one would let two loaded dashboards share it.
            _resolutionObject = new ResolutionObject();
            bool isLastActive = false;

            using (XmlReader reader = XmlReader.Create(new System.IO.StringReader(energyXML)))
            {
                // Read and MoveToContent move past the XML declaration and any whitespace, so the
                // reader sits on the root element for the name check.
                reader.Read();
                reader.MoveToContent();

                //Check the root element
                if (reader.Name != EnergyXMLAttributes.EnergyDashboard.ToString())
                    throw new FormatException("The root record of the xml is invalid. The root Record should be '" + EnergyXMLAttributes.EnergyDashboard.ToString() + "'");

                // Each node is matched by its name. ReadElementString consumes a whole text
                // element, so that element's end tag is never matched a second time.
                while (reader.Read())
                {
                    // Guid.TryParse sets its out value to Guid.Empty on failure, so an unreadable
                    // ID gives a dashboard with an empty ID.
                    if (reader.Name == EnergyXMLAttributes.Name.ToString())
                        name = reader.ReadElementString(EnergyXMLAttributes.Name.ToString());
                    else if (reader.Name == EnergyXMLAttributes.ID.ToString())
                        Guid.TryParse(reader.ReadElementString(EnergyXMLAttributes.ID.ToString()), out dashboardID);
                    else if (reader.Name == EnergyXMLAttributes.IsLastActive.ToString())
                    {
                        // A missing or unreadable IsLastActive leaves the dashboard unselected.
                        if (!bool.TryParse(reader.ReadElementString(EnergyXMLAttributes.IsLastActive.ToString()), out isLastActive))
                            isLastActive = false;
                    }
                    else if (reader.Name == EnergyXMLAttributes.Resolution.ToString())
                    {
                        // When Enum.TryParse fails, _resolutionObject keeps its existing
                        // Resolution, and the same holds for SubResolution and the query times
                        // below.
                        if (Enum.TryParse(reader.ReadElementString(reader.Name), out resolution))
                            _resolutionObject.Resolution = resolution;
                    }
                    else if (reader.Name == EnergyXMLAttributes.SubResolution.ToString())
                    {
                        if (Enum.TryParse(reader.ReadElementString(reader.Name), out subResolution))
                            _resolutionObject.SubResolution = subResolution;
                    }
                    else if (reader.Name == EnergyXMLAttributes.QueryStartTime.ToString())
                    {
                        if (PQZDateTime.TryParse(reader.ReadElementString(reader.Name), out startQuery))
                            _resolutionObject.StartQuery = startQuery;
                    }
                    else if (reader.Name == EnergyXMLAttributes.QueryEndTime.ToString())
                    {
                        if (PQZDateTime.TryParse(reader.ReadElementString(reader.Name), out queryTime))
                            _resolutionObject.EndQuery = queryTime;
                    }
                    else if (reader.Name == EnergyXMLAttributes.QueryCompareStartTime.ToString())
                    {
                        if (PQZDateTime.TryParse(reader.ReadElementString(reader.Name), out queryTime))
                            _resolutionObject.StartCompareQuery = queryTime;
                    }
                    else if (reader.Name == EnergyXMLAttributes.QueryCompareEndTime.ToString())
                    {
                        if (PQZDateTime.TryParse(reader.ReadElementString(reader.Name), out queryTime))
                            _resolutionObject.EndCompareQuery = queryTime;
                    }
                    else if (reader.Name == EnergyXMLAttributes.CompareToResolution.ToString())
                    {
                        // CompareTo is switched on here, as a side effect of a parsed
                        // CompareToResolution. The CompareToOffset branch that follows stores its
                        // ticks in the static PQZCompareOffsetTicks for ReadWidgets.
                        if (Enum.TryParse(reader.ReadElementString(reader.Name), out compareToResolution))
                        {
                            _resolutionObject.CompareToResolution = compareToResolution;
                            _resolutionObject.CompareTo = true;
                        }
                    }
                    else if (reader.Name == EnergyXMLAttributes.CompareToOffset.ToString())
                        long.TryParse(reader.ReadElementString(reader.Name), out PQZCompareOffsetTicks);
                    else if (reader.Name == EnergyXMLAttributes.CustomPQZTicksStart.ToString())
                    {
                        // The custom tick counts go directly to the PQZDateTime tick constructor.
                        // An unparsable value leaves CustomStart or CustomEnd unset.
                        if (long.TryParse(reader.ReadElementString(reader.Name), out customStartTicks))
                            _resolutionObject.CustomStart = new PQZDateTime(customStartTicks);
                    }
                    else if (reader.Name == EnergyXMLAttributes.CustomPQZTicksEnd.ToString())
                    {
                        if (long.TryParse(reader.ReadElementString(reader.Name), out customEndTicks))
                            _resolutionObject.CustomEnd = new PQZDateTime(customEndTicks);
                    }
                    else if (reader.Name == EnergyXMLAttributes.ComponentsAndFeeders.ToString())
                        selectedFeeders = GetSelectedFeeders(reader, dataService);
                    else if (reader.Name == EnergyXMLAttributes.FeedersParameters.ToString())
                        feedersParameters = ReadFeederParametes(reader);
                    else if (reader.Name == EnergyXMLAttributes.Widgets.ToString())
                        widgets = ReadWidgets(reader);
                }

                // The widgets were built before this object exists, and their ResolutionObject
                // already refers to the same _resolutionObject assigned here.
                return new CustomDashboardDatasource(dashboardID)
                {
                    Resolution = _resolutionObject,
                    Name = name,
                    IsSelected = isLastActive,
                    SelectedFeeders = selectedFeeders,
                    SelectedFeedersParameters = feedersParameters,
                    Widgets = widgets
                };
            }
        }

        /// <summary>
        /// Reads ComponentAndFeeder entries until the reader climbs back to the depth of
        /// ComponentsAndFeeders, which is its end tag. Each entry starts as an empty server,
        /// Guid.Empty and feeder 0, and these remain when an element is missing or fails to parse.
        /// For example, a FeederID of x still yields the tuple (server, componentID, 0).
        /// </summary>
        private static List<Tuple<string, Guid, uint>> GetSelectedFeeders(XmlReader reader, IDataService dataService)
        {
            List<Tuple<string, Guid, uint>> toRetrun = new List<Tuple<string, Guid, uint>>();

            //Remember the Max Depth allowed for discovering data of ComponentAndFeeder
            int maxReader = reader.Depth;
            // This Read leaves the start tag so that the depth test compares child nodes with the
            // container's depth. With no feeders, the writer emits a self-closing tag; this Read
            // then lands on a node at the same depth, and the list stays empty.
            reader.Read();

            //Read Until we find all components and feeders
            while (reader.Depth > maxReader)
            {
                reader.Read();
                if (reader.Name == EnergyXMLAttributes.ComponentAndFeeder.ToString())
                {
                    string server = string.Empty;
                    Guid componentID = Guid.Empty;
                    uint feederID = 0;

                    // The same depth pattern applied to one entry: the inner loop ends at the
                    // ComponentAndFeeder end tag, after which the tuple is added.
                    int maxConFeed = reader.Depth;
                    reader.Read();
                    //Read data from ComponentAndFeeder until we reach the end of the element
                    while (reader.Depth > maxConFeed)
                    {
                        reader.Read();

                        if (reader.Name == EnergyXMLAttributes.Server.ToString())
                            server = reader.ReadElementString(reader.Name);
                        else if (reader.Name == EnergyXMLAttributes.ComponentID.ToString())
                            Guid.TryParse(reader.ReadElementString(reader.Name), out componentID);
                        else if (reader.Name == EnergyXMLAttributes.FeederID.ToString())
                            uint.TryParse(reader.ReadElementString(reader.Name), out feederID);
                    }
                    toRetrun.Add(new Tuple<string, Guid, uint>(server, componentID, feederID));
                }
            }
            return toRetrun;
        }

        /// <summary>
        /// Turns each NetworkFeeder text back into a measurement parameter through
        /// MeasurementParameterFactory with the Network type. If the factory returns another
        /// parameter type, the as cast adds null to the list.
        /// </summary>
        private static List<NetworkFeederMeasurementParameter> ReadFeederParametes(XmlReader reader)
        {
            List<NetworkFeederMeasurementParameter> toRetrun = new List<NetworkFeederMeasurementParameter>();
           
            //Remember the Max Depth allowed for discovering data of FeederParameters
            int maxReader = reader.Depth;
            reader.Read();

            //Read Until we find all feeder parameters
            while (reader.Depth > maxReader)
            {
                reader.Read();

                if (reader.Name == EnergyXMLAttributes.NetworkFeeder.ToString())
                {
                    MeasurementParameterBase measurmentParameter = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(reader.ReadElementString(reader.Name), FENROBEX.Data.Configurations.Enums.FENROBEXType.Network);
                    // One list entry per NetworkFeeder element, in file order.
                    toRetrun.Add(measurmentParameter as NetworkFeederMeasurementParameter);

                }
            }

            return toRetrun;
        }

        /// <summary>
        /// Rebuilds widget data objects from the Widgets section. For each widget, the Type element
        /// creates the concrete object, and the later Parameters, Series, CompareSeries, TableData
        /// and LastActiveIndex elements are routed by that type. Every widget gets the shared
        /// resolution object, a time point built from PQZStartQueryTicks, and the compare offset
        /// read at root level.
        /// </summary>
        private static List<WidgetDataSource> ReadWidgets(XmlReader reader)
        {
            List<WidgetDataSource> toReturn = new List<WidgetDataSource>();

            //Remember the Max Depth allowed for discovering data of Widgets
            int maxReader = reader.Depth;
            reader.Read();
            // row counts WidgetContainer elements, and column counts Widget elements within the
            // current container. For example, the third widget of the second container gets place
            // (1, 2).
            int row = 0;
            //Read Until we find all widget containers
            while (reader.Depth > maxReader)
            {
                reader.Read();
                if (reader.Name == EnergyXMLAttributes.WidgetContainer.ToString())
                {
                    int maxWidget = reader.Depth;
                    reader.Read();
                    int column = 0;
                    while (reader.Depth > maxWidget)
                    {
                        reader.Read();

                        if (reader.Name == EnergyXMLAttributes.Widget.ToString())
                        {

                            // newWidget stays null until Type is read. Every later branch that
                            // casts it, and the assignments after the loop, need Type to come
                            // first and to be one of the five types handled below.
                            WidgetDataSource newWidget = null;

                            WidgetType widgetType = WidgetType.Trends;

                            Guid widgetID = Guid.Empty;

                            int maxProps = reader.Depth;
                            reader.Read();
                            //Read data from Widget until we reach the end of the element
                            while (reader.Depth > maxProps)
                            {
                                reader.Read();

                                if (reader.Name == EnergyXMLAttributes.ID.ToString())
                                    Guid.TryParse(reader.ReadElementString(EnergyXMLAttributes.ID.ToString()), out widgetID);
                                else if (reader.Name == EnergyXMLAttributes.Type.ToString())
                                {
                                    // On a parse failure, Enum.TryParse sets widgetType to the
                                    // enum's zero value, and the switch then chooses by that
                                    // value.
                                    Enum.TryParse(reader.ReadElementString(reader.Name), out widgetType);
                                    switch (widgetType)
                                    {
                                        case WidgetType.Trends:
                                            newWidget = new WidgetTrendsData();
                                            break;
                                        case WidgetType.Bars:
                                            newWidget = new WidgetBarsData();
                                            break;
                                        case WidgetType.Pie:
                                            newWidget = new WidgetPieData();
                                            break;
                                        case WidgetType.Table:
                                            newWidget = new WidgetTableData();
                                            break;
                                        case WidgetType.Billing:
                                            newWidget = new WidgetBillingData();
                                            break;
                                        default:
                                            break;
                                    }

                                    // SubResolution is copied by value at this point, so it must
                                    // already have been read from the root elements. The writer
                                    // places those elements before Widgets.
                                    newWidget.Resolution = _resolutionObject.SubResolution;
                                    (newWidget as WidgetDataSource).ResolutionObject = _resolutionObject;
                                }
                                else if (reader.Name == EnergyXMLAttributes.Parameters.ToString())
                                {
                                    switch (widgetType)
                                    {
                                        case WidgetType.Library:
                                            break;
                                        case WidgetType.Trends:
                                            WidgetTrendsData widget = newWidget as WidgetTrendsData;
                                            // Trend widgets keep the BarsSelectedParametersData
                                            // objects that are returned, adding them to their
                                            // existing SelectedParameters.
                                            List<BarsSelectedParametersData> data = ReadWidgetsParameters(reader);
                                            foreach (BarsSelectedParametersData parameter in data)
                                            {
                                                widget.SelectedParameters.Add(parameter);
                                            }
                                            break;
                                        case WidgetType.Bars:
                                            WidgetBarsData widget2 = newWidget as WidgetBarsData;
                                            // Bar widgets replace their SelectedParameters with
                                            // the returned list.
                                            widget2.SelectedParameters = ReadWidgetsParameters(reader);
                                            break;
                                        case WidgetType.Pie:
                                            WidgetPieData widget3 = newWidget as WidgetPieData;
                                            List<BarsSelectedParametersData> data3 = ReadWidgetsParameters(reader);
                                            foreach (BarsSelectedParametersData parameter in data3)
                                            {
                                                // Pie parameters are rebuilt as
                                                // PieSelectedParametersData from four fields.
                                                // PivotBy and Display are not copied, and the pie
                                                // writer never writes them.
                                                PieSelectedParametersData param = new PieSelectedParametersData();
                                                param.GroupedBy = parameter.GroupedBy;
                                                param.MeasurementParameter = parameter.MeasurementParameter;
                                                param.ParameterGroup = parameter.ParameterGroup;
                                                param.PhaseCharge = parameter.PhaseCharge;
                                                widget3.SelectedParameters.Add(param);
                                            }
                                            break;
                                        case WidgetType.Table:
                                            WidgetTableData widget4 = newWidget as WidgetTableData;
                                            List<BarsSelectedParametersData> data4 = ReadWidgetsParameters(reader);
                                            foreach (BarsSelectedParametersData parameter in data4)
                                            {
                                                widget4.SelectedParameters.Add(parameter);
                                            }
                                            break;
                                        case WidgetType.Billing:
                                            WidgetBillingData widget5 = newWidget as WidgetBillingData;
                                            // Billing widgets read their Parameters as charge
                                            // comparisons instead of measurement parameters.
                                            widget5.Comparisons = ReadWidgetBillingTableParameters(reader);
                                            break;
                                        default:
                                            break;
                                    }
                                }

                                else if (reader.Name == EnergyXMLAttributes.Series.ToString())
                                {
                                    // Series and CompareSeries apply only to Trends, Bars and Pie.
                                    // Each one replaces the widget's series list with what
                                    // ReadWidgetSeries returns.
                                    switch (widgetType)
                                    {
                                        case WidgetType.Library:
                                            break;
                                        case WidgetType.Table:
                                            break;
                                        case WidgetType.Billing:
                                            break;
                                        case WidgetType.Trends:
                                            WidgetTrendsData widget = newWidget as WidgetTrendsData;
                                            widget.EnergySeries = ReadWidgetSeries(reader);
                                            break;
                                        case WidgetType.Bars:
                                            WidgetBarsData widget2 = newWidget as WidgetBarsData;
                                            widget2.EnergySeries = ReadWidgetSeries(reader);
                                            break;
                                        case WidgetType.Pie:
                                            WidgetPieData widget3 = newWidget as WidgetPieData;
                                            widget3.EnergySeries = ReadWidgetSeries(reader);
                                            break;
                                        default:
                                            break;
                                    }
                                }

                                else if (reader.Name == EnergyXMLAttributes.CompareSeries.ToString())
                                {
                                    switch (widgetType)
                                    {
                                        case WidgetType.Library:
                                            break;
                                        case WidgetType.Table:
                                            break;
                                        case WidgetType.Billing:
                                            break;
                                        case WidgetType.Trends:
                                            WidgetTrendsData widget = newWidget as WidgetTrendsData;
                                            widget.EnergyCompareToSeries = ReadWidgetSeries(reader);
                                            break;
                                        case WidgetType.Bars:
                                            WidgetBarsData widget2 = newWidget as WidgetBarsData;
                                            widget2.EnergyCompareToSeries = ReadWidgetSeries(reader);
                                            break;
                                        case WidgetType.Pie:
                                            WidgetPieData widget3 = newWidget as WidgetPieData;
                                            widget3.EnergyCompareToSeries = ReadWidgetSeries(reader);
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                else if (reader.Name == EnergyXMLAttributes.TableData.ToString())
                                {
                                    switch (widgetType)
                                    {
                                        case WidgetType.Table:
                                            WidgetTableData widget4 = newWidget as WidgetTableData;
                                            // Steps forward node by node to the NewDataSet
                                            // element, then lets DataTable.ReadXml read it with
                                            // its embedded schema. The extra Read then moves the
                                            // reader on once more before the widget loop
                                            // continues.
                                            while (reader.Name != "NewDataSet")
                                                reader.Read();

                                            widget4.TableData = new DataTable();
                                            widget4.TableData.ReadXml(reader);
                                            reader.Read();
                                            break;
                                        case WidgetType.Billing:
                                            var widget = newWidget as WidgetBillingData;
                                            // Each billing TableData adds or replaces one entry in
                                            // the widget's TablesDataMap.
                                            ReadWidgetBillingTableData(reader, widget.TablesDataMap);
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                else if (reader.Name == EnergyXMLAttributes.LastActiveIndex.ToString() && widgetType == WidgetType.Billing)
                                {
                                    var widget = newWidget as WidgetBillingData;
                                    int lastActiveIndex = 0;
                                    // int.TryParse gives 0 on failure, so an unreadable
                                    // LastActiveIndex selects index 0.
                                    int.TryParse(reader.ReadElementString(reader.Name), out lastActiveIndex);
                                    widget.SelectedBillingIndex = lastActiveIndex;
                                }
                            }
                            //Re-inizilaze the new widget
                            newWidget.place = new Tuple<int, int>(row, column);
                            // Identity, type and place are set after the element walk, so they
                            // hold no matter where ID appears among the widget's children.
                            newWidget.WidgetID = widgetID;
                            newWidget.WidgetType = widgetType;

                            // add time point
                            PQZDateTime pqzDateTime = new PQZDateTime(PQZStartQueryTicks);
                            // The time point and the compare offset come from the static fields,
                            // so every widget in one read gets the same values.
                            newWidget.ChartTimeVector.Add(pqzDateTime);

                            // add offset to compare widget
                            newWidget.CompareOffset = new PQZTimeSpan(PQZCompareOffsetTicks);
                            
                            //Save Widget
                            toReturn.Add(newWidget);

                            // Calculate the next column
                            column++;
                        }
                    }
                    //Calculate the next row
                    row++;
                }
            }
            return toReturn;
        }

        /// <summary>
        /// Reads one TableData element of a billing widget (its Name, BillingID and Rows) and
        /// stores the rows in tablesDataMap under the pair (billingID, name), replacing any entry
        /// with that key. An unparsable BillingID becomes Guid.Empty, so such tables can be told
        /// apart only by name.
        /// </summary>
        private static void ReadWidgetBillingTableData(XmlReader reader, Dictionary<Tuple<Guid, string>, List<BaseBillingRowData>> tablesDataMap)
        {
            string name = string.Empty;
            Guid billingID = Guid.Empty;
            List<BaseBillingRowData> dataRows = new List<BaseBillingRowData>();

            int max = reader.Depth;
            reader.Read();

            while (reader.Depth > max)
            {
                reader.Read();
                if (reader.Name == EnergyXMLAttributes.Name.ToString())
                    name = reader.ReadElementString(reader.Name);
                else if (reader.Name == EnergyXMLAttributes.BillingID.ToString())
                {
                    // The explicit reset matches what Guid.TryParse already does on failure.
                    if (!Guid.TryParse(reader.ReadElementString(reader.Name), out billingID))
                        billingID = Guid.Empty;
                }
                else if (reader.Name == EnergyXMLAttributes.Rows.ToString())
                {
                    int maxRows = reader.Depth;
                    reader.Read();

                    while (reader.Depth > maxRows)
                    {
                        reader.Read();

                        // These defaults are created again on every node of the Rows walk, so each
                        // Row starts clean. Only nodes named Row produce a SimpleBillingRowData;
                        // whitespace nodes leave row null and add nothing.
                        string charge = string.Empty;
                        string tariff = string.Empty;
                        string units = string.Empty;
                        string currency = string.Empty;
                        double quantity = 0.0;
                        double? compareQuantity = null;
                        double cost = 0.0;
                        double? compareCost = null;
                        string type = string.Empty;

                        SimpleBillingRowData row = null;

                        if (reader.Name == EnergyXMLAttributes.Row.ToString())
                        {
                            int maxRow = reader.Depth;
                            reader.Read();

                            while (reader.Depth > maxRow)
                            {
                                reader.Read();
                                if (reader.Name == EnergyXMLAttributes.Charge.ToString())
                                    charge = reader.ReadElementString(reader.Name);
                                else if (reader.Name == EnergyXMLAttributes.Tariff.ToString())
                                    tariff = reader.ReadElementString(reader.Name);
                                else if (reader.Name == EnergyXMLAttributes.Units.ToString())
                                    units = reader.ReadElementString(reader.Name);
                                else if (reader.Name == EnergyXMLAttributes.Quantity.ToString())
                                    double.TryParse(reader.ReadElementString(reader.Name), out quantity);
                                else if (reader.Name == EnergyXMLAttributes.ComparedQuantity.ToString())
                                {
                                    // The compared values become non-null only when they parse,
                                    // which keeps a missing value distinct from zero.
                                    if (double.TryParse(reader.ReadElementString(reader.Name), out double d))
                                        compareQuantity = d;
                                }
                                else if (reader.Name == EnergyXMLAttributes.Cost.ToString())
                                    double.TryParse(reader.ReadElementString(reader.Name), out cost);
                                else if (reader.Name == EnergyXMLAttributes.ComparedCost.ToString())
                                {
                                    if (double.TryParse(reader.ReadElementString(reader.Name), out double d))
                                        compareCost = d;
                                }
                                else if (reader.Name == EnergyXMLAttributes.Type.ToString())
                                    type = reader.ReadElementString(reader.Name);
                                else if (reader.Name == EnergyXMLAttributes.Currency.ToString())
                                    currency = reader.ReadElementString(reader.Name);
                            }

                            // The arguments follow the constructor's order: charge, tariff, units,
                            // quantity, cost, type, currency, then the two compared values.
                            row = new SimpleBillingRowData(charge, tariff, units, quantity, cost, type, currency, compareQuantity, compareCost);
                        }

                        if (row != null)
                            dataRows.Add(row);

                    }
                }
            }

            // Every TableData adds or replaces an entry, even one with no rows, in which case an
            // empty list is stored.
            tablesDataMap[new Tuple<Guid, string>(billingID, name)] = dataRows;

        }

        /// <summary>
        /// Rebuilds BillingComparisonData from ParameterData elements. The Charge and CompareTo
        /// texts are split on ';' into billing ID, billing name and charge ID, so guid;Main;7 gives
        /// ((guid, Main), 7). An unparsable ID is replaced by Guid.NewGuid() and an unparsable
        /// charge ID by -1. Text with fewer than three parts makes the indexing throw
        /// IndexOutOfRangeException.
        /// </summary>
        private static List<BillingComparisonData> ReadWidgetBillingTableParameters(XmlReader reader)
        {
            List<BillingComparisonData> toReturn = new List<BillingComparisonData>();

            int max = reader.Depth;
            reader.Read();

            while (reader.Depth > max)
            {
                reader.Read();
                if (reader.Name == EnergyXMLAttributes.ParameterData.ToString())
                {
                    BillingComparisonData newComparison = new BillingComparisonData();


                    int maxParam = reader.Depth;
                    reader.Read();
                    while (reader.Depth > maxParam)
                    {
                        reader.Read();
                        if (reader.Name == EnergyXMLAttributes.Charge.ToString())
                        {
                            // Split keeps empty parts. An empty billing name in guid;;7 therefore
                            // still leaves 7 in result[2].
                            var result = reader.ReadElementString(reader.Name).Split(SPLIT_STRING_CHAR);

                            Guid id;
                            if (!Guid.TryParse(result[0], out id))
                                id = Guid.NewGuid();

                            string billingName = result[1];

                            int chargeID;

                            if (!int.TryParse(result[2], out chargeID))
                                chargeID = -1;

                            newComparison.Charge = new Tuple<Tuple<Guid, string>, int>(new Tuple<Guid, string>(id, billingName), chargeID);
                        }

                        // This is a separate if rather than else if. After ReadElementString for
                        // Charge, the reader sits on the following node, and that node is tested
                        // here in the same pass.
                        if (reader.Name == EnergyXMLAttributes.CompareTo.ToString())
                        {
                            var result = reader.ReadElementString(reader.Name).Split(SPLIT_STRING_CHAR);

                            Guid id;
                            if (!Guid.TryParse(result[0], out id))
                                id = Guid.NewGuid();

                            string billingName = result[1];
                            int chargeID;
                            if (!int.TryParse(result[2], out chargeID))
                                chargeID = -1;

                            newComparison.CompareToCharge = new Tuple<Tuple<Guid, string>, int>(new Tuple<Guid, string>(id, billingName), chargeID);
                        }
                    }

                    toReturn.Add(newComparison);
                }


            }

            return toReturn;
        }

        /// <summary>
        /// Rebuilds a list of series from SeriesData elements. Type creates a SeriesDateTime or a
        /// SeriesCategory, and it must come before Points because ReadSeriesPoints fills that
        /// object; an unknown Type name falls back to TimeSeries. Name, Units and Color are applied
        /// once the element ends.
        /// </summary>
        private static List<SeriesBase> ReadWidgetSeries(XmlReader reader)
        {
            List<SeriesBase> toReturn = new List<SeriesBase>();

            int max = reader.Depth;
            reader.Read();

            while (reader.Depth > max)
            {
                reader.Read();
                if (reader.Name == EnergyXMLAttributes.SeriesData.ToString())
                {
                    SeriesBase data = null;

                    //Fileds
                    string name = string.Empty;
                    string units = string.Empty;
                    SeriesType seriesType = SeriesType.TimeSeries;
                    // Name, units and color default to empty strings when their elements are
                    // absent.
                    string color = string.Empty;

                    int maxSeries = reader.Depth;
                    reader.Read();

                    while (reader.Depth > maxSeries)
                    {
                        reader.Read();
                        if (reader.Name == EnergyXMLAttributes.Type.ToString())
                        {
                            //Check if type is Category or TimeSeries and init the data type Accordingly.
                            if (!Enum.TryParse(reader.ReadElementString(reader.Name), out seriesType))
                                seriesType = SeriesType.TimeSeries;

                            switch (seriesType)
                            {
                                case SeriesType.TimeSeries:
                                    data = new SeriesDateTime();
                                    break;
                                case SeriesType.CategorySeries:
                                    data = new SeriesCategory();
                                    break;
                                default:
                                    break;
                            }
                        }

                        // This is an if rather than else if after the Type branch, so the node the
                        // reader reaches after reading Type is checked here as well.
                        if (reader.Name == EnergyXMLAttributes.Name.ToString())
                            name = reader.ReadElementString(reader.Name);
                        else if (reader.Name == EnergyXMLAttributes.Units.ToString())
                            units = reader.ReadElementString(reader.Name);
                        else if (reader.Name == EnergyXMLAttributes.UnitCaption.ToString())
                        {
                            // The value is read only to consume the element. Nothing stores it.
                            reader.ReadElementString(reader.Name);
                        }
                        else if (reader.Name == EnergyXMLAttributes.Color.ToString())
                            color = reader.ReadElementString(reader.Name);
                        else if (reader.Name == EnergyXMLAttributes.Points.ToString())
                            ReadSeriesPoints(data, seriesType, reader);
                    }

                    // data is null when the SeriesData had no Type element, and these assignments
                    // then throw NullReferenceException.
                    data.Name = name;
                    data.Units = units;
                    data.Color = color;
                    toReturn.Add(data);
                }
            }

            return toReturn;
        }

        /// <summary>
        /// Appends each Point of a Points element to the given series: a timestamp for a time
        /// series or a label for a category series, plus the value. When data is null it returns at
        /// once, before reading anything.
        /// </summary>
        private static void ReadSeriesPoints(SeriesBase data, SeriesType type, XmlReader reader)
        {
            if (data == null)
                return;

            //Fileds
            int max = reader.Depth;

            SeriesDateTime tdata = null;
            SeriesCategory cdata = null;

            switch (type)
            {
                case SeriesType.TimeSeries:
                    tdata = data as SeriesDateTime;
                    break;
                case SeriesType.CategorySeries:
                    cdata = data as SeriesCategory;
                    break;
                default:
                    break;
            }

            // This Read enters the Points element. The loop stops when the reader climbs back to
            // the Points depth, which is its end tag.
            reader.Read();

            while (reader.Depth > max)
            {
                reader.Read();
                if (reader.Name == EnergyXMLAttributes.Point.ToString())
                {
                    int maxPoint = reader.Depth;
                    // UtcNow survives only when a point has no Label element, because the out
                    // argument of TryParse replaces it otherwise.
                    PQZDateTime pqzDateTime = new PQZDateTime(DateTime.UtcNow);
                    string categoryValue = string.Empty;
                    double yValue = 0.0;

                    reader.Read();

                    while (reader.Depth > maxPoint)
                    {
                        reader.Read();

                        if (reader.Name == EnergyXMLAttributes.Label.ToString())
                        {
                            string result = reader.ReadElementString(reader.Name);
                            // Label text that PQZDateTime.TryParse rejects is kept as a category
                            // label. A category label that does parse as a time leaves
                            // categoryValue empty for that point.
                            if (!PQZDateTime.TryParse(result, out pqzDateTime))
                                categoryValue = result;
                        }
                        else if (reader.Name == EnergyXMLAttributes.Value.ToString())
                        {
                            double.TryParse(reader.ReadElementString(reader.Name), out yValue);
                        }
                    }

                    switch (type)
                    {
                        case SeriesType.TimeSeries:
                            tdata.TimeStamps.Add(pqzDateTime);
                            break;
                        case SeriesType.CategorySeries:
                            cdata.Labels.Add(categoryValue);
                            break;
                        default:
                            break;
                    }

                    // Values grows by one for every point of either kind, which keeps it aligned
                    // by index with TimeStamps or Labels, as WriteEnergySeries expects.
                    data.Values.Add(yValue);

                }
            }
        }

        /// <summary>
        /// Reads ParameterData elements into BarsSelectedParametersData for every chart and table
        /// widget type; callers then keep, replace or convert the list. Fields are set by element
        /// name, and the arrangement fields are set only when they parse.
        /// </summary>
        private static List<BarsSelectedParametersData> ReadWidgetsParameters(XmlReader reader)
        {
            List<BarsSelectedParametersData> toReturn = new List<BarsSelectedParametersData>();

            int max = reader.Depth;
            reader.Read();

            while (reader.Depth > max)
            {
                reader.Read();

                if (reader.Name == EnergyXMLAttributes.ParameterData.ToString())
                {
                    BarsSelectedParametersData toSave = new BarsSelectedParametersData();
                    int maxReader = reader.Depth;
                    reader.Read();
                    while (reader.Depth > maxReader)
                    {
                        // These locals are reset on every node rather than once per ParameterData.
                        // They serve only as out targets, and the values kept are the ones stored
                        // in toSave.
                        EnergyParameterType parameterType = EnergyParameterType.ActivePower;
                        WidgetParameterArrangement arrangment = WidgetParameterArrangement.Time;
                        NetworkFeederMeasurementParameter measurment = null;

                        reader.Read();

                        // Nodes without a name, such as whitespace, are skipped here.
                        if (!string.IsNullOrWhiteSpace(reader.Name) && !string.IsNullOrEmpty(reader.Name))
                        {
                            if (reader.Name == EnergyXMLAttributes.EnergyParameterGroup.ToString())
                            {
                                if (!Enum.TryParse(reader.ReadElementString(reader.Name), out parameterType))
                                    parameterType = EnergyParameterType.ActivePower;

                                toSave.ParameterGroup = parameterType;
                            }
                            else if (reader.Name == EnergyXMLAttributes.NetworkFeeder.ToString())
                            {
                                // The factory turns the saved text back into a measurement
                                // parameter, and PhaseCharge starts from that parameter's phase. A
                                // Charge element read afterwards replaces it with a
                                // ChargeViewModel, which works because the writers put Charge
                                // after NetworkFeeder.
                                measurment = FENROBEX.Data.Measurements.MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(reader.ReadElementString(reader.Name), FENROBEX.Data.Configurations.Enums.FENROBEXType.Network) as NetworkFeederMeasurementParameter;
                                toSave.MeasurementParameter = measurment;
                                toSave.PhaseCharge = new PhaseViewModel(measurment.Phase);

                            }
                            else if (reader.Name == EnergyXMLAttributes.Charge.ToString())
                            {
                                int maxCharge = reader.Depth;
                                Guid billingID = Guid.Empty;
                                string billingName = string.Empty;
                                string chargeName = string.Empty;
                                // chargeID starts at -1, but int.TryParse sets it to 0 when the
                                // text does not parse, so -1 remains only when ChargeID is absent.
                                // In the same way, an unreadable BillingID becomes Guid.Empty.
                                int chargeID = -1;

                                reader.Read();

                                while (reader.Depth > maxCharge)
                                {
                                    reader.Read();
                                    if (reader.Name == EnergyXMLAttributes.BillingID.ToString())
                                    {
                                        if (!Guid.TryParse(reader.ReadElementString(reader.Name), out billingID))
                                        {
                                            //If we cannot parse, it is due the fact that the billing wa sremoved or has a new ID. so there is nothing to do about it.
                                        }
                                    }
                                    else if (reader.Name == EnergyXMLAttributes.BillingName.ToString())
                                        billingName = reader.ReadElementString(reader.Name);
                                    else if (reader.Name == EnergyXMLAttributes.ChargeID.ToString())
                                    {
                                        if (!int.TryParse(reader.ReadElementString(reader.Name), out chargeID))
                                        {
                                            //If we cannot parse, it is due the fact that the Charge was removed or has a new ID. so there is nothing to do about it.
                                        }
                                    }
                                    else if (reader.Name == EnergyXMLAttributes.ChargeName.ToString())
                                        chargeName = reader.ReadElementString(reader.Name);
                                }
                                // The charge view model is built from whatever IDs and names were
                                // found, with their defaults where elements are missing.
                                toSave.PhaseCharge = new ChargeViewModel(new Tuple<Guid, string>(billingID, billingName), new Tuple<int, string>(chargeID, chargeName));
                            }
                            else if (reader.Name == EnergyXMLAttributes.GroupedBy.ToString())
                            {
                                // One arrangement local is reused for GroupedBy, PivotBy and
                                // Display. A failed parse leaves that field of toSave untouched.
                                if (Enum.TryParse(reader.ReadElementString(reader.Name), out arrangment))
                                    toSave.GroupedBy = arrangment;
                            }
                            else if (reader.Name == EnergyXMLAttributes.PivotBy.ToString())
                            {
                                if (Enum.TryParse(reader.ReadElementString(reader.Name), out arrangment))
                                    toSave.PivotBy = arrangment;
                            }
                            else if (reader.Name == EnergyXMLAttributes.Display.ToString())
                            {
                                if (Enum.TryParse(reader.ReadElementString(reader.Name), out arrangment))
                                    toSave.Display = arrangment;
                            }
                        }
                    }
                    // Every ParameterData yields one entry, even when none of its child elements
                    // matched.
                    toReturn.Add(toSave);
                }
            }

            return toReturn;
        }
        #endregion
    }
}
