/*
 * Edits the electrical diagram font size and three status colors held in the shared overview
 * settings. The constructor copies these values from
 * FENROBEXClientWorkspace.Instance.OverviewSettings.ElectricalDiagram into properties, the color
 * command edits one color through the setup dialog controller's picker, IsChanged compares the
 * properties with the stored object, and Save writes them back. When that object is null, the
 * properties keep their defaults, IsChanged returns false and Save does nothing.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;

using FENROBEX.Client.Infrastructers.Data.Workspace.Overview;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Utils;

using System;

using Color = System.Windows.Media.Color;

namespace FENROBEX.Client.SetupModule.ViewModels.ClientSettings.Workspace
{
    public class ElectricalDiagramSettingsViewModel : NotificationObject
    {
        /// <summary>
        /// Holds a reference to the shared settings object, so Save changes it in place; this class
        /// writes it nowhere else.
        /// </summary>
        private ElectricalDiagramSettings _settings;
        private readonly ISetupDialogController _setupDialogController;

        public ElectricalDiagramSettingsViewModel(ISetupDialogController setupDialogController)
        {
            _setupDialogController = setupDialogController;

            // The null-conditional only guards a missing OverviewSettings; the property reads
            // below are skipped if the diagram settings are null.
            _settings = Infrastructers.Data.FENROBEXClientWorkspace.Instance.OverviewSettings?.ElectricalDiagram;

            if (_settings != null)
            {
                FontSize = _settings.FontSize;
                ErrorColor = _settings.ErrorColor;
                ConnectedColor = _settings.ConnectedColor;
                EventColor = _settings.EventColor;
            }

            // The string parameter picks the color; an unknown value passes null to the picker,
            // and any result is then ignored because neither switch matches.
            OpenChooseColorDialog = new DelegateCommand<string>((type) =>
            {
                try
                {
                    Color? color = null;

                    switch (type)
                    {
                        case "Connected":
                            color = ConnectedColor;
                            break;
                        case "Error":
                            color = ErrorColor;
                            break;
                        case "Event":
                            color = EventColor;
                            break;
                    }

                    // A null result means the user cancelled, so no color changes.
                    var newColor = _setupDialogController.GetColorCommand.Invoke(color);
                    if (newColor.HasValue)
                    {
                        switch (type)
                        {
                            case "Connected":
                                ConnectedColor = newColor.Value;
                                break;
                            case "Error":
                                ErrorColor = newColor.Value;
                                break;
                            case "Event":
                                EventColor = newColor.Value;
                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from the picker are logged, not rethrown, so a failed dialog
                    // leaves the colors as they were.
                    UILoggerUtils.LogException(ex);
                }
            });
        }

        #region Properties
        public DelegateCommand<string> OpenChooseColorDialog { get; set; }

        /// <summary>
        /// Plain auto-property; only the three colors raise PropertyChanged.
        /// </summary>
        public double FontSize { get; set; }

        private Color _errorColor;
        public Color ErrorColor
        {
            get { return _errorColor; }
            set
            {
                _errorColor = value;

                RaisePropertyChanged("ErrorColor");
            }
        } 

        private Color _connectedColor;
        public Color ConnectedColor
        {
            get { return _connectedColor; }
            set
            {
                _connectedColor = value;

                RaisePropertyChanged("ConnectedColor");
            }
        } 

        private Color _eventColor;
        public Color EventColor
        {
            get { return _eventColor; }
            set
            {
                _eventColor = value;

                RaisePropertyChanged("EventColor");
            }
        }
         
        #endregion

        /// <summary>
        /// Сохранение
        /// </summary>
        internal void Save()
        {
            if (_settings != null)
            {
                _settings.FontSize = FontSize;
                _settings.ConnectedColor = ConnectedColor;
                _settings.ErrorColor = ErrorColor;
                _settings.EventColor = EventColor;
            }
        }

        /// <summary>
        /// Есть ли в настройках изменения
        /// </summary>
        internal bool IsChanged()
        {
            // Any single difference makes this true, e.g. a FontSize of 14 against a stored 12;
            // with all four equal, or no settings object, it is false.
            return _settings == null ? false :
                FontSize != _settings.FontSize ||
                ConnectedColor != _settings.ConnectedColor ||
                ErrorColor != _settings.ErrorColor ||
                EventColor != _settings.EventColor;
        }
    }
}
