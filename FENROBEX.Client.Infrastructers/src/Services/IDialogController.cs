using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Data.Common;
using System;
using System.Collections.Generic;
using System.Threading;

namespace FENROBEX.Client.Infrastructers.Services
{
    /// <summary>
    /// Dialog operations exposed partly as delegate properties and partly as methods. Invoking a
    /// delegate property that is null throws NullReferenceException, so implementations must assign
    /// each one.
    /// </summary>
    public interface IDialogController
    {
        /// <summary>
        /// Takes a nullable server key, so the handler must also accept the case where no key is
        /// given.
        /// </summary>
        Action<ServerCompositeKey?> AddServerCommand { get; }

        /// <summary>
        /// Sets a network proxy
        /// </summary>
        Action<string> SetNetworkProxySettingsCommand { get; }

        /// <summary>
        /// Returns the server key and the component Guid together as one tuple.
        /// </summary>
        Func<Tuple<ServerCompositeKey, Guid>> SelectComponentCommand { get; }

        Func<IEnumerable<string>, Tuple<ServerCompositeKey, Guid>> SelectComponentForDragAndDropCommand { get; }

        /// <summary>
        /// Unlike the other commands this one has a setter, so its handler can be swapped at
        /// runtime. The worker receives the item, a cancellation token and a reporter taking a
        /// string and a double, and returns a status with a string.
        /// </summary>
        Action<object[], Func<object, CancellationToken, Action<string, double>, Tuple<PQZStatus, string>>, string, string, bool> OpendDialogCommand { get; set; }

        void ShowMessage(string title, string message);

        /// <summary>
        /// Prompts a message to the user asking to user for confirmation. Waits on the response
        /// Title and message are mandatory
        /// </summary>
        bool ShowYesNoMessage(string title, string message);
        /// <summary>
        /// Prompts a message to the user asking for a tag, and value
        /// </summary>
        string AddNewUnit(IEnumerable<KeyValuePair<string, string>> existtingUnits);
        /// <summary>
        /// SelectFile
        /// Opens dialog for user selection
        /// </summary>
        /// <param name="predefinedFileFormats">array of values to show in the file types dropdown</param>
        /// <param name="fileTypeName">General name for file format - i.e Map </param>
        /// <returns>Selected file path, or null</returns>
        string SelectFile(IEnumerable<string> predefinedFileFormats, string fileTypeName = "Files");
        /// <summary>
        /// Login to server
        /// </summary>
        void Login(ServerCompositeKey serverKey);

        /// <summary>
        /// Logs out of the currecntly logged in User
        /// </summary>
        void Logout(ServerCompositeKey serverKey);
        /// <summary>
        /// Opens Dialog to download file of an event
        /// </summary>
        PQZStatus OpenDownloadFileFromEventDialog(string serverUrl, Guid compID, int eventConfigurationID, string fileName);

        /// <summary>
        /// autoTryToConnect defaults to true; callers must pass false explicitly to change that.
        /// </summary>
        PQZStatus OpenDeviceSpecialSettings(ServerCompositeKey serverKey, string deviceIP, string deviceType, bool autoTryToConnect = true);

        /// <summary>
        /// Each tuple holds a string, a Guid and a long. The single bool value applies to every
        /// entry in the list.
        /// </summary>
        PQZStatus MaskUnmaskEvents(List<Tuple<string, Guid, long>> list, bool value);

        /// <summary>
        /// serverKey is nullable, so the wizard can be opened without a target server.
        /// </summary>
        PQZStatus OpenInstallLicenseWizardCommandHandler(bool isOnSturtup, string msg, ServerCompositeKey? serverKey);

        /// <summary>
        /// newDuration is an out parameter, so C# requires it to be assigned on every path,
        /// including when false is returned.
        /// </summary>
        bool OpenEventAggregationDuration(double duration, out double newDuration);
    }
}
