/*
 * Connection and device status codes with explicit values from 0 to 26. The first seven carry a
 * localization key and default text; the codes from NotTesting onward carry none. No member has
 * the value 8.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.Device
{
	public enum DeviceConnectionStatusEnum
	{
		/// <summary>
		/// Connect is 0, so an uninitialised status, default(DeviceConnectionStatusEnum), reads as
		/// Connect rather than as any not-connected state.
		/// </summary>
		[LocalizedDescriptionAttribute("Common_DeviceConnectionState_DeviceConnected", "Connected")]
		Connect = 0,

		[LocalizedDescriptionAttribute("Common_DeviceConnectionState_DeviceNotConnected", "Not connected")]
		NotConnect = 1,

		[LocalizedDescriptionAttribute("Common_DeviceConnectionState_DeviceFailedToConnect", "Failed to connect")]
		FailToConnect = 2,

		[LocalizedDescriptionAttribute("Common_DeviceConnectionState_FailedToReadDataFromDevice", "Failed to read data from device")]
		FailedToReadDataFromDevice = 3,

      [LocalizedDescriptionAttribute("Common_FailedToFetchFileFromDevice", "Failed to fetch file from device")]
      FailedToFetchFileFromDevice = 4,

      [LocalizedDescriptionAttribute("Common_FailedToReadAndFetch", "Failed to read  data and fatch file from device")]
      FailedToReadAndFetch = 5,

      /// <summary>
      /// FailToConnectDB reuses the localization key of FailToConnect but gives different default
      /// text.
      /// </summary>
      [LocalizedDescriptionAttribute("Common_DeviceConnectionState_DeviceFailedToConnect", "Failed connecting to db")]
      FailToConnectDB= 6,
      // Names the server and other parts use.
      NotTesting = 7,
      Trying = 9,
      Connecting = 10,
      Ready = 11,
      Disconnected = 12,
      ConnectionError = 13,
      DeviceError = 14,
      AccessDenied = 15,
      LicenseError = 16,
      VALID_MODEL = 17,
      BauDRateNotSupport = 18,
      INVALID_MODEL = 19,
      INVALID_PASSWORD = 20,
      INVALID_USER = 21,
      UNDEFINED = 22,
      DISCONNECTED_RETRYING = 23,
      CONNECTED = 24,
      NOT_RUNNING_INVESTIGATE_NEEDED = 25,
      Offline = 26,
    }
}
