/*
 * Binds a chart to a data source by wrapping the source object in a data provider chosen by its
 * runtime type, then copying the provider's rows into the chart's raw data arrays. Setting
 * DataSource stores the object and swaps the provider and its change subscription. It then fills
 * the chart, shows random data in design mode, or only requests a repaint. UpdateChart wraps
 * ReadData in BeginUpdate/EndUpdate and sets the Updating flag, so change events raised during the
 * read cause no repaint. ReadData rewinds or remembers the provider position, builds a field map
 * if none is set, sizes the data, fills values and labels row by row, writes the series legend,
 * commits and restores the position.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Text;
using DravoTec.WebForms.Internal;
using DravoTec.WebForms.DataProviders;

namespace DravoTec.WebForms
{
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class DataSourceSettings:Internal.IPersistable, Internal.IAssignDataProvider
	{
		/// <summary>
		/// The change handler is created once so the same delegate instance can be added to and
		/// removed from provider events; rewinding before each read is the default style.
		/// </summary>
		public DataSourceSettings()
		{
			mObserver = new DataChangedEventHandler(ObserverUpdateDataEx);
			mStyle = DataSourceStyles.RewindBeforeReading;
		}

		internal DataSourceSettings(Chart attachedChart) : this()
		{
			mChart = attachedChart;
		}

		/// <summary>
		/// Loading replaces the style and field map with whatever the persister returns;
		/// RewindBeforeReading is the style's default and the field map is left out when it is at
		/// its default.
		/// </summary>
		void Internal.IPersistable.Serialize(bool nameLoaded, Internal.IPersistBase pb)
		{
			pb.Serialize("LabelSeparator",ref mLabelSeparator);
			mStyle = (DataSourceStyles)pb.Serialize("Flags",mStyle, DataSourceStyles.RewindBeforeReading);
			mFields = (FieldMapCollection)pb.Serialize("Fields",mFields,"FieldMapCollection",Internal.ObjFlags.AbsentWhenDefault);
		}

		internal void SetChart(Chart chart)
		{
			mChart = chart;
		}

		Internal.IDataProvider Internal.IAssignDataProvider.DataProvider
		{
			set { mDataProvider = value; }
		}

		internal Internal.IDataProvider DataProvider
		{
			get { return mDataProvider; }
		}

		/// <summary>
		/// Returns the assigned provider, or one detected from the current source, and unwraps an
		/// extended provider that exposes an inner one; nothing is stored, so each call without an
		/// assigned provider may build a new one.
		/// </summary>
		internal Internal.IDataProvider ResolveDataProvider()
		{
			Internal.IDataProvider provider = mDataProvider;
			if(provider == null)
				provider = DetectDataProvider(mSource,mChart);

			Internal.IDataProviderEx ex = provider as Internal.IDataProviderEx;
			if(ex != null && ex.DataProvider != null)
			{
				return ex.DataProvider;
			}
			else
			{
				return provider;
			}
		}
		
		/// <summary>
		/// Unsubscribes from the old provider before replacing it, so the old provider no longer
		/// calls the observer, then subscribes to the new one.
		/// </summary>
		internal void ReattachDataProvider()
		{
			DetachDataChanged();
			mDataProvider = DetectDataProvider(mSource, mChart);
			AttachDataChanged();
		}

		/// <summary>
		/// Types are checked in a fixed order: an existing provider is used as is, then data
		/// reader, DataTable, DataView, DataSet (its first table only) and finally any IEnumerable.
		/// DataView must be tested before IEnumerable, which it also implements. A null or
		/// unmatched source gives null.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static Internal.IDataProvider DetectDataProvider(object dataSource, Chart chart)
		{
			if(dataSource != null)
			{
				Internal.IDataProvider providerRef = dataSource as Internal.IDataProvider;
				if(providerRef != null)
					return providerRef;

				IDataReader readerRef = dataSource as IDataReader;
				if(readerRef != null)
					return new DataReaderProvider(readerRef);
					
				DataTable tableRef = dataSource as DataTable;
				if(tableRef != null)
					return new DataTableProvider(tableRef);

				DataView viewRef = dataSource as DataView;
				if(viewRef != null)
					return new DataViewProvider(viewRef);

				DataSet setRef = dataSource as DataSet;
				if(setRef != null)
					return new DataTableProvider(setRef.Tables[0]);
			
				IEnumerable enumRef = dataSource as IEnumerable;
				if(enumRef != null)
				{
					// The XML data source's enumeration is recognized only by its full type name;
					// if no XML provider can be built, the generic enumerable provider is used
					// instead.
					if(dataSource.GetType().FullName == "System.Web.UI.WebControls.XmlDataSourceView+XmlDataSourceNodeDescriptorEnumeration")
					{
						Internal.IDataProvider xmlProvider = CreateXmlProvider(enumRef);
						if(xmlProvider != null)
							return xmlProvider;
					}
					return new EnumerableProvider(enumRef);
				}
			}
			return null;
		}

		/// <summary>
		/// Loads the XML provider from a separate assembly at run time through reflection, so no
		/// compile-time reference is needed. A missing assembly file or an instance that can't be
		/// created gives null. Load is invoked with the enumeration, and the result is null if the
		/// instance isn't an IDataProvider.
		/// </summary>
		internal static Internal.IDataProvider CreateXmlProvider(IEnumerable providerRef)
		{
			Type type; 
			System.Reflection.Assembly loadedAssembly;
			try
			{
				loadedAssembly = System.Reflection.Assembly.Load("DravoTec.WebForms.Data");
			}
			catch(System.IO.FileNotFoundException)
			{
				return null;
			}
			object createdInstance = loadedAssembly.CreateInstance("DravoTec.WebForms.DataProviders.XmlDataProvider");
			if(createdInstance == null)
				return null;
			type = createdInstance.GetType();
			type.InvokeMember("Load", System.Reflection.BindingFlags.InvokeMethod, null, createdInstance, new object[]{providerRef});
			return createdInstance as Internal.IDataProvider;
		}

		/// <summary>
		/// Converts by the property's declared TypeCode. True and false become 1 and 0, a char
		/// gives its code and dates go through DrawingHelper.ToOADateValue. Strings are parsed with
		/// the chart's culture and throw on text that isn't a number. Any other type yields 0.
		/// </summary>
		double VariantToDouble(TypeCode typeCode, object variantValue)
		{
			switch(typeCode)
			{
				case TypeCode.Boolean: return ((bool)variantValue) ? 1.0 : 0.0;
				case TypeCode.Char: return (char)variantValue;
				case TypeCode.SByte: return (sbyte)variantValue;
				case TypeCode.Byte: return (byte)variantValue;
				case TypeCode.Int16: return (Int16)variantValue;
				case TypeCode.UInt16: return (UInt16)variantValue;
				case TypeCode.Int32: return (Int32)variantValue;
				case TypeCode.UInt32: return (UInt32)variantValue;
				case TypeCode.Int64: return (Int64)variantValue;
				case TypeCode.UInt64: return (UInt64)variantValue;
				case TypeCode.Single: return (float)variantValue;
				case TypeCode.Double: return (double)variantValue;
				case TypeCode.Decimal: return Decimal.ToDouble((decimal)variantValue);
				case TypeCode.DateTime: return DrawingHelper.ToOADateValue((System.DateTime)variantValue);
				case TypeCode.String: return Double.Parse((string)variantValue,mChart.Culture);
				default: return 0.0;
			}
		}

		/// <summary>
		/// A DateTime uses the X axis label format when that format's number is at least
		/// FIRST_DATETIME_FORMAT, otherwise the short date pattern of the current culture; other
		/// values use ToString.
		/// </summary>
		static string VariantToString(TypeCode typeCode, object variantValue, Axis axisRef)
		{
			switch(typeCode)
			{
				case TypeCode.DateTime:
					DateTime dt = (DateTime)variantValue;
					ValueFormat vf = axisRef.LabelsFormat;
					if((int)vf.Format >= FIRST_DATETIME_FORMAT)
						return vf.FormatDateTime(dt, vf.Culture);
					else
						return dt.ToShortDateString();
				
				case TypeCode.String:
					return (string)variantValue;
				default:
					return variantValue.ToString();
			}
		}

		/// <summary>
		/// Repaints on provider change notifications except while UpdateChart is reading, since
		/// that read refreshes the chart itself.
		/// </summary>
		void ObserverUpdateDataEx(object sender, DataChangedEventArgs args)
		{
			if((mFlags & DataSourceFlags.Updating) == 0)
				mChart.ProcessRepaint(DATA_CHANGED_REPAINT);
		}

		internal void DetachDataChanged()
		{
			// Only providers flagged with ChangedEvent are subscribed; the same check here keeps
			// adding and removing balanced.
			if((mDataProvider != null) && (mDataProvider.Flags & DataProviderFlags.ChangedEvent) != 0)
			{
				mDataProvider.DataChanged -= mObserver;
			}
		}

		internal void AttachDataChanged()
		{
			if(mDataProvider != null && (mDataProvider.Flags & DataProviderFlags.ChangedEvent) != 0)
				mDataProvider.DataChanged += mObserver;
		}

		/// <summary>
		/// The finally block clears Updating and ends the chart update even if reading throws, so
		/// later change events repaint again.
		/// </summary>
		internal void UpdateChart()
		{
			mChart.BeginUpdate();
			mFlags |= DataSourceFlags.Updating;
			try
			{
				ReadData();
			}
			finally
			{
				mFlags &= ~DataSourceFlags.Updating;
				mChart.EndUpdate();
			}
		}

		void ReadData()
		{
			if(mDataProvider == null)
				return;

			IDataEx dataRaw = ((Internal.IDualData)mChart).RawData;
			FieldMapCollection fm;
			PropertyDescriptorCollection propsColl;
			int position;
			
			// A provider without a first row leaves the data empty. In design mode, or when an
			// extended provider asks for it, random sample data is shown instead.
			bool hasFields = ReadProviderProps(out fm, out propsColl, out position);

			if(!hasFields)
			{
				dataRaw.Clear();
				IDataEx data = ((Internal.IDualData)mChart).Data;
				// Data and raw data may be the same object, in which case the second clear is
				// skipped.
				if(data != dataRaw)
					data.Clear();

				Internal.IDataProviderEx ex = mDataProvider as Internal.IDataProviderEx;
				if(mChart.IsDesignMode || (ex != null && ex.ForceRandomData))
					mChart.RandomData.Update();
				return;
			}

			SeriesLayout info = new SeriesLayout(fm, propsColl);
			// Axis scales are reset before filling unless KeepScale is set.
			if((mStyle & DataSourceStyles.KeepScale) == 0)
				((Internal.IDataAmbient)mChart).ResetAxesScale();
			UpdateLabelFormat(info);

			// Conditional attribute updates are suspended for the fill and recalculated once
			// afterwards, but only when the chart has such attributes to serialize.
			if(mChart.ShouldSerializeConditionalAttributes())
				mChart.ConditionalAttributes.SuspendUpdate();

			bool transpose;
			InformProvider(dataRaw, info, out transpose);
			FillData(dataRaw, fm, propsColl, info, transpose);
			FillSeriesLegend(dataRaw, fm, propsColl, transpose);
			dataRaw.CommitChanges();

			if(mChart.ShouldSerializeConditionalAttributes())
			{
				mChart.ConditionalAttributes.ResumeUpdate();
				mChart.ConditionalAttributes.Recalculate();
			}

			// Restores the position recorded before reading, which is -1 when RewindBeforeReading
			// is set.
			mDataProvider.Position = position;
		}

		/// <summary>
		/// Lets an extended provider transform the field map, rewinds to -1 or records the current
		/// position, then moves to the first row, returning false for an empty provider. With no
		/// mapped fields a map is built from the item properties into a local, so mFields stays
		/// empty and the map is rebuilt on every read.
		/// </summary>
		bool ReadProviderProps( out FieldMapCollection fm, out PropertyDescriptorCollection propsColl, out int position )
		{
			fm = mFields;
			propsColl = null;
			Internal.IDataProviderEx ex = mDataProvider as Internal.IDataProviderEx;

			if(ex != null)
				fm = ex.TransformFieldMap(mFields);

			position = -1;
			if((mStyle & DataSourceStyles.RewindBeforeReading) != 0)
			{
				mDataProvider.Position = -1;
			}
			else
			{
				position = mDataProvider.Position;
			}

			if(!mDataProvider.MoveNext())
				return false;

			propsColl = mDataProvider.GetItemProperties();
			if(fm == null || fm.Count == 0)
			{
				fm = new FieldMapCollection(this);
				fm.LoadFromDescriptors(propsColl);
			}
			return true;
		}

		/// <summary>
		/// Transpose comes from the style but is dropped when there is exactly one X value field
		/// and more than one value field. Normally there is one series per value field and one
		/// point per row: 3 value fields over 12 rows give 3 series of 12 points. Transposed, that
		/// becomes 12 series of 3 points. A provider count of -1 gives 1 series when transposed, or
		/// 0 points otherwise.
		/// </summary>
		void InformProvider( IDataEx data, SeriesLayout info, out bool transpose )
		{
			int size, count;
			
			transpose = (mStyle & DataSourceStyles.Transpose) != 0;
			if(info.XValueCount == 1 && info.ValueCount > 1)
				transpose = false;

			int providerCount = mDataProvider.Count;
			if(transpose)
			{
				size = providerCount == -1 ? 1 : providerCount;
				count = info.ValueCount;
			}
			else
			{
				size = info.ValueCount;
				count = providerCount != -1 ? mDataProvider.Count : 0;
			}

			Internal.IDataProviderEx ex = mDataProvider as Internal.IDataProviderEx;
			// Extended providers that require the data size get it before the chart data is sized.
			if(ex != null && (mDataProvider.Flags & DataProviderFlags.RequiredDataSize) != 0)
			{
				ex.Series = size;
				ex.Points = count;
			}
			data.Clear();
			data.Series = size;
			data.Points = count;
		}

		/// <summary>
		/// Switches the X axis to a date format when an X value or label field is DateTime, and
		/// back to no format when none is; an existing date format is kept.
		/// </summary>
		void UpdateLabelFormat(SeriesLayout info)
		{
			Axis aXRef = mChart.AllSeries.AxisX;
			if(info.HasDateTimeLabel)
			{
				if(!aXRef.LabelsFormat.IsDateTime)
					aXRef.LabelsFormat.Format = AxisFormat.Date;
			}
			else
			{
				if(aXRef.LabelsFormat.IsDateTime)
					aXRef.LabelsFormat.Format = AxisFormat.None;
			}
		}

		/// <summary>
		/// X values are marked shared when there is a single X value field; without X value or from
		/// fields those arrays are null. Label collections are cleared and returned only when
		/// KeepLabels is off. They come from the series attributes when transposed, and from the
		/// values legend otherwise, where the one requested with true receives key labels.
		/// </summary>
		private void GetLabelsAndArrays(IDataEx data, SeriesLayout info, bool transpose, out IDataArray valuesArr, out IDataArray labelsArr, out IDataArray fromArr, out ILabelCollection labelsX, out ILabelCollection labelsYFrom)
		{
			valuesArr = data.Y;
			if(info.XValueCount > 0)
			{
				labelsArr = data.X;
				labelsArr.Shared = info.XValueCount == 1;
			}
			else
			{
				labelsArr = null;
			}
			if(info.FromValueCount > 0)
			{
				fromArr = data.YFrom;
			}
			else 
			{
				fromArr = null;
			}
			
			labelsYFrom = 
				labelsX = null;
			if((mStyle & DataSourceStyles.KeepLabels) == 0)
			{
				labelsX = transpose ? data.GetSeriesAttributes() : data.GetValuesLegend(false);
				labelsX.Clear();
				
				labelsYFrom = transpose ? data.GetSeriesAttributes() : data.GetValuesLegend(true);
				labelsYFrom.Clear();
			}
		}

		/// <summary>
		/// Starts at the row ReadProviderProps already moved to, hence the do-while. Each mapped
		/// field is looked up case-insensitively, and fields without a matching property are
		/// skipped. Value and XValue fields advance the point index when transposed and the series
		/// index otherwise. When an extended provider turns DynamicSeriesIndex off, only heading
		/// fields move the position.
		/// </summary>
		private void FillData(IDataEx data, FieldMapCollection fields, PropertyDescriptorCollection props, SeriesLayout info, bool transpose)
		{
			Axis aXRef = mChart.AllSeries.AxisX;
			Internal.IDataProviderEx dpEx = mDataProvider as Internal.IDataProviderEx;
			bool advanceIndex = dpEx != null ? dpEx.DynamicSeriesIndex : true;
			// Null and DBNull count as missing: Value and XValue fields store HIDDEN_VALUE,
			// FromValue stores 0 and label fields are skipped.
			TypeCode dbNull_type = Type.GetTypeCode(System.DBNull.Value.GetType());

			IDataArray valuesArr, labelsArr, fromArr;
			ILabelCollection labelsX, labelsYFrom;
			GetLabelsAndArrays(data, info, transpose, out valuesArr, out labelsArr, out fromArr, out labelsX, out labelsYFrom);

			StringBuilder sbLabX = new StringBuilder(512);
			StringBuilder sbLabValuesFrom = new StringBuilder(512);
			int seriesIndex = 0;
			int xSeriesIndex = 0;
			int pointIndex = 0;
			int xPointIndex = 0;
			int labelIndex = 0;

			do
			{
				object obj = mDataProvider.Current;
				foreach(FieldMap entry in fields)
				{
					PropertyDescriptor prop = props.Find(entry.Name, true);
					if(prop == null)
						continue;

					TypeCode obj_type = Type.GetTypeCode(prop.PropertyType);
					// Tells the extended provider which usage is being read before the value is
					// fetched.
					if(dpEx != null)
						dpEx.CurrentFieldUsage = entry.Usage;

					object val = prop.GetValue(obj);

					bool isDBNull;
					if(val != null)
						isDBNull = Type.GetTypeCode(val.GetType()) == dbNull_type;
					else
						isDBNull = true;

					switch(entry.Usage)
					{
						case FieldUsage.Value:
							valuesArr[seriesIndex, pointIndex] = isDBNull ? HIDDEN_VALUE : VariantToDouble(obj_type, val);
							if(advanceIndex)
							{
								if(transpose)
									++pointIndex;
								else
									++seriesIndex;
							}
							break;

						case FieldUsage.XValue:
							labelsArr[xSeriesIndex, xPointIndex] = isDBNull ? HIDDEN_VALUE : VariantToDouble(obj_type, val);
							if(advanceIndex)
							{
								if(transpose)
									++xPointIndex;
								else
									++xSeriesIndex;
							}
							break;

						case FieldUsage.FromValue:
							fromArr[seriesIndex, pointIndex] = isDBNull ? 0.0 : VariantToDouble(obj_type, val);
							break;

						case FieldUsage.Label:
							if(!isDBNull && labelsX != null)
							{
								string labelText = VariantToString(obj_type, val, aXRef);
								// A single label field in normal layout is written directly.
								// Several label fields, or any when transposed, are joined with
								// LabelSeparator and written after the row, so North and East
								// become "North - East" with the default separator.
								if(info.LabelCount == 1 && !transpose)
								{
									labelsX[labelIndex] = labelText;
								}
								else
								{
									if(sbLabX.Length != 0)
										sbLabX.Append(LabelSeparator);
									sbLabX.Append(labelText);
								}
							}
							break;

						case FieldUsage.KeyLabel:
							if(!isDBNull && labelsYFrom != null)
							{
								string keyLabelText = VariantToString(obj_type, val, aXRef);
								if(info.KeyLabelCount == 1 && !transpose)
								{
									labelsYFrom[labelIndex] = keyLabelText;
								}
								else
								{
									if(sbLabValuesFrom.Length != 0)
										sbLabValuesFrom.Append(LabelSeparator);
									sbLabValuesFrom.Append(keyLabelText);
								}
							}
							break;

						// Heading fields set the target position from the value itself, truncated
						// to int: a column heading of 2 sends the row's later values to series 2.
						case FieldUsage.ColumnHeading:				
							seriesIndex = xSeriesIndex = (int)VariantToDouble(obj_type, val);
							break;

						case FieldUsage.RowHeading:
							labelIndex = pointIndex = xPointIndex = (int)VariantToDouble(obj_type, val);
							break;

						default:
							break;
					}
				}

				if(transpose)
					MapSeries(data);

				// Flushes this row's joined label text, then empties the builder for the next row.
				if(labelsX != null && (info.LabelCount > 1 || (info.LabelCount == 1 && transpose)))
				{
					labelsX[labelIndex] = sbLabX.ToString();
					sbLabX.Length = 0;
				}

				if(labelsYFrom != null && (info.KeyLabelCount > 1 || (info.KeyLabelCount == 1 && transpose)))
				{
					labelsYFrom[labelIndex] = sbLabValuesFrom.ToString();
					sbLabValuesFrom.Length = 0;
				}

				// Moves to the next row: the next series when transposed, else the next point,
				// with the other index reset to 0.
				if(transpose)
				{
					++seriesIndex;
					++xSeriesIndex;
					pointIndex = xPointIndex = 0;
				}
				else
				{
					++pointIndex;
					++xPointIndex;
					seriesIndex = xSeriesIndex = 0;
				}
				++labelIndex;
			}
			while(mDataProvider.MoveNext());
		}

		/// <summary>
		/// Writes series names unless KeepSeriesLegend is set or the provider offers no column
		/// names. Names go to the values legend when transposed and to the series attributes
		/// otherwise. If an extended provider supplies post-column items, their display names are
		/// used in order and the field map is ignored; otherwise each Value field's own DisplayName
		/// is used in field order.
		/// </summary>
		private void FillSeriesLegend(IDataEx data, FieldMapCollection fields, PropertyDescriptorCollection props, bool transpose)
		{
			DataProviderFlags flags = mDataProvider.Flags;
			if((mStyle & DataSourceStyles.KeepSeriesLegend) != 0)
				return;
			if((flags & DataProviderFlags.ColumnNames) == 0)
				return;

			Internal.IDataProviderEx dpEx = mDataProvider as Internal.IDataProviderEx;
			MapSeries(data);

			ILabelCollection seriesAttr = (transpose) ? data.GetValuesLegend(false) : data.GetSeriesAttributes();
			seriesAttr.Clear();

			if(dpEx != null)
				props = dpEx.PostColumnItems();
			else
				props = null;

			if(props != null)
			{
				int index = 0;
				foreach(PropertyDescriptor prop in props)
				{
					seriesAttr[index++] = prop.DisplayName;
				}
				fields = null;
			}

			if(fields == null)
				return;

			int seriesIndex = 0;
			foreach(FieldMap entry in fields)
			{
				string propDisplayName = null;
				if(entry.Usage != FieldUsage.Value)
					continue;

				propDisplayName = entry.DisplayName;
				if(props != null)
				{
					PropertyDescriptor prop = props.Find(entry.Name, true);
					if(prop != null)
						propDisplayName = prop.DisplayName;
				}
				seriesAttr[seriesIndex++] = propDisplayName;
			}
		}

		static void MapSeries(Internal.IData data)
		{
			SeriesAttributesCollection series = data.GetSeriesAttributes();
			series.a(data);
		}

		/// <summary>
		/// Public entry point that rereads the current provider into the chart.
		/// </summary>
		public void ReloadData()
		{
			UpdateChart();
		}


		[NotifyParentProperty(true)]
		[Browsable(false)]
		[System.Web.UI.PersistenceMode(System.Web.UI.PersistenceMode.InnerProperty)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public FieldMapCollection Fields	
		{
			get	
			{
				// Created on first access; an empty map makes each read build one from the item
				// properties.
				if(mFields == null)
					mFields = new FieldMapCollection(this);
				return mFields;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public DataSourceStyles Style
		{
			get
			{ 
				return mStyle;
			}
			set
			{
				mStyle = value;				
			}
		}

		/// <summary>
		/// Replaces source and provider without touching event subscriptions or reading data,
		/// unlike the DataSource setter.
		/// </summary>
		internal void SetDataSource(object dataSource)
		{
			mSource = dataSource;
			mDataProvider = DetectDataProvider(mSource,mChart);
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public object DataSource
		{
			get 
			{ 
				return mSource;
			}
			// Reads at once when the source is a DataTable, or a DataView's table, that has rows,
			// or when the provider doesn't delay reading until binding. Otherwise design mode
			// shows random data and run time only requests a repaint.
			set	
			{
				bool useAutoFillColumns = false;
				DataTable dataTable = null;
				mFlags &= ~DataSourceFlags.Loaded;

				DataView dataViewRef = value as DataView;
				if(dataViewRef != null)
					dataTable = dataViewRef.Table;
				else
					dataTable = value as DataTable;

				if(dataTable != null && dataTable.Rows.Count != 0)
					useAutoFillColumns = true;

				mSource = value;
				ReattachDataProvider();

				if(mDataProvider != null && (mDataProvider.Flags & DataProviderFlags.DelayReadToBind) == 0)
					useAutoFillColumns = true;

				// Two special table names take their own path: the first shows random data, and
				// the second replaces the source with the table's "Data" extended property and
				// reads it at once.
				string tableName = dataTable != null ? dataTable.TableName : "";
				bool isWizardTable = tableName == "DravoTec.Wizard.DataTable";
				if(isWizardTable || tableName == "DravoTec.Wizard.DesignData")
				{
					if(isWizardTable)
					{
						mChart.RandomData.Update();
					}
					else
					{
						mSource = dataTable.ExtendedProperties["Data"];
						ReattachDataProvider();
						UpdateChart();
					}
					return;
				}

				if(useAutoFillColumns)
				{
					UpdateChart();
				}
				else if(mChart.IsDesignMode)
				{
					mChart.RandomData.Update();
				}
				else
				{
					mChart.ProcessRepaint(DATA_CHANGED_REPAINT);
				}
			}
		}

		[DefaultValue(" - ")]
		public string LabelSeparator
		{
			get 
			{
				// A null separator falls back to " - ".
				return mLabelSeparator != null ? mLabelSeparator : " - ";
			}
			set	
			{
				mLabelSeparator = value;
			}
		}

		#region Private implementation

		/// <summary>
		/// Updating suppresses repaints from change events while UpdateChart reads.
		/// </summary>
		enum DataSourceFlags
		{
			Updating          = 0x0001,
			Loaded            = 0x0002,
		}
		const string LABEL_SEPARATOR = " - ";
		const double HIDDEN_VALUE = 1e108;
		const int FIRST_DATETIME_FORMAT = 5;
		const RepaintFlags DATA_CHANGED_REPAINT = (RepaintFlags)0x4020;

		object mSource;
		Internal.IDataProvider mDataProvider;
		Chart mChart;
		DataChangedEventHandler mObserver;
		DataSourceFlags mFlags;
		FieldMapCollection mFields;
		DataSourceStyles mStyle;
		string mLabelSeparator;
		#endregion

		/// <summary>
		/// Counts mapped fields per usage, which sizes the data and selects label handling.
		/// HasDateTimeLabel is set once any XValue or Label field's property is DateTime, after
		/// which no further lookups are made.
		/// </summary>
		private class SeriesLayout
		{
			public readonly int ValueCount;
			public readonly int XValueCount;
			public readonly bool HasDateTimeLabel;
			public readonly int FromValueCount;
			public readonly int LabelCount;
			public readonly int KeyLabelCount;

			public SeriesLayout( FieldMapCollection fields, PropertyDescriptorCollection props )
			{
				foreach(FieldMap entry in fields)
				{
					bool add = false;
					switch(entry.Usage)
					{
						case FieldUsage.Value:
							++ ValueCount;
							break;
						case FieldUsage.KeyLabel:
							++ KeyLabelCount;
							break;
						case FieldUsage.XValue:
							++ XValueCount;
							add = true;
							break;
						case FieldUsage.FromValue:
							++ FromValueCount;
							break;
						case FieldUsage.Label:
							++ LabelCount;
							add = true;
							break;
						default:
							break;
					}
					if(add && !HasDateTimeLabel)
					{
						PropertyDescriptor prop = props.Find(entry.Name, true); // ignore case
						if(prop != null && Type.GetTypeCode(prop.PropertyType) == TypeCode.DateTime)
							HasDateTimeLabel = true;
					}
				}
			}
		}
	}
}
