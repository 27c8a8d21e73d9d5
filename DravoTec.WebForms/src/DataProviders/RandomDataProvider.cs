/*
 * Generates synthetic chart data through the data provider interfaces: it builds a column layout,
 * a property descriptor for each column and values for each row, so a chart can draw without a
 * real data source. The constructor takes value ranges from the chart's axes and its random-data
 * style flags, and lets the gallery's design object override the series and point counts.
 * TransformFieldMap then fixes the layout: it either builds one from the styles and item
 * properties or adapts the user's map, including cross-tab headings. Callers step rows with
 * MoveNext, read Current and call GetValue on each RandomDescriptor. GetValue calls back into
 * GenerateValue, GenerateLabel or ShiftDate, which share position and currentFieldUsage; the
 * AxisRange struct holds each axis's range and does the sampling.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using DravoTec.WebForms;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.DataProviders {
	/// <summary>
	/// Dynamic implementation of a random data provider
	/// </summary>
	class RandomDataProvider : IDataProviderEx {

		/// <summary>
		/// Prefix for the padding columns added in cross-tab mode; the column index is appended,
		/// e.g. "CrossTabField2".
		/// </summary>
		const string CrossTabField = "CrossTabField";
		/// <summary>
		/// Series and point counts drive the layouts and loops below; position is the current row
		/// and starts at -1, so the first MoveNext moves to row 0.
		/// </summary>
		int series;
		int points;
		int position;
		/// <summary>
		/// Random filter for the Y values
		/// </summary>
		AxisRange yFilter;
		/// <summary>
		/// Random filter for the X values
		/// </summary>
		AxisRange xFilter;
		/// <summary>
		/// Random data wizard gallery design interface
		/// </summary>
		IGalleryDesign design;
		/// <summary>
		/// User's field map
		/// </summary>
		FieldMapCollection fieldMap;
		/// <summary>
		/// User's item properties
		/// </summary>
		PropertyDescriptorCollection itemProperties;
		/// <summary>
		/// Specifies the preferred behavior (x-value, label, etc.) for fields sent from the design mapper
		/// </summary>
		FieldUsage currentFieldUsage;
		/// <summary>
		/// Per-row buffer of series Y values filled by the gallery design; it has one slot per
		/// series and the Series setter drops it when it is too short.
		/// </summary>
		private double[] sortedYs;
		/// <summary>
		/// Read position in the values produced by the gallery design
		/// </summary>
		int currenti;
		/// <summary>
		/// Display name of the column heading (cross-tab mode)
		/// </summary>
		string strLabel;
		/// <summary>
		/// Data generation styles
		/// </summary>
		RandomDataStyles dataStyles;
		/// <summary>
		/// Filter bool for datetime datas
		/// </summary>
		bool isDateTime;
		/// <summary>
		/// Whether the cross-tab row heading holds dates
		/// </summary>
		bool isDateTimeRowHeading;
		/// <summary>
		/// Creates an instance of this class (Dynamic mode)
		/// </summary>
		/// <param name="ambient">Data ambient</param>
		/// <param name="series">Series</param>
		/// <param name="points">Points</param>
		/// <param name="itemProperties">Properties</param>
		public RandomDataProvider(IAmbient ambient, int series, int points, PropertyDescriptorCollection itemProperties) {
			strLabel = String.Empty;
			this.series = series;
			this.points = points;
			this.itemProperties = itemProperties;
			// The ambient is cast to Chart; the style flags read here decide which fields are
			// built when no field map is given.
			dataStyles = ((Chart)ambient).RandomData.Style;
			isDateTime = (dataStyles & RandomDataStyles.FromValues) != 0;
			AttributesBase attr = ambient.GlobalAttributes;
			// Y samples are drawn afresh on each call, while X samples are generated once and
			// sorted (third argument true), so X values rise with position.
			yFilter.Configure((Axis)attr.axisY, points, false, (dataStyles & RandomDataStyles.NegativeValues) != 0);
			xFilter.Configure((Axis)attr.axisX, points, true, (dataStyles & RandomDataStyles.NegativeValues) != 0);
			design = (IGalleryDesign)attr.galleryType.GetAttr(attr.galleryIndex, GalleryAttribute.DesignObject, (object)0, null);
			if (design != null) {
				// The parameter is reused to hold the design's desired series count. With -1 the
				// count is rounded up to a multiple of the gallery's plots per point: 5 series
				// with 3 per point gives (5+2)/3*3 = 6.
				if ((series = design.DesiredSeries) == -1) {
					int plotsPerPoint = attr.galleryType.GetNumSeries(attr.galleryIndex);
					this.series = (((this.series + (plotsPerPoint - 1))/ plotsPerPoint) * plotsPerPoint);
				} else {
					this.series = series;
				}
				// The design gets the Y range so that its own values use the same scale as the
				// samples.
				design.SetRange(yFilter.GetMin(), yFilter.GetMax());
				if ((points = design.DesiredPoints) != -1) {
					this.points = points;
					// SetPoints also discards the cached sorted X samples, so they are rebuilt
					// with the new length.
					xFilter.SetPoints(points);
				}
			}
			position = -1;
		}
		bool HasColumnHeading {
			get {
				return !DrawingHelper.IsNullOrEmptyString(strLabel);
			}
		}
		/// <summary>
		/// Transforms the field map suitably for random data generation
		/// </summary>
		FieldMapCollection IDataProviderEx.TransformFieldMap(FieldMapCollection fieldMap) {
			// The user's map is stored unchanged; GetItemProperties reads this field, so it still
			// sees RowHeading and ColumnHeading usages rather than the transformed ones.
			this.fieldMap = fieldMap;
			if(FieldMapCollection.IsNullOrEmpty(this.fieldMap)) {
				if(dataStyles == 0) {
					return null;
				}
				fieldMap = new FieldMapCollection();
				int xCount = 0;
				if(itemProperties != null) {
					// With item properties, each numeric property becomes a Value; with
					// FromValues, the even-counted ones become FromValue so that each pair forms a
					// from/to range. Strings become labels and DateTime properties X values,
					// unless the XValues style asks for generated X values.
					foreach(PropertyDescriptor pd in itemProperties) {
						if(IsPlottableType(pd.PropertyType)) {
							if((dataStyles & RandomDataStyles.FromValues) != 0 && xCount % 2 == 0) {
								fieldMap.Add(new FieldMap(pd.Name, FieldUsage.FromValue));
							}
							else {
								fieldMap.Add(new FieldMap(pd.Name, FieldUsage.Value));
							}
							xCount++;
						}
						else if(Object.ReferenceEquals(pd.PropertyType, typeof(String))) {
							if((dataStyles & RandomDataStyles.XValues) == 0) {
								fieldMap.Add(new FieldMap(pd.Name, FieldUsage.Label));
							}
						}
						else if(Object.ReferenceEquals(pd.PropertyType, typeof(DateTime))) {
							if((dataStyles & RandomDataStyles.XValues) == 0) {
								fieldMap.Add(new FieldMap(pd.Name, FieldUsage.XValue));
							}
						}
					}
					return fieldMap;
				}
				// Without item properties the layout is built in the order X value, label, then an
				// optional FromValue and a Value per series. For 2 series with XValues and Labels:
				// "Field 1" X, "Label", "Field 3", "Field 4". The label still advances xCount, so
				// the names match the indexes in GetItemProperties.
				if((dataStyles & RandomDataStyles.XValues) != 0) {
					fieldMap.Add(new FieldMap(randomFieldName(xCount++), FieldUsage.XValue));
				}
				if((dataStyles & RandomDataStyles.Labels) != 0) {
					fieldMap.Add(new FieldMap("Label", FieldUsage.Label));
					xCount++;
				}
				for(int f = 0; f < series; f++) {
					if((dataStyles & RandomDataStyles.FromValues) != 0) {
						fieldMap.Add(new FieldMap(randomFieldName(xCount++), FieldUsage.FromValue));
					}
					fieldMap.Add(new FieldMap(randomFieldName(xCount++), FieldUsage.Value));
				}
				return fieldMap;
			}
			FieldMapCollection activeFiledMap = new FieldMapCollection();
			foreach (FieldMap fieldItem in this.fieldMap)
			{
				FieldMap activeItem = fieldItem;
				// Headings are replaced by new entries. The column heading becomes a Value, and
				// its display name labels the series columns; a row heading becomes an X value
				// when the matching item property is a DateTime, otherwise a label.
				if(fieldItem.Usage==FieldUsage.ColumnHeading || fieldItem.Usage==FieldUsage.RowHeading){
					activeItem = new FieldMap();
					if(fieldItem.Usage==FieldUsage.ColumnHeading){
						strLabel = fieldItem.DisplayName;
						activeItem.Usage = FieldUsage.Value;
					} else if (itemProperties == null) {
						activeItem.Usage = FieldUsage.Label;
					} else {
						foreach (PropertyDescriptor pd in itemProperties) {
							if (pd.Name == fieldItem.Name){
								if(Object.ReferenceEquals(pd.PropertyType, typeof(DateTime))){
									activeItem.Usage = FieldUsage.XValue;
									this.isDateTimeRowHeading = true;
								}
								else{
									activeItem.Usage = FieldUsage.Label;
								}
								break;
							}
						}
					}
					activeItem.DisplayName = fieldItem.DisplayName;
					activeItem.Name = fieldItem.Name;
				} else if(fieldItem.Usage==FieldUsage.FromValue) {
					// A FromValue in the user's map switches Y sampling to the banded range used
					// for from/to pairs.
					isDateTime = true;
				}
				activeFiledMap.Add(activeItem);
			}
			// Cross-tab mode drops the item properties and pads the map to one row-heading column
			// plus one per series: with 3 series and 2 entries, CrossTabField2 and CrossTabField3
			// are added.
			if (HasColumnHeading) {
				itemProperties = null;
				while (activeFiledMap.Count < series + 1) {
					activeFiledMap.Add(new FieldMap(String.Format(CultureInfo.CurrentCulture, "{0}{1}", CrossTabField, activeFiledMap.Count), FieldUsage.Value));
				}
			}
			return activeFiledMap;
		}
		PropertyDescriptorCollection IDataProviderEx.PostColumnItems() {
			if(!this.HasColumnHeading) {
				return null;
			}
			// One descriptor per series, named after the column heading plus the series index,
			// e.g. "Year 0"; their type is null.
			PropertyDescriptor[] pda = new PropertyDescriptor[series];
			for(int i = 0; i < series; i++) {
				pda[i] = new RandomDescriptor(strLabel + " " + i, null, i);
			}
			return new PropertyDescriptorCollection(pda);
		}
		bool IDataProviderEx.DynamicSeriesIndex {
			get {
				return true;
			}
		}
		IDataProvider IDataProviderEx.DataProvider {
			get {
				return null;
			}
		}
		FieldUsage IDataProviderEx.CurrentFieldUsage {
			get {
				return currentFieldUsage;
			}
			set {
				currentFieldUsage = value;
			}
		}
		bool IDataProviderEx.ForceRandomData {
			get {
				return false;
			}
			set {
			}
		}
		object IDataProviderEx.GetDataSource(Chart chart) {
			return null;
		}
		void IDataProviderEx.SetDataSource(object dataSource) {
		}
		int IDataProviderEx.Series {
			get {
				return series;
			}
			set {
				this.series = value;
				// Equal or smaller counts keep the buffer; a larger count discards it, so
				// GenerateValue reallocates it at the new size.
				if(sortedYs != null && sortedYs.Length < series) {
					sortedYs = null;
				}
			}
		}
		int IDataProviderEx.Points {
			get {
				return points;
			}
			set {
				points = value;
				xFilter.SetPoints(value);
			}
		}
		PropertyDescriptorCollection IDataProvider.GetItemProperties() {
			// The column count follows the same order of precedence as TransformFieldMap. Item
			// properties come first; then the built layout, which is series doubled for FromValues
			// plus one each for X values and labels; then the cross-tab width series+1; otherwise
			// the map's size.
			int propertyCount;
			if(itemProperties != null) {
				propertyCount = itemProperties.Count;
			}
			else if(FieldMapCollection.IsNullOrEmpty(fieldMap)) {
				propertyCount = series;
				if((dataStyles & RandomDataStyles.FromValues) != 0) {
					propertyCount *= 2;
				}
				if((dataStyles & RandomDataStyles.XValues) != 0) {
					propertyCount++;
				}
				if((dataStyles & RandomDataStyles.Labels) != 0) {
					propertyCount++;
				}
			}
			else if(this.HasColumnHeading) {
				propertyCount = series + 1;
			}
			else {
				propertyCount = fieldMap.Count;
			}
			PropertyDescriptor[] pda = new PropertyDescriptor[propertyCount];
			for(int i = 0; i < pda.Length; i++) {
				if(itemProperties != null) {
					PropertyDescriptor itemProperty = itemProperties[i];
					pda[i] = new RandomDescriptor(itemProperty.Name, itemProperty.PropertyType, i);
				}
				else if(!FieldMapCollection.IsNullOrEmpty(fieldMap) && i < fieldMap.Count) {
					FieldMap fm = fieldMap[i];
					FieldUsage fu = fm.Usage;
					Type propertyType = typeof(double);
					// Types follow the usage in the original map: labels are strings, row headings
					// DateTime or string as found in TransformFieldMap, and all other usages
					// double.
					if(fu == FieldUsage.KeyLabel || fu == FieldUsage.Label) {
						propertyType = typeof(String);
					}
					else if(fu == FieldUsage.RowHeading){
						if(isDateTimeRowHeading){
							propertyType = typeof(DateTime);
						}else{
							propertyType = typeof(String);
						}
					}
					pda[i] = new RandomDescriptor(fm.Name, propertyType, i);
				}
				else if(!FieldMapCollection.IsNullOrEmpty(fieldMap) && this.HasColumnHeading) {
					pda[i] = new RandomDescriptor(String.Format(CultureInfo.CurrentCulture, "{0}{1}", CrossTabField, i), typeof(double), i);
				}
				else if(i == ((dataStyles & RandomDataStyles.XValues) != 0 ? 1 : 0) && (dataStyles & RandomDataStyles.Labels) != 0) {
					pda[i] = new RandomDescriptor("Label", typeof(String), i);
				}
				else {
					pda[i] = new RandomDescriptor(randomFieldName(i), typeof(double), i);
				}
			}
			return new PropertyDescriptorCollection(pda);
		}
		object IDataProvider.Current {
			get {
				// Current returns the provider itself, which the descriptors cast back. Resetting
				// currenti makes the first Value read of each row refill the design buffer.
				currenti = 0;
				return this;
			}
		}
		int IDataProvider.Position {
			get {
				return position;
			}
			set {
				position = value;
			}
		}
		int IDataProvider.Count {
			get {
				return points;
			}
		}
		bool IDataProvider.MoveNext() {
			position++;
			// Usage resets at each row; it is set through CurrentFieldUsage before fields are
			// read, and GenerateValue and GetValue branch on it.
			currentFieldUsage = FieldUsage.Default;
			if(position >= points) {
				return false;
			}
			return true;
		}
		DataProviderFlags IDataProvider.Flags {
			get {
				// The ItemProperties flag is added when either item properties or a user field map
				// exist.
				return HasItemProperties ? DataProviderFlags.RandomData | DataProviderFlags.ItemProperties : DataProviderFlags.RandomData;
			}
		}
		event DataChangedEventHandler IDataProvider.DataChanged {
			add {}
			remove {}
		}
		static string randomFieldName(int i) {
			// Names are one-based: index 0 gives "Field 1".
			return String.Format(CultureInfo.InvariantCulture, "Field {0}", i + 1);
		}
		public static bool IsPlottableType(Type type) {
			// Double is checked here because IsNumericType does not list it.
			if(type.Equals(typeof(Single)) ||
				type.Equals(typeof(Double)) ||
				type.Equals(typeof(Decimal)) ||
				IsNumericType(type)) {
				return true;
			}
			return false;
		}
		public static bool IsNumericType(Type type) {
			if(type.Equals(typeof(Int16)) ||
				type.Equals(typeof(Int32)) ||
				type.Equals(typeof(Int64)) ||
				type.Equals(typeof(UInt16)) ||
				type.Equals(typeof(UInt32)) ||
				type.Equals(typeof(UInt64)) ||
				type.Equals(typeof(Byte)) ||
				type.Equals(typeof(SByte)) ||
				type.Equals(typeof(Single)) ||
				type.Equals(typeof(Decimal))) {
				return true;
			}
			return false;
		}
		private bool HasItemProperties {
			get {
				return itemProperties != null || !FieldMapCollection.IsNullOrEmpty(fieldMap);
			}
		}
		/// <summary>
		/// Random Y-value generator
		/// </summary>
		internal double GenerateValue(int index, double last, System.Random rnd) {
			double value = 0d;
			// X usage reads the sorted X sequence at the current row; other usages sample Y. Y is
			// banded when isDateTime is set, and it uses the lower band for FromValue fields.
			if(currentFieldUsage == FieldUsage.XValue) {
				value = xFilter.SampleAt(rnd, last, position, false, false);
			}
			else {
				value = yFilter.SampleAt(rnd, last, position, isDateTime, currentFieldUsage == FieldUsage.FromValue);
			}
			// Only Value fields with a design go through the buffer; every other read returns the
			// raw sample.
			if(design == null || currentFieldUsage != FieldUsage.Value) {
				return value;
			}
			if(sortedYs == null) {
				sortedYs = new double[series];
			}
			// At the start of a row, or once the buffer is used up, the new sample seeds slot 0
			// and the design fills every series for the row. Later Value reads in that row return
			// the next slot, and the sample they drew goes unused.
			if(currenti == 0 || currenti == sortedYs.Length) {
				sortedYs[0] = value;
				design.GetRandomData(sortedYs, rnd, index, series, position, points);
				currenti = 0;
			}
			return sortedYs[currenti++];
		}
		/// <summary>
		/// Random X-value generator
		/// </summary>
		internal string GenerateLabel(string strLabel) {
			string label = String.Empty;
			if(design != null) {
				label = design.GetLabel(position);
			}
			if(String.IsNullOrEmpty(label)) {
				// With no label from the design, the name and one-based row make the label:
				// "Label" at position 0 gives "Label 1".
				label = strLabel + " " + (position + 1).ToString(CultureInfo.CurrentCulture);
			}
			return label;
		}
		/// <summary>
		/// Random X-value generator (date/time special version)
		/// </summary>
		internal DateTime ShiftDate(DateTime date) {
			// Each descriptor keeps its own date, starting at today. At row 0 it steps back by
			// points days, so with one call per row the dates end at today: 10 points give today-9
			// at row 0 and today at row 9.
			if(position == 0) {
				date = date.AddDays(-points);
			}
			return date.AddDays(1);
		}
		struct AxisRange {
			double min;
			double max;
			double delta;
			/// <summary>
			/// Whether all values are generated at once and sorted
			/// </summary>
			bool sorted;
			int points;
			double[] allItems;
			public void Configure(Axis axis, int points, bool x, bool neg) {
				double ax = axis.Min;
				double bx = axis.Max;
				// Autoscaled axes, or limits left at the double extremes, fall back to 0..100, or
				// -100..100 when negative values are allowed.
				if(axis.AutoScale || ax == double.MaxValue || ax == double.MinValue || bx == double.MaxValue || bx == double.MinValue) {
					bx = 100;
					ax = neg ? -100 : 0;
				}
				// Reversed limits are swapped so that delta is not negative.
				if(bx < ax) {
					DrawingHelper.SwapDoubles(ref ax, ref bx);
				}
				this.delta = bx - ax;
				this.max = bx;
				this.min = ax;
				this.points = points;
				this.sorted = x;
			}
			public double SampleAt(System.Random rnd, double last, int index, bool longintval, bool fixedinterval) {
				if(!sorted) {
					return NextSample(rnd, last, longintval, fixedinterval);
				}
				// In sorted mode the whole sequence is generated once as a random walk and cached
				// until SetPoints changes the count.
				if(allItems == null) {
					allItems = new double[points];
					for(int i = 0; i < points; i++) {
						last = NextSample(rnd, last, longintval, fixedinterval);
						allItems[i] = last;
					}
					// The ends are pinned 1% of the range inside the limits: for 0..100 the first
					// is 1 and, unless fixedinterval, the last is 99. Sorting then puts the
					// sequence in order.
					allItems[0] = this.min + (this.delta/ 100);
					if(!fixedinterval) {
						allItems[points -1] = this.max - (this.delta/ 100);
					}
					Array.Sort(allItems);
				}
				// The index is the provider position, so it must stay within 0..points-1. The
				// array is built with the current point count.
				return allItems[index];
			}
			public void SetPoints(int points) {
				if(this.points != points) {
					this.points = points;
					allItems = null;
				}
			}
			public double NextSample(Random rnd, double last, bool longintval, bool fixedinterval) {
				double range = this.delta;
				double start = this.min;
				// Banded mode uses a third of the range. FromValue bands (fixedinterval) start at
				// min and other bands at the top third, so for 0..100 a first sample falls in
				// 0..33.3 or 66.7..100.
				if(longintval) {
					range /= 3;
					if(!fixedinterval) {
						start = this.min + range * 2;
					}
				}
				// NaN means there is no previous value, so the first sample is uniform within the
				// band.
				if(double.IsNaN(last)) {
					return rnd.NextDouble() * range + start;
				}
				// Later samples walk from last by up minus down, each below a fifth of delta. On
				// leaving the range, down is added back below min or subtracted again above max:
				// for 0..100, last 5, up 2 and down 15 give -8, then 7.
				double up = this.delta / 5 * rnd.NextDouble();
				double down = this.delta / 5 * rnd.NextDouble();
				double value = last + up - down;
				if(value < this.min) {
					value += down;
				} else if(value > this.max) {
					value -= down;
				}
				return value;
			}
			public double GetMin() {
				return min;
			}
			public double GetMax() {
				return max;
			}
		}
		/// <summary>
		/// One descriptor per column. Each seeds its Random with its column index, so a new
		/// descriptor for the same index repeats the same sequence; currentValue carries the
		/// previous sample for the random walk.
		/// </summary>
		class RandomDescriptor : TypedDescriptor {
			int index;
			double currentValue;
			DateTime date = DateTime.Today;
			Random rnd;
			TypeCode typeCode;
			public RandomDescriptor(string name, Type type, int index) : base(name, type) {
				this.index = index;
				this.currentValue = double.NaN;
				rnd = new Random(index);
				typeCode = Type.GetTypeCode(propertyType);
			}
			public override object GetValue(object obj) {
				RandomDataProvider im = (RandomDataProvider)obj;
				TypeCode tc;
				tc = typeCode;
				// Under Label usage any column that is not DateTime is returned as a generated
				// label.
				if(im.currentFieldUsage == FieldUsage.Label && tc != TypeCode.DateTime) {
					tc = TypeCode.String;
				}
				if(tc != TypeCode.String && tc != TypeCode.DateTime) {
					// A numeric value is sampled first and then cast to the column's own type.
					currentValue = im.GenerateValue(index, currentValue, rnd);
				}
				switch(tc) {
					case TypeCode.String: 
						return im.GenerateLabel(Name);
					case TypeCode.SByte:
					case TypeCode.Byte:
						return (byte)currentValue;
					case TypeCode.Int16:
						return (Int16)currentValue;
					case TypeCode.UInt16:
						return (UInt16)currentValue;
					case TypeCode.Int32:
						return (Int32)currentValue;
					case TypeCode.UInt32:
						return (UInt32)currentValue;
					case TypeCode.Int64:
						return (Int64)currentValue;
					case TypeCode.UInt64:
						return (UInt64)currentValue;
					case TypeCode.Single:
						return (Single)currentValue;
					case TypeCode.Double:
						return (Double)currentValue;
					case TypeCode.Decimal:
						return (Decimal)(Double)currentValue;
					case TypeCode.DateTime:
						date = im.ShiftDate(date);
						return date;
				}
				return null;
			}
		}
	}
}
