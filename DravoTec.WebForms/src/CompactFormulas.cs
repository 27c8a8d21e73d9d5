namespace DravoTec.WebForms 
{
	/// <summary>
	/// Supplies predefined compacting formulas.
	/// <seealso cref="DataStandard.CompactBy"/>
	/// <seealso cref="DataStandard.OpenHighLowClose"/>
	/// <seealso cref="DataStandard.First"/>
	/// <seealso cref="DataStandard.Last"/>
	/// <seealso cref="DataStandard.Low"/>
	/// <seealso cref="DataStandard.High"/>
	/// <seealso cref="DataStandard.Average"/>
	/// </summary>
	public sealed class CompactFormulas {
		private CompactFormulas() {}

		#region Compact Formulas
		#region Min

		/// <summary>
		/// Smallest value of one series over the inclusive index range start..end. An empty range
		/// (end &lt; start) returns positive infinity; NaN entries are never chosen because
		/// comparisons with NaN are false.
		/// </summary>
		private static double CalcMin(IDataArray data, int series, int start, int end) {
			double result = double.PositiveInfinity;
			double value;
			int index;
			
			// Both ends are inclusive, so start and end must be valid point indexes of the series.
			for (index = start; index <= end; index++) {
				if ((value = data[series, index]) < result) {
					result = value;
				}
			}
			
			return result;
		}

		#endregion

		#region Max

		/// <summary>
		/// Largest value over the inclusive range start..end. An empty range returns negative
		/// infinity, and NaN entries are skipped by the comparison.
		/// </summary>
		private static double CalcMax(IDataArray data, int series, int start, int end) {
			double result = double.NegativeInfinity;
			double value;
			int index;
			
			for (index = start; index <= end; index++) {
				if ((value = data[series, index]) > result) {
					result = value;
				}
			}
			
			return result;
		}

		#endregion

		#region Average

		/// <summary>
		/// Mean over start..end inclusive, e.g. values 2, 4, 9 at indexes 5..7 give 15 / 3 = 5.
		/// </summary>
		private static double CalcAverage(IDataArray data, int series, int start, int end) {
			double sum;
			int index;
			
			for (sum = 0, index = start; index <= end; index++) {
				sum += data[series, index];
			}

			// A single point divides by 1. With end = start - 1 the result is 0 / 0, which is NaN,
			// and a NaN entry makes the whole sum NaN.
			return sum / (end - start + 1);
		}

		#endregion

		#region First

		/// <summary>
		/// Opening value of the range. The end argument is ignored.
		/// </summary>
		private static double CalcFirst(IDataArray data, int series, int start, int end) {
			return data[series, start];
		}

		#endregion

		#region Last

		/// <summary>
		/// Closing value of the range. The start argument is ignored.
		/// </summary>
		private static double CalcLast(IDataArray data, int series, int start, int end) {
			return data[series, end];
		}

		#endregion

		#region HiLowClose

		/// <summary>
		/// The formula is chosen by series position: series 0 gets the minimum, series 2 the
		/// maximum, and every other series, including 1, its last value.
		/// </summary>
		private static double CalcHiLowClose(IDataArray data, int series, int start, int end) {
			switch (series) {
				case 0:
					return CalcMin(data, series, start, end);

				case 2:
					return CalcMax(data, series, start, end);

				default:
					return CalcLast(data, series, start, end);
			}	
		}

		#endregion

		#region OpenHiLowClose

		/// <summary>
		/// Series 0 gets the minimum, 1 the first value, 3 the maximum, and every other series,
		/// including 2, its last value. Reordering series changes which formula each one receives.
		/// </summary>
		private static double CalcOpenHiLowClose(IDataArray data, int series, int start, int end) {
			switch (series) {
				case 0:
					return CalcMin(data, series, start, end);

				case 1:
					return CalcFirst(data, series, start, end);

				case 3:
					return CalcMax(data, series, start, end);

				default:
					return CalcLast(data, series, start, end);
			}	
		}

		#endregion
		#endregion

		#region Properties
		#region Min

		/// <summary>
		/// Compacts the data using computation of the minimum value in a series.
		/// </summary>
		public static CompactFormulaHandler Min { get { return new CompactFormulaHandler(CalcMin); } }

		#endregion

		#region Max

		/// <summary>
		/// Compacts the data using computation of the maximum value in a series
		/// </summary>
		public static CompactFormulaHandler Max { get { return new CompactFormulaHandler(CalcMax); } }

		#endregion

		#region Average

		/// <summary>
		/// Compacts the data using computation of the average value in a series.
		/// </summary>
		public static CompactFormulaHandler Average { get { return new CompactFormulaHandler(CalcAverage); } }

		#endregion

		#region First

		/// <summary>
		/// Compacts the data using computation of the first value in a series.
		/// </summary>
		public static CompactFormulaHandler First { get { return new CompactFormulaHandler(CalcFirst); } }

		#endregion

		#region Last

		/// <summary>
		/// Compacts the data using computation of the last value in a series
		/// </summary>
		public static CompactFormulaHandler Last { get { return new CompactFormulaHandler(CalcLast); } }

		#endregion

		#region HiLowClose

		/// <summary>
		/// Compacts the data using DataValueType.Low | DataValueType.High | DataValueType.Y
		/// </summary>
		public static CompactFormulaHandler HiLowClose { get { return new CompactFormulaHandler(CalcHiLowClose); } }

		#endregion

		#region OpenHiLowClose

		/// <summary>
		/// Compacts the data using DataValueType.Y | DataValueType.Low | DataValueType.High | DataValueType.Close
		/// </summary>
		public static CompactFormulaHandler OpenHiLowClose { get { return new CompactFormulaHandler(CalcOpenHiLowClose); } }

		#endregion
		#endregion
	}
}
