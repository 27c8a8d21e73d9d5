/*
 * Runs the service server as a console process: an optional first argument is passed to the server
 * as a configuration path, and the host region and culture names go to its constructor. Start-up
 * runs construct, open the service host, Init, subscribe to the close event, then Start, after
 * which the main thread blocks until that event fires. A static wrapper around the Windows
 * GetGeoInfo function reads geographic text into a fixed 256-character buffer.
 */
using System;

namespace FENROBEX.LocalService
{
    using System.Globalization;
    using System.Threading;
    using System.Runtime.InteropServices;
    using FENROBEX.Server.Service;

    class Program
    {
        /// <summary>
        /// Shared by Main, which waits on it, and the close handler, which signals it; it starts
        /// unsignalled.
        /// </summary>
        private static AutoResetEvent stopEvent;

        public enum SYSGEOTYPE
        {
            GEO_NATION = 0x0001,
            /// <summary>纬度</summary>
            GEO_LATITUDE = 0x0002,
            /// <summary>경도</summary>
            GEO_LONGITUDE = 0x0003,
            /// <summary>ISO 3166 Two-letter Country Code</summary>
            GEO_ISO2 = 0x0004,
            /// <summary>ISO 3166 Three-letter Country Code</summary>
            GEO_ISO3 = 0x0005,
            GEO_RFC1766 = 0x0006,
            GEO_LCID = 0x0007,
            GEO_FRIENDLYNAME = 0x0008,
            GEO_OFFICIALNAME = 0x0009,
            GEO_TIMEZONES = 0x000A,
            GEO_OFFICIALLANGUAGES = 0x000B
        }


        static void Main(string[] args)
        {
            string configPath = string.Empty;
            // With no arguments the path stays an empty string.
            if (null != args && args.Length > 0)
            {
                configPath = args[0];
            }

            FENROBEXServiceServer server = null;

            try
            {
                stopEvent = new AutoResetEvent(false);

                string countryName = RegionInfo.CurrentRegion.EnglishName;
                string languageName = CultureInfo.CurrentCulture.EnglishName;
                // This sets the culture for threads created from now on, not for the current one.
                CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
                Console.WriteLine("Init server...");
                server = new FENROBEXServiceServer(true, countryName, languageName);
                server.OpenServiceHost(configPath,true);

                server.Init();
                server.CloseApplicationEvent += server_CloseApplicationEvent;
                Console.WriteLine("Start server...");
                server.Start();
                // Blocks until server_CloseApplicationEvent sets the event, then ends the process
                // with exit code 0.
                stopEvent.WaitOne();
                Environment.Exit(0);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);

                if (null != server)
                {
                    server.Stop();
                    server.CloseServiceHost();
                    server.CloseServiceHost();
                }

                // After a failure, waits for console input so the message stays visible before the
                // process ends.
                Console.Read();
            }
            finally
            {
                stopEvent.Dispose();
                stopEvent = null;
            }
        }

        static void server_CloseApplicationEvent(object sender, EventArgs e)
        {
            stopEvent.Set();
        }

        [System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern int GetGeoInfo(
        int geoId,
        SYSGEOTYPE geoType,
        string lpGeoData,
        int cchData,
        int language);

        public static string GetGeoInfo(int geoId, SYSGEOTYPE geoType)
        {
            string geoData = new string('\0', 256);
            // The returned count includes the terminating null, so a result of 3 keeps the first 2
            // characters.
            int len = GetGeoInfo(geoId, geoType, geoData, 256, 0);
            // A zero or negative count means the call failed, so the method returns null.
            if (len <= 0)
            {
                return null;
            }

            return geoData.Substring(0, len - 1);
        }

    }
}
