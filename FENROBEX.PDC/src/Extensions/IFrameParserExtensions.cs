/*
 * Rewrites parts of a frame parser's connection string and reinitializes the parser with it. Each
 * method does nothing unless the parser is initialized; otherwise it stops the parser, edits the
 * string with one of two patterns, and initializes it again.
 */
using System.Text.RegularExpressions;
using GSF.TimeSeries;
using FENROBEX.PDC.Contracts;

namespace FENROBEX.PDC.Extensions
{
    public static class IFrameParserExtensions
    {
        private const string IP_ADDR_REGEX = @"(.*server=)([.0-9a-zA-Z]+)(?:[:](?<port>\d{1,5}))(.*)";
        /// <summary>
        /// The leading .* is greedy, so the last "port=" or "Port=" entry is matched, and this
        /// includes text such as "localport=".
        /// </summary>
        private const string DATA_PORT_REGEX = @"(.*[Pp]ort=)(\d{1,5})(.*)";


        /// <summary>
        /// The port in the server entry is required, so a string without "server=host:port" passes
        /// through unchanged.
        /// </summary>
        public static void UpdateIp(this IFrameParser fp, string ip)
        {
            if (fp.IsInitialized)
            {
                fp.Stop();
                var connString = fp.ConnectionString;
                // Group 3 is the unnamed trailing part after the port, so the ":port" text is
                // put back from the named port group.
                connString = Regex.Replace(connString, IP_ADDR_REGEX, m => m.Groups[1].Value + ip + ":" + m.Groups["port"].Value + m.Groups[3].Value);
                fp.Initialize(connString);
            }
        }

        public static void UpdateServerPort(this IFrameParser fp, ushort port)
        {
            if (fp.IsInitialized)
            {
                fp.Stop();
                var connStr = fp.ConnectionString;
                var m = Regex.Match(connStr, IP_ADDR_REGEX);
                // Every ":" followed by the old server port is replaced, wherever it appears in
                // the string.
                connStr = connStr.Replace(":" + m.Groups["port"].Value, $":{port}");
                fp.Initialize(connStr);
            }
        }

        public static void UpdateConnectionPort(this IFrameParser fp, ushort port)
        {
            if (fp.IsInitialized)
            {
                fp.Stop();
                var connString = fp.ConnectionString;
                connString = Regex.Replace(connString, DATA_PORT_REGEX, m => m.Groups[1] + port.ToString() + m.Groups[3]);
                fp.Initialize(connString);
            }
        }
    }
}
