/*
 * Holds the points of one chart series, namely main points, max points and a real-time spectrum
 * average, along with nominal, gallery type, units and name. AssignData either replaces the lists
 * or appends to the main and max lists. When appending, it trims the oldest entries beyond a cap
 * that defaults to 2000. The min/max helpers skip NaN values and return a NaN pair when nothing
 * remains. Clone runs the protected copy constructor, which keeps only the Y of each point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.CommonUI.Enums;

namespace FENROBEX.CommonUI.Data
{
   

    /// <summary>
    /// channels data holder
    /// </summary>
    public class SeriesData : IItemData, System.ICloneable
    {
        /// <summary>
        /// Default cap used when points are appended.
        /// </summary>
        private const int MAX_POINTS_NUMBER = 2000;

        /// <summary>
        /// Gallery defaults to Line when none is given, and Nominal starts at 1.
        /// </summary>
        public SeriesData(GalleryType? gallery = null)
        {
            SetGalleryType(gallery);
            Points = new List<Point>();
            MaxPoints = new List<Point>();
            RealTimeSpectrumAVG = new List<Point>();
            Nominal = 1.0f;
        }

        protected SeriesData(SeriesData other)
        {
            // Units and SeriesName are not copied, so a clone starts with both null.
            Gallery = other.Gallery;
            Points = new List<Point>();
            if (other.Points != null && other.Points.Count > 0)
            {
                foreach (var p in other.Points)
                {
                    // Only Y is carried over. The copied point gets status OK and no timestamp, so
                    // HasFlagedData on a clone returns false.
                    var point = new Point(p.Y);
                    Points.Add(point);
                }
            }
            MaxPoints = new List<Point>();
            if (other.MaxPoints != null && other.MaxPoints.Count > 0)
            {
                foreach (var p in other.MaxPoints)
                {
                    var point = new Point(p.Y);
                    MaxPoints.Add(point);
                }
            }
            RealTimeSpectrumAVG = new List<Point>();
            if (other.RealTimeSpectrumAVG != null && other.RealTimeSpectrumAVG.Count > 0)
            {
                foreach (var p in other.RealTimeSpectrumAVG)
                {
                    var point = new Point(p.Y);
                    RealTimeSpectrumAVG.Add(point);
                }
            }
            Nominal = other.Nominal;
        }

        public List<Point> Points { get; private set; }
        public List<Point> MaxPoints { get; private set; }

        public List<Point> RealTimeSpectrumAVG { get; private set; }

        public float Nominal { get; set; }
        public GalleryType Gallery { get; set; }
        public string Units { get; set; }

        public string SeriesName { get; set; }

        public bool HasFlagedData()
        {
            // True when at least one main point has Flagged status. MaxPoints and
            // RealTimeSpectrumAVG are not checked.
            var points = Points.FindAll(p => p.Status == FENROBEX.Data.Common.Values.DataValueStatus.Flagged);
            return points != null && points.Count > 0;
        }

        /// <summary>
        /// clear points and max points values
        /// </summary>
        public void Clear()
        {
            // Empties the three lists but keeps Nominal, Gallery, Units and SeriesName.
            Points.Clear();
            MaxPoints.Clear();
            RealTimeSpectrumAVG.Clear();
        }

        public virtual void AssignData(IEnumerable<Point> points, IEnumerable<Point> maxPoints = null,
            bool isNeedToAppendData = false, int maxPointsNummber = MAX_POINTS_NUMBER,
            IEnumerable<Point> avgPoints = null)
        {
            // Append mode never touches RealTimeSpectrumAVG and ignores avgPoints.
            if (isNeedToAppendData)
            {
                if (points != null)
                {
                    if (Points == null)
                    {
                        Points = new List<Point>();
                    }

                    Points.AddRange(points);
                    // Drops the oldest points from the front so that at most maxPointsNummber
                    // remain. For example, 1990 held plus 20 new with a cap of 2000 gives remains
                    // 10, so the first 10 are removed.
                    int remains = Points.Count - maxPointsNummber;
                    if (remains > 0)
                    {
                        for (int i = 0; i < remains; i++)
                        {
                            Points.RemoveAt(0);
                        }
                    }
                }
                if (maxPoints != null)
                {
                    if (MaxPoints == null)
                    {
                        MaxPoints = new List<Point>();
                    }

                    MaxPoints.AddRange(maxPoints);
                    int remains = MaxPoints.Count - maxPointsNummber;
                    if (remains > 0)
                    {
                        for (int i = 0; i < remains; i++)
                        {
                            MaxPoints.RemoveAt(0);
                        }
                    }
                }
            }
            else
            {

                // Replace mode copies each input into a new list, so later changes to the caller's
                // sequence do not show here. No cap applies, and a null input empties the list.
                if (points != null)
                {
                    Points = new List<Point>(points);
                }
                else
                {
                    Points.Clear();
                }
                if (maxPoints != null)
                {
                    MaxPoints = new List<Point>(maxPoints);
                }
                else
                {
                    MaxPoints.Clear();
                }
                if (avgPoints == null)
                {
                    RealTimeSpectrumAVG.Clear();
                }
                else
                {
                    RealTimeSpectrumAVG = new List<Point>(avgPoints);
                }
            }
        }

        /// <summary>
        /// Get Min and Max from points values.
        /// </summary>
        public Tuple<float, float> GetMinMaxOfPointsValues()
        {
            // A null or empty list gives (NaN, NaN), as does a list holding only NaN values. Y
            // values 3, NaN and -1 give (-1, 3).
            if (Points == null || Points.Count() == 0)
            {
                return new Tuple<float, float>(Single.NaN, Single.NaN);
            }

            // The filter is lazy, so each of the Count, Min and Max calls below enumerates Points
            // again.
            var collection = Points.Where(p => !Single.IsNaN(p.Y));

            if (collection == null || collection.Count() == 0)
            {
                return new Tuple<float, float>(Single.NaN, Single.NaN);
            }

            float minValue = collection.Min(p => p.Y);
            float maxValue = collection.Max(p => p.Y);

            return new Tuple<float, float>(minValue, maxValue);
        }

        /// <summary>
        /// Get Min and Max from Max points values.
        /// </summary>
        public Tuple<float, float> GetMinMaxOfMaxPointsValues()
        {
            // Same rules as GetMinMaxOfPointsValues, applied to MaxPoints.
            if (MaxPoints == null || MaxPoints.Count() == 0)
            {
                return new Tuple<float, float>(Single.NaN, Single.NaN);
            }

            var collection = MaxPoints.Where(p => !Single.IsNaN(p.Y));

            if (collection == null || collection.Count() == 0)
            {
                return new Tuple<float, float>(Single.NaN, Single.NaN);
            }

            float minValue = collection.Min(p => p.Y);
            float maxValue = collection.Max(p => p.Y);

            return new Tuple<float, float>(minValue, maxValue);
        }

        private void SetGalleryType(GalleryType? gallery)
        {
            if (gallery != null)
            {
                Gallery = gallery.Value;
            }
            else
            {
                Gallery = GalleryType.Line;
            }
        }

        public object Clone()
        {
            return new SeriesData(this);
        }
    }
}
