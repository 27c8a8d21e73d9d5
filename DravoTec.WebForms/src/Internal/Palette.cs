/*
 * Loads a chart color palette from a binary resource and answers color queries from it.
 * GetPaletteBytes resolves a name through a local .pal resource, or through a '|'-separated
 * assembly or resource-set reference. LoadPalette parses the bytes into a 49-color table plus the
 * 16 series and 28 element indices of one named sub palette, and SetPalette falls back to the
 * default when this fails. IPersistable stores either the name, which is reloaded on read, or the
 * raw arrays for resource-set palettes.
 */
namespace DravoTec.WebForms.Internal
{
	using System;
	using System.Resources;
	using System.Reflection;
	using System.IO;
	using System.Globalization;
	using System.Drawing;
	using System.Text;

	[Serializable]
	public sealed class Palette : IPersistable
	{
		const short colorentries = 16;
		const short commonentries = 49;

		public const string DefaultPaletteName = "Default";

		/// <summary>
		/// Table of commonentries colors read from the first 147 bytes; series and elements hold
		/// indices into it.
		/// </summary>
		Color[] pal;
		byte[] series;
		byte[] elements;
		string name;
		/// <summary>
		/// Set when the bytes came from a standalone resource set; such palettes persist their
		/// arrays instead of their name.
		/// </summary>
		bool user;

		public Palette()
		{
		}

		public Palette(string sName)
		{
			SetPalette(sName);
		}

		#region IPersistable Members

		void IPersistable.Serialize(bool save, IPersistBase persist)
		{
			// The flag is serialized first because it decides which key layout follows when
			// loading.
			persist.Serialize("User", ref this.user, false);
			if(this.user)
			{
				pal = (Color[]) persist.Serialize("Colors", this.pal, null, ObjFlags.DontTypeCheck);
				series = (byte[]) persist.Serialize("Series", this.series, null, ObjFlags.DontTypeCheck);
				elements = (byte[]) persist.Serialize("Elem", this.elements, null, ObjFlags.DontTypeCheck);
				return;
			}

			persist.Serialize("Name", ref this.name);
			if(!save)
			{
				// On load, the stored name is normalized and resolved again, so the arrays are
				// rebuilt rather than read.
				name = RemoveAssemblyVersion(name);
				SetPalette(name);
			}
		}

		#endregion

		public string Name
		{
			get
			{
				return name;
			}
		}

		public Color GetElementColor(ElementColor elem)
		{
			// Entries below 49 index the color table, 242 and upward select the system colors
			// below, and any other value yields black.
			byte c = elements[(int) elem];

			if(c < Palette.commonentries)
			{
				return pal[c];
			}

			switch(c)
			{
				case 242:
					return DrawingHelper.ColorWithAlpha(32, System.Drawing.SystemColors.Highlight);

				case 243:
					return System.Drawing.SystemColors.HighlightText;

				case 244:
					return System.Drawing.SystemColors.Highlight;

				case 245:
					return System.Drawing.SystemColors.ActiveCaptionText;

				case 246:
					return System.Drawing.SystemColors.ActiveCaption;

				case 247:
					return System.Drawing.SystemColors.ControlDarkDark;

				case 248:
					if(!DrawingHelper.IsLegacyMode())
						return System.Drawing.SystemColors.ControlLightLight;
					return System.Drawing.SystemColors.Control;

				case 249:
					if(!DrawingHelper.IsLegacyMode())
						return System.Drawing.SystemColors.ControlLight;
					return System.Drawing.SystemColors.Control;

				case 250:
					return System.Drawing.SystemColors.ControlText;

				case 251:
					return System.Drawing.SystemColors.WindowText;

				case 252:
					return System.Drawing.SystemColors.ControlDark;

				case 253:
					return System.Drawing.SystemColors.Control;

				case 254:
					return System.Drawing.SystemColors.Window;

				case 255:
					return System.Drawing.Color.Transparent;
			}

			return System.Drawing.Color.Black;
		}

		public Color GetSeriesColor(int nSeries)
		{
			if(nSeries >= 0)
			{
				// Series indices wrap every 16, so series 17 uses series[1]; negative indices give
				// Color.Empty.
				return pal[series[nSeries % colorentries]];
			}
			else
			{
				return Color.Empty;
			}
		}

		public Color[] Colors
		{
			get
			{
				return pal;
			}
		}

