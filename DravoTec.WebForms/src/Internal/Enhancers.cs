/*
 * Writes the HTML that embeds a rich client control in a page. Two writers emit an object tag with
 * a class id, an optional codebase and param elements, and a wrapper turns a writer's markup into
 * document.write calls kept in a separate script. In each writer's EndStream the steps run in a
 * fixed order: open the object tag, write the content data (cookies, then a data URL or the stream
 * embedded as base64, then an optional license), add writer-specific params and fallback text, and
 * close the tag. Assembly versions are read from the file on disk and cached in the application
 * cache. InitInstance must run before OnPreRender, which reads the host control.
 */
using System;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Configuration;
using System.Web.Caching;
using System.Web.Security;
using System.Configuration;
using System.Text;
using System.Globalization;
using System.Diagnostics;

using DravoTec.WebForms.Adornments;

using DravoTec.WebForms.Dhtml;

namespace DravoTec.WebForms.Internal
{
	/// <summary>
	/// This class provides base functionality for all IE-enhancer classes.
	/// </summary>
	internal class ControlWriterBase
	{
		#region Members

		/// <summary>
		/// Application-wide cache, taken once per instance. It holds resolved version strings keyed
		/// by the name passed to ResolveAssemblyUrl.
		/// </summary>
		protected		Cache	httpCache;
		/// <summary>
		/// Host control. It is null until InitInstance sets it, so OnPreRender depends on that call
		/// coming first.
		/// </summary>
		private			Control	control;
		/// <summary>
		/// Static, so the resolved name is shared by every writer in the application. It stays null
		/// until the configuration is read successfully.
		/// </summary>
		private static	string	sessionCookieName;
		private static	string	authenticationCookieName;

		#endregion

		#region Public members

		public ControlWriterBase()
		{
			httpCache = HttpRuntime.Cache;
		}

	    #region system.web helpers

		/// <summary>
		/// Reads the session cookie name from the application's web configuration the first time it
		/// is needed and keeps it for later calls. If reading fails, the default name is returned
		/// but not stored, so the next call tries the configuration again.
		/// </summary>
		private string SessionCookieName
		{
			get
			{
				if (sessionCookieName == null)
				{
					try
					{
						System.Configuration.Configuration	netConfig	= WebConfigurationManager.OpenWebConfiguration( System.Web.HttpContext.Current.Request.ApplicationPath );
						SessionStateSection					sessionCfg	= (SessionStateSection)netConfig.GetSection("system.web/sessionState");

						sessionCookieName = sessionCfg.CookieName;
					}
					catch
					{
						return "ASP.NET_SessionId";
					}
				}

				return sessionCookieName;
			}
		}

		/// <summary>
		/// Works the same way as SessionCookieName, using the forms authentication cookie name.
		/// Only a successful read is stored.
		/// </summary>
		private string AuthenticationCookieName
		{
			get
			{
                if (authenticationCookieName == null)
				{
					try
					{
						authenticationCookieName = FormsAuthentication.FormsCookieName;
					}
					catch
					{
						return ".ASPXAUTH";
					}
				}

				return authenticationCookieName;
			}
		}

		#endregion

		protected string ResolveAssemblyUrl( string name, bool isFileTarget )
		{
			string	version			= null;
			string	physicalPath	= null;

			if ( httpCache != null )
				version = (string)httpCache[name];

			if ( version != null )
				return version;

			// Fallbacks returned if the file is not found: an empty suffix, or the bare file name
			// without a version.
			if ( isFileTarget )
				version = "";
			else
				version = System.IO.Path.GetFileNameWithoutExtension(name);

			try
			{
				string			path = name;
				Uri				url;
				CacheDependency	dependency;

				try
				{
					// An absolute URL is reduced to its path. A relative name throws here, so it
					// is kept as given.
					url = new Uri( name );
					path = url.AbsolutePath;
				}
				catch
				{
				}

				// Exceptions other than FileNotFoundException from mapping or reading the file
				// reach the caller.
				physicalPath = HttpContext.Current.Server.MapPath( path );
				FileVersionInfo	fileInfo = FileVersionInfo.GetVersionInfo( physicalPath );

				if ( isFileTarget )
					version = string.Format( CultureInfo.InvariantCulture, "#Version={0},{1},{2},{3}", fileInfo.FileMajorPart, fileInfo.FileMinorPart, fileInfo.FileBuildPart, fileInfo.FilePrivatePart );
				else
					version = string.Format( CultureInfo.InvariantCulture, "{0}, Version={1}.{2}.{3}.{4}, Culture=neutral, PublicKeyToken=a1878e2052c08dce", version, fileInfo.FileMajorPart, fileInfo.FileMinorPart, fileInfo.FileBuildPart, fileInfo.FilePrivatePart );

				if ( httpCache != null )
				{
					try
					{
						// The file dependency removes the cached entry when the file changes. This
						// means a rebuilt assembly yields a fresh version string.
						dependency = new CacheDependency( physicalPath );
						httpCache.Insert( name, version, dependency );
					}
					catch ( HttpException )
					{
						// cache dependency can't be created because path is outside allowed
						// area, just continue
					}
				}
			}
			catch ( FileNotFoundException )
			{
			}

			return version;
		}

