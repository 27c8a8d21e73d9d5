/*
 * Holds a chart's values in three parallel series-by-point arrays (Y, X and YFrom) and keeps its
 * state in one bit-flag field. That field decides whether sample data must be loaded, whether
 * sizes changed and what must be repainted or rescaled. The Series and Points setters and the
 * IDataEx.AdjustSize path mark the data modified. CommitChanges then applies pending resizes,
 * compaction and axis adjustments and notifies the ambient host. Compaction builds a second
 * DataValues that links back to this one and fills it by bucketing source points along the X axis.
 * Repaint requests reach the host only while no SuspendUpdate call is outstanding.
 */
namespace DravoTec.WebForms
{
    using System;
    using System.Drawing;
    using System.ComponentModel;
    using System.IO;
    using System.Collections.Generic;
    using System.Security;
    using System.Text;
    using DravoTec.WebForms.DataProviders;
    using DravoTec.WebForms.Internal;

    /// <summary>
    /// Represents the data values of a chart.
    /// </summary>
    /// <remarks>
    /// Data values are arranged in a two-dimensional array. One dimension represents
    /// the series and the other one the points. For a chart with two series and three
    /// points per series the values table would look like this:
    /// <list type="table">
    /// <item><term>0.0</term><description>0.1</description><description>0.2</description></item>
    /// <item><term>1.0</term><description>1.1</description><description>1.2</description></item>
    /// </list>
    /// Here, 0.1 refers to the second value of the first series, while 1.2 refers to the
    /// 3rd value of the second series.
    /// <para>
    /// One way of populating this array is by means of the indexer. Indexers use
    /// zero-based indexes, so you need to remember which row and column intersection
    /// yields which value. Setting is easy to do:
    /// <code lang="CS">
    /// chart.Data[0, 2] = 56.7;
    /// chart.Data[1, 0] = 50.1;
    /// chart.Data[1, 1] = 10.7;
    /// </code>
    /// Setting the size of the array at the start makes sense for performance:
    /// <code lang="CS">
    /// chart.Data.Series = 2;
    /// chart.Data.Points = 3;
    /// </code>
    /// You can use the <see cref="Series"/> and <see cref="Points"/> properties to check the size of the
    /// chart's data at any time:
    /// <code lang="CS">
    /// int seriesCount = chart.Data.Series;
    /// int pointsCount = chart.Data.Points;
    /// </code>
    /// </para>
    /// </remarks>
    public sealed class DataValues : IPersistable, IDataEx
    {
        #region Internal Data Model

        /// <summary>
        /// Bits are combined freely in m_Flags. HiddenOptions groups the two user options that
        /// Duplicate carries over to a copy.
        /// </summary>
        [Flags]
        private enum DataValuesFlags
        {
            None = 0,
            /// <summary>
            /// Set once sample or caller data is in place. RandomIfNeeded checks it before loading
            /// sample values.
            /// </summary>
            RandomDone = 1,
            /// <summary>
            /// Marks values as supplied by the caller. It is set by the Series and Points setters,
            /// IDataEx.AdjustSize and Duplicate, and cleared by LoadValues, Clear and the
            /// design-mode RandomDataFile setter.
            /// </summary>
            UserSource = 2,
            SeriesChanged = 4,
            PointsChanged = 16,
            Cleared = 32,
            /// <summary>
            /// Set by ResizeRandom to force a sample reload even after RandomDone. It is cleared by
            /// loading, by caller writes and after deserialization.
            /// </summary>
            RandomRequired = 64,
            /// <summary>
            /// Set by FitNewValue when an axis had to grow. CommitChanges consumes it and calls
            /// AdjustAxesScale.
            /// </summary>
            AxesResized = 128,
            Modified = 256,
            /// <summary>
            /// Set whenever storage was resized. CommitChanges counts it as a size change even
            /// after AdjustSize has cleared SeriesChanged and PointsChanged.
            /// </summary>
            SetSizeRequest = 512,
            InitializeHidden = 4096,
            AggressiveAllocation = 8192,
            InterpolateHidden = 16384,
            HiddenOptions = InitializeHidden | InterpolateHidden,
        }

        /// <summary>
        /// Host that receives repaint requests and supplies axes, labels, series attributes and the
        /// data-provider reader.
        /// </summary>
        private IDataAmbient m_Ambient;
        private DataValuesFlags m_Flags;
        /// <summary>
        /// Logical counts seen by callers. The arrays may hold more slots than these.
        /// </summary>
        private int m_Points, m_Series;
        /// <summary>
        /// Current capacity of every non-empty array. It is always at least the logical counts,
        /// except right after a setter shrinks them before AdjustSize runs.
        /// </summary>
        private int m_PointsAllocated, m_SeriesAllocated; // array dimensions
        /// <summary>
        /// Growth block for points, set to 128 in the constructor. It also sets the slack at which
        /// TrimAllocation shrinks storage.
        /// </summary>
        private int m_MinPointsAllocated; // allocation block for points
        /// <summary>
        /// Flags gathered by ResizeRandom calls and reset to None when sample data is loaded.
        /// </summary>
        private RandomFlags m_RandomFlags;
        private string m_RandomDataFile;
        private IDataArrayEx m_Values;
        private IDataArrayEx m_ValuesX;
        private IDataArrayEx m_ValuesRise;
        private RealTimeSettings m_RealTime;
        /// <summary>
        /// Compaction step. Zero means the chart shows this object's own values.
        /// </summary>
        private double m_Compaction;
        /// <summary>
        /// True when the compacted copy must be rebuilt. CommitChanges runs Compact when it is set.
        /// </summary>
        private bool m_CompactPending;
        /// <summary>
        /// Set only on a compacted copy, pointing back to the data it summarizes. Compact uses it
        /// to tell the source role from the copy role.
        /// </summary>
        private DataValues m_CompactSource;
        /// <summary>
        /// Set only on the source, holding the copy built by Compact.
        /// </summary>
        private DataValues m_CompactedData;
        /// <summary>
        /// Nesting depth of SuspendUpdate. RequestRepaint and FitNewValue do nothing while it is
        /// above zero.
        /// </summary>
        private int m_UpdateSuspensions;

