namespace DravoTec.WebForms.DataProviders
{
	/// <summary>
	/// What TextProvider.ParseWord found in a cell: a number, text, and whether the cell ends its line.
	/// </summary>
	[System.Flags]
	internal enum ParseFlags
	{
		None = 0,
		Numeric = 0x1,
		Text = 0x2,
		LineEnd = 0x4,
	}
}
