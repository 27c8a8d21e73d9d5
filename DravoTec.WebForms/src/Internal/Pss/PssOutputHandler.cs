namespace DravoTec.WebForms.Internal.Pss
{
	using System;
	using System.Reflection;
    using System.IO;
	using System.Security.Principal;
    using System.Runtime.Remoting;
	using System.Runtime.Remoting.Channels;
	using System.Web;

	using DravoTec.WebForms;
	using DravoTec.WebForms.Internal;

	/// <summary>
	/// Stores chart state and rendered output in a remote PSS service reached over .NET Remoting.
	/// After any service failure it switches to OutputFileHandler for UpdatePeriod minutes.
	/// </summary>
	public sealed class PssOutputHandler: IStateAndOutputHandler 
	{
		private const int UpdatePeriod = 5; // minutes
		private static IChannel channel;
		private static string serviceUrl;
		private static string handlerUrl;
		private static bool authenticate;
		private static DateTime lastServerFailDate;
		/// <summary>
		/// Shared by every instance and set by ServerFail, so a single failed call moves all
		/// requests onto local files until the retry window passes.
		/// </summary>
		private static bool badState; // bad PSS socket
		private static string channelString;
		private static string rootUrl;
		private static string rootUrlFile;
		private string userHostAddress;

		IStateAndOutputHandler IStateAndOutputHandler.Create( bool webService )
		{
			if ( badState )
			{
				// Within the window, requests go to local files. After it passes, the flag is
				// cleared and the service is tried again.
				if ( DateTime.Now-lastServerFailDate < new TimeSpan( 0, UpdatePeriod, 0 ) )
					return new OutputFileHandler();

				badState = false;
			}

			return new PssOutputHandler();
		}

		public PssOutputHandler() 
		{ 
			// The flag is static and gets set on every construction, so it overrides any
			// "Authenticate" value that Serialize read.
			authenticate = true;
		}

		public void Dispose()
		{
		}

		public static void PreSerialize()
		{
			channelString = "System.Runtime.Remoting.Channels.Tcp.TcpChannel,System.Runtime.Remoting";
			serviceUrl = "tcp://localhost:8082/PssService";
			handlerUrl = "/dravotec70/pss";
		}

		public static void Serialize( IPersistBase pers )
		{
			if ( pers.OpenElement( "PssOutput") )
			{
				pers.Serialize( "Channel", ref channelString );
				pers.Serialize( "ServiceURL", ref serviceUrl );
				pers.Serialize( "HandlerURL", ref handlerUrl );
				pers.Serialize( "RootURL", ref rootUrl );
				pers.Serialize( "RootURLFile", ref rootUrlFile );
				pers.Serialize( "Authenticate", ref authenticate, true );
			
				pers.CloseElement();
			}
		}

		public static void Initialize()
		{
			Assembly assembly;
			// The expected format is "TypeName,AssemblyName". A string without a comma makes
			// parts[1] throw.
			string[] parts = channelString.Split(',');
			string clientName = parts[1].Trim();

			// The built-in remoting assembly is taken straight from a known type, so it is not
			// loaded by name.
			if ( clientName == "System.Runtime.Remoting" )
			{
				assembly = typeof( System.Runtime.Remoting.Channels.Tcp.TcpChannel ).Assembly;
			}
			else
			{
				AssemblyName name = new System.Reflection.AssemblyName( clientName );
				assembly = Assembly.Load( name );
			}

			Type type = assembly.GetType( parts[0].Trim(), false, true );
			ConstructorInfo cinfo = type.GetConstructor( Type.EmptyTypes );

			channel = cinfo.Invoke( System.Reflection.BindingFlags.Default, 
				null, new Object[0], null ) as IChannel;

			if ( channel != null )
			{
				try
				{
					// Registering throws RemotingException when the channel is already registered.
					// Ignoring it lets Initialize run more than once.
					ChannelServices.RegisterChannel( channel, false );
				}
				catch( RemotingException )
				{}
			}

			// reads root URL if file was specified
			if ( rootUrl == null && rootUrlFile != null )
			{
				// If the file is missing or unreadable, rootUrl stays null and handlerUrl keeps
				// its relative form.
				try
				{
					StreamReader r = File.OpenText( rootUrlFile );
					rootUrl = r.ReadToEnd();
					r.Close();
				}
				catch
				{
				}
			}

			if ( rootUrl != null )
				handlerUrl = rootUrl+handlerUrl;
		}

		public static bool CanActivate()
		{
			return true;
		}

		private static void ServerFail( string message, params object[] args )
		{
			TraceLogger.WriteTrace( LogLevel.Error, message, args );
			badState = true;
			lastServerFailDate = DateTime.Now;
		}

		private IPssService GetService()
		{
			// The identity is cached here so the state and output calls that follow all use the
			// same "user|address" key.
			IPssService service = (IPssService) Activator.GetObject( typeof( IPssService ), serviceUrl );
			CheckIdentity();
			return service;
		}

		string IStateAndOutputHandler.SaveState( Byte[] bytes, int contentLength )
		{
			try
			{
				IPssService service = GetService();
				return service.SaveState( userHostAddress, bytes );
			}
			catch( Exception e )
			{
				ServerFail( "Can not save to PSS Service at {0} ({1})", serviceUrl, e.Message );

				IStateAndOutputHandler saver = new OutputFileHandler();
				return saver.SaveState( bytes, contentLength );
			}
		}

		Byte[] IStateAndOutputHandler.LoadState( string id )
		{
			try
			{
				IPssService service = GetService();
				int length;
				return service.LoadState( id, userHostAddress, out length );
			}
			catch( Exception e )
			{
				ServerFail( "Can not load from PSS Service at {0} ({1})", serviceUrl, e.Message );

				IStateAndOutputHandler saver = new OutputFileHandler();
				return saver.LoadState( id );
			}
		}

		Stream IStateAndOutputHandler.CreateOutputStream( OutputText mimeType, IOutputWriter writer, OutputInfo outputInfo )
		{
			if ( badState )
			{
				IStateAndOutputHandler client = new OutputFileHandler();
				return client.CreateOutputStream( mimeType, writer, outputInfo );
			}

			this.CheckIdentity();
			outputInfo.contentUrlFolder = handlerUrl;

			// If no state id exists yet, an empty state entry is saved first so the output URL has
			// an id to refer to.
			if ( outputInfo.stateId == null )
			{
				try
				{
					IPssService service = GetService();
					outputInfo.stateId = service.SaveState( userHostAddress, null );
				}
				catch( Exception e )
				{
					ServerFail( "Can not obtain stream from PSS Service at {0} ({1})", serviceUrl, e.Message );

					IStateAndOutputHandler saver = new OutputFileHandler();
					return saver.CreateOutputStream( mimeType, writer, outputInfo );
				}
			}

			// Nothing reaches the service until Close. The image is buffered in memory and sent as
			// a whole.
			return new OutputStream( this, userHostAddress, writer, outputInfo );
		}

		void IStateAndOutputHandler.RemoveEntry( string id )
		{
			try
			{
				IPssService service = GetService();
				service.RemoveEntry( id );
			}
			catch
			{
				// Errors here go straight to the file handler and are not logged, and badState is
				// not set.
				IStateAndOutputHandler saver = new OutputFileHandler();
				saver.RemoveEntry( id );
			}
		}

		string CheckIdentity()
		{
			if ( userHostAddress == null )
			{
				HttpContext context = HttpContext.Current;
				HttpRequest request = context.Request;
				string user;
            
				if ( authenticate == true )
				{
					IIdentity identity = context.User.Identity;

					if ( request.IsAuthenticated )
						user = identity.Name;
					else
						user = string.Empty;
				}
				else
					user = string.Empty;

				userHostAddress = string.Format( System.Globalization.CultureInfo.InvariantCulture, "{0}|{1}", user, request.UserHostAddress );
			}

			return userHostAddress;
		}

		internal sealed class OutputStream: System.IO.MemoryStream
		{
			PssOutputHandler parent;
			string stateId;
			string mimeType;
			string type_;
			string user;

			public OutputStream( PssOutputHandler parent, string user, IOutputWriter writer, OutputInfo inf ): base()
			{
				this.parent = parent;
				this.stateId = inf.stateId;
				this.type_ = writer.Type;
				this.mimeType = writer.Mime;
				this.user = user;
				inf.contentUrlName = string.Format( System.Globalization.CultureInfo.InvariantCulture, "DravoTec.aspx?id={0}&type={1}&mime={2}", stateId, HttpUtility.UrlEncode( type_ ), HttpUtility.UrlEncode( mimeType ) );
			}

			public override void Close()
			{
				// ToArray still works after MemoryStream.Close, so the buffered bytes can be sent
				// afterwards.
				base.Close();

				try
				{
					IPssService service = parent.GetService();
					service.SaveOutput( stateId, user, type_, mimeType, ToArray() );
				}
				catch( Exception e )
				{
					// A failed output save only marks the service bad. The image is not written
					// anywhere else.
					PssOutputHandler.ServerFail( "Can not save output to PSS Service at {0} ({1})", PssOutputHandler.serviceUrl, e.Message );
				}
			}
		}
	};
}
