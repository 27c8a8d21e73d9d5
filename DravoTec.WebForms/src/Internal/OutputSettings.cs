/*
 * Holds process-wide output configuration for the web controls in static fields. The static
 * constructor fills them once from a machine-level configuration and an optional config file
 * beside the application's binaries. Initialize resets defaults and builds the table of built-in
 * image writers, then applies each configuration in turn, so product-file values override machine
 * values. Afterwards it detects hosting, derives the download URL and picks a default state
 * handler. At request time ResolveWriter maps a requested output type to a writer entry, creating
 * writers lazily and cloning cached prototypes; helpers build persistence readers and writers,
 * render error markup and load types named in configuration.
 */
using System;
using System.Xml;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Reflection;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using System.Drawing.Imaging;
using System.Diagnostics;
	using System.Security;

namespace DravoTec.WebForms.Internal
{
	internal static class OutputSettings
	{
		/// <summary>
		/// Null after Initialize unless configuration supplies "RequiredRoot"; the value "." makes
		/// GetVirtualRoot use the current request's application path instead.
		/// </summary>
		private static string requiredRoot;
		private static string URLdownload;
		private static TraceFlags traceMode;
		private static ExtensionLoader extensionLoader;
		/// <summary>
		/// Prototype whose Create builds a handler per call; taken from the "DefaultHandler"
		/// setting or, if that leaves it null, chosen at the end of Initialize.
		/// </summary>
		private static IStateAndOutputHandler defaultHandler;
		private static ArrayList writersMap;					// maps file extensions to ImageFormat 
		private static string license;
		/// <summary>
		/// Configured writer prototype from "DefaultWriter"; CreatePrototypeWriter hands out clones
		/// of it.
		/// </summary>
		private static ICloneable defaultWriter;
		/// <summary>
		/// Changed only through SetFlags while a configuration is being read.
		/// </summary>
		private static OutputInfoFlags flags;
		/// <summary>
		/// Result of detectHosting; when true, GetVirtualRoot also takes the application path from
		/// the current request.
		/// </summary>
		private static bool isHosted;
		private static string cryptoKeyName;

		/// <summary>
		/// The machine configuration is applied first and the product file second, so product
		/// values win. The key container name is applied only after Initialize because
		/// cryptoKeyName is read during Serialize.
		/// </summary>
		static OutputSettings(){ 
			IPersistBase machineConfig = ProductInfo.ReadMachineConfiguration( "Server");
			IPersistBase productConfig = LoadConfig( (string) null);
			Initialize( machineConfig, productConfig);
			if( cryptoKeyName != null)
				RsaLicenseSigner.KeyContainerName = cryptoKeyName;
		}

		/// <summary>
		/// Returns null when the bin path is unknown, the file is absent, or reading fails with
		/// IOException or XmlException; other exceptions propagate. With a section name, the reader
		/// is returned only if that element opens; the static constructor passes null and uses the
		/// whole document.
		/// </summary>
		internal static IPersistBase LoadConfig( string sectionName)	
		{
			string fileName = GetBinPath();
			if( fileName == null) 
				return null;
			fileName = Path.Combine( fileName, "DravoTec.WebForms.config");
			if( !File.Exists( fileName))
				return null;
			try
			{
				Stream stream = File.Open( fileName, FileMode.Open, FileAccess.Read);
				XmlPersistReader configuration = new XmlPersistReader( stream, (object) default(ChartStateFlags), CultureInfo.CurrentCulture);
				stream.Close();

				if( sectionName == null) return configuration;
				if( configuration.OpenElement( sectionName)) return configuration;
				return null;
			}
			catch( IOException)
			{
				return null;
			}
			catch( XmlException)
			{
				return null;
			}
		}

