/*
 * Shows a job's next scheduled run in a list cell: the "NextFireTimeUtc" status is read as ticks,
 * turned to local time and rendered as localized text, with special texts for missing, never and
 * event-driven cases.
 */
using System;
using FENROBEX.Server.Common;

namespace FENROBEX.Client.Winform.UIElements.Main.TreeList
{
	/// <summary>
	/// 此列表示下一次执行任务的时间
	/// </summary>
	public class NextOperationColumn : ColumnBase
	{
		public NextOperationColumn() : base() { }

		protected override string OnLoadLanguage()
		{
			return FENROBEX.Server.Common.LanguagePack.Instance.Translate("JobTreeList_Column_NextOperation");
		}

		protected override string OnGetStatusForCell(
			string ServerPhysicalName
			, Utils.JobRecord job
			, out object DisplayCell
			, out double DisplayProgress
			, out string DisplayTooltip
			, out ucMainTreeList.CellStatusStyle CellStyle
			, bool ReturnDisplayCell /** 不使用Visible，因为这样此函数值需要处理的内容就会危险且难以预估 */
			, bool ReturnDisplayTooltip
			)
		{
			// Returns the raw tick string when the status is found, else empty; with
			// ReturnDisplayCell false the cell keeps "###".
			string ret = string.Empty;
			string val = string.Empty;
			DisplayCell = "###";
			DisplayTooltip = string.Empty;
			DisplayProgress = 0;
			CellStyle = ucMainTreeList.CellStatusStyle.Normal;

			if (ReturnDisplayCell)
			{
				if (!job.TryGetJobStatus("NextFireTimeUtc", out val))
				{
					ret = ""; //找不到算了
					DisplayCell = LanguagePack.Instance.Translate("MAIN_Jobs_LastOperation_StatusUnavailable");
				}
				else
				{
					// A non-numeric status value makes long.Parse throw out of this method.
					DateTime UpdateDateTime = new DateTime(long.Parse(val));
					if (DateTime.MaxValue == UpdateDateTime)
					{
						DisplayCell = LanguagePack.Instance.Translate("MAIN_Jobs_LastOperation_StatusNever");
					}
					else
					{
						//转换为本地时间
						DateTime dtget = Globals.FromUTCToLocalTime(UpdateDateTime);
						// A local time of MinValue means an event-triggered run, shown without a
						// date.
						if (dtget == DateTime.MinValue)
						{
							DisplayCell = LanguagePack.Instance.Translate("MAIN_Jobs_NextOperation_Event");
						}
						else
						{
							string shortDate = dtget.ToShortDateString();
							string shortTime = dtget.ToShortTimeString();
							try
							{
								// The translated text supplies {0} for the date and {1} for the
								// time.
								DisplayCell = string.Format(LanguagePack.Instance.Translate(
									"MAIN_Jobs_NextOperation_StatusDateTime"
									), shortDate, shortTime);
							}
							catch
							{
								// If the format string cannot be applied, falls back to the
								// unconverted UTC time plus the local date.
								DisplayCell = UpdateDateTime.ToString() + " at " + shortDate;
							}
						}
					}

					ret = val;
				}
			}

			return ret;
		}
	}
}
