/*
 * Database-type wizard page that extends the shared database configuration view model with
 * file-based choices. When an update changes the database type, OnUpdateValue treats every type
 * other than SQL Server, Oracle and PostgreSQL as file-based, toggles the server settings and
 * pushes the flag to AddComponentDataSource. For file-based types the user picks one of three
 * modes through radio-style bool properties over FileBasedSelectMode: browse to a file, use
 * existing databases in the default folder, or use them in a custom folder. Each choice is copied
 * into the data source. IsValid combines the base check with a per-mode path check, a
 * database-type check and the DBURL check.
 */
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration.ConfigurationGroup.Configurations;
using FENROBEX.Client.SetupModule.ViewModels.Components.Configurations.Component_configuration.AddComponent_wizard.Pages;
using FENROBEX.Data.Configurations.Enums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Common;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Services;

namespace FENROBEX.Client.SetupModule.ViewModels.Components
{
    public class ChooseDBTypePage : DataBaseConfigurationViewModel
    {
        AddComponentDataSource _datasource;
        /// <summary>
        /// Set to the default-folder mode in the constructor; after that it is read and written
        /// only through FileBasedSelectMode.
        /// </summary>
        private FileBasedState _fileBasedSelectMode;
        private string _choosenFilePath;
        private string _customFolderPath;
        /// <summary>
        /// Extension filter passed to the controller's file picker.
        /// </summary>
        private const string SQLLIGHT_SUFFIX = "sqlite";

        public ChooseDBTypePage(string wizardPageCode, ServerCompositeKey serverKey, AddComponentDataSource datasource, ISetupDialogController ctrl)
        : base(wizardPageCode, serverKey, datasource, ctrl)
        {
            _datasource = datasource;
            IsFileBasedDBTypeChoosen = false;
            _fileBasedSelectMode = FileBasedState.SelectFromExistDetachedDataBasesInDefaultFolder;

            // Hides every select parameter in the inherited list; ShowHideSQLLITESettings hides
            // them again after each visibility change.
            foreach (var item in Parameters)
            {
                if (item is SelectParameterConfigurationViewModel)
                    (item as SelectParameterConfigurationViewModel).IsVisible = false;
            }
            SelectFileCommand = new DelegateCommand(() =>
            {
                try
                {
                    // A null or empty result leaves the stored path untouched; otherwise the path
                    // is stored, announced to the view, and the data source is told it changed.
                    var url = ctrl.SelectFileCommand(new List<string> { SQLLIGHT_SUFFIX });
                    if (!string.IsNullOrEmpty(url))
                    {
                        FiledBasedDBPath = url;
                        RaisePropertyChanged("FiledBasedDBPath");
                        _datasource.FilePath = FiledBasedDBPath;
                        _datasource.FireDataSouceChanged();
                    }
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex);
                }
            });

            //DBURL
            var itinDBURL = new ClientConfigurationParameterAndValue(new StandardConfiguration(StandardConfigurationEnum.DB_URI_PATH, FENROBEXType.STRING), PQZStatus.OK);
            // DBURL is a separate editor for DB_URI_PATH that rejects null values; Invalidate runs
            // once before the handler is attached, and its IsInvalid flag gates IsDBPathIsValid in
            // Browse mode.
            DBURL = new SelectParameterConfigurationViewModel(serverKey, itinDBURL,true,false);
            DBURL.AllowNullValues = false;
            DBURL.Invalidate();
            DBURL.UpdateValueEvent += DBURL_UpdateValueEvent;
        }

        private void DBURL_UpdateValueEvent(object sender, ConfigurationUpdateArgs e)
        {
            // Stores the URI under the "DataBase" group, the same group that IsDBTypeSelected
            // scans.
            _datasource.UpdateConfigurationProperty("DataBase", e.Value, e.Parameter);
        }

