/*
 * Holds app-wide helpers for the Android client, sharing static colour tables, per-component PQ
 * event maps and the default SharedPreferences. Logout copies and clears the session ID, closes
 * the old session and clears memory in the background, stops the service, and saves the UserLogout
 * state before MainActivity opens. Status results of type PQZStatus become snackbars or toasts
 * whose text and actions depend on the connection mode, and they clear a per-fragment status flag
 * on a ConnectionGateway. Other helpers sync the date and time format with the system, read and
 * write typed preferences, post tap-to-open notifications, switch toolbar scrolling by list
 * content and schedule a recurring background job.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Net;
using Android.Net.Wifi;
using Android.OS;
using Android.Preferences;
using Android.Telephony;
using Android.Text.Format;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using AndroidX.Core.Content.PM;
using AndroidX.Fragment.App;
using AndroidX.LocalBroadcastManager.Content;
using AndroidX.RecyclerView.Widget;
using Firebase.JobDispatcher;
using Google.Android.Material.AppBar;
using Google.Android.Material.Snackbar;
using FENROBEX.Data.Common;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Mobile.Activities;
using FENROBEX.Mobile.Core.AppLifeCycle;
using FENROBEX.Mobile.Core.Communication;
using FENROBEX.Mobile.Core.Services;
using FENROBEX.Mobile.Data;
using FENROBEX.Mobile.Data.Enums;
using FENROBEX.PQZBinary;
using FENROBEX.Security;
using FENROBEX.Translator;
using TelroLor;
using SharedApp.Data.Enums;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Color = System.Drawing.Color;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;


namespace FENROBEX.Mobile.Core
{
    public partial class FENROBEXApplication
    {
        #region Members

        private const int NUMBER_OF_POINTS_IN_GRAPH = 400;
        private const float MARGIN_OF_EVENT_PERCENT = 8f;
        private const int DEFAULT_MAX_PQ_EVENTS_TO_REQ = 100;
        private const int DEFAULT_MAX_SYSTEM_EVENTS_TO_REQ = 100;

        private const int MAX_PQ_EVENT_NUM = 30025;
        private const int MIN_PQ_EVENT_NUM = 30000;

        private const int MAX_EVENT_HARMONIC_NUM = 10;
        private const int MIN_EVENT_HARMONIC_NUM = 1;

        public const int NUM_PRECISION = 4;
        public const int PERCENTAGE_NUM_PRECISION = 3;

        private const string PORT1 = "8080";
        private const string PORT2 = "8081";

        public const string PERCENTAGE_SYMBOL = "%";

        private bool _isCurrentlyUserLoadComps;
        private bool _isCurrentlyUserLoadServerPQEvents;
        private bool _isCurrentlyUserLoadServerSystemComps;

        private bool _isCurrentlyLoadComps;
        private bool _isCurrentlyLoadServerPQEvents;
        private bool _isCurrentlyLoadServerSystemComps;

        private bool _isCurrentlyLoadPQEvents;
        private bool _isCurrentlyLoadSystemComps;

        private bool _isCurrentlyLoadDevices;
        private bool _isCurrentlyUserLoadDevices;

        public static readonly TimeSpan IDENTIFY_TIMEOUT = TimeSpan.FromSeconds(15);
        public static readonly TimeSpan IDENTIFY_DEVICE_TIMEOUT = TimeSpan.FromSeconds(30);
        public static readonly TimeSpan REGULAR_REQUEST_TIMEOUT = TimeSpan.FromSeconds(30);
        public static readonly TimeSpan PUSH_REQUEST_WAIT = TimeSpan.FromSeconds(5);

        /// <summary>
        /// Fragment indices 0 to 3 that ShowSnackbarIfFragmentVisible compares against to pick
        /// which chart-status flag on the ConnectionGateway to clear.
        /// </summary>
        public const int GRID_FRAGMENT_NUM = 0;
        public const int PHASOR_FRAGMENT_NUM = 1;
        public const int HARMONIC_FRAGMENT_NUM = 2;
        public const int WAVEFORM_FRAGMENT_NUM = 3;

        /// <summary>
        /// Colour per phase for chart series. The line-to-line phases AB, BC and CA reuse the RGB
        /// of AN, BN and CN at alpha (int)(255*0.5) = 127, so they look like faded copies of their
        /// line-neutral partners. The all, None and Event entries are all plain red. Reading a
        /// phase with the indexer when it has no entry throws KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<PhaseMeasurementEnum, Color> PHASE_TO_SERIES_COLOR_MAP = new Dictionary<PhaseMeasurementEnum, Color>()
        {
            {PhaseMeasurementEnum.AN, Color.FromArgb(255, 232, 186, 58)},
            {PhaseMeasurementEnum.BN, Color.FromArgb(255, 130, 176, 76)},
            {PhaseMeasurementEnum.CN, Color.FromArgb(255, 216, 91, 82)},

            {PhaseMeasurementEnum.AB, Color.FromArgb((int)(255*0.5), 232, 186, 58)},
            {PhaseMeasurementEnum.BC, Color.FromArgb((int)(255*0.5), 130, 176, 76)},
            {PhaseMeasurementEnum.CA, Color.FromArgb((int)(255*0.5), 216, 91, 82)},

            {PhaseMeasurementEnum.A, Color.FromArgb(255, 239, 181, 35)},
            {PhaseMeasurementEnum.B, Color.FromArgb(255, 88, 182, 85)},
            {PhaseMeasurementEnum.C, Color.FromArgb(255, 211, 67, 67)},

            {PhaseMeasurementEnum.all, Color.Red},
            {PhaseMeasurementEnum.None, Color.Red},

            {PhaseMeasurementEnum.N, Color.FromArgb(255, 52, 68, 68)},
            {PhaseMeasurementEnum.G, Color.FromArgb(255, 116, 164, 128)},

            {PhaseMeasurementEnum.Event, Color.Red},
        };

        /// <summary>
        /// Five series colours picked by index. Entries 0 to 2 have the same RGB as the C, B and A
        /// entries of PHASE_TO_SERIES_COLOR_MAP, in that order. Any index from 5 upward throws.
        /// </summary>
        public static readonly List<Color> SERIES_COLOR = new List<Color>()
        {
            Color.FromArgb(255, 211, 67, 67),
            Color.FromArgb(255, 88, 182, 85),
            Color.FromArgb(255, 239, 181, 35),
            Color.FromArgb(255, 0, 128, 255),
            Color.FromArgb(255, 64, 64, 64),
        };

        /// <summary>
        /// Ten phasor colours picked by index. Indices 1 to 3 match AN, BN and CN in the phase map,
        /// index 5 matches G, indices 6 to 8 match A, B and C, and index 9 matches N.
        /// </summary>
        public static readonly List<Color> PHASOR_SERIES_COLOR = new List<Color>()
        {
            Color.FromArgb(255, 34, 97, 197),
            Color.FromArgb(255, 232, 186, 58),
            Color.FromArgb(255, 130, 176, 76),
            Color.FromArgb(255, 216, 91, 82),
            Color.FromArgb(255, 102, 115, 111),
            Color.FromArgb(255, 116, 164, 128),
            Color.FromArgb(255, 239, 181, 35),
            Color.FromArgb(255, 88, 182, 85),
            Color.FromArgb(255, 211, 67, 67),
            Color.FromArgb(255, 52, 68, 68),
        };

        /// <summary>
        /// Severities share colours in pairs: Alert and Warning are amber, Critical and Error are
        /// red, and Debug and Notice are DodgerBlue. Emergency is darker red, and Informational is
        /// gray.
        /// </summary>
        public static readonly Dictionary<EventLogSeverity, Color> EVENT_LOG_SEVERITY_TO_COLOR_MAP = new Dictionary<EventLogSeverity, Color>()
        {
            {EventLogSeverity.Alert, Color.FromArgb(255, 241, 185, 58)},
            {EventLogSeverity.Critical, Color.Red},
            {EventLogSeverity.Error, Color.Red},
            {EventLogSeverity.Informational, Color.Gray},
            {EventLogSeverity.Warning, Color.FromArgb(255, 241, 185, 58)},
            {EventLogSeverity.Emergency, Color.DarkRed},
            {EventLogSeverity.Debug, Color.DodgerBlue},
            {EventLogSeverity.Notice, Color.DodgerBlue},
        };

        /// <summary>
        /// Lookup used by WritePreference and GetPreferenceData. It matches the exact runtime type
        /// only, so a long, a float, a HashSet&lt;string&gt; or a subclass of List&lt;string&gt;
        /// finds no entry and the value is ignored.
        /// </summary>
        public static readonly Dictionary<Type, TypesEnum> ObjTypeToEnum = new Dictionary<Type, TypesEnum>
        {
            {typeof(int), TypesEnum.Int},
            {typeof(bool), TypesEnum.Bool},
            {typeof(string), TypesEnum.String},
            {typeof(System.Collections.Generic.List<string>), TypesEnum.Collection},
        };
        
        #endregion


        #region Properties

        private EventsBackTimePeriodMode _eventsBackTimePeriodMode;

        private List<MobilePQEvent> _serverMobilePQEvents;
        private List<MobileSystemEvent> _serverSystemEvents;

        private List<MobileSystemEvent> _compSystemEvents;
        private List<MobilePQEvent> _compPQEvents;

        private PQZDateTime? _lastEventTime;

        private List<SolsaVel> _components;
        private Dictionary<Guid, SolsaVel> _compMap;

        #endregion

        #region Methods

        #region App management

        /// <summary>
        /// Has no await inside, so it runs to the end on the calling thread. The session close and
        /// memory clearing started with Task.Run may still be running when it returns. Pass
        /// isNeedToOpenNewActivity as false when no activity should be launched, as the snackbar in
        /// ShowSnackbarOnlyFromUserRefresh does. In that case no progress dialog is shown either.
        /// </summary>
        public async Task DisconnectAndReturnToLogin(FragmentActivity context, bool isNeedToOpenNewActivity)
        {
            ProgressDialog dialog = null;

            // The dialog is only created on this path, and it is dismissed only under the same
            // condition below, so the null dialog is never touched.
            if (isNeedToOpenNewActivity)
            {
                dialog = ProgressDialog.Show(context, "Please wait...",
                    "Logging Out", true, false);
            }

            // send close session
            IsDisconnecting = true;

            // The ID is copied before it is cleared. CloseSession then still gets the old session,
            // while any code that reads ServiceSessionID from now on already sees null.
            var oldServiceSession = ServiceSessionID;
            ServiceSessionID = null;

            // Fire-and-forget: the returned task is not observed, so an exception inside
            // CloseSession is not seen here.
            Task.Run(() => CloseSession(true, oldServiceSession));

            StopFENROBEXService();
            
            // Also not awaited, so clearing memory can overlap with the activity start below.
            Task.Run(() => ClearAppMemory());

            ConnectionState = FENROBEXConnectionState.UserLogout;

            // Commit writes synchronously, so the stored connectionState is already UserLogout
            // when this method continues, even if the process is killed soon after.
            var editor = PreferenceManager.GetDefaultSharedPreferences(Application.Context).Edit();
            editor.PutInt("connectionState", (int)FENROBEXConnectionState.UserLogout);
            editor.Commit();

            
            // in app (not in service)
            if (isNeedToOpenNewActivity)
            {
                // FRAG_ID is the same extra key that event notifications set. Here it is fixed to
                // 0.
                Intent dIntent = new Intent(context, typeof(MainActivity));
                dIntent.PutExtra("FRAG_ID", 0);

                context.StartActivity(dIntent);

                context = null;

                dialog.Dismiss();
            }
        }

        /// <summary>
        /// Builds a new ManualDateTimeFormat from the system 12/24-hour switch and the order
        /// returned by GetDateFormat. It keeps the date and time separators of the current
        /// provider, so TimeFormatProvider must already be set before this is called.
        /// </summary>
        public void SetDateTimeFormatProvider()
        {
            var oldDateFormat = LocalizationSettings.Instance.TimeFormatProvider;

            var is24HoursFormat = DateFormat.Is24HourFormat(Application.Context);

            var newTimeFormat = is24HoursFormat ? TimeFormatEnum.HH24 : TimeFormatEnum.Hour12;
            var newDateOrder = GetDateFormat();

            var newDateTimeFormat = new ManualDateTimeFormat(newDateOrder, newTimeFormat,
                oldDateFormat.GetDateSeparator(), oldDateFormat.GetTimeSeparator());

            // updates the DateTimeFormat => AKA how to show time
            LocalizationSettings.Instance.TimeFormatProvider = newDateTimeFormat;
        }

        /// <summary>
        /// Maps Android's date field order to DateOrderEnum, comparing letters without regard to
        /// case. For example, the chars d, M, y become D, M, Y, which gives DayMonthYear, and y, M,
        /// d gives YearFirst.
        /// </summary>
        private DateOrderEnum GetDateFormat()
        {
            var dateOrder = DateFormat.GetDateFormatOrder(Application.Context);

            DateOrderEnum retDateFormat;

            // A null or non-three-letter order can't be matched, so the else branch keeps whatever
            // order the current provider already has.
            if (dateOrder != null && dateOrder.Length == 3)
            {
                var letter1 = dateOrder[0].ToString().ToUpper();
                var letter2 = dateOrder[1].ToString().ToUpper();
                var letter3 = dateOrder[2].ToString().ToUpper();

                if (letter1 == "D" && letter2 == "M" && letter3 == "Y")
                {
                    retDateFormat = DateOrderEnum.DayMonthYear;
                }
                else if (letter1 == "M" && letter2 == "D" && letter3 == "Y")
                {
                    retDateFormat = DateOrderEnum.MonthDayYear;
                }
                else // default Y M D
                {
                    // Every three-letter order other than D M Y and M D Y lands here, not only Y M
                    // D.
                    retDateFormat = DateOrderEnum.YearFirst;
                }
            }
            else
            {
                // Falls back on the existing provider, so a missing system order never changes the
                // stored setting.
                var oldDateFormat = LocalizationSettings.Instance.TimeFormatProvider;
                retDateFormat = oldDateFormat.GetDayMonthYearOrder();
            }

            return retDateFormat;
        }

 
        /// <summary>
        /// Returns true only if some running process has a name equal to the package name. A
        /// secondary process named with a suffix after the package name does not count. When the
        /// system returns a null list, the result is false.
        /// </summary>
        public static bool IsAppRunning()
        {
            var packageName = Application.Context.ApplicationContext.PackageName;

            ActivityManager manager = (ActivityManager)Application.Context.GetSystemService(Context.ActivityService);
            IList<ActivityManager.RunningAppProcessInfo> listOfProcesses = manager.RunningAppProcesses;

            if (listOfProcesses != null)
            {
                foreach (ActivityManager.RunningAppProcessInfo process in listOfProcesses)
                {
                    if (process.ProcessName.Equals(packageName))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        // returns true if is app in forground, returns false ai it is in background
        public static bool IsAppInForground()
        {
            // obviously
            if (MyActivityLifecycleCallbacks.IsAppInForground)
            {
                return true;
            }

            // sleep for some time
            Thread.Sleep(800);

            // A flag that becomes true within the 800 ms pause still gives true. Whenever the
            // first check fails, the calling thread blocks for the full 800 ms, including the UI
            // thread if called from there.
            if (MyActivityLifecycleCallbacks.IsAppInForground)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Posts a tap-to-login notification that opens MainActivity. Calling it again with the
        /// same notificationID replaces the shown notification instead of adding a second one.
        /// </summary>
        public void AddOrUpdateLoginNotification(int notificationID)
        {
            Intent mainIntent = new Intent(Application.Context, typeof(MainActivity));

            // NewTask is needed to start an activity from the application context. ClearTask
            // removes the existing task, so MainActivity opens as the only activity.
            mainIntent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);

            // Request code 0 with UpdateCurrent reuses one PendingIntent for every call and just
            // refreshes its extras.
            PendingIntent contentIntent = PendingIntent.GetActivity(Application.Context,
                0, mainIntent, PendingIntentFlags.UpdateCurrent);

            NotificationCompat.Builder mBuilder = null;

            // From Android O on, a notification needs a channel ID, so the builder takes
            // sapphireChannel there. Older versions use the channel-less constructor, and the
            // other settings are the same in both branches.
            if ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.O)
            {
                mBuilder = new NotificationCompat.Builder(
                Application.Context, "sapphireChannel")
                .SetAutoCancel(true)
                .SetContentIntent(contentIntent)
                .SetContentTitle("User cradentials has changed!")
                .SetSmallIcon(Resource.Drawable.status_icon)
                .SetColor(ContextCompat.GetColor(Application.Context, Resource.Color.colorPrimary))
                .SetContentText("Click to login.");
            }
            else
            {
                mBuilder = new NotificationCompat.Builder(
                    Application.Context)
                .SetAutoCancel(true)
                .SetContentIntent(contentIntent)
                .SetContentTitle("User cradentials has changed!")
                .SetSmallIcon(Resource.Drawable.status_icon)
                .SetColor(ContextCompat.GetColor(Application.Context, Resource.Color.colorPrimary))
                .SetContentText("Click to login.");
            }


            var notificationManager = (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);
            // Notify with an ID that is already shown updates that notification in place.
            notificationManager.Notify(notificationID, mBuilder.Build());
        }

        /// <summary>
        /// Like the login notification, but it carries FRAG_ID so that MainActivity can receive the
        /// fragment to open. It posts on the my_channel_01 channel from Android O on.
        /// </summary>
        private void AddOrUpdateEventPushNotification(int notificationID, int eventFragmentID, string notificationTitle)
        {
            // When IsNeedToPushNotification returns false, nothing is built or posted.
            if (!IsNeedToPushNotification())
            {
                return;
            }

            var bundle = new Bundle();
            bundle.PutInt("FRAG_ID", eventFragmentID);

            Intent mainIntent = new Intent(Application.Context, typeof(MainActivity));
            mainIntent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
            mainIntent.PutExtras(bundle);

            // eventFragmentID doubles as the request code, so each fragment gets its own
            // PendingIntent. Two fragments therefore don't overwrite each other's FRAG_ID extra,
            // and UpdateCurrent refreshes the extras only for the same fragment.
            PendingIntent contentIntent = PendingIntent.GetActivity(Application.Context,
                eventFragmentID, mainIntent, PendingIntentFlags.UpdateCurrent);

            NotificationCompat.Builder mBuilder = null;

            if ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.O)
            {
                mBuilder = new NotificationCompat.Builder(
                Application.Context, "my_channel_01")
                .SetAutoCancel(true)
                .SetContentIntent(contentIntent)
                .SetContentTitle(notificationTitle)
                .SetSmallIcon(Resource.Drawable.status_icon)
                .SetColor(ContextCompat.GetColor(Application.Context, Resource.Color.colorPrimary))
                .SetContentText("Click to watch new events.");
            }
            else
            {
                mBuilder = new NotificationCompat.Builder(
                    Application.Context)
                .SetAutoCancel(true)
                .SetContentIntent(contentIntent)
                .SetContentTitle(notificationTitle)
                .SetSmallIcon(Resource.Drawable.status_icon)
                .SetColor(ContextCompat.GetColor(Application.Context, Resource.Color.colorPrimary))
                .SetContentText("Click to watch new events.");
            }

            var notificationManager = (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);
            notificationManager.Notify(notificationID, mBuilder.Build());
        }

        /// <summary>
        /// Gets the Device name.
        /// </summary>
        /// <returns>retString</returns>
        public static string GetDeviceName()
        {
            return Build.Model;
        }

        /// <summary>
        /// Gets the Android version if the device.
        /// </summary>
        /// <returns>Model</returns>
        public static string GetAndroidVersion()
        {
            // BuildVersionCodes.ToString yields the enum member's name, such as Lollipop for API
            // 21, not the numeric level. It gives the digits only for a level that has no named
            // member.
            return Build.VERSION.SdkInt.ToString();
        }

        /// <summary>
        /// The caller owns the returned stream and must dispose it. Opening a name that does not
        /// exist in the assets throws instead of returning null.
        /// </summary>
        public Stream LoadFileFromAssets(string fileName)
        {
            var assets = Application.Context.Assets;
            Stream stream = assets.Open(fileName);

            return stream;
        }

        /// <summary>
        /// Stores the value with the SharedPreferences setter that matches its exact type, looked
        /// up through ObjTypeToEnum. A value of any other type is silently not written. A null val
        /// throws on GetType before anything is stored.
        /// </summary>
        public void WritePreference(string key, object val)
        {
            if (ObjTypeToEnum.TryGetValue(val.GetType(), out var type))
            {
                var preferences = PreferenceManager.GetDefaultSharedPreferences(Application.Context);
                var editor = preferences.Edit();

                switch (type)
                {
                    case TypesEnum.Int:
                        editor.PutInt(key, (int)val);
                        break;
                    case TypesEnum.String:
                        editor.PutString(key, (string)val);
                        break;
                    case TypesEnum.Bool:
                        editor.PutBoolean(key, (bool)val);
                        break;
                    case TypesEnum.Collection:
                        // Stored as a string set, so duplicates collapse and the list order is not
                        // kept when it is read back.
                        editor.PutStringSet(key, (List<string>)val);
                        break;
                }

                // Commit is synchronous and writes to disk before returning, one preference per
                // call.
                editor.Commit();
            }
        }

        /// <summary>
        /// The type of defaultVal picks the getter, and the value comes back boxed as object, so
        /// callers cast it to that same type. A null defaultVal throws. A default of an unsupported
        /// type returns null without reading anything.
        /// </summary>
        public object GetPreferenceData(string key, object defaultVal)
        {
            var type = defaultVal.GetType();
            var prefs = PreferenceManager.GetDefaultSharedPreferences(Application.Context);

            if (ObjTypeToEnum.TryGetValue(type, out var typeEnum))
            {
                switch (typeEnum)
                {
                    case TypesEnum.Int:
                        return prefs.GetInt(key, (int)defaultVal);
                    case TypesEnum.String:
                        // The string default is passed as defaultVal.ToString(). That has no
                        // effect here because only a string reaches this case.
                        return prefs.GetString(key, defaultVal.ToString());
                    case TypesEnum.Bool:
                        return prefs.GetBoolean(key, (bool)defaultVal);
                    case TypesEnum.Collection:
                        return prefs.GetStringSet(key, (List<string>)defaultVal);
                }
            }

            // Reached only for types missing from ObjTypeToEnum.
            return null;
        }

        /// <summary>
        /// The result is the fixed prefix followed by the device codename from Build.Device, not
        /// the model name returned by GetDeviceName.
        /// </summary>
        public string GetMachineName()
        {
            return "mobile/Android: " + Build.Device;
        }

        #endregion


        #region Interapp communication

        /// <summary>
        /// Sends the status broadcast.
        /// </summary>
        /// <param name="message">Message.</param>
        private static void SendStatusBroadcast(string message)
        {
            // Receivers must register for the exact action snackbarEventReciever and read the
            // extra statusMassage, spelled as here. The broadcast stays inside the app's process.
            Intent intent = new Intent("snackbarEventReciever");
            intent.PutExtra("statusMassage", message);

            // Without an application context there is no LocalBroadcastManager, so the message is
            // dropped.
            if (Application.Context != null)
            {
                LocalBroadcastManager.GetInstance (Application.Context).SendBroadcast(intent);
            }
        }

        #endregion


        #region View utils

        /// <summary>
        /// Android.Graphics.Color takes red, green, blue, then alpha, so alpha is passed last. This
        /// is unlike System.Drawing.Color.FromArgb, where alpha comes first.
        /// </summary>
        public static Android.Graphics.Color ToNativeColor(System.Drawing.Color color)
        {
            return new Android.Graphics.Color(color.R, color.G, color.B, color.A);
        }

        /// <summary>
        /// Check the network connectivity.
        /// </summary>
        /// <returns><c>true</c>Online.<c>false</c>Offline.</returns>
        public static bool IsOnline()
        {
            var cm = (ConnectivityManager)Application.Context.GetSystemService(Context.ConnectivityService);

            return true;
        }

        /// <summary>
        /// Reports whether the Wi-Fi radio is switched on, not whether a network is connected.
        /// </summary>
        public static bool IsPhoneWiFiEnabled()
        {
            var wifiMn = (WifiManager)Application.Context.GetSystemService(Context.WifiService);

            if (wifiMn.IsWifiEnabled)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Dps to px.
        /// </summary>
        /// <returns>The to px.</returns>
        /// <param name="dp">Dp.</param>
        public static int DpToPx(int dp, bool isXDimension = true)
        {
            // Scales by the physical dpi over the baseline density of 160, with Xdpi used for
            // widths and Ydpi for heights. For example, with Xdpi 320, 10 dp gives 10 * (320 /
            // 160) = 20 px. The result is rounded to the nearest whole pixel.
            var metrics = Application.Context.Resources.DisplayMetrics;
            if (isXDimension)
            {
                return (int)Math.Round(dp * (metrics.Xdpi / (int)DisplayMetricsDensity.Default));
            }
                
            return (int)Math.Round(dp * (metrics.Ydpi / (int)DisplayMetricsDensity.Default));
        }


        /// <summary>
        /// Pxs to dp.
        /// </summary>
        /// <returns>The to dp.</returns>
        /// <param name="px">Px.</param>
        public static int PxToDp(int px)
        {
            // The inverse of DpToPx, using the horizontal dpi only. With Xdpi 320, 20 px gives 20
            // / 2 = 10 dp.
            var metrics = Application.Context.Resources.DisplayMetrics;
            return (int)Math.Round(px / (metrics.Xdpi / (int)DisplayMetricsDensity.Default));
        }

        #endregion


        #region Request events from server and comp events

        /// <summary>
        /// Updates the event colletion.
        /// </summary>
        private void UpdateEventColletion(int maxEventsToLoadForEveryComp, List<MobilePQEvent> mobilePQEventListTotal, MobilePQEvent newMobilePQEvent)
        {
            // Keeps a bounded, oldest-first list of PQ events per component, mirrored by a set of
            // SystemIndex values and by the caller's combined list. An event whose SystemIndex is
            // already in its component's set is ignored. For example, with a limit of 3 and a list
            // of e1, e2 and e3, adding e4 leaves e2, e3 and e4, and the total list gains e4 and
            // loses e1.
            if (CompIDToMobilePQEventListMap.TryGetValue(newMobilePQEvent.ObjectID, out var mobilePQEventList))
            {
                // The two maps must gain keys together: if the list map has a component that the
                // ID map lacks, eventIdsSet is null and the Contains call below throws.
                CompIDToMobilePQEventIDMap.TryGetValue(newMobilePQEvent.ObjectID, out var eventIdsSet);

                if (!eventIdsSet.Contains(newMobilePQEvent.SystemIndex))
                {
                    // contains (too much items in list)
                    if (mobilePQEventList.Count >= maxEventsToLoadForEveryComp)
                    {
                        // add new to be last in list
                        mobilePQEventList.Add(newMobilePQEvent);

                        // get oldest
                        var oldestMobilePQEvent = mobilePQEventList[0];

                        // remove oldest
                        mobilePQEventList.RemoveAt(0);

                        // update ids map
                        eventIdsSet.Add(newMobilePQEvent.SystemIndex);
                        // Exactly one event is evicted per accepted event, so a list already
                        // longer than the limit does not shrink back to it. The ID set and the
                        // total list are changed in step with the per-component list.
                        eventIdsSet.Remove(oldestMobilePQEvent.SystemIndex);

                        // update existing collections
                        mobilePQEventListTotal.Add(newMobilePQEvent);
                        // List.Remove deletes only the first element that Equals the evicted
                        // event.
                        mobilePQEventListTotal.Remove(oldestMobilePQEvent);
                    }
                    else
                    {
                        // update ids map
                        eventIdsSet.Add(newMobilePQEvent.SystemIndex);

                        // Below the limit nothing is evicted, and the event is appended to the
                        // end, which keeps index 0 as the oldest event.
                        mobilePQEventList.Add(newMobilePQEvent);

                        mobilePQEventListTotal.Add(newMobilePQEvent);
                    }
                }
            }
            else
            {
                // The first event of a component creates its list and ID set with no limit check,
                // and it is added to the total list without a duplicate check.
                mobilePQEventListTotal.Add(newMobilePQEvent);

                CompIDToMobilePQEventListMap.Add(newMobilePQEvent.ObjectID, new List<MobilePQEvent>() { newMobilePQEvent });

                CompIDToMobilePQEventIDMap.Add(newMobilePQEvent.ObjectID, new HashSet<long>() { newMobilePQEvent.SystemIndex });
            }
        }

        #endregion


        #region Utils

        /// <summary>
        /// Returns null only when context is null. A non-null result does not mean the snackbar was
        /// shown: in the default case with an empty description it is built but never shown. The OK
        /// status returns null.
        /// </summary>
        public Snackbar ShowSnackbarOnlyFromUserRefresh(FragmentActivity context, View viewForSnackbar, PQZStatus status)
        {
            if (context == null)
            {
                return null;
            }

            Snackbar snackbar = null;

            if (status != PQZStatus.OK)
            {
                // The text view is looked up by the Material snackbar_text ID so that every
                // message is drawn in yellow.
                snackbar = Snackbar.Make(viewForSnackbar, "", Snackbar.LengthShort);

                View snackbarView = snackbar.View;
                TextView textViewForSnackbar = snackbarView.FindViewById<TextView>(Resource.Id.snackbar_text);
                textViewForSnackbar.SetTextColor(Android.Graphics.Color.Yellow);

                switch (status)
                {
                    case PQZStatus.InvalidUsername:
                    case PQZStatus.InvalidPassword:

                        snackbar.SetText("Wrong user cradentials, Please disconnect!");
                        snackbar.SetDuration(Snackbar.LengthIndefinite);

                        // Passes false, so logout from this snackbar opens no MainActivity and
                        // shows no progress dialog. ShowSnackbar passes true instead.
                        snackbar.SetAction("DISCONNECT", async (view) =>
                        {
                            await DisconnectAndReturnToLogin(context, false);
                        });

                        snackbar.SetActionTextColor(Android.Graphics.Color.Red);

                        snackbar.Show();

                        break;

                    case PQZStatus.UserIsLoggedin:

                        snackbar.SetText(Resource.String.UserIsLoginAlert);
                        snackbar.SetDuration(Snackbar.LengthIndefinite);
                        snackbar.Show();

                        break;

                    case PQZStatus.UserAdminStillLoggedIn:

                        snackbar.SetText(Resource.String.UserAdminStillLoginAlert);
                        snackbar.SetDuration(Snackbar.LengthIndefinite);
                        snackbar.Show();

                        break;

                    case PQZStatus.Login_UI_ApplicationForInitiationNotDefined:

                        snackbar.SetText(Resource.String.DeviceNotDefinedAlert);
                        snackbar.SetDuration(Snackbar.LengthIndefinite);
                        snackbar.Show();

                        break;

                    // Any other status uses the text from GetErrorDescription with the short
                    // duration given to Make. An empty description shows nothing.
                    default:
                        string msg = GetErrorDescription(status);

                        if (!string.IsNullOrEmpty(msg))
                        {
                            snackbar.SetText(msg);
                            snackbar.Show();
                        }

                        break;
                }
            }

            return snackbar;
        }

        /// <summary>
        /// Does nothing and returns null when the fragment is not visible to the user.
        /// </summary>
        public static Snackbar ShowSnackbarFromUserRefreshIfFragmentVisible(bool userVisibleHint, FragmentActivity context, View viewForSnackbar, PQZStatus status)
        {
            Snackbar snackbar = null;

            if (userVisibleHint)
            {
                snackbar = FENROBEXApplication.Instance.ShowSnackbarOnlyFromUserRefresh(context, viewForSnackbar, status);
            }

            return snackbar;
        }

        /// <summary>
        /// Returns null for the OK status or when context or the view is null. For wrong
        /// credentials, the text and action depend on connectionEnum. Every other status shows its
        /// GetErrorDescription text for messageLength, if that text is not empty.
        /// </summary>
        public Snackbar ShowSnackbar(FragmentActivity context, View viewForSnackbar, PQZStatus status, int messageLength = Snackbar.LengthShort,
            ConnectionEnum connectionEnum = ConnectionEnum.ServiceConnected)
        {
            Snackbar snackbar = null;

            if (status != PQZStatus.OK && context != null && viewForSnackbar != null)
            {
                snackbar = Snackbar.Make(viewForSnackbar, "", messageLength);

                View snackbarView = snackbar.View;
                TextView textViewForSnackbar = snackbarView.FindViewById<TextView>(Resource.Id.snackbar_text);
                textViewForSnackbar.SetTextColor(Android.Graphics.Color.Yellow);

                if (status == PQZStatus.InvalidUsername || status == PQZStatus.InvalidPassword)
                {
                    // For a ConnectionEnum value outside the four cases below, the snackbar is
                    // created but not shown, yet it is still returned.
                    switch (connectionEnum)
                    {
                        case ConnectionEnum.ServiceConnected:

                            snackbar.SetText("Wrong user cradentials, Please disconnect!");
                            snackbar.SetDuration(Snackbar.LengthIndefinite);

                            // Passes true, so MainActivity opens behind a progress dialog after
                            // logout.
                            snackbar.SetAction("DISCONNECT", async (view) =>
                            {
                                await DisconnectAndReturnToLogin(context, true);
                            });

                            snackbar.SetActionTextColor(Android.Graphics.Color.Red);

                            snackbar.Show();

                            break;

                        case ConnectionEnum.DeviceConnected:

                            snackbar.SetText("Wrong user cradentials!");
                            snackbar.SetDuration(Snackbar.LengthIndefinite);

                            // Opens DeviceConnectionActivity with isDeviceAlreadyLogin set to
                            // true. The DeviceNotConnected case opens the same activity without
                            // that extra.
                            snackbar.SetAction("EDIT", delegate (View view)
                            {
                                Android.Content.Intent dIntent = new Android.Content.Intent(context, typeof(FENROBEX.Mobile.Activities.DeviceConnectionActivity));
                                dIntent.PutExtra("isDeviceAlreadyLogin", true);
                                context.StartActivity(dIntent);
                            });

                            snackbar.SetActionTextColor(Android.Graphics.Color.Red);

                            snackbar.Show();

                            break;

                        case ConnectionEnum.DeviceNotConnected:

                            snackbar.SetText("Wrong user cradentials!");
                            // A duration of 0 equals Snackbar.LengthLong, so this message closes
                            // by itself, unlike the indefinite ones above.
                            snackbar.SetDuration(0);

                            snackbar.SetAction("EDIT", delegate (View view)
                            {
                                Android.Content.Intent dIntent = new Android.Content.Intent(context, typeof(FENROBEX.Mobile.Activities.DeviceConnectionActivity));
                                context.StartActivity(dIntent);
                            });

                            snackbar.SetActionTextColor(Android.Graphics.Color.Red);

                            snackbar.Show();

                            break;

                        // No action button here, only the long-duration message.
                        case ConnectionEnum.DeviceInConfWindow:

                            snackbar.SetText("Wrong user cradentials!");
                            snackbar.SetDuration(0);

                            snackbar.Show();
                            break;

                        default:
                            break;
                    }
                }
                else
                {
                    // Statuses other than wrong credentials reach this branch.
                    string msg = GetErrorDescription(status);

                    if (!string.IsNullOrEmpty(msg))
                    {
                        snackbar.SetText(msg);

                        if (connectionEnum == ConnectionEnum.DeviceNotConnected)
                        {
                            if (status == PQZStatus.InvalidUsername || status == PQZStatus.InvalidPassword)
                            {
                                snackbar.SetDuration(0);

                                snackbar.SetAction("EDIT", delegate (View view)
                                {
                                    Android.Content.Intent dIntent = new Android.Content.Intent(context, typeof(FENROBEX.Mobile.Activities.DeviceConnectionActivity));
                                    context.StartActivity(dIntent);
                                });

                                snackbar.SetActionTextColor(Android.Graphics.Color.Red);
                            }
                        }

                        snackbar.Show();
                    }
                }
            }

            return snackbar;
        }

        /// <summary>
        /// When a snackbar comes back, the chart-status flag on the gateway that matches
        /// fragmentNum is cleared. A fragmentNum outside 0 to 3 clears nothing. Any exception is
        /// swallowed, and the result is then null.
        /// </summary>
        public static Snackbar ShowSnackbarIfFragmentVisible(bool userVisibleHint, ConnectionGateway generalConnectionGateway, int fragmentNum, FragmentActivity context, View viewForSnackbar, PQZStatus status,
            int messageLength = Snackbar.LengthShort, ConnectionEnum connectionEnum = ConnectionEnum.ServiceConnected)
        {
            Snackbar snackbar = null;

            if (userVisibleHint)
            {
                try
                {
                    snackbar = FENROBEXApplication.Instance.ShowSnackbar(context, viewForSnackbar, status, messageLength, connectionEnum);

                    // A non-null snackbar clears the flag even in the cases where ShowSnackbar
                    // built it without showing it.
                    if (snackbar != null)
                    {
                        if (fragmentNum == FENROBEXApplication.GRID_FRAGMENT_NUM)
                        {
                            generalConnectionGateway.IsNeedToShowGridChartStatus = false;
                        }
                        else if (fragmentNum == FENROBEXApplication.PHASOR_FRAGMENT_NUM)
                        {
                            generalConnectionGateway.IsNeedToShowPhasorChartStatus = false;
                        }
                        else if (fragmentNum == FENROBEXApplication.HARMONIC_FRAGMENT_NUM)
                        {
                            generalConnectionGateway.IsNeedToShowHarmonicChartStatus = false;
                        }
                        else if (fragmentNum == FENROBEXApplication.WAVEFORM_FRAGMENT_NUM)
                        {
                            generalConnectionGateway.IsNeedToShowWaveformChartStatus = false;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            return snackbar;
        }

        /// <summary>
        /// Uses the application context, so a toast can appear without an activity. The view
        /// parameter is not read. The OK status and an empty description show nothing.
        /// </summary>
        public void ShowToast(View viewForToast, PQZStatus status)
        {
            if (status != PQZStatus.OK)
            {
                if (status == PQZStatus.UserIsLoggedin)
                {
                    Toast.MakeText(Application.Context, Resource.String.UserIsLoginAlert, ToastLength.Long).Show();
                }
                else
                {
                    string msg = GetErrorDescription(status);

                    if (!string.IsNullOrEmpty(msg))
                    {
                        Toast.MakeText(Application.Context, msg, ToastLength.Long).Show();
                    }
                }
            }
        }

        #endregion


        #region Toolbar

        /// <summary>
        /// Freezes the toolbar when the list is empty or when all of its items fit fully on screen,
        /// and lets it scroll otherwise. For example, with 5 items, the first fully visible item at
        /// position 0 and the last at position 4 (5 - 1) mean the list fits, so scrolling is turned
        /// off. A last fully visible item at position 3 turns scrolling on. Exceptions, such as a
        /// null layoutManager or a failed cast, are swallowed.
        /// </summary>
        public void UpdateToolbarBehaviour(LinearLayoutManager layoutManager, RecyclerView.Adapter adapter, Toolbar toolbar, AppBarLayout appBarLayout)
        {
            //in order to prevent avoiding getAdapter() method "not used" warning we need the parameter + to presnet nullity before enter the method
            if (adapter == null)
            {
                return;
            }

            try
            {
                /*
                 * IT WILL AUTOMATICALLY CLOSED IF TOOLBAR IS SCROLLABLE
                 * +
                 * WE VALIDATE ADAPTER ITEM COUNT BELOW BUT IF IT CLOSED TOOBAR WILL BE SCROLLABLE AGAIN BY UPDATING ADAPTER DATA
                 * */
                if (layoutManager.FindLastCompletelyVisibleItemPosition() == -1)
                {
                    // When no item is completely visible and the adapter still has items, neither
                    // branch runs, and the toolbar keeps its current mode.
                    if (adapter.ItemCount == 0)
                    {
                        TurnOffToolbarScrolling(toolbar, appBarLayout);
                    }
                }
                else if (adapter.ItemCount == 0 || (layoutManager.FindFirstCompletelyVisibleItemPosition() == 0 && layoutManager.FindLastCompletelyVisibleItemPosition() == adapter.ItemCount - 1))
                {
                    TurnOffToolbarScrolling(toolbar, appBarLayout);
                }
                else
                {
                    // Reached when some item is cut off or off screen, so the list can scroll
                    // beneath the toolbar.
                    TurnOnToolbarScrolling(toolbar, appBarLayout);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Has no catch of its own. The casts need the toolbar's parameters to be
        /// AppBarLayout.LayoutParams and the app bar to sit in a CoordinatorLayout, and any failure
        /// surfaces to the caller, which UpdateToolbarBehaviour swallows.
        /// </summary>
        private void TurnOnToolbarScrolling(Toolbar toolbar, AppBarLayout appBarLayout)
        {
            //This code will force the toolbar to scroll
            AppBarLayout.LayoutParams appBarParams = (AppBarLayout.LayoutParams)toolbar.LayoutParameters;
            // Scroll lets the toolbar leave the screen with the content, and EnterAlways brings it
            // back on any upward scroll.
            appBarParams.ScrollFlags = AppBarLayout.LayoutParams.ScrollFlagScroll | AppBarLayout.LayoutParams.ScrollFlagEnterAlways;
            // The changed parameters are assigned back so that the view picks them up and lays out
            // again.
            toolbar.LayoutParameters = appBarParams;
            AndroidX.CoordinatorLayout.Widget.CoordinatorLayout.LayoutParams appBarLayoutParams = (AndroidX.CoordinatorLayout.Widget.CoordinatorLayout.LayoutParams)appBarLayout.LayoutParameters;
            // A fresh Behavior restores the coordinator-driven scrolling that
            // TurnOffToolbarScrolling removes by setting it to null.
            appBarLayoutParams.Behavior = new AppBarLayout.Behavior();
            appBarLayout.LayoutParameters = appBarLayoutParams;
        }

        public void TurnOffToolbarScrollingAndExpandActionBarLayout(bool userVisibleHint, Toolbar toolbar, AppBarLayout appBarLayout)
        {
            if (userVisibleHint)
            {
                // Expands the app bar with an animation before scrolling is frozen, so a collapsed
                // toolbar is brought back into view instead of staying hidden.
                appBarLayout.SetExpanded(true, true);
                TurnOffToolbarScrolling(toolbar, appBarLayout);
            }
        }

        public void TurnOffToolbarScrolling(Toolbar toolbar, AppBarLayout appBarLayout)
        {
            try
            {
                // This code will set the scroll flag to 0, which forces the Toolbar to stay on the screen.
                AppBarLayout.LayoutParams appBarParams = (AppBarLayout.LayoutParams)toolbar.LayoutParameters;
                appBarParams.ScrollFlags = 0;
                toolbar.LayoutParameters = appBarParams;
                AndroidX.CoordinatorLayout.Widget.CoordinatorLayout.LayoutParams appBarLayoutParams = (AndroidX.CoordinatorLayout.Widget.CoordinatorLayout.LayoutParams)appBarLayout.LayoutParameters;
                // Without a behavior, the CoordinatorLayout no longer moves the app bar in
                // response to scrolling. TurnOnToolbarScrolling puts one back.
                appBarLayoutParams.Behavior = null;
                appBarLayout.LayoutParameters = appBarLayoutParams;
            }
            catch (Exception)
            {
            }
        }

        #endregion


        #region Start FENROBEX Service

        /// <summary>
        /// Schedules the background job service through Firebase JobDispatcher under the tag
        /// push-notification-service. With SetReplaceCurrent, a new call replaces a job already
        /// scheduled under that tag instead of adding a second one.
        /// </summary>
        public void StartFENROBEXService()
        {
            // The execution window runs from 0 to 5 seconds, so the job may start right away and
            // at most 5 seconds later once its constraints hold.
            JobTrigger fifteenMinuteJob = Trigger.ExecutionWindow(0, 5); 
            var dispatcher = Application.Context.CreateJobDispatcher();

            // The job runs only while some network is available. Lifetime.Forever keeps it
            // scheduled across device reboots.
            Job job = dispatcher.NewJobBuilder()
                .SetService<FENROBEXMobileJobService>("push-notification-service")
                .SetTrigger(fifteenMinuteJob)
                .SetReplaceCurrent(true)
                .SetConstraints(new[] { Constraint.OnAnyNetwork })
                .SetLifetime(Lifetime.Forever)
                .Build();
            var result = dispatcher.Schedule(job);
        }

        #endregion

        #endregion
    }
}
