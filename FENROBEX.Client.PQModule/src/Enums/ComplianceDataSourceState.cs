namespace FENROBEX.Client.PQModule.Enums
{
	/// <summary>
	/// מייצג את סטטוס המידע ביחס לאיכות מעטפה
	/// </summary>
	public enum ComplianceDataSourceState
	{
		/// <summary>
		/// סטטוס טעינת מידע מוכנה
		/// </summary>
		Loaded = 0,

		/// <summary>
		/// סטטוס טעינת מידע בתהליך
		/// </summary>
		WaitForData,

		/// <summary>
		/// סטטוס טעינת מידע נכשלה
		/// </summary>
		Failed,

		/// <summary>
		/// מייצג מידע שנטען לא מצליח למלא את מאגר הנתונים. עבור מספר נתונים קטן מ-1
		/// </summary>
		IsEmpty
	}
}
