/*
 * Starts App Center analytics and crash reporting, then switches both on or off together from the
 * user's choice, the SCADA_ENV variable and an optional license file. InitiateAnalytics must run
 * first, since it calls AppCenter.Start; TryEnableAnalytics and TryDisableAnalytics can then
 * toggle both services at runtime. Failures are written to the Windows Event Log.
 */
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace FENROBEX.MyAnalytics
{
    public class ScadaAnalytics
    {
        /// <summary>
        /// This const holds the name of our source 
        /// </summary>
        private const string EVENT_LOG_SOURCE = "Application";
        /// <summary>
        /// Event ID used for every entry this class writes to the Event Log under the "Application"
        /// source.
        /// </summary>
        private const int ANALYTICS_LOG = 1400;

        /// <summary>
        /// This function responsible for analytics initiation
        /// </summary>
        /// <param name="secret"> This is the app secret to connect to analytics unit</param>
        /// <param name="isAnalyticsEnabled"> Whether the user allows analytics</param>
        public static void InitiateAnalytics(string secret, bool isAnalyticsEnabled)
        {
            // The country code is set before AppCenter.Start. Both calls sit outside the try
            // block, so their exceptions reach the caller instead of being logged.
            SetCountryCode();//set country code
            AppCenter.Start(secret, typeof(Analytics), typeof(Crashes)); //initiating app center

            try
            {
                // Null when the variable is not set, which is treated the same as any value other
                // than "development".
                string workingEnvironment = Environment.GetEnvironmentVariable("SCADA_ENV");
                // Resolves to the roaming AppData folder, then FENROBEX\FENROBEXClient.wrs, for
                // example C:\Users\x\AppData\Roaming\FENROBEX\FENROBEXClient.wrs.
                string licensePath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "FENROBEX"), "FENROBEXClient.wrs"); //license path

                // Both services end up enabled only when isAnalyticsEnabled is true, SCADA_ENV is
                // not "development", and either there is no license file or the file contains the
                // marker text. Every other combination disables both.
                if (File.Exists(licensePath)) 
                {
                    // Reads the whole file and does a case-sensitive substring match; a file
                    // without the marker disables analytics whatever the user chose.
                    if (File.ReadAllText(licensePath).Contains("https://support.vendor.example/FENROBEXLicense"))
                    {

                        // The string comparison is case-sensitive, so "Development" counts as a
                        // non-development environment here.
                        if (string.IsNullOrEmpty(workingEnvironment) || workingEnvironment != "development")
                        {

                            if (isAnalyticsEnabled)
                            {
                                Analytics.SetEnabledAsync(true);
                                Crashes.SetEnabledAsync(true);
                            }
                            else
                            {
                                Analytics.SetEnabledAsync(false);
                                Crashes.SetEnabledAsync(false);
                            }
                        }
                        else
                        {
                            Analytics.SetEnabledAsync(false);
                            Crashes.SetEnabledAsync(false);
                        }
                    }
                    else
                    {
                        Analytics.SetEnabledAsync(false);
                        Crashes.SetEnabledAsync(false);
                    }
                }
                else if (string.IsNullOrEmpty(workingEnvironment) || workingEnvironment != "development")
                {
                    if (isAnalyticsEnabled)
                    {
                        Analytics.SetEnabledAsync(true);
                        Crashes.SetEnabledAsync(true);
                    }
                    else
                    {
                        Analytics.SetEnabledAsync(false);
                        Crashes.SetEnabledAsync(false);
                    }
                }
                else
                {
                    Analytics.SetEnabledAsync(false);
                    Crashes.SetEnabledAsync(false);
                }
            }

            catch (Exception ex)
            {
                // If a check throws, for example because the file is unreadable, no
                // SetEnabledAsync call runs on this pass and the error is only logged.
                EventLog.WriteEntry(EVENT_LOG_SOURCE, ex.ToString(), EventLogEntryType.Error, ANALYTICS_LOG);
            }
        }
        /// <summary>
        /// This funcion tries to enable analytics
        /// </summary>
        /// <returns>
        /// true- if succeded
        /// false- otherwise
        ///</returns>
        public static bool TryEnableAnalytics()
        {
            // Returns true once both enable calls are issued; false only when one of them throws.
            try
            {
                Analytics.SetEnabledAsync(true);
                Crashes.SetEnabledAsync(true);
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry(EVENT_LOG_SOURCE, ex.ToString(), EventLogEntryType.Error, ANALYTICS_LOG);
                return false;
            }
            return true;
        }
        /// <summary>
        /// This funcion tries to disable analytics
        /// </summary>
        /// <returns>
        /// true- if succeded
        /// false- otherwise
        ///</returns>
        public static bool TryDisableAnalytics()
        {
            // Mirrors TryEnableAnalytics, passing false to both services.
            try
            {
                Analytics.SetEnabledAsync(false);
                Crashes.SetEnabledAsync(false);
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry(EVENT_LOG_SOURCE, ex.ToString(), EventLogEntryType.Error, ANALYTICS_LOG);
                return false;
            }
            return true;
        }

        /// <summary>
        /// This function sets the country code
        /// </summary>
        private static void SetCountryCode()
        {
            // Takes the region from the current Windows culture settings, for example "US" or
            // "DE".
            AppCenter.SetCountryCode(RegionInfo.CurrentRegion.TwoLetterISORegionName);
        }

    }
}