		// helper functions which enhancers can use to generate the CODE
		// object tag
		protected static void WriteObjectStart(OutputText outputMap, string controlId, string classid, string codebase,
			string strStandby, string extraTags)
		{
			// The opening tag is left open so that callers can append id, classid, codebase,
			// standby and any extra attributes before closing it.
			outputMap.Write("<object codetype=\"application/octet-stream\"");
			outputMap.Write( " id=\"{0}\" classid=\"{1}\"", controlId, classid );
			if ( !string.IsNullOrEmpty( codebase ) )
				outputMap.Write( " codebase=\"{0}\"", codebase );
			outputMap.WriteLine( " standby=\"{0}\" {1}>", strStandby, extraTags );
		}
		protected static void WriteObjectEnd(OutputText outputMap)
		{
			outputMap.WriteLine("</object>");
		}
		protected static void WriteParam(OutputText outputMap, string name, string value)
		{
			outputMap.WriteLine("<param name=\"{0}\" value=\"{1}\"/>", name, value);
		}
		/// <summary>
		/// Writes the params that carry the control's data. Without the ClientStateGeneration flag,
		/// only the URL is passed. With it, the whole stream is embedded as base64, and info is
		/// updated so that its content name holds the data and its folder is "#".
		/// </summary>
		protected void WriteContentData(Stream dataStream, OutputText outputMap, OutputInfo info)
		{
			byte[]	bytes	= null;
			int		length	= 0;

			AppendCookies( outputMap );

			if ( ( info.flags & OutputInfoFlags.ClientStateGeneration ) == 0 )
			{
                WriteParam(outputMap, "DataPath", info.ContentUrl);
			}
			else
			{
				// The stream is rewound because the caller may have left its position at the end
				// after writing.
				length = (int)dataStream.Length;
				dataStream.Position = 0;

				MemoryStream	memStream = dataStream as MemoryStream;
				if ( memStream != null )
				{
					// GetBuffer can be longer than the data written to it, so only the first
					// length bytes are encoded below.
					bytes = memStream.GetBuffer();
				}
				else
				{
					bytes = new Byte[length];
					dataStream.Read( bytes, 0, length );
				}

                string	value = Convert.ToBase64String(bytes, 0, length);
				info.contentUrlName = value;
				info.contentUrlFolder = "#";
                WriteParam(outputMap, "EmbeddedData", value);
			}
			if (info.licenseUrl != null)
			{
				WriteParam(outputMap, "License", info.licenseUrl);
			}
		}

		/// <summary>
		/// Passes the current request's session and authentication cookies to the client control as
		/// a single param. With both present, the text is "sessionName=value;authName=value". It is
		/// encoded as UTF-16 bytes and then base64. When neither cookie has a value, no param is
		/// written.
		/// </summary>
		private void AppendCookies( OutputText outputMap )
		{
			StringBuilder allCookies = new StringBuilder();

			HttpCookie sessionID = HttpContext.Current.Request.Cookies[SessionCookieName];
			if ( sessionID != null )
			{
				if ( sessionID.Value != null )
				{
					allCookies.Append( string.Format( CultureInfo.InvariantCulture, "{0}={1};", SessionCookieName, sessionID.Value ) );
				}
			}

			HttpCookie authCookie = HttpContext.Current.Request.Cookies[AuthenticationCookieName];
			if ( authCookie != null )
			{
				if ( authCookie.Value != null )
				{
					allCookies.Append( string.Format( CultureInfo.InvariantCulture, "{0}={1}", AuthenticationCookieName, authCookie.Value ) );
				}
			}

			if ( allCookies.Length != 0 )
			{
				byte[]	bytes = Encoding.Unicode.GetBytes( allCookies.ToString().ToCharArray() );
				string	value = Convert.ToBase64String( bytes, 0, bytes.Length );

				WriteParam( outputMap, "Cookies", value );
			}
		}
		