        #endregion
        /// <summary>
        /// Series count LoadValues uses when no series exist yet.
        /// </summary>
        internal const int ArrayCount = 3;
        /// <summary>
        /// Point count LoadValues uses when no points exist yet.
        /// </summary>
        internal const int DefaultSpacing = 10;

        /// <summary>
        /// Value used to mark a point as hidden.
        /// </summary>
        public const double Hidden = 1e+108;

        /// <summary>
        /// Creates the three arrays empty and owned by this object. They get storage only when
        /// first written, because ResizeArrays skips arrays without data.
        /// </summary>
        internal DataValues ( IDataAmbient a )
            {
            m_Ambient = a;
            m_MinPointsAllocated = 128;
            m_Values = new DataArray(this, false);
            m_ValuesX = new DataArray(this, true);
            m_ValuesRise = new DataArray(this, false);
            m_RealTime = new RealTimeSettings(this);
            m_Flags = DataValuesFlags.None;
            }
        #region IPersistable Members

        /// <summary>
        /// One routine serves both directions, and each p.Serialize call returns the stored or
        /// loaded value. Flags go first so that HasRealData below reflects the loaded flags. The
        /// allocation defaults refer to the counts read just before them.
        /// </summary>
        void IPersistable.Serialize ( bool storing, IPersistBase p )
            {
            m_Flags = (DataValuesFlags)p.Serialize("Flags", (Enum)m_Flags, (Enum)DataValuesFlags.None);
            p.Serialize("Point", ref m_Points, 0);
            p.Serialize("Series", ref m_Series, 0);
            p.Serialize("PointAllocated", ref m_PointsAllocated, m_Points);
            p.Serialize("SeriesAllocated", ref m_SeriesAllocated, m_Series);
            // Arrays are persisted only for caller data. Sample data is not saved, so on load
            // RandomDone is cleared and RandomIfNeeded regenerates the values.
            if ( HasRealData )
                {
                m_Values = (IDataArrayEx)p.Serialize("Y", m_Values, null, ObjFlags.None);
                m_ValuesX = (IDataArrayEx)p.Serialize("X", m_ValuesX, null, ObjFlags.None);
                m_ValuesRise = (IDataArrayEx)p.Serialize("YFrom", m_ValuesRise, null, ObjFlags.None);
                }
            else if ( !storing )
                {
                m_Flags &= ~DataValuesFlags.RandomDone;
                }
            m_RealTime = (RealTimeSettings)p.Serialize("RealTime", m_RealTime, "RealTimeSettings", ObjFlags.None);
            p.Serialize("CompactedBy", ref m_Compaction, 0.0);
            // The loaded objects are rebound to this owner. A nonzero compaction step is marked
            // pending so CommitChanges rebuilds the compacted copy.
            if ( !storing )
                {
                m_Values.Data = this;
                m_ValuesX.Data = this;
                m_ValuesRise.Data = this;
                if ( m_RealTime != null )
                    {
                    m_RealTime.Attach(this);
                    }
                if ( m_Compaction != 0.0 )
                    {
                    m_CompactPending = true;
                    }
                m_Flags &= ~DataValuesFlags.RandomRequired;
                }
            }

        #endregion

        /// <summary>
        /// Returns an empty instance on the same host, keeping only the hidden-value options.
        /// RandomDone and UserSource are set so RandomIfNeeded never fills it with sample values;
        /// Compact fills it instead.
        /// </summary>
        internal DataValues Duplicate ()
            {
            DataValues d = new DataValues(m_Ambient);
            d.m_Flags = DataValuesFlags.RandomDone | DataValuesFlags.UserSource | (m_Flags & DataValuesFlags.HiddenOptions);
            return d;
            }

        /// <summary>
        /// A request made while updates are suspended is dropped, not queued.
        /// </summary>
        internal void RequestRepaint ( RepaintFlags flags )
            {
            if ( m_UpdateSuspensions == 0 )
                {
                ((IAmbient)m_Ambient).Repaint(flags);
                }
            }

        internal IDataAmbient Ambient
            {
            get
                {
                return m_Ambient;
                }
            }

        internal string RandomDataFile
            {
            get
                {
                return m_RandomDataFile;
                }

            // In design mode, clearing RandomDone and UserSource makes the next RandomIfNeeded
            // reload from the new file. Outside design mode only the path is stored.
            set
                {
                m_RandomDataFile = value;
                if ( Ambient.DesignMode )
                    {
                    m_Flags &= ~(DataValuesFlags.RandomDone | DataValuesFlags.UserSource);
                    RequestRepaint(RepaintFlags.Logical | RepaintFlags.DataArrays | RepaintFlags.Paint);
                    }
                }
            }

        internal bool HasRealData
            {
            get
                {
                return (m_Flags & DataValuesFlags.UserSource) != 0;
                }
            }

        /// <summary>
        /// Zero counts keep the current size while still scheduling a reload.
        /// </summary>
        internal void ScheduleRandom ( RandomFlags rf )
            {
            ResizeRandom(0, 0, rf);
            }