		public static OutputInfoFlags GetOutputFlags()
		{
			return flags;
		}
		public static string GetLicense()
		{
			return license;
		}
		public static string GetDownloadPath()
		{
			return URLdownload;
		}
		public static TraceFlags GetTraceMode()
		{
			return traceMode;
		}
		public static string GetVirtualRoot()
		{
			// An application path of "/" becomes empty so composed URLs do not start with "//".
			// For example, "/site" gives "/site/dravotec70/download", and the root gives
			// "/dravotec70/download".
			if( requiredRoot == "." || isHosted)
			{
				// Without a current HTTP context this falls through, so a requiredRoot of "." is
				// then returned as "." itself.
				if( HttpContext.Current != null)
				{
					string url = HttpContext.Current.Request.ApplicationPath;
					if( url == "/") return string.Empty;
					return url;
				}
			}
			if( requiredRoot != null ) return requiredRoot;
			return string.Empty;
		}
		// create a shallow clone
		public static IOutputWriter CreatePrototypeWriter()
		{
			// Null when no DefaultWriter was configured or the clone is not an IOutputWriter.
			if( defaultWriter == null) return null;
			return defaultWriter.Clone() as IOutputWriter;
		}
		public static IStateAndOutputHandler CreateHandler( bool init)
		{
			// Never null once Initialize has run, since its last branch always assigns a handler.
			return defaultHandler.Create( init);
		}
		public static GraphicsBuffer CreateGraphicsBuffer()
		{
			return new BitmapGraphicsBuffer();
		}
		/// <summary>
		/// prefixOutput forces "bmp" and ignores the caller's writer; otherwise a non-null
		/// defaultWriter is returned unchanged. Names are lowercased before lookup, so "GIF"
		/// matches the gif entry. An unknown name such as "svg" is offered to the extension loader;
		/// a type found there is added to writersMap so later requests match in the loop. Anything
		/// else falls back to entry 0, the jpeg writer.
		/// </summary>
		public  static IOutputWriter ResolveWriter( string mimeType, bool prefixOutput, WebControl webControl, IOutputWriter defaultWriter)
		{
			if( prefixOutput)
			{
				mimeType = "bmp";
			}
			else if( defaultWriter != null)
			{
				return defaultWriter;
			}

			if( mimeType == null)
				mimeType = "image";
			else
				mimeType = mimeType.ToLower( CultureInfo.InvariantCulture);

			bool useImageExt;
			mimeType = Translate( mimeType, GetRequest( webControl), out useImageExt);

			// check known formats
			foreach( ImageExportSettings writer in writersMap)
			{
				if( mimeType == writer.Name )
					return  CreateWriter( writer, webControl);
			}

			if( useImageExt)
			{
				Type generatorType = extensionLoader.FindExtensionType( "DravoTec.WebForms.Internal.IOutputWriter",
					mimeType, typeof(WriterNameAttribute));

				if( generatorType != null)
				{
					ImageExportSettings info = new ImageExportSettings( mimeType, false);
					info.Constructor = generatorType.GetConstructor( Type.EmptyTypes);
					writersMap.Add( info);

					return CreateWriter( info, webControl);
				}
			}

			// revert to a working default
			return CreateWriter( (ImageExportSettings)writersMap[0], webControl);
		}
		