        public bool IsFileBasedDBTypeChoosen { get; private set; }
        public FileBasedState FileBasedSelectMode
        {
            get { return _fileBasedSelectMode; }
            // Every mode change is copied to the data source and announced through
            // FireDataSouceChanged.
            set
            {
                _fileBasedSelectMode = value;
                _datasource.FileBasedSelectMode = _fileBasedSelectMode;
                _datasource.FireDataSouceChanged();
            }
        }
        public string FiledBasedDBPath
        {
            get { return _choosenFilePath; }
            // Mirrored into the data source; raising the change notification is left to the
            // caller, as SelectFileCommand does.
            set
            {
                _choosenFilePath = value;
                _datasource.FilePath = value;
            }
        }
        public string CustomFolderPath
        {
            get { return _customFolderPath; }
            set
            {
                _customFolderPath = value;
                _datasource.CustomDirectory = value;
            }
        }
        public ICommand SelectFileCommand { get; set; }

        /// <summary>
        /// The three mode flags act as one radio group over FileBasedSelectMode. Setting one to
        /// true switches the mode; setting it to false changes nothing but still raises all three
        /// notifications, so the view re-reads them.
        /// </summary>
        public bool IsSelectFileModeSelected
        {
            get { return FileBasedSelectMode == FileBasedState.Browse; }
            set
            {
                // Returns early when the value already matches, so a binding that echoes the
                // current state raises no notifications.
                if (IsSelectFileModeSelected == value)
                    return;
                if (value)
                {
                    FileBasedSelectMode = FileBasedState.Browse;
                }
                RaisePropertyChanged("IsSelectFileModeSelected");
                RaisePropertyChanged("IsExistingDBSelectModeChoosen");
                RaisePropertyChanged("IsExistingDBSelectModeChoosenInCustomFolder");
            }
        }
        public bool IsExistingDBSelectModeChoosen
        {
            get { return FileBasedSelectMode == FileBasedState.SelectFromExistDetachedDataBasesInDefaultFolder; }
            set
            {
                if (IsExistingDBSelectModeChoosen == value)
                    return;
                if (value)
                {
                    FileBasedSelectMode = FileBasedState.SelectFromExistDetachedDataBasesInDefaultFolder;
                }
                RaisePropertyChanged("IsSelectFileModeSelected");
                RaisePropertyChanged("IsExistingDBSelectModeChoosen");
                RaisePropertyChanged("IsExistingDBSelectModeChoosenInCustomFolder");
            }
        }
        public bool IsExistingDBSelectModeChoosenInCustomFolder
        {
            get { return FileBasedSelectMode == FileBasedState.SelectFromExistDetachedDataBasesInCustomFolder; }
            set
            {
                if (IsExistingDBSelectModeChoosenInCustomFolder == value)
                    return;
                if (value)
                {
                    FileBasedSelectMode = FileBasedState.SelectFromExistDetachedDataBasesInCustomFolder;
                }
                RaisePropertyChanged("IsSelectFileModeSelected");
                RaisePropertyChanged("IsExistingDBSelectModeChoosen");
                RaisePropertyChanged("IsExistingDBSelectModeChoosenInCustomFolder");
            }
        }