		byte[] GetPaletteBytes(string sName, out string paletteName)
		{
			byte[] bytes = null;
			string sBase;

			// Split off the palette name, if there is one
			int n = sName.LastIndexOf('.');
			if(n != -1)
			{
				sBase = sName.Substring(0, n);
				paletteName = sName.Substring(n + 1);
			}
			else
			{
				paletteName = null;
				sBase = sName;
			}

			// Local resource
			string sFile = sBase + ".pal";
			bytes = (byte[]) Chart.GetResourceObject(sFile, true);

			if(bytes == null)
			{
				try
				{
					// The whole name is split, not sBase: four tokens mean assembly, resource base
					// name, resource key and sub palette; otherwise the first token is a
					// resource-set file and the second its key.
					string[] toks = sName.Split(new char[] {'|'});

					if(toks.Length >= 2)
					{
						ResourceSet set = null;

						if(toks.Length == 4)
						{
							// Assembly resource
							Assembly asm = Assembly.Load(toks[0]);
							ResourceManager man = new ResourceManager(toks[1], asm, null);
							set = man.GetResourceSet(CultureInfo.InvariantCulture, true, true);
							bytes = (byte[]) DrawingHelper.GetResourceObject(set, toks[2], true);
							paletteName = toks[3];
						}

						if(bytes == null)
						{
							// Local resource set
							if(toks.Length >= 3)
								paletteName = toks[2];
							else
								paletteName = null;

							// Also reached when the four-token assembly lookup finds nothing;
							// toks[0] is then used as a resource-set file name, and the palette is
							// marked as user-defined.
							set = new ResourceSet(toks[0]);
							bytes = (byte[]) DrawingHelper.GetResourceObject(set, toks[1], true);
							user = true;
						}

						if(set != null)
							set.Close();
					}
				}
				catch(FileNotFoundException)
				{
				}
				catch(InvalidCastException)
				{
				}
			}

			// A missing file or a resource that is not a byte array leaves bytes null, which
			// LoadPalette reports as failure.
			return bytes;
		}
	
		void SetPalette(string sPalette)
		{
			if(sPalette == null)
			{
				sPalette = DefaultPaletteName;
			}

			// LoadPalette overwrites name before loading, so after a fallback the name is the
			// default.
			if(!LoadPalette(sPalette))
			{
				LoadPalette(DefaultPaletteName);
			}
		}

		bool LoadPalette(string sPalette)
		{
			string paletteName;

			this.name = sPalette;
			byte[] bytes = GetPaletteBytes(sPalette, out paletteName);
			if(bytes == null)
			{
				return false;
			}

			// Layout: 49 RGB triples (bytes 0-146), then repeated sub palettes, each made of one
			// skipped byte, a name ended by a '.' not followed by a letter, 16 series bytes and 28
			// element bytes.
			pal = new Color[commonentries];
			int n, max, toread = 0;

			// Do color table
			for(n = 0; n < commonentries; ++n)
			{
				pal[n] = Color.FromArgb(bytes[toread], bytes[toread+1], bytes[toread+2]);
				toread += 3;
			}

			int numbytes = bytes.Length;
			StringBuilder st = new StringBuilder(20);

			// Find the sub palette definition
			while(true)
			{
				st.Length = 0;
				// Skips the byte before each name; running past the end means the requested sub
				// palette was not found.
				++toread;
				if(toread > numbytes)
					return false;

				while(toread < numbytes)
				{
					if(bytes[toread] == '.' &&
						(toread + 1 >= numbytes || !Char.IsLetter((char) bytes[toread+1])))
						break;
					st.Append((char) bytes[toread++]);
				}
				++toread;

				if(paletteName == null || String.Compare(st.ToString(), paletteName, true, CultureInfo.InvariantCulture) == 0)
					break;

				// Skips the 16 series and 28 element bytes of a sub palette whose name did not
				// match.
				toread += 44;
			}

			// Put series in
			series = new byte[colorentries];
			for(n = 0; n < colorentries; ++n)
				series[n] = bytes[toread++];

			max = 28;
			elements = new byte[max];
			for(n = 0; n < max; ++n)
				elements[n] = bytes[toread++];

			return true;
		}
		
		/// <summary>
		/// Fills palettes[pos[i]] with "sName.subname" for the i-th sub palette; a pos entry of -1
		/// skips it, and pos.Length sets how many are read.
		/// </summary>
		public void GetSubPalettes(string sName, string[] palettes, int[] pos)
		{
			int numbytes;
			int toread;
			string paletteName;
			byte[] bytes = GetPaletteBytes(sName, out paletteName);

			if(bytes == null)
			{
				return;
			}

			numbytes = bytes.Length;
			// 147 is the end of the color table; the +45 below skips the ending dot plus 44 index
			// bytes, matching LoadPalette.
			toread = 147;
			StringBuilder name = new StringBuilder(20);
			for(int i = 0; i < pos.Length; ++i)
			{
				name.Length = 0;
				++toread;

				while(toread < numbytes && !(bytes[toread] == '.' &&
					(toread + 1 >= numbytes || !Char.IsLetter((char) bytes[toread+1]))))
				{
					name.Append((char) bytes[toread++]);
				}

				if(pos[i] != -1)
				{
					palettes[pos[i]] = String.Format(CultureInfo.InvariantCulture, "{0}.{1}", sName, name);
				}

				toread += 45;
			}
		}

		static string RemoveAssemblyVersion(string s)
		{
			if(s == null)
				return null;
			string[] toks = s.Split(new char[] {'|'});
			// Only four-token references that contain the checked prefix get their first two
			// tokens rewritten; other names pass through unchanged.
			if(toks.Length == 4 && s.IndexOf("DravoTec.") >= 0)
			{
				toks[0] = TypeHelper.ReplaceProductNamespace(toks[0]);
				toks[1] = TypeHelper.ReplaceProductNamespace(toks[1]);
				s = String.Format(CultureInfo.InvariantCulture, "{0}|{1}|{2}|{3}", toks);
			}
			return s;
		}

		internal static bool IsCustomName(string s)
		{
			// Any name other than exactly the default counts as custom, null included.
			return s != DefaultPaletteName;
		}
	}
}
