namespace DravoTec.WebForms.Galleries
{
	/// <summary>
	/// Position of a series within a HighLow group: the low, open, close and high values of a
	/// point come from the group's first to fourth series.
	/// </summary>
	internal enum OpenHighLowClose
	{
		Low,
		Open,
		Close,
		High,
	}
}
