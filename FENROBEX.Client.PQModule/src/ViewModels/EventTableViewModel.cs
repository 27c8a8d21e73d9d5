/*
 * Builds a DataTable of event counts for one parameter, with one column per distinct max duration
 * and one row per deviation band. Column 0 holds the deviation range text, and each later column
 * is captioned with its duration range. Within a column, summaries are sorted by descending max
 * deviation and the nth summary fills row n. Rows are created by whichever column first needs
 * them. GetAllHeaders and GetAllTableValues flatten the finished table into string arrays, and the
 * values array puts a "$" after each row.
 */
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;
using FENROBEX.Translator;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace FENROBEX.Client.PQModule.ViewModels
{
    public class EventTableViewModel:Microsoft.Practices.Prism.ViewModel.NotificationObject
    {
        /// <summary>
        /// Orders summaries by MaxDeviationLimit from highest to lowest, with NaN sorted before any
        /// number and two NaNs equal. For example, NaN, 10 and 90 sort as NaN, 90, 10.
        /// </summary>
        public class EventCompare : IComparer<EventSummary>
        {
            public int Compare(EventSummary x, EventSummary y)
            {
                if (float.IsNaN(x.MaxDeviationLimit) && float.IsNaN(y.MaxDeviationLimit))
                    return 0;
                if (float.IsNaN(x.MaxDeviationLimit))
                    return -1;
                if (float.IsNaN(y.MaxDeviationLimit))
                    return 1;

                var result = x.MaxDeviationLimit.CompareTo(y.MaxDeviationLimit);
                if (result == 1)
                    return -1;
                if (result == -1)
                    return 1;
                return 0;
            }
        }

        public EventTableViewModel(ComplianceEventParamSummary parameterSummary)
		{
			Table = new DataTable();
			// For parameters whose code contains this text, every band with both limits uses the
			// "{1} > u ≥ {0}" form.
			bool isVarietyCounter = parameterSummary.ParamCode.Contains("Supply_Voltage_Dip");
			// Each duration group becomes one column, in the order each duration is first seen.
			// Every item is cast to EventSummary.
			var eventValues = parameterSummary.EventRulesSummaryList.GroupBy(p => ((EventSummary)p).MaxDurationMilliSec);

			var deviationColumn = TranslationManager.Instance.TranslateOrSetDefault("PQ_Events_VoltagePercentage", "Deviation[% from ref]");
			// The column is added with an empty name, which DataTable replaces with a default
			// name, so the display text lives only in Caption.
			var sensativityColumn = new DataColumn("", typeof(string)) { Caption = deviationColumn };
			Table.Columns.Add(sensativityColumn);

			foreach (var item in eventValues)
			{
				EventSummary summary = item.First() as EventSummary;
				string durationColumn = string.Empty;
				// The caption comes from the group's first summary. A NaN min gives " t ≤ max ", a
				// NaN max gives " min < t", and otherwise the text is " min < t ≤ max ". For
				// example, min 10 and max 500 give " 10 < t ≤ 500 ".
				if (float.IsNaN(summary.MinDurationMilliSec))
				{
					durationColumn = string.Format(" t ≤ {0} ", summary.MaxDurationMilliSec);
				}
				else if (float.IsNaN(summary.MaxDurationMilliSec))
				{
					durationColumn = string.Format(" {0} < t", summary.MinDurationMilliSec);
				}
				else
				{
					durationColumn = string.Format(" {0} < t ≤ {1} ", summary.MinDurationMilliSec, summary.MaxDurationMilliSec);
				}
				var durColumn = new DataColumn("", typeof(string)) { Caption = durationColumn };
				Table.Columns.Add(durColumn);
			}

			// row is the target column index and starts at 1 because column 0 holds the deviation
			// labels. It advances once per duration group.
			int row = 1;
			foreach (var itemGroup in eventValues)
			{
				List<EventSummary> currentColumnSummaryList = new List<EventSummary>();
				foreach (var eventSummary in itemGroup)
				{
					currentColumnSummaryList.Add(eventSummary as EventSummary);
				}
				currentColumnSummaryList.Sort(new EventCompare());
				int countOfRows = 0;

				// After the descending sort, Last is the summary with the lowest max deviation,
				// since NaN entries sort first.
				var maxSummaryWithoutInfinity = currentColumnSummaryList.Last();
				var isSingleItem = currentColumnSummaryList.Count() == 1;
				// Carries the bound style from one summary to the next within the same column.
				bool useClosedRightSigh = false;
				foreach (EventSummary eventSummary in currentColumnSummaryList)
				{
					DataRow dataRow;
					// A row is created only when this column has more summaries than the table has
					// rows. The deviation label is written by the first column that reaches the
					// row, and later columns just add their count. Rows are matched by position,
					// not by deviation value.
					if (Table.Rows.Count < countOfRows + 1)
					{
						dataRow = Table.NewRow();
						Table.Rows.Add(dataRow);
						string sensitivityColumn = string.Empty;
						// In the label formats, {0} is the min deviation and {1} is the max. Both
						// NaN gives "u", and only a max gives "{1} > u".
						if (float.IsNaN(eventSummary.MinDeviationLimit))
						{
							if (float.IsNaN(eventSummary.MaxDeviationLimit))
							    sensitivityColumn = "u";
							else
								sensitivityColumn = "{1} > u  ";
							useClosedRightSigh = false;
						}
						else if (!float.IsNaN(eventSummary.MinDeviationLimit) && float.IsNaN(eventSummary.MaxDeviationLimit))
						{
							// A band with only a min, such as min 110, gives "u ≥ 110". It also
							// makes the lowest bounded band in this column use an open lower bound
							// if no middle band resets the flag first.
							sensitivityColumn = "u ≥ {0}  ";
							useClosedRightSigh = true;
						}
						else if (!float.IsNaN(eventSummary.MinDeviationLimit) && !float.IsNaN(eventSummary.MaxDeviationLimit))
						{
							// For a band with both limits: dip parameters and single-summary
							// columns use "{1} > u ≥ {0}". The lowest band uses "{1} > u > {0}"
							// after a min-only row and "{1} ≥ u > {0}" otherwise. Other bands use
							// "{1} ≥ u > {0}", so min 10 and max 90 give "90 ≥ u > 10".
							bool isMaxSummary = eventSummary == maxSummaryWithoutInfinity;
							if (isVarietyCounter)
							{
								sensitivityColumn = "{1} > u ≥ {0}";
							} 
							else if (isSingleItem)
							{
								sensitivityColumn = "{1} > u ≥ {0}";
							}
							else if (isMaxSummary)
							{
								if (useClosedRightSigh)
									sensitivityColumn = "{1} > u > {0}";
								else
								sensitivityColumn = "{1} ≥ u > {0}";
							}
							else
							{
								sensitivityColumn = "{1} ≥ u > {0}";
							useClosedRightSigh = false;
							}
						}
						else
						{
						sensitivityColumn = "u";
						}
						// NaN limits are passed to the format as well, but the chosen format omits
						// any placeholder whose limit is NaN.
						dataRow[0] = string.Format(sensitivityColumn, eventSummary.MinDeviationLimit, eventSummary.MaxDeviationLimit);
					}
					else dataRow = Table.Rows[countOfRows];
					// Stores this summary's count in the current column of row countOfRows.
					dataRow[row] = eventSummary.EventCount.ToString();
					countOfRows++;
				}
				row++;
			}
			// Marks every added row as unchanged.
			Table.AcceptChanges();
		}
       

        public DataTable Table { get; set; }

        /// <summary>
        /// Returns the column captions in column order. An empty table or an exception gives a
        /// one-element array holding null.
        /// </summary>
        public string[] GetAllHeaders()
        {
            if (this.Table != null && this.Table.Columns != null && this.Table.Columns.Count > 0)
            {
                try
                {
                    string[] headers = new string[this.Table.Columns.Count];

                    for (int i = 0; i < this.Table.Columns.Count; i++)
                    {
                        string header = this.Table.Columns[i].Caption;
                        headers[i] = header;
                    }

                    return headers;
                }
                catch
                {
                    return new string[1];
                }
            }

            return new string[1];
        }

        /// <summary>
        /// Flattens the table row by row and puts "$" after each row, so the array holds rows ×
        /// columns + rows entries. offset counts the markers written so far, so i - offset is the
        /// cell index. For 2 rows and 3 columns the result is c00, c01, c02, "$", c10, c11, c12,
        /// "$".
        /// </summary>
        public string[] GetAllTableValues()
        {
            if (this.Table != null && this.Table.Rows != null && this.Table.Rows.Count > 0)
            {
                try
                {
                    string[] valuesArr = new string[(this.Table.Rows.Count * this.Table.Columns.Count) + this.Table.Rows.Count];

                    int offset = 0;
                    string value;
                    int rowIndex;
                    int colIndex;
                    for (int i = 0; i < (this.Table.Rows.Count * this.Table.Columns.Count) + this.Table.Rows.Count; i++)
                    {
                        rowIndex = (i - offset) / this.Table.Columns.Count;
                        colIndex = (i - offset) % this.Table.Columns.Count;

                        if (colIndex < 0)
                            colIndex = 0;

                        if (rowIndex < 0)
                            rowIndex = 0;

                        value = this.Table.Rows[rowIndex][colIndex].ToString();
                        valuesArr[i] = value;
                        if ((i + 1 - offset) > 0)
                        {
                            if ((i + 1 - offset) % this.Table.Columns.Count == 0)
                            {
                                // i is advanced past the marker slot here, and the loop's own
                                // increment moves it to the next cell.
                                i = i + 1;
                                valuesArr[i] = "$";
                                offset = offset + 1;
                            }
                        }
                    }

                    return valuesArr;

                }
                catch
                {
                    return new string[1];
                }
            }

            return new string[1];
        }



    }
}