        /// <summary>
        /// Ignored once the caller has supplied data. The Series and Points setters set UserSource
        /// themselves, so it is cleared again afterwards to keep the values treated as sample data.
        /// </summary>
        internal void ResizeRandom ( int requiredSeriesCount, int requiredPointCount, RandomFlags rf )
            {
            if ( (m_Flags & DataValuesFlags.UserSource) != 0 )
                return;
            m_Flags |= DataValuesFlags.RandomRequired;
            if ( requiredSeriesCount > 0 )
                Series = requiredSeriesCount;
            if ( requiredPointCount > 0 )
                Points = requiredPointCount;
            m_Flags &= ~DataValuesFlags.UserSource;
            m_RandomFlags = m_RandomFlags | rf;
            RequestRepaint(RepaintFlags.Logical | RepaintFlags.DataArrays | RepaintFlags.Paint);
            }

        /// <summary>
        /// Exact equality against the sentinel, so only values stored as Hidden itself count as
        /// hidden.
        /// </summary>
        internal static bool IsHiddenValue ( double d )
            {
            return d == DataValues.Hidden;
            }

        internal static double ZeroIfHidden ( double d )
            {
            return IsHiddenValue(d) ? 0.0 : d;
            }

        internal RealTimeSettings RealTime
            {
            get
                {
                return m_RealTime;
                }
            }

        /// <summary>
        /// Writes tab-separated text and flushes without closing the stream. Hidden values become
        /// empty cells, and numbers use each series' axis value format. Series names are indexed
        /// from 0 to Series-1. Example with labels, X values and two series A and B: the header is
        /// "\t\tA\t\tB" and each row is "label\tx0\ty0\tx1\ty1", so every name sits above its Y
        /// column.
        /// </summary>
        internal void ExportToStream ( System.IO.Stream stream, Encoding encoding, bool includeX )
            {
            TextWriter tw = new System.IO.StreamWriter(stream, encoding);
            ILabelCollection seriesNames = m_Ambient.GetSeriesAttributes(this);
            ILabelCollection labels = m_Ambient.GetValuesLegend(this, false);
            bool anySeriesNames = seriesNames != null && seriesNames.Count != 0;
            bool anyLabels = labels != null && labels.Count != 0;
            bool anyX = includeX && m_ValuesX.HasData;
            // The header row is written only when the host has series names. A leading empty cell
            // is added when a label column follows.
            if ( anySeriesNames )
                {
                if ( anyLabels )
                    tw.Write('\t');
                for ( int i = 0; i < m_Series; i++ )
                    {
                    if ( anyX )
                        tw.Write('\t');
                    tw.Write(seriesNames[i]);
                    if ( i + 1 < m_Series )
                        tw.Write('\t');
                    }
                tw.WriteLine();
                }
            for ( int p = 0; p < m_Points; p++ )
                {
                double value;
                if ( anyLabels )
                    {
                    tw.Write(labels[p]);
                    tw.Write('\t');
                    }
                for ( int s = 0; s < m_Series; s++ )
                    {
                    AxisX axisX;
                    AxisY axisY;
                    m_Ambient.GetSeriesAxes(s, out axisX, out axisY);
                    if ( anyX )
                        {
                        value = m_ValuesX[s, p];
                        if ( !IsHiddenValue(value) )
                            tw.Write(axisX.GetActiveValueFormat().FormatNumber(value));
                        tw.Write('\t');
                        }
                    value = m_Values[s, p];
                    if ( !IsHiddenValue(value) )
                        tw.Write(axisY.GetActiveValueFormat().FormatNumber(value));
                    if ( s + 1 < m_Series )
                        tw.Write('\t');
                    }
                tw.WriteLine();
                }
            tw.Flush();
            }

        /// <summary>
        /// Only grows, never shrinks. Series capacity is set exactly to the request. Points
        /// capacity follows the allocation policy and is reallocated only when the request exceeds
        /// it. The logical point count is updated even without a reallocation.
        /// </summary>
        private void SetSize ( int series, int points )
            {
            bool resize = false;
            if ( series > m_Series )
                {
                m_Series = m_SeriesAllocated = series;
                m_Flags |= DataValuesFlags.SetSizeRequest;
                resize = true;
                }
            if ( points > m_Points )
                {
                if ( points > m_PointsAllocated )
                    {
                    // Example with block 128 and capacity 128: a request for 129 gives max(256,
                    // 129) = 256, and a request for 600 gives 600. A request of at most 128 always
                    // gives 128.
                    if ( AggressiveAllocation )
                        {
                        // Aggressive mode doubles the current allocation when the block size is
                        // exceeded, or takes the requested count when the request jumps further
                        // ahead.
                        if ( points > m_MinPointsAllocated )
                            m_PointsAllocated = Math.Max(m_PointsAllocated * 2, points);
                        else
                            m_PointsAllocated = m_MinPointsAllocated;
                        }
                    else
                        {
                        // Rounds up to the next block strictly above the request. With block 128,
                        // 130 points gives (1+1)*128 = 256, and exactly 128 points also gives 256.
                        m_PointsAllocated = ((points / m_MinPointsAllocated) + 1) * m_MinPointsAllocated;
                        }
                    resize = true;
                    }
                m_Points = points;
                m_Flags |= DataValuesFlags.SetSizeRequest;
                }
            if ( resize )
                ResizeArrays();
            }

        /// <summary>
        /// Shrinks capacity to the exact counts once the unused points reach one block. For
        /// example, 256 allocated and 100 used leaves 156 slack, which is at least 128, so capacity
        /// becomes 100. A real-time buffer keeps its capacity, since AdjustSize ties it to the
        /// buffer size.
        /// </summary>
        private void TrimAllocation ()
            {
            if ( HasRealTimeBuffer )
                return;
            if ( m_PointsAllocated - m_Points < m_MinPointsAllocated )
                return;
            m_PointsAllocated = m_Points;
            m_SeriesAllocated = m_Series;
            ResizeArrays();
            }

