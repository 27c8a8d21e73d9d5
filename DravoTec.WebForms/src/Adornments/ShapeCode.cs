namespace DravoTec.WebForms.Adornments
{
	/// <summary>
	/// Part codes of an image border. The low five bits are the slot of the part in the slice
	/// table (1 to 25); 2048 marks a part stretched vertically, 32768 one stretched horizontally,
	/// and 65536 a part taken from the mask image.
	/// </summary>
	[System.Flags]
	public enum ShapeCode
	{
		Option1 = 1,
		Option26 = 26,
		Option2048 = 2048,
		Option4353 = 4353,		// top left corner
		Option5126 = 5126,		// bottom left corner
		Option6660 = 6660,		// left edge
		Option16643 = 16643,	// top right corner
		Option17416 = 17416,	// bottom right corner
		Option18949 = 18949,	// right edge
		Option32768 = 32768,
		Option41218 = 41218,	// top edge
		Option41991 = 41991,	// bottom edge
		Option65536 = 65536,
	}
}
