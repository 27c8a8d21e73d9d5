/*
 * Holds one chart point with many optional fields. Each constructor fills only its own subset, and
 * every other field keeps its default value, such as 0, null or DateTime.MinValue.
 */
using System;

namespace FENROBEX.Mobile.Data
{
    public class LineDataPoint
    {
        public LineDataPoint(object xVal, double yVal)
        {
            this.XValue = xVal;
            this.YValue = yVal;
        }

        /// <summary>
        /// XValue stays null here. A consumer reading XValue must handle date-only points.
        /// </summary>
        public LineDataPoint(DateTime xVal, double yVal)
        {
            this.Date = xVal;
            this.YValue = yVal;
        }

        /// <summary>
        /// YValue mirrors High and Size mirrors Low. Example: (x, 5.0, 2.0) gives YValue 5.0, Size
        /// 2.0, High 5.0 and Low 2.0.
        /// </summary>
        public LineDataPoint(object xVal, double high,double low)
        {
            this.XValue = xVal;
            YValue = this.High = high;
            Size = this.Low = low;
        }

        public LineDataPoint(object xVal, double high, double low, string label)
        {
            this.XValue = xVal;
            YValue = this.High = high;
            Size = this.Low = low;
            this.Label = label;
        }


        /// <summary>
        /// Leaves both XValue and YValue unset, so only High, Low and Date carry data.
        /// </summary>
        public LineDataPoint( double high, double low,DateTime dateTime)
        {
            this.High = high;
            this.Low = low;
            this.Date = dateTime;
        }

        public LineDataPoint(object xVal, double open, double high, double low, double close)
        {
            this.XValue = xVal;
            this.Open = open;
            this.High = high;
            this.Low = low;
            this.Close = close;
        }
        public LineDataPoint(object xVal, double open, double high, double low, double close, double volume)
        {
            this.XValue = xVal;
            this.Open = open;
            this.High = high;
            this.Low = low;
            this.Close = close;
            this.Volume = volume;
        }
        public object XValue { get; set; }
        public double YValue { get; set; }
        public double Size { get; set; }
        public double High { get; set; }
        public double Low { get; set; }
        public double Open { get; set; }
        public double Close { get; set; }
        public double Volume { get; set; }
        public DateTime Date { get; set; }
        public string Label { get; set; }
    }

}