		/// <summary>
		/// "auto" and "object" become ".net" when the browser reports ActiveX support and CLR major
		/// version 2 or higher, otherwise "image"; "image" then becomes "png". For these names
		/// useImageExt is false, so only built-in entries are used. Example: "auto" from a browser
		/// without ActiveX gives "png".
		/// </summary>
		private static string Translate( string mimeType, HttpRequest request, out bool useImageExt)
		{			
			useImageExt = true;
			if( mimeType == "auto" || mimeType == "object")
			{
				useImageExt = false;
				mimeType = "image";
				if( request != null )
				{
					HttpBrowserCapabilities browCaps = request.Browser;
					if( browCaps != null && browCaps.ActiveXControls && browCaps.ClrVersion.Major >= 2)
						mimeType=".net";
				}
			}

			if( mimeType == "image")
			{
				mimeType = "png";
				useImageExt = false;
			}
			return mimeType;
		}
		/// <summary>
		/// Binary and BinaryTemplate share the binary reader and writer; clientData is used only by
		/// the XML reader. Any other format yields null. FileContents gets one value for plain
		/// Binary and another for every other format.
		/// </summary>
		public static IPersistBase CreatePersistable( FileFormat format, bool save, Stream stream, CultureInfo culture, object clientData)
		{
			IPersistBase persistBase = null;
			switch( format)
			{
				case FileFormat.Binary:
				case FileFormat.BinaryTemplate:
					if( save)
						persistBase = new BinaryPersistWriter( stream);
					else
						persistBase = new BinaryPersistReader( stream);
					break;
				case FileFormat.Xml:
					if( save)
						persistBase = new XmlPersistWriter( stream, culture, PersFlags.Strict);
					else
						persistBase = new XmlPersistReader( stream, clientData, culture);
					break;
			}

			if( persistBase == null)
				return null;

			if( format != FileFormat.Binary)
				persistBase.FileContents = 1109051;
			else
				persistBase.FileContents = 2097151;
			return persistBase;
		}
		/// <summary>
		/// Reads one configuration into the static fields, passing current values as defaults. Both
		/// output handlers read their own settings first.
		/// </summary>
		private static void Serialize( IPersistBase ar)
		{
			if( ar == null)
				return;

			OutputFileHandler.Serialize( ar);
			Pss.PssOutputHandler.Serialize( ar);

			string name = null;
			if( ar.Serialize( "DefaultHandler", ref name))
			{
				try
				{
					// A null from CreateInstance clears defaultHandler, and Initialize then
					// chooses a built-in handler; exceptions are only logged.
					defaultHandler = CreateInstance( name) as IStateAndOutputHandler;
				}
				catch( Exception ex)
				{
					TraceLogger.WriteTrace( LogLevel.Error, "Can't create default handler '{0}' as specified in config file. Using default handler\n{1}", new object[] { name, ex.Message});
				}
			}

			ar.Serialize( "DownloadPath", ref URLdownload);
			ar.Serialize( "License", ref license);
			// Falls back to Error, Warning and Data tracing.
			traceMode = (TraceFlags) ar.Serialize( "TraceMode", (Enum) traceMode, (Enum) (TraceFlags.Error | TraceFlags.Warning | TraceFlags.Data));
			ar.Serialize( "CryptoKeyName", ref cryptoKeyName);
			extensionLoader.Persist( ar);

			string name2 = null;
			ar.Serialize( "DefaultWriter", ref name2);
			if( name2 != null)
			{
				// Settings from the optional "DefaultWriterSettings" element are applied before
				// the object is kept as prototype; an object that is not ICloneable leaves
				// defaultWriter null.
				object writerObject = CreateInstance( name2);
				IPersistable persistable = writerObject as IPersistable;
				if( persistable != null && ar.OpenElement( "DefaultWriterSettings"))
				{
					persistable.Serialize( false, ar);
					ar.CloseElement();
				}
				defaultWriter = writerObject as ICloneable;
			}

			// Flag bits are turned into booleans so each can be read with its current state as
			// default, then written back through SetFlags. MachineKey restarts at true for each
			// configuration rather than carrying over.
			bool useClientLoader = ( flags & OutputInfoFlags.UseClientLoader) != 0;
			bool embeddedData = ( flags & OutputInfoFlags.EmbeddedData) != 0;
			bool axCompat = ( flags & OutputInfoFlags.AXCompat) != 0;
			bool machineKey = true;
			ar.Serialize( "UseClientLoader", ref useClientLoader, useClientLoader);
			ar.Serialize( "EmbeddedData", ref embeddedData, embeddedData);
			ar.Serialize( "RequiredRoot", ref requiredRoot);
			ar.Serialize( "MachineKey", ref machineKey, machineKey);
			ar.Serialize( "AXCompat", ref axCompat, axCompat);
			SetFlags( OutputInfoFlags.UseClientLoader, useClientLoader);
			SetFlags( OutputInfoFlags.EmbeddedData, embeddedData);
			SetFlags( OutputInfoFlags.AXCompat, axCompat);
			RsaLicenseSigner.UseMachineKeyStore = machineKey;
		}

		private static void SetFlags( OutputInfoFlags mask, bool value)
		{
			if( value) flags |= mask; else flags &= ~mask;
		}

		/// <summary>
		/// Order matters: the writer table and defaults exist before the configurations are read;
		/// hosting is detected before the download URL because GetVirtualRoot checks isHosted.
		/// Sample files are copied only when hosted and no RequiredRoot was configured.
		/// </summary>
		internal static void Initialize( IPersistBase materCfg, IPersistBase productCfg)
		{
			initInternalWriters();
			// With the folder name used here this gives "/dravotec70/license/dravotec70.lic",
			// which a "License" setting may replace.
			license = string.Format( CultureInfo.InvariantCulture, "/{0}/license/{0}.lic", "dravotec70");
			requiredRoot = null;
			extensionLoader = new ExtensionLoader();
			OutputFileHandler.PreSerialize();
			Pss.PssOutputHandler.PreSerialize();
			Serialize( materCfg);
			Serialize(productCfg);
			isHosted = detectHosting();

			// Replaces any "DownloadPath" read from configuration; with application path "/site"
			// it becomes "/site/dravotec70/download".
			URLdownload = string.Format( CultureInfo.InvariantCulture, "{0}/{1}/download", GetVirtualRoot(), "dravotec70");
	
			OutputFileHandler.Initialize( isHosted);

			if( isHosted && requiredRoot == null)
				copySampleFiles();

			if( defaultHandler != null) return;

			// The Pss handler is used only outside hosting and when it reports it can activate;
			// otherwise files are handled by OutputFileHandler.
			if( !isHosted && Pss.PssOutputHandler.CanActivate())
			{
				Pss.PssOutputHandler.Initialize();
				defaultHandler = new Pss.PssOutputHandler();
			}
			else 
				defaultHandler = new OutputFileHandler();
		}

