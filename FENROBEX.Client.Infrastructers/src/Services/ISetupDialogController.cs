/*
 * Contract for setup dialogs, exposed mostly as Action and Func delegate properties that callers
 * invoke directly. These cover adding, deleting and upgrading components, managing users, groups,
 * servers and databases, and choosing files, colors and database URLs. Three members are plain
 * methods instead: ShowMessage, DeleteServerCommand and SaveAsDefaultCommand.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Map;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Media;

namespace FENROBEX.Client.Infrastructers.Services
{
    public interface ISetupDialogController
    {
        Action<ServerCompositeKey, IEnumerable<ConfigurationParameterAndValue>> AddComponentCommand { get; }

        Action<ServerCompositeKey, IEnumerable<Guid>> DeleteComponentsCommand { get; }

        Action<ServerCompositeKey> DeleteServerDataBaseCommand { get; }

        Action<ServerCompositeKey> AddUserCommand { get; }

        /// <summary>
        /// The Guid is nullable, so the command can be invoked with no user given.
        /// </summary>
        Action<ServerCompositeKey, Guid?> DeleteUserCommand { get; }

        /// <summary>
        /// Arguments are the server, the user Guid, the new configuration container and a flag.
        /// </summary>
        Action<ServerCompositeKey, Guid, ConfigurationParameterAndValueContainer, bool> UpdateUserCommand { get; }
        Action<ServerCompositeKey, ConfigurationParameterAndValueContainer, bool> UpdateServerCommand { get; }

        Action<ServerCompositeKey> AddGroupCommand { get; }

        Action<ServerCompositeKey, Guid, ConfigurationParameterAndValueContainer, bool> UpdateGroupCommand { get; }

        Action<ServerCompositeKey, Guid?> DeleteGroupCommand { get; }

        Action<ServerCompositeKey> AddComponentWithExistingDBCommand { get; }

        Func<ServerCompositeKey, IEnumerable<Guid>, IEnumerable<Guid>> SelectExceptionComponentsCommand { get; }

        Func<MapProvider, string> UpdateMapLicenseCommand { get; }

        Func<DataBaseType, ServerCompositeKey, string> ChooseDBURLCommand { get; }

        Func<ServerCompositeKey, string, string, string, PQZStatus> AddServerCommandCommand { get; }

        /// <summary>
        /// Arguments are an array of items, then a worker that takes one item, a cancellation token
        /// and a reporter of text and a double, and returns a status with text, and finally a
        /// string.
        /// </summary>
        Action<object[], Func<object, CancellationToken, Action<string, double>, Tuple<PQZStatus, string>>, string> SaveConfigurationCommand { get; }

        Func<IEnumerable<string>, string> SelectFileCommand { get; }
        
        void ShowMessage(string p, PQZStatus status);

        void DeleteServerCommand(ServerCompositeKey ServerKey);

        Func<ServerCompositeKey, bool> SetNewEventDefinitionsCommand { get; }
        
        /// <summary>
        /// Both the input and the result are nullable colors, so null may be passed in and
        /// returned.
        /// </summary>
        Func<Color?, Color?> GetColorCommand { get; }

        /// <summary>
        /// Receives the save step as an Action rather than taking the configuration itself.
        /// </summary>
        void SaveAsDefaultCommand(ServerCompositeKey serverKey, Guid componentId, Action saveConfiguration);

        Action<ServerCompositeKey, IEnumerable<Guid>> UpgradeComponentsCommand { get; }
    }
}
