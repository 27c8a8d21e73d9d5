/*
 * Holds one image export entry: its name and enabled flag, plus a format, writer and constructor
 * that callers assign after construction.
 */
namespace DravoTec.WebForms.Internal
{
	using System.IO;
	using System.Reflection;
	using System.Drawing.Imaging;


	internal sealed class ImageExportSettings
	{
		public string Name;
		public string Path;
		public string Label;
		public ImageFormat Format;
		public bool IsEnabled;
		public IOutputWriter Writer;
		public ConstructorInfo Constructor;

		public ImageExportSettings(string f, bool d)
		{
			this.Name = f;
			IsEnabled = d;
		}
	}
}
