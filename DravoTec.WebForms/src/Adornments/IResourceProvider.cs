using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace DravoTec.WebForms.Adornments
{
	/// <summary>
	/// Images and numbers an image border is built from. A cookie is a list of whole numbers read
	/// one at a time by GetCount, which gives -1 once the list is used up.
	/// </summary>
	internal interface IResourceProvider : IDisposable
	{
		bool LoadCookie(string name);
		int GetCount();
		Image GetImage(string name);
		void UnLoad();
	}

	/// <summary>
	/// Reads cookies and images embedded in this assembly under the name
	/// DravoTec.WebForms.{prefix}{folder}.{file}.
	/// </summary>
	internal sealed class FileResource : IResourceProvider
	{
		private readonly string baseName;
		private string[] numbers;
		private int position;

		public FileResource(string prefix, string folder)
		{
			baseName = typeof(FileResource).Assembly.GetName().Name + "." + prefix + folder + ".";
		}

		public bool LoadCookie(string name)
		{
			Stream stream = typeof(FileResource).Assembly.GetManifestResourceStream(baseName + name);
			if (stream == null)
				return false;
			using (StreamReader reader = new StreamReader(stream))
				numbers = reader.ReadToEnd().Split(new char[] { ' ', '\t', '\r', '\n', ',' }, StringSplitOptions.RemoveEmptyEntries);
			position = 0;
			return true;
		}

		public int GetCount()
		{
			if (numbers == null || position >= numbers.Length)
				return -1;
			return int.Parse(numbers[position++], CultureInfo.InvariantCulture);
		}

		public Image GetImage(string name)
		{
			Stream stream = typeof(FileResource).Assembly.GetManifestResourceStream(baseName + name);
			if (stream == null)
				return null;
			return new Bitmap(stream);
		}

		public void UnLoad()
		{
			numbers = null;
			position = 0;
		}

		public void Dispose()
		{
			UnLoad();
		}
	}
}
