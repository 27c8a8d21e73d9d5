namespace FENROBEX.Client.PQModule.Enums
{
	/// <summary>
	/// קבוע המסמן את סוג הPARAMETER המבוקש
	/// </summary>
	public enum ComplianceDatasourceType
	{
		/// <summary>
		/// Values are explicit; keep them unchanged if they are stored or sent as integers.
		/// </summary>
		Measurements = 0,

		Harmonics = 1,

		Events = 2,

		NotDefined = 3
	}
}
