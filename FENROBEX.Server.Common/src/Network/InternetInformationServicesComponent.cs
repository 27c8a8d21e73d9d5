namespace FENROBEX.Server.Common.Network
{
    /// <summary>
    /// Optional IIS components that can be installed.
    /// </summary>
    public enum InternetInformationServicesComponent
    {
        Common,             // Common Files
        ASP,                // Active Server Pages
        FTP,                // File Transfer Protocol (FTP) Server
        InetMgr,            // Internet Information Services Manager
        InternetDataConnector,  // Internet Data
        NNTP,               // Network News Transfer Protocol (NNTP)
        ServerSideIncludes, // Server-Side Includes
        SMTP,               // Simple Mail Transport Protocol (SMTP)
        WebDAV,             // Web Distributed Authoring and Versioning
        WWW,                // World Wide Web
        RemoteAdmin,        // Remote Administration (HTML)
        BitsISAPI,          // Background Intelligent Transfer Service (BITS) Server 	
        Bits,               // Background Intelligent Transfer Service (BITS) Server - Server Extensions for IIS
        FrontPageExtensions,// FrontPage 2000 Server Extensions
        InternetPrinting,   // File Server Extensions for the Internet Printing Protocol
        TSWebClient         // terminal services web client access
    }
}
