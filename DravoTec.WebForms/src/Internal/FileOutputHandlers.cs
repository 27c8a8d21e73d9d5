using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.Hosting;

namespace DravoTec.WebForms.Internal
{
	/// <summary>
	/// Handles saving and loading chart internal state and handling output files.
	/// </summary>
	public sealed class OutputFileHandler : IStateAndOutputHandler
	{
		#region private members
		
		//relative virtual directory specified by user in client app
		private static string relativeOutputDir;
		
		//absolute server directory physical specified by user in client app
		private static string absoluteOutputDir;

		//physical directory
		private static string physicalDir;

		private static bool alwaysUseFileSystem;

		private static Dictionary<PageControlKey, string> sessionFileToCleanup;

		private static readonly object cleanupLock = new object();

		#endregion


		#region IStateAndOutputHandler impl

		/// <summary>
		/// Returns this handler; with persistent state saving, prepares the table of files to clean up.
		/// </summary>
		IStateAndOutputHandler IStateAndOutputHandler.Create(bool persistState)
		{
			lock (cleanupLock)
			{
				if (persistState && sessionFileToCleanup == null)
					sessionFileToCleanup = new Dictionary<PageControlKey, string>();
			}

			return this;
		}

		public void Dispose()
		{
		}

		public static void PreSerialize()
		{
			// Must run before Serialize so the relative directory is written.
			relativeOutputDir = string.Format(CultureInfo.InvariantCulture, "/{0}/temp", "dravotec70");
		}

		public static void Initialize(bool useFileSystem)
		{
			alwaysUseFileSystem = useFileSystem;

			string newPhysDir = null;

			if (alwaysUseFileSystem)
			{
				newPhysDir = GetPhysicalDirectory();
				if (newPhysDir != null)
					Directory.CreateDirectory(newPhysDir);

				// Chart images are deleted when the application instance is disposed.
				if (HttpContext.Current != null)
					HttpContext.Current.ApplicationInstance.Disposed += new EventHandler(HttpApplication_Disposed);
			}
		}

		private static void HttpApplication_Disposed(object sender, EventArgs e)
		{
			//this code assumes that only chart images are saved in the file system
			//(not state files - those are cleaned up when pages are destroyed)

			if (alwaysUseFileSystem)
			{
				try
				{
					// The pattern matches GetOutputStream names: "CF", one type letter and four
					// date digits, then "_", e.g. "CFT0314_".
					foreach (string s in Directory.GetFiles(GetPhysicalDirectory(), 
						"CF?????_*.*", SearchOption.TopDirectoryOnly))
						File.Delete(s);
				}
				catch {}
			}
		}

		private static string GetPhysicalDirectory()
		{
			string physDir = HostingEnvironment.ApplicationPhysicalPath;

			// Outside a hosted application the system temp directory is used.
			if (physDir != null)
				return Path.Combine(Path.Combine(physDir, "dravotec70"), "Temp");
			else
				return Path.GetTempPath();
		}

		public static void Serialize(IPersistBase pers)
		{
			if (pers.OpenElement("FileOutput"))//required
			{
				// The fields are passed by ref so reading restores the statics.
				pers.Serialize("Relative", ref relativeOutputDir);
				pers.Serialize("Absolute", ref absoluteOutputDir);
				pers.CloseElement();
			}
		}

        /// <summary>
        /// Fetches the server object with an additional current context check.
        /// Necessary for DataBinding done within an WebControl during unload : PDCAED31011103
        /// </summary>
        /// <param name="page"></param>
        /// <returns></returns>
        private static HttpServerUtility GetServer(Page page)
        {            
            // fetch data pro-actively, because the StoreState persists data to file
            // page can not be fetched later, as the OnUnload has not fully finished yet
            // in other word page.Dispose () has not been invoked yet
            if (page == null)
            {
                var currentContext = HttpContext.Current;

                if (currentContext == null)
                    return null;

                return currentContext.Server;
            }

            if (page.Application == null)
                return null;

            return page.Server;
        }

