using FENROBEX.Client.PQModule.Data;
using FENROBEX.Client.PQModule.ViewModels;

namespace FENROBEX.Client.PQModule.Controllers
{
	/// <summary>
	/// בקר המודול: יצירת דוחות ופתיחת חלונות ניתוח
	/// </summary>
	public interface IPQController
	{
		/// <summary>
		/// מייצר דו"ח לפי הנתונים המגיעים
		/// </summary>
		/// <param name="settings">הגדרות הדוח המבוקש</param>
		void GenerateReport(GenerateReportParameterSettings settings);

		/// <summary>
		/// פותח את סביבת העבודה של ניתוח נתונים עבור החלון המבוקש
		/// </summary>
		/// <param name="sw">החלון המבוקש לניתוח</param>
		void OpenListOfSlidingWindow(SlidingWindowViewModule sw);
	}
}