		/// <summary>
		/// Reads HostingEnvironment's ApplicationHost by reflection, including non-public members.
		/// A null host, or one without IApplicationHost, counts as hosted; a null config map path
		/// factory counts as not hosted; otherwise it is hosted unless the factory type name starts
		/// with "ISAPI". Any exception gives false.
		/// </summary>
		private static bool detectHosting()
		{
			try
			{
				object appHost = typeof(HostingEnvironment).InvokeMember( "ApplicationHost", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static | BindingFlags.GetProperty, null, null, null);
				if( appHost == null) return true;
				Type appHostType = appHost.GetType().GetInterface( "IApplicationHost");
				if( appHostType == null ) return true;

				object factory = appHostType.InvokeMember( "GetConfigMapPathFactory", BindingFlags.InvokeMethod, null, appHost, null);
				if( factory == null) return false;
				return !factory.GetType().Name.StartsWith( "ISAPI");
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Entry order matters: index 0 (jpeg) is ResolveWriter's fallback. The ".net" and
		/// "activex" entries have no image format because CreateWriter builds dedicated writers for
		/// them by name. Capacity 6 equals the built-ins; extension entries grow the list.
		/// </summary>
		private static void initInternalWriters()
		{
			writersMap = new ArrayList(6);

			ImageExportSettings writer = new ImageExportSettings( "jpeg", true);
			writer.Path = "jpg";
			writer.Label = "image/jpeg";
			writer.Format = ImageFormat.Jpeg;
			writersMap.Add( writer);

			writer = new ImageExportSettings( "png", true);
			writer.Path = "png";
			writer.Label = "image/png";
			writer.Format = ImageFormat.Png;
			writersMap.Add( writer);

			writer = new ImageExportSettings( "gif", true);
			writer.Path = "gif";
			writer.Label = "image/gif";
			writer.Format = ImageFormat.Gif;
			writersMap.Add( writer);

			writer = new ImageExportSettings( "bmp", true);
			writer.Path = "bmp";
			writer.Label = "image/bmp";
			writer.Format = ImageFormat.Bmp;
			writersMap.Add( writer);

			writer = new ImageExportSettings( ".net", true);
			writersMap.Add( writer);

			writer = new ImageExportSettings( "activex", true);
			writersMap.Add( writer);
		}
		/// <summary>
		/// Copies the download folder from the product subdirectory into the application's physical
		/// folder. Copying happens when the target folder is newly created, the client dll is
		/// missing there, or the source dll has a higher four-part file version. Every file is
		/// overwritten, and failures are logged, never thrown; if the folder cannot be created
		/// nothing is copied.
		/// </summary>
		private static void copySampleFiles()
		{
			if( HostingEnvironment.ApplicationPhysicalPath == null)
				return;

			string libName = string.Format( CultureInfo.InvariantCulture, "{0}{1}download",
				"dravotec70", Path.DirectorySeparatorChar);

			string libPath = ProductInfo.GetSubdirectory( libName);

			if( !Directory.Exists( libPath))
			{
				TraceLogger.WriteTrace( LogLevel.Error, "Can't find Download folder '{0}'", new object[] { libPath});
				return;
			}

			bool copyFiles = false;
			string applPath = HostingEnvironment.ApplicationPhysicalPath;
			string destPath = Path.Combine( applPath, libName);

			if( !Directory.Exists( destPath))
			{
				try
				{
					Directory.CreateDirectory( destPath);
					copyFiles = true;
				}
				catch( System.Exception ex)
				{
					TraceLogger.WriteTrace( LogLevel.Error, "Can't create Download folder in '{0}'\n{1}'", new object[] { destPath, ex.Message});
				}
			}
			else
			{
				string path = Path.Combine( destPath, "DravoTec.NetIEClient.dll");
				string path2 = Path.Combine( libPath, "DravoTec.NetIEClient.dll");
				if( !File.Exists( path))
				{
					copyFiles = true;
				}
				else
				{
					try
					{
						FileVersionInfo fileInfo1 = FileVersionInfo.GetVersionInfo( path2);
						FileVersionInfo fileInfo2 = FileVersionInfo.GetVersionInfo( path);
						Version version1 = new Version( fileInfo1.FileMajorPart, fileInfo1.FileMinorPart, fileInfo1.FileBuildPart, fileInfo1.FilePrivatePart);
						Version version2 = new Version( fileInfo2.FileMajorPart, fileInfo2.FileMinorPart, fileInfo2.FileBuildPart, fileInfo2.FilePrivatePart);
						if( version1 > version2) copyFiles = true;
					}
					catch( System.Exception ex)
					{
						TraceLogger.WriteTrace( LogLevel.Error, "Can't retrieve client control dll '{0}' .NET client output may fail\n{1}", new object[] { path2, ex.Message});
					}
				}
			}

			if( !copyFiles)
				return;

			try
			{
				String[] files = Directory.GetFiles( libPath);
				foreach( string s in files)
				{
					File.Copy( s, Path.Combine( destPath, Path.GetFileName( s)), true);
				}
			}
			catch( System.Exception ex)
			{
				TraceLogger.WriteTrace( LogLevel.Error, "Can't copy Download folder contents from '{0}' to '{1}'\n{2}'", new object[] { libPath, destPath, ex.Message});
			}
		}

		/// <summary>
		/// Entries with IsEnabled are built by name, png using the alpha-capable writer; others use
		/// the stored parameterless constructor. A writer without the Cloneable flag is made fresh
		/// on every call and never cached; a cloneable one is stored in the entry and each caller
		/// gets a clone initialized for its control.
		/// </summary>
		private static IOutputWriter	CreateWriter( ImageExportSettings writersMapEntry, Control control)
		{
			if( writersMapEntry.Writer == null)
			{
				// on first demand : create writer
				IOutputWriter writer;
				if( writersMapEntry.IsEnabled)
				{
					if( writersMapEntry.Name == ".net")
						writer = new NetWriter();
					else if( writersMapEntry.Name == "activex") 
						writer = new ActiveXWriter();
					else if( writersMapEntry.Name == "png") 
						writer = new AlphaImageWriter( writersMapEntry.Format, writersMapEntry.Label, writersMapEntry.Path, writersMapEntry.Name);
					else
						writer = new ImageOutputWriter( writersMapEntry.Format, writersMapEntry.Label, writersMapEntry.Path, writersMapEntry.Name);
				}
				else
				{
					writer = (IOutputWriter)writersMapEntry.Constructor.Invoke( BindingFlags.Default, null, new object[0], 
						CultureInfo.CurrentCulture);
				}

				if( (writer.Flags & OutputWriterFlags.Cloneable) == 0)
				{
					writer.InitInstance( control);
					return writer;
				}
				writersMapEntry.Writer = writer;
			}
			// clone the generator
			IOutputWriter image = writersMapEntry.Writer.Clone();
			image.InitInstance( control);
			return image;
		}
		/// <summary>
		/// Without a page the current context's request is used, or null outside a request; a page
		/// without an Application also yields null.
		/// </summary>
		internal static HttpRequest GetRequest( WebControl webcontrol)
		{	
			Page page = webcontrol.Page;
			if( page == null) 
			{
				HttpContext context = HttpContext.Current;
				if( context == null) return null;
				else return context.Request;
			}
			if( page.Application == null) return null;
			return page.Request;
		}


		/// <summary>
		/// The error number is written as four hex digits. For example, an error value of 26 gives
		/// "BRATETO001A", and with subID 5 it gives "BRATETO001A-5".
		/// </summary>
		private static string ID(ChartError error, int subID)
		{
			int errorNum = (int)error;
			if( subID == -1)
			{
				return string.Format( CultureInfo.InvariantCulture, "BRATETO{0:X4}", errorNum);
			}
			return string.Format( CultureInfo.InvariantCulture, "BRATETO{0:X4}-{1}", errorNum, subID);
		}
		/// <summary>
		/// Only a StreamCreationException whose inner exception is DirectoryNotFoundException (sub
		/// ID 3) or UnauthorizedAccessException (sub ID 5) is rendered; anything else is rethrown.
		/// The identifier is wrapped in a link when Data tracing is on; with Error tracing and a
		/// control, the text looked up by the identifier without sub ID is added with the inner
		/// message.
		/// </summary>
		public static void WriteError( OutputText output, Exception error, IServerControl control)
		{
			ChartError chartErrID = ChartError.None;
			int subErrID = -1;

			if( !(error is StreamCreationException))
				throw error;

			chartErrID = ChartError.GeneratingFile;
			error = error.InnerException;

			if( error is System.IO.DirectoryNotFoundException)
			{
				subErrID = 3; // internal error number
			}
			else if( error is System.UnauthorizedAccessException)
			{
				subErrID = 5; // internal error number
			}
			else throw error;

			StringBuilder sb = new StringBuilder();
			string string_identifier = ID( chartErrID, subErrID);

			if( ( (int)GetTraceMode() & (int)TraceFlags.Data) != 0)
			{
				sb.Append("<a href=\"http://support.vendor.example/error/Brateto70/");
				sb.Append( string_identifier);
				sb.Append(".htm\">");
			}
			sb.Append( string_identifier);

			if( ( (int)GetTraceMode() & (int)TraceFlags.Error) != 0 && control != null)
			{
				string message = control.GetStringFromTable( ID( chartErrID, -1));
				if( message != null)
				{
					sb.Append(" : ");
					sb.Append( message);
					sb.Append("\n<br/>");
					sb.Append( error.Message);
				}
			}

			if( ( (int)GetTraceMode() & (int)TraceFlags.Data) != 0) sb.Append("</a>");
			
			output.Write( sb.ToString());
		}

		/// <summary>
		/// Expects "TypeName, AssemblyName", for example "My.Handler, MyAssembly"; only the first
		/// two comma parts are used, so a full assembly name with version or culture is cut after
		/// its first part. The type lookup ignores case. Returns null for fewer than two parts, a
		/// missing type, no public parameterless constructor, or IO, bad-image and security
		/// exceptions; other exceptions propagate.
		/// </summary>
		internal static object CreateInstance( string progList)
		{
			// format is: typeName, assemblyAliasName
			if( progList == null) return null;

			string[] progNames = progList.Split( ',');
			if( progNames.Length < 2) return null;
			try
			{	
				ConstructorInfo constructor = null;
				Assembly assembly = Assembly.Load( progNames[1].Trim());
				Type type = assembly.GetType( progNames[0].Trim(), false, true);	// ignore case
				if( type == null) return null;
				constructor = type.GetConstructor( Type.EmptyTypes);
				if( constructor == null) return null;	// there's no simple constructor
				return constructor.Invoke( BindingFlags.Default, null, null, CultureInfo.CurrentCulture);
			}
			catch( System.IO.IOException)
			{
			}
			catch( System.BadImageFormatException)
			{
			}
            catch(System.Security.SecurityException)
            {
            }
			return null;
		}

		/// <summary>
		/// Nice conversion of absolute file URL to local hard drive file URL
		/// e.g. "file:///c:/temp/file.txt" is converted to "c:\temp\file.txt"
		/// </summary>
		/// <param name="fileUrl">File URL should be provided in standard format: file:///c:/temp/file.txt</param>
		internal static string NormalizePath(string fileUrl) 
		{
			int pos;
			StringBuilder sb;
			if (fileUrl.StartsWith(@"file:///")) 
			{
				pos = 8;
			} 
			else 
			{
				pos = 0;
			}
			// Copies the text after the prefix, whose match is case-sensitive; "c:/temp/file.txt"
			// becomes "c:\temp\file.txt" where the separator is a backslash.
			sb = new StringBuilder(fileUrl, pos, fileUrl.Length - pos, fileUrl.Length);
			pos = sb.Length;
			for (int i = 0; i < pos; ++i) 
			{
				if (sb[i] == '/') 
				{
					sb[i] = Path.DirectorySeparatorChar;
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// A rooted RelativeSearchPath is returned as is; otherwise it is appended to the
		/// normalized base directory with no separator inserted, and a null relative path leaves
		/// just the base directory. Any exception gives null, which makes LoadConfig return null.
		/// </summary>
		internal static string GetBinPath()
		{
			try
			{
				AppDomain domain = AppDomain.CurrentDomain;
				string relativePath = domain.RelativeSearchPath;
				return Path.IsPathRooted( relativePath) ? relativePath : (NormalizePath(domain.BaseDirectory) + relativePath);
			}
			catch
			{
				return null;
			}
		}

		internal static bool GetIsHosted()
		{
			return isHosted;
		}
	}
}