		/// <summary>
		/// Removes trailing '\' if it's there.
		/// </summary>
		private static void InitPhysicalDir(Page page)
		{
			string virtualDir;

			if (!alwaysUseFileSystem)
			{
				try
				{
					if (absoluteOutputDir != null)
						physicalDir = absoluteOutputDir;
					else
					{
						string virtualRoot = OutputSettings.GetVirtualRoot();
						virtualDir = virtualRoot + relativeOutputDir;

						// A virtual root given as a full URL is reduced to its path for MapPath. A
						// value that does not parse as an absolute URI is left unchanged.
						if (virtualRoot.Length != 0)
						{
							try
							{
								Uri uri = new Uri(virtualDir);
								virtualDir = uri.AbsolutePath;
							}
							catch
							{
							}
						}

						physicalDir = GetServer(page).MapPath(virtualDir);
					}
				}
				catch (InvalidOperationException)
				{
					// Absolutely misterious "Insufficient permissions"
					// security exception occurs sometimes in ASP. Server object is
					// then unavailable => we have to use System.IO.
					alwaysUseFileSystem = true;
				}
				catch {}
			}

			if (alwaysUseFileSystem)
				physicalDir = GetPhysicalDirectory();

			// The trailing separator is removed because paths are later built as dir + separator +
			// name.
			if (physicalDir.EndsWith("\\"))
				physicalDir = physicalDir.Substring(0, physicalDir.Length - 1);
		}

		private static string GetRelativeDir(bool server)
		{
			if (server)
				return "file://" + physicalDir;
			else
				return OutputSettings.GetVirtualRoot() + relativeOutputDir;
		}

		/// <summary>
		/// Names are type + "MMdd_hhmmss" (12-hour clock) + milliseconds as 3 hex digits + a random
		/// byte as 2 hex digits + "." + ext, e.g. "CFT" + "0314_021530" + "1F4" + "A7" + ".png".
		/// The time is taken once, so retries vary only the random byte.
		/// </summary>
		private static Stream GetOutputStream(string dir, string fileType, out string urlName, out string fullPath, string ext, out int randNum)
		{
			DateTime dt = DateTime.Now;
			Stream outputStream = null;
			randNum = 0;

			string dateStr = dt.ToString("MMdd_hhmmss", CultureInfo.InvariantCulture);
			Random rnd = new Random();

			// generate outputPath till it is unique
			for (;;)
			{
				randNum = rnd.Next(256);
				urlName = string.Format(CultureInfo.InvariantCulture, "{0}{1}{2:X3}{3:X2}.{4}", 
					fileType, dateStr, dt.Millisecond, randNum, ext);
				fullPath = string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}",dir, Path.DirectorySeparatorChar, urlName);

				// create output stream
				try
				{
					outputStream = File.Open(fullPath, FileMode.CreateNew);
					break;		//succeeded
				}
				catch (IOException ex)
				{
					if (!File.Exists(fullPath))
						throw new StreamCreationException(ex);
				}
			}
			return outputStream;
		}

		/// <param name="state">Serialized chart in binary format.</param>
		/// <param name="stateLength">Length of valid data in state array.</param>
		string IStateAndOutputHandler.SaveState(byte[] state, int stateLength)
		{
			int randNum;
			string outputPath;
			string contentUrlName;

			// With no page, GetServer falls back to HttpContext.Current.
			if (physicalDir == null)
				InitPhysicalDir(null);

			Stream outputStream = GetOutputStream(physicalDir, "CFV", out contentUrlName, 
				out outputPath, "chs", out randNum);

			outputStream.Write(state, 0, stateLength);
			outputStream.Close();

			// Only the file name is returned; LoadState resolves it under physicalDir.
			return contentUrlName;
		}

		byte[] IStateAndOutputHandler.LoadState(string outputUrl)
		{
			if (physicalDir == null)
				InitPhysicalDir(null);

			byte[] byteData;
			try
			{
				byteData = DrawingHelper.ReadFileBytes(GetStateFilePath(outputUrl));
			}
			catch (Exception ex)
			{
				TraceLogger.WriteTrace(LogLevel.Error, "Can not load chart from ViewState.\n{0}", new object[] { ex.Message });
				byteData = null;
			}
			return byteData;
		}

		private static string GetStateFilePath(string outputUrl)
		{
			// The resolved path must lie under physicalDir. The prefix ends with a separator so a
			// sibling such as "Temp2" does not pass as "Temp", and rooted names or ".." are
			// rejected.
			string baseDir = Path.GetFullPath(physicalDir);
			string prefix = baseDir.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal)
				? baseDir : baseDir + Path.DirectorySeparatorChar;
			string fullPath = Path.GetFullPath(Path.Combine(baseDir, outputUrl));