        /// <summary>
        /// Arrays with no data are left empty. Every resize also resets the real-time buffer's
        /// bookkeeping.
        /// </summary>
        private void ResizeArrays ()
            {
            bool initializeHidden = InitializeHidden;
            if ( m_Values.HasData )
                m_Values.SetSize(m_SeriesAllocated, m_PointsAllocated, initializeHidden);
            if ( m_ValuesX.HasData )
                m_ValuesX.SetSize(m_SeriesAllocated, m_PointsAllocated, initializeHidden);
            if ( m_ValuesRise.HasData )
                m_ValuesRise.SetSize(m_SeriesAllocated, m_PointsAllocated, initializeHidden);
            m_RealTime.ResetBuffer();
            }

        private bool HasRealTimeBuffer
            {
            get
                {
                return m_RealTime.BufferSize != 0;
                }
            }

        private bool HasRealTimeLoop
            {
            get
                {
                return m_RealTime.Mode == RealTimeMode.Loop;
                }
            }

        /// <summary>
        /// Maps a logical position to a physical slot when a real-time buffer is in use. Otherwise
        /// the position is its own index.
        /// </summary>
        private int GetPointIndex ( int position, bool wrap )
            {
            if ( HasRealTimeBuffer )
                {
                return m_RealTime.OffsetIndex(position, wrap);
                }

            return position;
            }

        /// <summary>
        /// With no size given it falls back to the current counts, then to 3 series by 10 points.
        /// It uses the text file when a path is set and random values otherwise.
        /// </summary>
        private void LoadValues ( int requiredSeriesCount, int requiredPointCount )
            {
            IDataProvider dp;
            if ( requiredSeriesCount <= 0 )
                requiredSeriesCount = m_Series > 0 ? m_Series : ArrayCount;
            if ( requiredPointCount <= 0 )
                requiredPointCount = m_Points > 0 ? m_Points : DefaultSpacing;
            if ( String.IsNullOrEmpty(m_RandomDataFile) )
                dp = new RandomDataProvider(m_Ambient, requiredSeriesCount, requiredPointCount, m_Ambient.CurrentDataSourceColumns);
            else
                dp = new TextProvider(m_RandomDataFile);
            // Missing files or folders and access or security denials are swallowed. The chart
            // then keeps whatever values it had.
            try
                {
                m_Ambient.ReadFromDataProvider(dp);
                }
            catch ( DirectoryNotFoundException )
                {
                }
            catch ( FileNotFoundException )
                {
                }
            catch ( UnauthorizedAccessException )
                {
                }
            catch ( SecurityException )
                {
                }
            // Values read here still count as sample data, not caller data.
            m_Flags &= ~DataValuesFlags.UserSource;
            }
        #region IData Members
        SeriesAttributesCollection IData.GetSeriesAttributes ()
            {
            return m_Ambient.GetSeriesAttributes(this);
            }

        ILabelCollection IData.GetValuesLegend ( bool labelColumn )
            {
            return m_Ambient.GetValuesLegend(this, labelColumn);
            }
        #region Real Time API
        int IData.GetPointIndex ( int number )
            {
            // Wraps around the buffer only when the real-time mode is Loop.
            return GetPointIndex(number, HasRealTimeLoop);
            }

        int IData.GetPointIndexFromOffset ( int position )
            {
            if ( m_RealTime.AddingValues || HasRealTimeBuffer )
                {
                return m_RealTime.GetPhysicalIndex(position);
                }

            return position;
            }

        /// <summary>
        /// Across all series at one point, positives are summed into maximum and negatives into
        /// minimum, and hidden values count as zero. The span is returned. Example: 3, -2 and 5
        /// give maximum 8, minimum -2 and a result of 10.
        /// </summary>
        double IData.GetPointTotal ( int point, out double maximum, out double minimum )
            {
            double d = 0.0;
            maximum = minimum = 0.0;
            for ( int s = 0; s < m_Series; s++ )
                {
                d = ZeroIfHidden(m_Values[s, point]);
                if ( d > 0.0 )
                    maximum += d;
                else
                    minimum += d;
                }
            return maximum - minimum;
            }

        /// <summary>
        /// A series of -1 means all series. For each series, positive and negative sums are taken.
        /// Maximum is the largest positive sum, minimum the most negative sum, and the result is
        /// the widest span. Because the outputs start at zero, maximum is never below 0 and minimum
        /// never above 0. Example: series (4, -1) and (2, -3) give maximum 4, minimum -3 and a
        /// result of 5.
        /// </summary>
        double IData.GetSeriesTotal ( int series, out double maximum, out double minimum )
            {
            double d = 0.0;
            double avgmax = 0.0, avgmin = 0.0, avg;
            double total = 0.0;
            maximum = minimum = 0.0;
            int first, last;
            if ( series == -1 )
                {
                first = 0;
                last = m_Series - 1;
                }
            else
                first = last = series;
            for ( series = first; series <= last; series++ )
                {
                avgmax = avgmin = 0.0;
                for ( int i = 0; i < m_Points; i++ )
                    {
                    d = ZeroIfHidden(m_Values[series, i]);
                    if ( d > 0.0 )
                        avgmax += d;
                    else
                        avgmin += d;
                    }
                avg = avgmax - avgmin;
                maximum = Math.Max(maximum, avgmax);
                minimum = Math.Min(minimum, avgmin);
                total = Math.Max(total, avg);
                }
            return total;
            }

