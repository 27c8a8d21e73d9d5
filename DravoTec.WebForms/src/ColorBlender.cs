namespace DravoTec.WebForms
{
	using System;
	using System.Drawing;

	/// <summary>
	/// Class to build a color blend vector.
	/// </summary>
	/// <remarks> 
	/// The new color is found by adding the difference of the current steps color and the
	/// next steps color to the current color.
	/// </remarks>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class ColorBlender
	{
		private float MinGreen, MinRed, MinBlue;
		private float CurGreen, CurRed, CurBlue;
		private float StepGreen, StepRed, StepBlue;
		private int alfa;

		/// <summary>
		/// Constructs a new instance of the ColorBlender class.
		/// </summary>
		/// <param name="fromColor">The color from which we start the color blend</param>
		/// <param name="toColor">The color at which the color blending should end</param>
		/// <param name="steps">
		/// The number of steps, the color should be blended.
		/// </param>
		public ColorBlender(Color fromColor, Color toColor, int steps)
		{
			if (steps <= 0)
				throw new ArgumentException(Chart.GetResourceString("ErrSteps"));

			// Only the starting alpha is kept, so every blended color has fromColor's
			// transparency.
			alfa = fromColor.A;
			// Dividing by steps minus one makes the first and last colors land exactly on both
			// ends, e.g. red 0 to 255 with 4 steps gives a step of 85 and the values 0, 85, 170,
			// 255.
			steps--; // we start calculating the starting and finishing color and sort of
				// sandwich the range with this!
			int RStart = fromColor.R;
			int GStart = fromColor.G;
			int BStart = fromColor.B;
			int REnd = toColor.R;
			int GEnd = toColor.G;
			int BEnd = toColor.B;

			this.StepRed = (float) (REnd - RStart) / (float) steps;
			this.StepGreen = (float) (GEnd - GStart) / (float) steps;
			this.StepBlue = (float) (BEnd - BStart) / (float) steps;

			this.MinRed = RStart;
			this.MinGreen = GStart;
			this.MinBlue = BStart;

			this.StartBlending();
		}

		/// <summary>
		/// Start the color blending process
		/// </summary>
		public void StartBlending()
		{
			// Rewinds to fromColor so the same blend can be walked again.
			this.CurRed		= this.MinRed;
			this.CurGreen	= this.MinGreen;
			this.CurBlue	= this.MinBlue;
		}

		/// <summary>
		/// Calculates the next color in the color blend range
		/// </summary>
		public Color NextColor()
		{
			// The cast truncates, and calling this more than steps times moves past toColor; a
			// component leaving 0 to 255 makes Color.FromArgb throw.
			Color ret = Color.FromArgb(this.alfa,(int) this.CurRed, (int) this.CurGreen, (int) this.CurBlue); 
			this.CurRed += this.StepRed;
			this.CurGreen += this.StepGreen;
			this.CurBlue += this.StepBlue;
			return ret;
		}
	}
}