			if (!fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
				throw new ArgumentException("The state file name is not valid.", "outputUrl");

			return fullPath;
		}

        /// <param name="outputText">Text for button or hint.</param>
        /// <param name="outputCreator"></param>
        /// <param name="info">Info about output device.</param>
        Stream IStateAndOutputHandler.CreateOutputStream(OutputText outputText, IOutputWriter outputCreator, OutputInfo info)
        {
            Stream outputStream = null;
            int randNum; //unused (can be used to tape the image in the view)

            if (physicalDir == null)
                InitPhysicalDir(info.page);

            info.contentUrlFolder = GetRelativeDir((info.flags & OutputInfoFlags.ServerMode) != 0);
            string ext = outputCreator.FileExtension;

            // The image reuses the state file's base name with the output extension, so
            // RemoveEntry on that name deletes both. FileMode.Create overwrites the image from an
            // earlier render.
            if (!string.IsNullOrEmpty(info.stateId))
            {
                info.contentUrlName = Path.GetFileNameWithoutExtension(info.stateId) + "." + ext;
                outputStream = File.Open(Path.Combine(physicalDir, info.contentUrlName), FileMode.Create);
            }
            else
            {
                outputStream = GetOutputStream(physicalDir, "CFT", out info.contentUrlName, 
                    out string fullPath, ext, out randNum);
            }

            if ((info.flags & OutputInfoFlags.ServerMode) != 0)
                RegisterFileForDeletion(info);

            return outputStream;
        }

		/// <summary>
		/// Deletes all files that starts with the specified URL (without extension).
		/// </summary>
		void IStateAndOutputHandler.RemoveEntry(string outputUrl)
		{
			// Delete failures are ignored; files may be locked or already gone.
			try
			{
				foreach(string file in Directory.GetFiles(physicalDir, Path.GetFileNameWithoutExtension(outputUrl) + ".*"))
					File.Delete(file);
			}
			catch
			{
			}
		}
		
		private void RegisterFileForDeletion(OutputInfo info)
		{
			PageControlKey newKey = new PageControlKey(info.page, info.control.UniqueID);

			// sessionFileToCleanup exists only after Create(true), so server-mode output requires
			// state persistence.
			lock (cleanupLock)
			{
				// The same page and control rendering again replaces its earlier file, deleting
				// every extension of the old name. Page.Disposed is hooked only on the first
				// registration of a key.
				if (sessionFileToCleanup.TryGetValue(newKey, out string tmpOutputUrl))
				{
					((IStateAndOutputHandler)this).RemoveEntry(tmpOutputUrl);
					sessionFileToCleanup[newKey] = info.contentUrlName;
					return;
				}
				
				sessionFileToCleanup.Add(newKey, info.contentUrlName);
			}
			info.page.Disposed += new EventHandler(Page_Disposed);
		}

		private void Page_Disposed(object sender, EventArgs e)
		{
			// Keys are collected first because removing entries while enumerating the dictionary
			// throws.
			List<PageControlKey> al = new List<PageControlKey>();

			lock (cleanupLock)
			{
				foreach (KeyValuePair<PageControlKey, string> pair in sessionFileToCleanup)
				{
					if ((object)pair.Key.Page == sender)
					{
						((IStateAndOutputHandler)this).RemoveEntry(pair.Value);
						al.Add(pair.Key);
					}
				}

				foreach (PageControlKey k in al)
					sessionFileToCleanup.Remove(k);
			}
		}

		#endregion

        private class PageControlKey
        {
            public PageControlKey(Page page, string controlId)
            {
                Page = page;
                ControlId = controlId;
            }

            public Page Page;
            public string ControlId;

            public override bool Equals(object obj)
            {
                PageControlKey k = obj as PageControlKey;

                if (k == null)
                    return false;

                if ((object)Page != (object)k.Page)
                    return false;

                return k.ControlId == ControlId;
            }

            /// <summary>
            /// Hashing only ControlId stays consistent with Equals, since equal keys share
            /// ControlId; Page is compared by reference.
            /// </summary>
            public override int GetHashCode()
            {
                return ControlId.GetHashCode();
            }
        }

	}

	class StreamCreationException : Exception 
	{
		public StreamCreationException (Exception e) : base (null, e) { }
	}
}