        /// <summary>
        /// A point is hidden when its Y is hidden, or its X when X values exist.
        /// </summary>
        bool IData.IsHidden ( int series, int point )
            {
            if ( IsHiddenValue(m_Values[series, point]) )
                return true;
            if ( m_ValuesX.HasData )
                {
                return IsHiddenValue(m_ValuesX[series, point]);
                }
            return false;
            }
        #endregion
        /// <summary>
        /// Calls nest. Repaints and axis fitting resume only when the count returns to zero.
        /// </summary>
        void IData.SuspendUpdate ()
            {
            m_UpdateSuspensions++;
            }

        void IData.ResumeUpdate ()
            {
            m_UpdateSuspensions--;
            }
        #endregion

        #region IDataEx Members

        /// <summary>
        /// Records that the caller now owns the data and that it changed. It cancels any pending
        /// clear or random reload, then grows storage to cover the given series and point.
        /// </summary>
        void IDataEx.AdjustSize ( IDataArrayEx values, int series, int point )
            {
            m_Flags |= (DataValuesFlags.RandomDone | DataValuesFlags.UserSource | DataValuesFlags.Modified);
            m_Flags &= ~(DataValuesFlags.Cleared | DataValuesFlags.RandomRequired);
            AdjustSize(values, series, point);
            }

        /// <summary>
        /// Pending Series or Points setter changes snap capacity to the exact counts, or to the
        /// buffer size, and resize every array. An index past the logical counts grows storage
        /// through SetSize, which resizes the arrays itself, so resizeAll is dropped. The target
        /// array is always sized to capacity, which gives a first-written array its storage.
        /// Example: after setting Series=2 and Points=3, writing [1,5] calls SetSize(2,6), giving
        /// 128 point slots and 6 points.
        /// </summary>
        private void AdjustSize ( IDataArrayEx values, int series, int point )
            {
            bool resizeAll = false;
            bool repaint = false;
            if ( (m_Flags & (DataValuesFlags.SeriesChanged | DataValuesFlags.PointsChanged)) != 0 )
                {
                if ( HasRealTimeBuffer )
                    m_PointsAllocated = m_RealTime.BufferSize;
                else
                    m_PointsAllocated = m_Points;
                m_SeriesAllocated = m_Series;
                m_Flags |= DataValuesFlags.SetSizeRequest;
                m_Flags &= ~(DataValuesFlags.SeriesChanged | DataValuesFlags.PointsChanged);
                resizeAll = true;
                repaint = true;
                }
            // A real-time buffer has fixed capacity, so writes never grow it here.
            if ( !HasRealTimeBuffer && (series >= m_Series || point >= m_Points) )
                {
                SetSize(series + 1, point + 1);
                resizeAll = false;
                repaint = true;
                }
            values.SetSize(m_SeriesAllocated, m_PointsAllocated, InitializeHidden);
            if ( resizeAll )
                ResizeArrays();
            if ( repaint )
                RequestRepaint(RepaintFlags.DataValues | RepaintFlags.Paint | RepaintFlags.Scale);
            // Any size change invalidates the compacted copy.
            if ( m_Compaction != 0.0 )
                m_CompactPending = true;
            }

        /// <summary>
        /// Lets the host widen the series' X or Y axis to include the new value. When an axis grew,
        /// the flag tells CommitChanges to rescale it as well.
        /// </summary>
        void IDataEx.FitNewValue ( int series, int point, bool isXValue, double value )
            {
            if ( m_UpdateSuspensions == 0 )
                {
                AxisX axisX;
                AxisY axisY;
                m_Ambient.GetSeriesAxes(series, out axisX, out axisY);
                bool AxesResized;
                if ( isXValue )
                    AxesResized = m_Ambient.FitNewValue(axisX, series, point, value);
                else
                    AxesResized = m_Ambient.FitNewValue(axisY, series, point, value);
                if ( AxesResized )
                    {
                    m_Flags |= DataValuesFlags.AxesResized;
                    RequestRepaint(RepaintFlags.DataValues | RepaintFlags.Paint | RepaintFlags.Scale);
                    return;
                    }
                else
                    RequestRepaint(RepaintFlags.DataValues | RepaintFlags.Paint);
                }
            }

        int IData.RealTimeDataOffset
            {
            get
                {
                return m_RealTime.DataOffset;
                }
            }

        int IData.RealTimeLabelOffset
            {
            get
                {
                return m_RealTime.LabelOffset;
                }
            }

        int IData.RealTimeHeadPosition
            {
            get
                {
                return m_RealTime.BufferHead;
                }
            }

        /// <summary>
        /// Loads when neither RandomDone nor Cleared is set. Once either is set, it reloads only
        /// for sample data with a pending ResizeRandom request. The current counts are passed, and
        /// LoadValues replaces zeros with defaults.
        /// </summary>
        void IDataEx.RandomIfNeeded ( RandomFlags rf )
            {
            if ( (m_Flags & (DataValuesFlags.RandomDone | DataValuesFlags.Cleared)) != 0 )
                {
                if ( (m_Flags & DataValuesFlags.UserSource) != 0 )
                    return;
                if ( (m_Flags & DataValuesFlags.RandomRequired) == 0 )
                    return;
                }
            m_Flags &= ~DataValuesFlags.RandomRequired;
            m_Flags |= DataValuesFlags.RandomDone;
            m_RandomFlags = RandomFlags.None;
            LoadValues(m_Series, m_Points);
            }

        /// <summary>
        /// The same reordering is applied to all three arrays, keeping X, Y and YFrom aligned per
        /// series.
        /// </summary>
        void IDataEx.ReorderSeries ( int[] indices )
            {
            m_Values.ReorderSeries(indices);
            m_ValuesX.ReorderSeries(indices);
            m_ValuesRise.ReorderSeries(indices);
            }

        /// <summary>
        /// Shifts all three arrays together so points stay aligned across them.
        /// </summary>
        void IDataEx.ShiftData ( int index )
            {
            m_Values.ShiftData(index);
            m_ValuesX.ShiftData(index);
            m_ValuesRise.ShiftData(index);
            }

