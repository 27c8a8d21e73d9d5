namespace FENROBEX.Data.Device.G3
{
	/// <summary>
	/// PQA312_2 stands far from the small sequential values, so do not treat this enum as a dense
	/// range.
	/// </summary>
	public enum G3ProductTypeEnum
	{
		PQA = 0,
		PPQ = 1,
		ACR = 2,
		EQC = 3,
      PQA312_2 = 0x3535,
      // Names the server and other parts use.
      Unknown = 13622,
      None = 13623,
    }
}
