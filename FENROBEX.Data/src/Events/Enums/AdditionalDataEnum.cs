namespace FENROBEX.Data.Events.Enums
{
	/// <summary>
	/// Explicit values 0 to 3.
	/// </summary>
	public enum AdditionalDataEnum
	{
      THD = 0,
      Area = 1,
      HarmonicNum = 2,
      EventLimit = 3,
      NOTCH_UNIT_lms_times_deg_ = 4,
      // Names the server and other parts use.
      PreEventVoltage = 5,
      TimeToNominal = 6,
      PercentForId519 = 7,
      Limit = 8,
      Harmonic = 9
	}
}