        /// <summary>
        /// Shows if the message about Windows authentication is needed
        /// </summary>
        public bool ShowWindowsAuthMessage
        {
            // True only when server settings are shown and the parameter whose code matches
            // DB_AUTHENTICATION holds a bool value of true; any exception while scanning yields
            // false.
            get
            {
                bool showMessage = false;
                if (ShowDBServerSettings)
                {
                    if (Parameters != null)
                    {
                        try
                        {
                            var isDbAuth = Parameters.FirstOrDefault(
                                x =>
                                {
                                    var pviewModel = x as ConfigurationParameterViewModel;
                                    if (pviewModel != null)
                                    {
                                        var dbAuth = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DB_AUTHENTICATION);
                                        if (pviewModel.Parameter.ParameterCode.Equals(dbAuth.ParameterCode))
                                        {
                                            var val = pviewModel.Value as FENROBEXValue<bool>;
                                            if (val != null)
                                            {
                                                return val.Value;
                                            }
                                        }
                                    }
                                    return false;
                                });

                            // FirstOrDefault returns the matching view model or null, so a
                            // non-null result means the authentication flag is on.
                            if (isDbAuth != null)
                                showMessage = true;
                        }
                        catch { }
                    }
                }
                return showMessage;
            }
        }

        public SelectParameterConfigurationViewModel DBURL { get; set; }

        public override bool IsValid()
        {
            // All four checks must pass; && stops at the first failure, so the later checks are
            // skipped.
            return base.IsValid() && IsDBChoosedCorrectly() && IsDBTypeSelected() && IsDBPathIsValid();
        }

        private bool IsDBPathIsValid()
        {
            // Only Browse mode depends on DBURL; the folder modes always pass this check.
            if (!IsSelectFileModeSelected)
                return true;

            return (!DBURL.IsInvalid);
        }

        private bool IsDBTypeSelected()
        {

            // Fails only when a STD_DB_TYPE entry in the "DataBase" group has a null, non-string
            // or empty value; with no such entry, the type counts as selected.
            var dbType = _configurationsDataSource.GetConfigurationPropertiesByGroup("DataBase");
            foreach (var config in dbType)
            {
                var statCfg = config.ConfigurationParameter as StandardConfiguration;
                if (statCfg != null && statCfg.ParameterEnum == StandardConfigurationEnum.STD_DB_TYPE)
                {
                    var pval = config.ConfigurationValue as FENROBEXValue<string>;
                    if (pval == null || string.IsNullOrEmpty(pval.Value))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private bool IsDBChoosedCorrectly()
        {
            // Server databases always pass, and for file-based ones the mode decides. For example,
            // Browse with a path that does not exist on disk fails, a custom folder needs a
            // non-empty folder path, and the default folder always passes.
            if (IsFileBasedDBTypeChoosen)
            {
                switch (FileBasedSelectMode)
                {
                    case FileBasedState.Browse:
                        return !(string.IsNullOrEmpty(FiledBasedDBPath) || !File.Exists(FiledBasedDBPath));
                    case FileBasedState.SelectFromExistDetachedDataBasesInCustomFolder:
                        return !string.IsNullOrEmpty(CustomFolderPath);
                    case FileBasedState.SelectFromExistDetachedDataBasesInDefaultFolder:
                        return true;
                }
            }
            return true;
        }



        protected override void OnUpdateValue(object sender, ConfigurationUpdateArgs e)
        {
            // The base handler runs first, and _dbType is read only after it returns.
            base.OnUpdateValue(sender, e);
            // Example: SQLServer gives false, so server settings are shown; any type outside the
            // three server types gives true and hides them.
            IsFileBasedDBTypeChoosen = _dbType != DataBaseType.SQLServer && _dbType != DataBaseType.Oracle && _dbType != DataBaseType.PostgreSQL;

            _datasource.IsFileBasedDBTypeChoosen = IsFileBasedDBTypeChoosen;
            ShowDBServerSettings = !IsFileBasedDBTypeChoosen;

            if (IsFileBasedDBTypeChoosen)
            {
                // File-based databases never keep save-as-default, either in the data source or on
                // the page.
                _datasource.SaveDBSettingsAsDefault = false;
                SaveAsDefault = false;
            }

            // ShowWindowsAuthMessage depends on ShowDBServerSettings, so it is raised again after
            // that flag changes.
            RaisePropertyChanged("IsFileBasedDBTypeChoosen", "IsFileBasedDBTypeChoosen", "SaveAsDefault");
            RaisePropertyChanged("ShowWindowsAuthMessage");
            _datasource.FireDataSouceChanged();
        }

        protected override void ShowHideSQLLITESettings(bool show)
        {
            //Hide DBServer Urls
            foreach (ConfigurationParameterViewModel item in Parameters)
            {
                // DB_TYPE stays visible in both states; SQLite parameters get show, and every
                // other parameter gets the opposite.
                if (!item.Parameter.Equals(DB_TYPE))
                {
                    if (IsSQLLITEParameter(item.Parameter))
                        item.IsVisible = show;
                    else
                        item.IsVisible = !show;
                }
            }
            // Runs after the first loop, so select parameters end up hidden whatever show is.
            foreach (var item in Parameters)
            {
                if (item is SelectParameterConfigurationViewModel)
                {
                    (item as SelectParameterConfigurationViewModel).IsVisible = false;
                }
            }
        }
    }
}