		/// <summary>
		/// Registers an empty hidden field named from the control's unique id. This works only
		/// after InitInstance has supplied the host control.
		/// </summary>
		public void OnPreRender()
		{
			System.Web.UI.Page page = control.Page;

			page.ClientScript.RegisterHiddenField( DravoTec.WebForms.Chart.FormatPersonalizationKey( control.UniqueID ), String.Empty );
		}

		/// <summary>
		/// The base writers draw nothing on the server, so they return no graphics object.
		/// </summary>
		public IGraphicsEx		CreateGraphics( OutputText outputMap, OutputInfo info )
		{
			return null;
		}

		public void				InitInstance( Control host )
		{
			control = host;
		}

		public	string			ScriptSufix				{ get { return "ActiveX"; } }
		#endregion
	}

	/// <summary>
	/// This class is used to embed the managed client control through an object tag.
	/// </summary>
	internal sealed class NetWriter : ControlWriterBase, IOutputWriter
	{
		/// <summary>
		/// Only the EndStream override does work, writing the whole object tag once the data stream
		/// is complete.
		/// </summary>
		OutputWriterFlags	IOutputWriter.Flags				{ get { return OutputWriterFlags.Data; } }
		string				IOutputWriter.Mime				{ get { return "application/octet-stream";	} }
		string				IOutputWriter.FileExtension		{ get { return "chw"; }	}
		IOutputWriter		IOutputWriter.NextWriter		{ get { return null; } set	{} }
		string				IOutputWriter.Type				{ get { return ".net"; }	}
		void				IOutputWriter.StartStream( Stream stream, OutputText outputMap, OutputInfo info ) { }

		void				IOutputWriter.EndStream( Stream stream, OutputText outputMap, OutputInfo info )
		{
			if ( outputMap == null )
				return;

			string version = null;
			// Without the DisableClientControl flag, the class id is the client control class
			// itself. With the flag, it is replaced by a fixed loader assembly and class in the
			// same folder. For example, "/rt/Client.dll#Ns.Chart" becomes "/rt/<loader
			// dll>#<loader class>".
			if ((info.flags & OutputInfoFlags.DisableClientControl) == 0)
			{
				version = info.clientControlClass;
			}
			else
			{
				version = string.Format( CultureInfo.InvariantCulture, "{0}/DravoTec.NetIEClient.Loader.dll#DravoTec.NetIEClient.Loader", info.clientControlClass.Substring( 0, info.clientControlClass.LastIndexOf( '/' ) ) );
			}

			WriteObjectStart(outputMap, info.controlId,
				version,
				null,
				info.serverControl.GetStringFromTable("StandBy"),
				info.extraTags);

			WriteContentData( stream, outputMap, info );

			// When the loader is used, the real target is passed as params. For
			// "/rt/Client.dll#Ns.Chart", AssemblyTarget becomes the resolved strong name of
			// "/rt/Client.dll" and ClassTarget becomes "Ns.Chart".
			if ((info.flags & OutputInfoFlags.DisableClientControl) != 0)
			{
				int index = info.clientControlClass.IndexOf ('#');

				string assembly = info.clientControlClass.Substring(0, index);
				string dotNetClass = info.clientControlClass.Substring(index + 1);
				
				WriteParam (outputMap, "AssemblyTarget", ResolveAssemblyUrl(assembly, false));
				WriteParam (outputMap, "ClassTarget", dotNetClass);
			}

			// Text written inside the object element is what the browser shows if it cannot create
			// the object. It is added only when the page has no script manager.
			if ( !ClientScriptBridge.HasScriptManager( info.page ) )
				outputMap.WriteLine( info.serverControl.GetStringFromTable( "FrameworkNeeded" ) );

			WriteObjectEnd(outputMap);
		}

		IOutputWriter		IOutputWriter.Clone()			{ return new NetWriter(); }
	}

    /// <summary>
    /// This class is used to embed the ActiveX client control through an object tag.
    /// </summary>
    internal sealed class ActiveXWriter : ControlWriterBase, IOutputWriter
    {
        OutputWriterFlags	IOutputWriter.Flags				{ get { return OutputWriterFlags.Data; } }
		string				IOutputWriter.Mime				{ get { return "application/octet-stream";	} }
		string				IOutputWriter.FileExtension		{ get { return "chw"; }	}
		IOutputWriter		IOutputWriter.NextWriter		{ get { return null; } set	{} }
		string				IOutputWriter.Type				{ get { return "activex"; }	}
		void				IOutputWriter.StartStream( Stream stream, OutputText outputMap, OutputInfo info ) { }

