namespace DravoTec.WebForms.Internal
{
	/// <summary>
	/// A point of the chart's 3D space in pixels: x and y on the plot, z into its depth.
	/// </summary>
	public struct Point3D
	{
		public int x;
		public int y;
		public int z;

		public Point3D(int x, int y, int z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}
}