        IDataEx IDataEx.CompactedData
            {
            get
                {
                // Null until Compact has run on this source.
                return m_CompactedData;
                }
            }
        #endregion
        /// <summary>
        /// Gets or sets the number of series in the chart.
        /// </summary>
        /// <value>Default is zero. Use one-based number.</value>
        /// <seealso cref="Points"/>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public int Series
        {
            get
            {
                return m_Series;
            }

            // Any assignment, even an unchanged one, marks the data as caller-supplied and stops
            // sample loading. A change is only recorded here; storage is resized later by
            // AdjustSize, which runs on the next write or on CommitChanges.
            set
            {
                if( m_Series != value )
                {
                    m_Series = value;
                    m_Flags |= DataValuesFlags.SeriesChanged | DataValuesFlags.Modified;
                    RequestRepaint(RepaintFlags.Paint | RepaintFlags.Scale);
                }
                m_Flags |= DataValuesFlags.UserSource;
            }
        }

        /// <summary>
        /// Gets or sets the number of points per series in the chart.
        /// </summary>
        /// <value>Default is zero. Use one-based number.</value>
        /// <remarks>The equality of number of points per series is necessary for Stacked charts.</remarks>
        /// <seealso cref="Series"/>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public int Points
        {
            get
            {
                return m_Points;
            }

            // Like Series: storage follows on the next write or CommitChanges, and any assignment
            // marks the data as caller-supplied.
            set
            {
                if( m_Points != value )
                {
                    m_Points = value;
                    m_Flags |= DataValuesFlags.PointsChanged | DataValuesFlags.Modified;
                    RequestRepaint(RepaintFlags.Paint | RepaintFlags.Scale);
                }
                m_Flags |= DataValuesFlags.UserSource;
            }
        }


        /// <summary>
        /// The array of Y values is the only one that must be filled for every
        /// chart. In rare cases the X and YFrom arrays may not be supplied.
        /// When there is no data array the chart will not display data.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IDataArray Y 
        {
            get
                {
                return m_Values;
                }
        }

        /// <summary>
        /// X values of the points.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IDataArray X 
        {
            get
                {
                return m_ValuesX;
                }
        }

        /// <summary>
        /// Third value array, resized, reordered and shifted with the others. RecalculateScale
        /// includes it in the Y range of non-stacked series.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IDataArray YFrom 
        {
            get
                {
                return m_ValuesRise;
                }
        }