        void IOutputWriter.EndStream(Stream stream, OutputText outputMap, OutputInfo info)
        {
            if (outputMap == null)
                return;

            // The runtime folder is the part of the client control class before its last '/'. The
            // core DLL and its cab are expected to be in that folder.
            string ieRuntimeDir = info.clientControlClass.Substring(0, info.clientControlClass.LastIndexOf('/'));

            string ocxCodebaseFullPath = Path.Combine(ieRuntimeDir, "DravoTec.ComIEClient.Core.dll");
			
            string ocxCodebase = Path.GetFileNameWithoutExtension("DravoTec.ComIEClient.Core.dll");

            // Produces "<folder>/<core>.cab#Version=a,b,c,d" from the DLL's file version. If the
            // DLL is missing, the suffix is empty and the URL ends at ".cab".
            string codebase = string.Format(CultureInfo.InvariantCulture, "{0}/{1}.cab{2}", ieRuntimeDir, ocxCodebase,
                ResolveAssemblyUrl(ocxCodebaseFullPath, true));

            string clsid = "CLSID:80017034-d4f8-410d-9b03-0e713c34cead";

            WriteObjectStart(outputMap, info.controlId, clsid, codebase, info.serverControl.GetStringFromTable("StandBy"), info.extraTags);
            WriteContentData( stream, outputMap, info );
            WriteParam(outputMap, "DownloadPath", OutputSettings.GetDownloadPath());

            if ( !ClientScriptBridge.HasScriptManager( info.page ) )
                outputMap.WriteLine( info.serverControl.GetStringFromTable( "IENeeded" ) );

            WriteObjectEnd(outputMap);
        }

        IOutputWriter IOutputWriter.Clone() { return new ActiveXWriter(); }
    }

    /// <summary>
    /// Wraps another writer so that its markup is written into a separate script rather than into
    /// the page. StartStream opens the script and the wrapper function, the wrapped writer then
    /// runs with this object as its output target, and EndStream closes the function and emits the
    /// call that runs it.
    /// </summary>
    public sealed class OutputScript : OutputText, IOutputWriter
    {
        private Stream				scriptStream;
        private bool                scriptStreamNewLine;
        private StreamWriter        scriptStreamWriter;
        private IOutputWriter       outputWriter;

        /// <summary>
        /// Static, so one instance is shared by all wrappers. It is created lazily by DummyWriter.
        /// </summary>
        private static	IOutputWriter	dummyWriter;

        public OutputScript(IOutputWriter outputWriter)
        {
            this.outputWriter = outputWriter;
        }

        private IOutputWriter           DummyWriter  { get { if ( dummyWriter == null ) dummyWriter = new DummyOutputWriter(); return dummyWriter; } }

        /// <summary>
        /// Adds UseDataUrls and ClientOnly to whatever flags the wrapped writer reports. Every
        /// other member except InitInstance and Clone forwards directly to the wrapped writer.
        /// </summary>
        OutputWriterFlags IOutputWriter.Flags { get { return outputWriter.Flags | OutputWriterFlags.UseDataUrls | OutputWriterFlags.ClientOnly; } }
        IOutputWriter IOutputWriter.NextWriter      { get { return outputWriter.NextWriter; } set { outputWriter.NextWriter = value; } }
        string IOutputWriter.Mime       { get { return outputWriter.Mime; } }
        string IOutputWriter.Type       { get { return outputWriter.Type; } }
        string IOutputWriter.FileExtension  { get { return outputWriter.FileExtension; } }
        string IOutputWriter.ScriptSufix { get { return outputWriter.ScriptSufix; } }
        void IOutputWriter.OnPreRender()  { outputWriter.OnPreRender(); }
        IGraphicsEx IOutputWriter.CreateGraphics( OutputText outputMap, OutputInfo info ) { return outputWriter.CreateGraphics( outputMap, info ); }

