using System;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms
{
	/// <summary>
	/// Manages multiple series of data.
	/// </summary>
	/// <remarks>
	/// Provides a two-dimensional array that stores the values of each series, addressed by
	/// series and point subscripts.
	/// </remarks>
	public class DataArray : IDataArrayEx, IPersistable
	{
		#region private fields
		private IDataEx m_data;
		private double[][] m_arrValues;
		private bool m_isXValue;
		private int m_series, m_points;
		private CompactFormulaHandler m_compactFormula;
		private bool m_shared;
		#endregion
		#region private fields and properties
		#region public properties
		/// <summary>
		/// Gets a Boolean value indicating whether at least one series has been set.
		/// </summary>
		/// <remarks>
		/// The <c>HasData</c> property is <see langword="true"/> if at least one series has been allocated.
		/// You can call <see cref="Clear"/> to reset the <c>HasData</c> property.
		/// </remarks>
		public bool HasData { get { return m_arrValues != null; } }

		/// <summary>
		/// Gets/sets the formula handler responsible for generating values by series subscript (series index).
		/// </summary>
		public CompactFormulaHandler CompactFormula
		{
			get { return m_compactFormula; }
			set { m_compactFormula = value; }
		}

		/// <summary>
		/// When <see langword="true"/> indicates that all series are shared-data series.
		/// </summary>
		public bool Shared
		{
			get
			{
				return m_shared;
			}
			set
			{
				m_shared = value;
				if (m_arrValues != null && value)
					SetSize(1, m_points, true);
			}
		}
		#endregion
		#endregion

		#region IDataArray Members

		void IDataArrayEx.ReorderSeries(int[] indexes)
		{
			if (m_arrValues == null)
				return;
			if (m_shared)
				return;

			double[][] olds = m_arrValues;
			// The new array has m_series slots, and each one takes the old series at indexes[i].
			// The indexes array must hold at least m_series entries, each below m_series.
			m_arrValues = new double[m_series][];
			int count = m_series;
			for (int i = 0; i < count; i++)
				m_arrValues[i] = olds[indexes[i]];
		}

		void IDataArrayEx.RemoveSeries(int index)
		{
			// An index at or past the series count is ignored. The array is rebuilt one slot
			// shorter, keeping order and leaving out the removed series.
			if (index >= m_series)
				return;

			double[][] olds = m_arrValues;
			m_arrValues = new double[m_series - 1][];
			for (int i = 0; i < index; i++)
				m_arrValues[i] = olds[i];

			for (int i = index + 1; i < m_series; i++)
				m_arrValues[i - 1] = olds[i];

			m_series--;
		}

		IDataEx IDataArrayEx.Data
		{
			get { return m_data; }
			set { m_data = value; }
		}

		/// <summary>
		/// Values move toward higher point indexes by delta within the length reported by the data
		/// object. The loop runs from high to low so no source is overwritten before it is copied,
		/// and the first delta points keep their old values.
		/// </summary>
		void IDataArrayEx.ShiftData(int delta)
		{
			int points = m_data.Points;
			if (m_arrValues == null)
				return;
			for (int s = 0; s < m_series; s++)
			{
				for (int p = points - 1; p >= delta; p--)
					m_arrValues[s][p] = m_arrValues[s][p - delta];
			}
		}
		#endregion

		#region public methods
		/// <summary>
		/// Indexer for getting/setting data values.
		/// </summary>
		/// <param name="series">Series subscript.</param>
		/// <param name="point">Point subscript, should be valid for the shortest data array in the collection.</param>
		/// <returns>Returns value of the corresponding data point.
		/// Non-existing points have 1E108 value.
		/// </returns>
		public double this[int series, int point]
		{
			get
			{
				if (m_arrValues == null)
					throw new ArgumentOutOfRangeException("series");
				// In shared mode every series reads from series 0.
				if (m_shared)
					series = 0;
				// A series or point past the allocated size reads as 1e108, the marker for a
				// non-existing point.
				if (series >= m_series || point >= m_points)
					return 1e108;
				return m_arrValues[series][m_data.GetPointIndex(point)];
			}
			set
			{
				// Writing to any series above 0 switches the array out of shared mode.
				if (series > 0)
					m_shared = false;
				point = m_data.GetPointIndexFromOffset(point);
				// The data object is asked to grow the array so that it covers the target series
				// and point before the store.
				m_data.AdjustSize(this, series, point);
				if (m_arrValues != null)
					m_arrValues[series][point] = value;
				m_data.FitNewValue(series, point, m_isXValue, value);
			}
		}
	
		/// <summary>
		/// Indexer for getting/setting data values.
		/// </summary>
		/// <param name="point">Point subscript, should be valid for the first data array in the collection.</param>
		/// <returns>Returns value of the corresponding data point.</returns>
		public double this[int point]
		{
			get { return this[0, point]; }
			set { this[0, point] = value; }
		}

		/// <summary>
		/// Clears data array.
		/// </summary>
		public void Clear()
		{
			m_arrValues = null;
			m_series = m_points = 0;
		}
		#endregion

		#region public methods
		/**
		 * Allocate instance of Double[seriesCount][pointCount]
		 * @param seriesCount number of series to allocate
		 * @param pointCount  number of points to allocate
		 * @param allocHidden flag that means that newly allocated data points are marked as non-existing
		 */
		public void SetSize(int seriesCount, int pointCount, bool allocHidden)
		{
			// A shared array always holds exactly one series.
			if (m_shared)
				seriesCount = 1;
			if (m_series == seriesCount && m_points == pointCount)
				return;

			double[][] old = m_arrValues;
			m_arrValues = new double[seriesCount][];
			int max = 0;
			int min = 0;
			if (old != null)
			{
				max = Math.Min(seriesCount, m_series);
				min = Math.Min(pointCount, m_points);
				// When only the series count changes, the existing point arrays are reused rather
				// than copied.
				if (pointCount == m_points)
				{
					for (int s = 0; s < max; s++)
						m_arrValues[s] = old[s];
				}
				else
				{
					for (int s = 0; s < max; s++)
					{
						m_arrValues[s] = new double[pointCount];
						for (int p = 0; p < min; p++)
							m_arrValues[s][p] = old[s][p];
						// With allocHidden, points added beyond the old length are filled with
						// 1e108 so they read as non-existing, not as zero. For example, growing
						// from 5 to 8 points fills points 5 to 7.
						if (allocHidden)
							for (int p = min; p < pointCount; p++)
								m_arrValues[s][p] = 1e108;
					}
				}
			}
			// Series beyond those carried over get fresh arrays.
			for (int s = max; s < seriesCount; s++)
			{
				m_arrValues[s] = new double[pointCount];
				if (allocHidden)
					for (int p = 0; p < pointCount; p++)
						m_arrValues[s][p] = 1e108;
			}
			m_series = seriesCount;
			m_points = pointCount;
		}
		#endregion

		#region IPersistable Members
		void IPersistable.Serialize(bool loading, IPersistBase storage)
		{
			m_arrValues = (double[][])storage.Serialize("Data", m_arrValues, null, ObjFlags.XmlSerializeAsArray);

			storage.Serialize("IsXValue", ref m_isXValue, false);
			storage.Serialize("Shared", ref m_shared, false);
			// Counts are rebuilt from the array only when not loading, and the point count comes
			// from the first series.
			if (!loading)
			{
				if (m_arrValues == null || m_arrValues.Length <= 0)
					m_series = m_points = 0;
				else
				{
					m_series = m_arrValues.Length;
					m_points = m_arrValues[0].Length;
				}
			}
		}
		#endregion

		public DataArray()
		{
			m_compactFormula = CompactFormulas.Last;
		}

		protected internal DataArray(IDataEx data, bool isXValue) : this()
		{
			m_data = data;
			m_isXValue = isXValue;
			// X-value arrays start out shared.
			m_shared = m_isXValue;
		}
	}
}