        /// <summary>
        /// You can use this indexer to manipulate the data directly.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double this[int series, int point]
        {
            // Reads and writes the Y array only.
            get
                {
                return m_Values[series, point];
                }
            set
                {
                m_Values[series, point] = value;
                }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public LabelCollection Labels
        {
            // Casts the host's legend collection, so a collection of another type throws
            // InvalidCastException.
            get
                {
                return (LabelCollection)m_Ambient.GetValuesLegend(this, false);
                }
        }

        /// <summary>
        /// Gets or sets whether resized arrays are initialized with hidden values.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool InitializeHidden
        {
            get
                {
                return (m_Flags & DataValuesFlags.InitializeHidden) != 0;
                }
            
            // Only affects later resizes, so it triggers no repaint.
            set
                {
                if ( value )
                    {
                    m_Flags |= DataValuesFlags.InitializeHidden;
                    }
                else
                    {
                    m_Flags &= ~DataValuesFlags.InitializeHidden;
                    }
                }
        }

        /// <summary>
        /// Gets or sets whether hidden points are interpolated.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool InterpolateHidden
        {
            get
                {
                return (m_Flags & DataValuesFlags.InterpolateHidden) != 0;
                }
            
            // Changes only drawing, so a plain paint is requested.
            set
                {
                if ( value )
                    {
                    m_Flags |= DataValuesFlags.InterpolateHidden;
                    }
                else
                    {
                    m_Flags &= ~DataValuesFlags.InterpolateHidden;
                    }
                RequestRepaint(RepaintFlags.Paint);
                }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool AggressiveAllocation
        {
            get
                {
                return (m_Flags & DataValuesFlags.AggressiveAllocation) != 0;
                }

            // Picks the growth policy SetSize uses when points exceed capacity.
            set
                {
                if ( value )
                    {
                    m_Flags |= DataValuesFlags.AggressiveAllocation;
                    }
                else
                    {
                    m_Flags &= ~DataValuesFlags.AggressiveAllocation;
                    }
                }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool Compacted
        {
            get
                {
                return m_Compaction != 0.0;
                }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double CompactedBy
        {
            get
                {
                return m_Compaction;
                }

            // The copy is rebuilt on the next CommitChanges. A value of zero undoes compaction at
            // that point.
            set
                {
                m_Compaction = value;
                m_CompactPending = true;
                m_Flags |= DataValuesFlags.Modified;
                RequestRepaint(RepaintFlags.DataArrays | RepaintFlags.Paint | RepaintFlags.Scale);
                }
        }
        /// <summary>
        /// Causes the data to be updated immediately. Repainting is done after this method returns.
        /// </summary>
        /// <seealso cref="Series"/>
        /// <seealso cref="Points"/>
        public bool CommitChanges()
        {
            // Returns false when nothing changed since the last commit. A pending compaction takes
            // precedence and returns at once, leaving Modified set, so the next call still runs
            // the size and notification steps.
            bool sizeChanged, axesResized;
            if ( (m_Flags & DataValuesFlags.Modified) == 0 )
                return false;
            if ( m_CompactPending )
                {
                Compact(m_Compaction);
                return true;
                }
            // Applies setter size changes by targeting the last slot of the new size.
            if ( (m_Flags & (DataValuesFlags.SeriesChanged | DataValuesFlags.PointsChanged)) != 0 )
                {
                AdjustSize(m_Values, m_Series - 1, m_Points - 1);
                }
            // Read after AdjustSize has cleared the changed flags, so SetSizeRequest is what
            // normally carries the size change here.
            sizeChanged = (m_Flags & (DataValuesFlags.SeriesChanged | DataValuesFlags.PointsChanged | DataValuesFlags.SetSizeRequest)) != 0;
            axesResized = (m_Flags & DataValuesFlags.AxesResized) != 0;
            m_Flags &= ~(DataValuesFlags.AxesResized | DataValuesFlags.Modified | DataValuesFlags.SetSizeRequest);
            if ( sizeChanged )
                {
                m_Ambient.DataSizeChanged(this);
                // Storage is trimmed only after the host has reacted to the new size.
                TrimAllocation();
                }
            if ( axesResized )
                {
                m_Ambient.AdjustAxesScale();
                }
            m_Ambient.DataChanged(this);
            return true;
        }

        /// <summary>
        /// Step zero undoes compaction. On the source, it ensures values exist, builds a linked
        /// Duplicate, compacts that copy and installs it as the chart's data. On the copy, a first
        /// pass counts buckets and a second fills them.
        /// </summary>
        public void Compact ( double step )
            {
            if ( step == 0.0 )
                {
                UndoCompact();
                return;
                }
            ((IDataEx)this).RandomIfNeeded(RandomFlags.None);
            m_Compaction = step;
            m_CompactPending = false;
            if ( m_CompactSource == null )
                {
                m_Ambient.UpdateScaleInfo(null, false, Rectangle.Empty);
                m_CompactedData = Duplicate();
                m_CompactedData.m_CompactSource = this;
                m_CompactedData.Compact(step);
                m_Ambient.SetData(m_CompactedData);
                m_Ambient.DataChanged(this);
                return;
                }
            int sourcePoints = m_CompactSource.Points;
            Axis axisX = m_Ambient.GlobalAttributes.axisX;
            // The walk starts at the first X value or the axis minimum. A minimum of
            // double.MaxValue is treated as 0.
            double start = m_ValuesX.HasData ? m_ValuesX[0, 0] : axisX.Min;
            if ( start == double.MaxValue )
                start = 0.0;
            double end = start + sourcePoints;
            bool flag = false;
            double extra = 0.0;
            AxisStepper stepper = axisX.CreateScaleSource(Ambient.ScaleInfo, (IData)m_CompactSource);
            double stepSize = stepper.GetFirstStep(start, start, step, ref flag);
            int count = 0;
            double x = start;
            int consumed = 0;
            // Each positive step takes (int)stepSize source points as one bucket, and non-positive
            // steps add nothing. Example: 10 source points with steps of 5 consume 5, then 10,
            // giving 2 buckets.
            while ( consumed < sourcePoints - 1 )
                {
                if ( stepSize > 0.0 )
                    {
                    consumed += (int)stepSize;
                    x += stepSize;
                    count++;
                    }
                stepSize = stepper.GetNextStep(x, end, out flag, out flag, ref extra);
                }

            x = start;
            int first = 0;
            int point = 0;
            stepSize = stepper.GetFirstStep(start, start, step, ref flag);
            // Sizing through the setters also marks this copy as modified.
            Series = m_CompactSource.Series;
            Points = count;
            bool hasX = m_CompactSource.m_ValuesX.HasData;
            if ( hasX )
                axisX.SetPaneOffset(step);
            CompactFormulaHandler formulaX = m_CompactSource.m_ValuesX.CompactFormula;
            CompactFormulaHandler formulaY = m_CompactSource.m_Values.CompactFormula;
            // The second walk repeats the stepper sequence from the start, so buckets match the
            // first pass.
            while ( point < count )
                {
                if ( stepSize > 0.0 )
                    {
                    int bucketStart = first;
                    x += stepSize;
                    for ( int s = 0; s < m_Series; s++ )
                        {
                        // Every series is reset to the same bucket start, so all series summarize
                        // the same point range.
                        first = bucketStart;
                        int size = (int)stepSize;
                        int from = first;
                        // Without X, the range passed is [first, first+size-1]: size 5 gives
                        // [0,4], then [5,9]. With X, the end is first+size and later buckets skip
                        // their first point: [0,5], then [6,10]. The end is clamped to the last
                        // source point.
                        if ( hasX && from > 0 )
                            from++;
                        int to = first + size;
                        if ( !hasX )
                            to--;
                        to = Math.Min(to, sourcePoints - 1);
                        m_Values[s, point] = formulaY(m_CompactSource.Y, s, from, to);
                        // A shared X array is written only once, through series 0.
                        if ( hasX && (s == 0 || !m_ValuesX.Shared) )
                            m_ValuesX[s, point] = formulaX(m_CompactSource.X, s, from, to);
                        first += size;
                        }
                    point++;
                    }
                stepSize = stepper.GetNextStep(x, end, out flag, out flag, ref extra);
                }
            RequestRepaint(RepaintFlags.Logical | RepaintFlags.AxesNumbers | RepaintFlags.DataArrays | RepaintFlags.Paint);
            }

        /// <summary>
        /// Reinstalls this object as the chart's data and clears the step, so no compaction is
        /// pending and the X pane offset is reset.
        /// </summary>
        public void UndoCompact ()
            {
            m_Ambient.SetData(this);
            m_CompactPending = false;
            m_Compaction = 0.0;
            m_Ambient.GlobalAttributes.axisX.SetPaneOffset(0.0);
            m_Ambient.DataChanged(this);
            RequestRepaint(RepaintFlags.Logical | RepaintFlags.AxesNumbers | RepaintFlags.DataArrays | RepaintFlags.Paint);
            }

        /// <summary>
        /// Has three modes. An accumulated-scale gallery takes the Y range from all series totals.
        /// A 100% stacked chart fixes the range to 100, or to 1 for percentage labels, mirrored
        /// below zero when the minimum was negative. All other charts reset the axes and expand
        /// them point by point.
        /// </summary>
        public void RecalculateScale ()
            {
            if ( !m_Values.HasData )
                return;
            if ( (m_Ambient.ScaleInfo.m_dwTypeProp & GalleryProp.AcumScale) != 0 )
                {
                Axis axis = m_Ambient.GlobalAttributes.axisY;
                if ( axis.AutoScale )
                    {
                    double max, min;
                    ((IData)this).GetSeriesTotal(-1, out max, out min);
                    axis.Min = min;
                    axis.Max = max;
                    axis.AutoScale = true;
                    }
                return;
                }
            Stacked stacked;
            if ( (m_Ambient.GlobalAttributes.typeProp & GalleryProp.Stacked) != 0 )
                stacked = m_Ambient.GlobalAttributes.stacked;
            else
                stacked = Stacked.No;
            if ( stacked == Stacked.Stacked100 )
                {
                Axis axis = m_Ambient.GlobalAttributes.axisY;
                if ( axis.AutoScale )
                    {
                    double max = axis.LabelsFormat.Format == AxisFormat.Percentage ? 1 : 100;
                    axis.Min = axis.Min < 0.0 ? -max : 0.0;
                    axis.Max = max;
                    axis.AutoScale = true;
                    }
                return;
                }
            m_Ambient.ResetAxesScale();
            Dictionary<AxisY, ValueTotals> sumView = new Dictionary<AxisY, ValueTotals>();
            AxisX axisX;
            AxisY axisY;
            ValueTotals r;
            double value;
            for ( int p = 0; p < m_Points; p++ )
                {
                // Totals restart at every point, so a stack's height is measured per point.
                sumView.Clear();
                for ( int s = 0; s < m_Series; s++ )
                    {
                    if ( !m_Ambient.IsSeriesVisible(s) )
                        continue;
                    m_Ambient.GetSeriesAxes(s, out axisX, out axisY);
                    value = m_Values[s, p];
                    // Only auto-scaled Y axes and non-hidden values widen the range. X values
                    // widen the X axis regardless.
                    if ( axisY.AutoScale && !IsHiddenValue(value) )
                        {
                        if ( m_Ambient.IsSeriesStacked(s) )
                            {
                            sumView.TryGetValue(axisY, out r);
                            if ( r == null )
                                {
                                r = new ValueTotals();
                                sumView[axisY] = r;
                                }
                            // Stacked series on the same Y axis keep positive and negative totals
                            // apart. Example: 3, 4 and -2 expand the axis to 3, then 7, then -2.
                            if ( value >= 0.0 )
                                {
                                r.PositiveTotal += value;
                                axisY.ExpandRange(r.PositiveTotal);
                                }
                            else
                                {
                                r.NegativeTotal += value;
                                axisY.ExpandRange(r.NegativeTotal);
                                }
                            }
                        else
                            {
                            // A non-stacked series starts a fresh total for its axis, so it does
                            // not add to earlier stacks.
                            sumView[axisY] = r = new ValueTotals();
                            if ( value >= 0.0 )
                                r.PositiveTotal = value;
                            else
                                r.NegativeTotal = value;
                            axisY.ExpandRange(value);
                            if ( m_ValuesRise.HasData )
                                axisY.ExpandRange(m_ValuesRise[s, p]);
                            }
                        }
                    if ( m_ValuesX.HasData )
                        {
                        axisX.ExpandRange(m_ValuesX[s, p]);
                        }
                    }
                }
            m_Ambient.AdjustAxesScale();
            }

        /// <summary>
        /// Empties all three arrays and zeroes both counts. Setting Cleared while clearing
        /// RandomDone and UserSource stops RandomIfNeeded from loading sample data until
        /// ResizeRandom requests it. The repaint goes straight to the host and ignores suspensions.
        /// </summary>
        public void Clear()
            {
            m_Flags |= DataValuesFlags.Cleared;
            m_Values.Clear();
            m_ValuesX.Clear();
            m_ValuesRise.Clear();
            m_RealTime.ResetBuffer();
            m_Series = m_Points = 0;
            m_Flags &= ~(DataValuesFlags.RandomDone | DataValuesFlags.UserSource);
            m_Ambient.ResetAxesScale();
            ((IAmbient)m_Ambient).Repaint(RepaintFlags.DataArrays);
            }
		/// <summary>
		/// Removes the series from all three arrays and from the host's series attributes. The
		/// count is lowered first, and the repaint bypasses the suspension count.
		/// </summary>
		public void RemoveSeries(int seriesIndex)
		{
			if(seriesIndex >= m_Series)
				throw new ArgumentOutOfRangeException("seriesIndex");
			m_Series --;
			m_Values.RemoveSeries(seriesIndex);
			m_ValuesX.RemoveSeries(seriesIndex);
			m_ValuesRise.RemoveSeries(seriesIndex);
			m_Ambient.RemoveSeriesAttributes(seriesIndex);
			((IAmbient)m_Ambient).Repaint(RepaintFlags.Logical | RepaintFlags.DataArrays | RepaintFlags.Paint);
		}
        /// <summary>
        /// Running totals for one Y axis in RecalculateScale. As a class, the instance returned by
        /// TryGetValue is updated in place in the dictionary.
        /// </summary>
        private class ValueTotals
            {
            public double NegativeTotal;
            public double PositiveTotal;
            }
        }
    }