        void IOutputWriter.StartStream( Stream stream, OutputText outputMap, OutputInfo info )
        {
            if ( outputMap != null )
            {
                OutputInfo      scriptInfo = new OutputInfo();

                // The dummy writer exists only so the state handler can create a stream with a
                // script MIME type and fill scriptInfo with its URL. That URL is then used in the
                // script tag written to the page.
                scriptStream = info.serverControl.StateAndOutputHandler.CreateOutputStream( outputMap, DummyWriter, scriptInfo );
                scriptStreamWriter = new StreamWriter( scriptStream );
                scriptStreamNewLine = true;
                outputMap.WriteLine( "<script src=\"{0}\"></script>", scriptInfo.ContentUrl );
                // The braces are doubled so that the format string writes a literal "{" after the
                // function name.
                scriptStreamWriter.WriteLine( "function brateto_replace{0}() {{", info.controlId );
            }

            outputWriter.StartStream( stream, (OutputText)this, info );
        }

        void IOutputWriter.EndStream( Stream stream, OutputText outputMap, OutputInfo info )
        {
            // The wrapped writer must finish before the function is closed. Its output has to land
            // inside the function body.
            outputWriter.EndStream( stream, (OutputText)this, info );

            if ( outputMap != null )
            {
                scriptStreamWriter.WriteLine("}");
                // Closing the writer also closes the underlying script stream. This is why the
                // stream is fully written before the page calls the function.
                scriptStreamWriter.Close();
                outputMap.WriteLine("<script>brateto_replace{0}();</script>", info.controlId);
            }
        }
        void IOutputWriter.InitInstance( Control host ) {}
        IOutputWriter IOutputWriter.Clone() { return null; }

        public	new	void			WriteLine( string s, params object[] args )	{ Write( s, args );	WriteLine(); }
        public	new	void			WriteLine( string s ) { Write( s );	WriteLine(); }
        public	new	void			Write( string s, params object[] args ) { Write( string.Format( CultureInfo.InvariantCulture, s, args )); }
        /// <summary>
        /// Each output line becomes one "document.write('…');" statement. The first Write after a
        /// line break opens the call, and the private WriteLine closes it. Backslashes, single
        /// quotes, CR and LF are escaped so the text stays inside the quoted string. For example,
        /// "it's" is written as "it\'s". Writes before StartStream are dropped.
        /// </summary>
        public	new	void			Write( string s )
		{
			if (scriptStreamWriter != null)
			{
				if ( scriptStreamNewLine )
				{
					scriptStreamWriter.Write("document.write('");
					scriptStreamNewLine = false;
				}
				if ( s != null )
					s = s.Replace( "\\", "\\\\" ).Replace( "'", "\\'" ).Replace( "\r", "\\r" ).Replace( "\n", "\\n" );
				scriptStreamWriter.Write(s);
			}
        }

        public	new	void			Flush() { if ( scriptStreamWriter != null ) scriptStreamWriter.Flush(); }

        /// <summary>
        /// Closes the current document.write call and marks that the next Write must open a new
        /// one. The flag is reset even when no script is open.
        /// </summary>
        private  void               WriteLine() { if ( scriptStreamWriter != null ) { scriptStreamWriter.WriteLine("');"); } scriptStreamNewLine = true; }

		private class DummyOutputWriter : IOutputWriter
		{
			OutputWriterFlags	IOutputWriter.Flags				{ get { return OutputWriterFlags.None; } }
			IOutputWriter		IOutputWriter.NextWriter		{ get { return null;			} set	{} }
			string				IOutputWriter.Mime				{ get { return "application/x-javascript";	} }
			string				IOutputWriter.Type				{ get { return "js"; }	}
			string				IOutputWriter.FileExtension		{ get { return "js"; }	}
			string				IOutputWriter.ScriptSufix		{ get { return "Dummy"; } }
			void				IOutputWriter.OnPreRender()		{}
			IGraphicsEx			IOutputWriter.CreateGraphics( OutputText outputMap, OutputInfo info) { return null; }
			void				IOutputWriter.StartStream( Stream stream, OutputText outputMap, OutputInfo info ) { }
			void				IOutputWriter.EndStream( Stream stream, OutputText outputMap, OutputInfo info ) { }
			void				IOutputWriter.InitInstance( Control host ) {}
			IOutputWriter		IOutputWriter.Clone()			{ return new DummyOutputWriter(); }
		}
	}

	/// <summary>
	/// Immutable holder that pairs an output writer with its stream and name.
	/// </summary>
	public sealed class EnhancerInfo
	{
		private	IOutputWriter	writer;
		private Stream			stream;
		private string			name;

		public	EnhancerInfo( IOutputWriter writer, Stream stream, string name )
		{
			this.writer = writer;
			this.stream = stream;
			this.name = name;
		}

		public	IOutputWriter	OutputWriter	{ get { return writer; } }
		public	Stream			Stream			{ get { return stream; } }
		public	string			Name			{ get { return name; } }
	}
}
