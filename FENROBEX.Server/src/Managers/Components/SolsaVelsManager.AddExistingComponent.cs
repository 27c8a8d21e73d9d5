/*
 * Adds components whose databases already exist. There are two ways in: configuration values that
 * point at an MSSQL or PostgreSQL server or a SQLite file, or a SQLite database file sent in
 * compressed chunks. Both paths open a component DAL and read the component type, unit ID and DB
 * version from it. They check licensing, build a virtual or physical component, then either queue
 * it for a DB upgrade or initiate it and register it with the server DAL, the in-memory table, the
 * tag map, security and the event log. Chunked uploads share _componentDBNameToComponentGuid,
 * guarded by _componentDBNameToComponentGuidLock, which maps each uploaded file name to the guid
 * given on its offset-0 chunk.
 */
using FENROBEX.Server.DataBase;
using FENROBEX.Server.DataBase.ComponentDAL;
using FENROBEX.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using TelroLor;
using FENROBEX.Compression;
using System.Data.SQLite;
using FENROBEX.Server.Common.GlobalConfigurations;
using FENROBEX.Server.Managers.License;
using FENROBEX.Server.Managers.Security;
using FENROBEX.Server.Managers.Configurations;
using FENROBEX.Server.DataBase.ServerDAL;
using FENROBEX.Server.Components.VirtualComponent;
using FENROBEX.Server.Managers.Tag;
using FENROBEX.Server.Managers.Events;
using System.Transactions;
using FENROBEX.Data.Exceptions;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Security;
    using FENROBEX.Data.Common.Values;
    using FENROBEX.Data.Common;
    using FENROBEX.Data.Configurations;
    using FENROBEX.Data.Configurations.Enums;
    using FENROBEX.Data.Events.Enums;
    using FENROBEX.Data.Events;
    using FENROBEX.Data.Component.Enum;
    using FENROBEX.Data.Permissions.Enums;




namespace FENROBEX.Server.Managers.Components
{
    using SolsaVel = FENROBEX.Server.Components.SolsaVel;
    public partial class SolsaVelsManager : FENROBEXService
    {
        /// <summary>
        /// Attaches a component whose database already exists, as described by compConfigurations,
        /// and returns OK, or ReachedMaxLicensedCompNum when the component is added but its
        /// communication is switched off by the auto-fetch limits. Any exception inside the body,
        /// including license or version failures, is rethrown as an ErrorException with
        /// PQZStatus.Exception and the original message, so callers see one error type.
        /// </summary>
        public PQZStatus AddExistingComponent(ConfigurationParameterAndValueContainer compConfigurations, Guid session)
        {
            // These two checks run before the try block, so they surface as their own exception
            // types rather than being wrapped as PQZStatus.Exception.
            if (_serverDAL == null)
            {
                throw new Exception("Server does not exist");
            }

            if (compConfigurations == null)
            {
                throw new System.ArgumentNullException("must initiate parameters");
            }

            try
            {
                string userName = FENROBEXSecurityManager.Instance.GetUserNameFromSessionID(session);
                FENROBEXLocalComponentDAL compDAL = null;
                // The component guid comes from the caller's STD_GUID value, and the database name
                // is derived from it, so a malformed guid string fails here before any database
                // work.
                string guidString = compConfigurations.GetConfigurationValue<string>(StandardConfigurationEnum.STD_GUID);
                Guid compGuid = new Guid(guidString);
                string dataBaseName = GetComponentDataBaseName(compGuid);
                string componentPath = string.Empty;
                string dbPath = string.Empty;

                // The TryParse result is not checked; if the text does not parse, dbType keeps the
                // enum's default value and the branch below is chosen from that.
                System.Enum.TryParse(compConfigurations.GetConfigurationValue<string>(StandardConfigurationEnum.DataBaseType),
                                     out DataBaseType dbType);
                // Server databases need an address and credentials; every other type reaches the
                // SQLite branch, which only needs a file location.
                if (dbType != DataBaseType.SQLite)           //add SQL DB
                {
                    string serverAddres = compConfigurations.GetConfigurationValue<string>(StandardConfigurationEnum.DataBaseServerAddress);
                    bool isEncryptionEnabled = false;
                    // When IsEncryptionEnabled is absent, the out value is left false here, so the
                    // credentials are used as read.
                    compConfigurations.TryGetConfigurationValue<bool>(StandardConfigurationEnum.IsEncryptionEnabled, out isEncryptionEnabled);
                    string userNameCredential = compConfigurations.GetConfigurationValue<string>(StandardConfigurationEnum.UserCredentialName);
                    string userPasswordCredential = compConfigurations.GetConfigurationValue<string>(StandardConfigurationEnum.UserPasswordCredential);
                    // Each decryption has its own empty catch, so a value that fails to decrypt is
                    // kept as it was read, and a failure on the name does not stop the password
                    // from being decrypted.
                    if (isEncryptionEnabled)
                    {
                        try
                        {
                            userNameCredential = Encryption.DecryptWithTripleDES(userNameCredential);
                        }
                        catch (Exception) { }
                        try
                        {
                            userPasswordCredential = Encryption.DecryptWithTripleDES(userPasswordCredential);
                        }
                        catch (Exception) { }
                    }
                    // Encrypt, TrustServerCertificate and MultiSubnetFailover are optional; each
                    // is passed straight into the connection string builder below.
                    bool encrypt, trustServerCertificate, multiSubnetFailover;
                    compConfigurations.TryGetConfigurationValue<bool>(StandardConfigurationEnum.Encrypt, out encrypt);
                    compConfigurations.TryGetConfigurationValue<bool>(StandardConfigurationEnum.TrustServerCertificate, out trustServerCertificate);
                    compConfigurations.TryGetConfigurationValue<bool>(StandardConfigurationEnum.MultiSubnetFailover, out multiSubnetFailover);

                    // PostgreSQL folds unquoted identifiers to lower case, so the database name is
                    // lowered before it goes into the connection string.
                    if (dbType == DataBaseType.PostgreSQL)
                    {
                        dataBaseName = dataBaseName.ToLower();
                    }

                    string connectionString = FENROBEXDataBaseManager.BuildConnectionString(dataBaseName,
                                        serverAddres,
                                        dbType,
                                        userNameCredential,
                                        userPasswordCredential,
                                        false,
                                        encrypt,
                                        trustServerCertificate,
                                        multiSubnetFailover);

                    // Only MSSQL and PostgreSQL get a DAL in this switch; for PostgreSQL the
                    // free-space extension is added before the DAL is kept as compDAL.
                    switch (dbType)
                    {
                        case DataBaseType.MSSQL:
                            compDAL = new PQSSQLComponentDAL(connectionString);
                            break;
                        case DataBaseType.PostgreSQL:
                            var compDalPostgreSQL = new FENROBEXPostgreSQLComponentDAL(connectionString);
                            compDalPostgreSQL.AddFreeSpaceExtension();
                            compDAL = compDalPostgreSQL;
                            break;
                    }
                }
                else //add SQLite DB
                {
                    // This default location is ComponentsBaseDirectory/dataBaseName and is used
                    // only when neither path setting below is present.
                    string componentFullPathBase = System.IO.Path.Combine(ComponentsBaseDirectory, dataBaseName);

                    // The SQLite location is picked in priority order. An explicit
                    // DataBaseFilePath is used as given. Otherwise
                    // ComponentFilePath/dataBaseName/DB_FOLDER is used. Otherwise the default base
                    // path plus DB_FOLDER is used.
                    if (compConfigurations.TryGetConfigurationValue<string>(StandardConfigurationEnum.DataBaseFilePath, out string dbFilePath))
                    {
                        dbPath = dbFilePath;
                    }
                    else if (compConfigurations.TryGetConfigurationValue<string>(StandardConfigurationEnum.ComponentFilePath, out componentPath))
                    {
                        dbPath = System.IO.Path.Combine(componentPath, dataBaseName, DB_FOLDER);
                    }
                    else
                    {
                        dbPath = System.IO.Path.Combine(componentFullPathBase, DB_FOLDER);
                    }

                    compDAL = new PQSSQLiteComponentDAL(FENROBEXDataBaseManager.BuildConnectionString(dataBaseName,
                                        dbPath,
                                        dbType));
                }
                // create folders
                try
                {
                    // componentPath goes by reference: it holds the ComponentFilePath read above
                    // when that branch matched, and CreateComponentFolders can replace it.
                    CreateComponentFolders(compGuid, ref componentPath);
                }
                catch
                {
                    throw;
                }

                // The component type is read from the database before Init because Init takes it
                // as an argument.
                var cmpType = GetComponentTypeFromDB(compDAL);

                compDAL.Init(cmpType, true);

                // The unit ID is read from the attached database itself, not from
                // compConfigurations; it drives the inner-brand flag, the investigation flag and
                // the license check.
                compDAL.TryGetLastConfiguration(StandardConfigurationEnum.UnitID, out string unitID);
                bool isDorratorOrJALNOTEC = FENROBEXConfigurationManager.Instance.IsUnitInnerBrand(unitID);

                bool isInvestigationComponent = FENROBEXConfigurationManager.Instance.IsUnitInvestigation(unitID);
                // Investigation units skip the license check. Any other unit the license manager
                // does not support stops the add before a component object is built.
                if (!isInvestigationComponent && !FENROBEXLicenseManager.Instance.IsUnitSupported(unitID))
                {
                    throw new ErrorException(PQZStatus.FailToAddComponentDueToLicenseLimitation);
                }
                compDAL.TryGetLastConfiguration(StandardConfigurationEnum.STD_DB_VERSION, out string dbVersion);
                // A database without STD_DB_VERSION is refused, since the version comparison below
                // needs a value for new Version.
                if (string.IsNullOrEmpty(dbVersion))
                {
                    throw new System.ArgumentException("Component must have DB version");
                }

                FENROBEXLocalComponent newSolsaVel;
                // Here a component counts as virtual only when its unit ID string equals the
                // VirtualComponent enum name. Its child guids are read from the DAL, and
                // everything else becomes a physical component.
                if (unitID.Equals(ComponentUnitTypeEnum.VirtualComponent.ToString()))
                {
                    var componentsGuids = GetGuidsListComponentsOfVirtualComp(compDAL);
                    newSolsaVel = new FENROBEXVirtualComponent(compGuid, compDAL, componentsGuids);
                }
                else
                {
                    newSolsaVel = new FENROBEXPhysicalComponent(compGuid, compDAL, isDorratorOrJALNOTEC, unitID, isInvestigationComponent);
                }

                // Version comparison is field by field, so a stored "1.9" is older than a required
                // "1.10". Older databases go to the upgrade path instead of being initiated here.
                if (new Version(dbVersion) < COMPONENT_DB_VERSION)
                {
                    // The component is held in _needToUpgradeComponents and written to the server
                    // DAL before UpgradeComponentDB is called with the same guid and session.
                    _needToUpgradeComponents.Add(newSolsaVel.CompGuid, newSolsaVel);
                    _serverDAL.AddLocalComponent(newSolsaVel.CompGuid, dbType, newSolsaVel.ConnectionString);

                    WriteMessageLog("AddLocalComponent: Finished creating component. Need to upgrade component", System.Diagnostics.EventLogEntryType.Information);

                    UpgradeComponentDB(compGuid, session);
                }
                else
                {
                    // For an up-to-date database, the component is initiated and its Log event is
                    // hooked up before any registration. Registration then goes server DAL and
                    // in-memory table, tag map, user security, and finally an AddComponent event
                    // carrying the session's user name.
                    newSolsaVel.Initiate();

                    newSolsaVel.Log += WriteMessageLog;

                    InitLocalComponent(newSolsaVel);
                    AddComponentToServer(dbType, newSolsaVel);
                    AddComponentToTagMap(newSolsaVel);
                    AddComponentToSecurity(newSolsaVel);
                    WriteNewEventOnComponent(newSolsaVel.CompGuid.ToString(), EventClass.AddComponent, userName);

                    WriteMessageLog("AddLocalComponent: Finished creating component", System.Diagnostics.EventLogEntryType.Information);
                }

                // This runs on both the upgrade and normal paths, so the waveform flag is copied
                // onto the component object either way.
                compDAL.TryGetLastConfiguration(StandardConfigurationEnum.IsWriteWaveform, out bool isWriteWaveform);
                newSolsaVel.IsShowSummaryWhenBinaryExists = isWriteWaveform;

                // if over this limit, do not enable Communication
                if (newSolsaVel.IsComponentEnableFetchData)
                {
                    // The counts come from GetNumberOfComponentsType and are compared with the
                    // license maxima for the component's brand group.
                    GetNumberOfComponentsType(out var numberOfDorratorComps,
                                                out var numberOfNoneDorratorComps);


                    // The "> 0" guards mean a count of zero never triggers the limit. For example,
                    // with a maximum of 0 and no components yet counted, communication stays
                    // enabled.
                    if (newSolsaVel.IsInnerBrand &&
                        numberOfDorratorComps >= FENROBEXLicenseManager.Instance.MaxNumberOfDorratorAutoFetchingComponents &&
                        numberOfDorratorComps > 0)
                    {
                        // The component stays added, but IsEnableCommunication is set to false
                        // with the current time, and the caller is told the licensed count was
                        // reached.
                        newSolsaVel.SetConfiguration(new ConfigurationParameterAndValue(StandardConfigurationEnum.IsEnableCommunication,
                                                                        new FENROBEXValue<bool>(false, FENROBEXType.BOOL)),
                                                            PQZDateTime.NowTelroLor,
                                                            string.Empty);
                        return PQZStatus.ReachedMaxLicensedCompNum;
                    }
                    else if (numberOfNoneDorratorComps >= FENROBEXLicenseManager.Instance.MaxNumberOfNonDorratorAutoFetchingComponents &&
                                numberOfNoneDorratorComps > 0)
                    {
                        newSolsaVel.SetConfiguration(new ConfigurationParameterAndValue(StandardConfigurationEnum.IsEnableCommunication,
                                                                        new FENROBEXValue<bool>(false, FENROBEXType.BOOL)),
                                                            PQZDateTime.NowTelroLor,
                                                            string.Empty);
                        return PQZStatus.ReachedMaxLicensedCompNum;
                    }
                }

                return PQZStatus.OK;
            }
            catch (System.Exception e)
            {
                throw new ErrorException(PQZStatus.Exception, "Exception : " + e.Message);
            }
        }

        /// <summary>
        /// Returns the component type stored in the database. It stays Physical unless the DAL
        /// returns a FENROBEXValue&lt;byte&gt;, whose byte is cast straight to ComponentType; any
        /// other value type or null also gives Physical.
        /// </summary>
        private ComponentType GetComponentTypeFromDB(FENROBEXLocalComponentDAL compDAL)
        {
            var compTypeBaseValue = compDAL.GetComponentTypeFromDB();
            var compTypeEnum = ComponentType.Physical;

            FENROBEXValue<byte> compTypeValue = compTypeBaseValue as FENROBEXValue<byte>;
            if (compTypeValue != null)
            {
                compTypeEnum = (ComponentType)compTypeValue.Value;
            }

            return compTypeEnum;
        }

        /// <summary>
        /// Receives one LZ4-compressed chunk of a SQLite component database and writes it at Offset
        /// into a file under the component's DB folder. The chunk at Offset 0 assigns a new guid,
        /// returned in compGuid, and records it against fileName. Later chunks find that guid by
        /// fileName. When the written bytes reach fileSize, the file's MD5 is checked and the
        /// component is created from it. Any exception is turned into an OperationFailed return
        /// rather than thrown.
        /// </summary>
        public PQZStatus AddComponentOnExistingDB(string fileName, byte[] dataCompress, long Offset, long fileSize, string clientMD5Hash, string dbDirectoryPath, Guid session, out Guid compGuid)
        {
            compGuid = Guid.Empty;

            try
            {
                string userName = FENROBEXSecurityManager.Instance.GetUserNameFromSessionID(session);

                // The chunk is decompressed first, because the range checks below use the
                // decompressed length, not the compressed one.
                byte[] decompressedBytes = Compressor.DeCompressBytesToBytes(dataCompress, CompressionAlgorithm.Lz4Standard);

                // A chunk must fit inside the declared size. For example, with fileSize 100 and
                // Offset 60, a 50-byte chunk is refused because only 40 bytes remain.
                if (Offset < 0 || fileSize < 0 || Offset > fileSize || decompressedBytes.Length > fileSize - Offset)
                {
                    throw new System.ArgumentOutOfRangeException(nameof(Offset), "Chunk is outside the declared file size");
                }

                // Offset 0 starts a new upload, so chunks for one file are expected to begin at
                // zero.
                if (Offset == 0)
                {
                    lock (_componentDBNameToComponentGuidLock)
                    {
                        // The guid is created before the duplicate check. If fileName is already
                        // pending, the stored guid differs from this one, so the catch block at
                        // the end leaves the existing upload's mapping in place.
                        compGuid = Guid.NewGuid();
                        if (_componentDBNameToComponentGuid.ContainsKey(fileName))
                        {
                            throw new ErrorException(PQZStatus.AlreadyExist, "File already upload to the server");
                        }

                        _componentDBNameToComponentGuid[fileName] = compGuid;
                    }

                    // create folders
                    try
                    {
                        string componentPath = string.Empty;
                        // Virtual component folders are created for every upload at this point,
                        // before the component type is known. Physical components get their extra
                        // folders later through AddFoldersToPhysicalComponentType.
                        CreateVirtualComponentFolders(compGuid, ref componentPath);
                    }
                    catch
                    {
                        throw;
                    }

                    WriteMessageLog("AddComponentFromExistingDB: Folder is created", System.Diagnostics.EventLogEntryType.Information);
                }
                else
                {
                    lock (_componentDBNameToComponentGuidLock)
                    {
                        // A chunk with a nonzero offset for a file that has no mapping is refused,
                        // because it has no guid to write under.
                        if (!_componentDBNameToComponentGuid.TryGetValue(fileName, out compGuid))
                        {
                            throw new ErrorException(PQZStatus.NotExist, "File didn't started");
                        }
                    }
                }

                // dbDirectoryPath goes by reference, so GetComponentDBFolder can set the directory
                // used for this guid. The file name is that guid's database name plus ".sqlite".
                GetComponentDBFolder(compGuid, ref dbDirectoryPath);
                string dataBaseName = GetComponentDataBaseName(compGuid);

                if (!System.IO.Directory.Exists(dbDirectoryPath))
                {
                    System.IO.Directory.CreateDirectory(dbDirectoryPath);
                }
                string dbFilePath = System.IO.Path.Combine(dbDirectoryPath, dataBaseName + ".sqlite");

                if (Offset == 0)
                {
                    // File.Create truncates any existing file. It is closed at once so the
                    // FileStream below can open it with FileMode.Open.
                    System.IO.File.Create(dbFilePath).Close();
                }

                using (var fs = new System.IO.FileStream(dbFilePath, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite, System.IO.FileShare.Read))
                {
                    // Chunks must not leave a gap. With 40 bytes already written, a chunk at
                    // Offset 40 appends, but one at Offset 60 is refused.
                    if (Offset > fs.Length)
                    {
                        throw new System.ArgumentOutOfRangeException(nameof(Offset), "Chunk offset is beyond the uploaded data");
                    }
                    fs.Seek(Offset, System.IO.SeekOrigin.Begin);
                    fs.Write(decompressedBytes, 0, decompressedBytes.Length);
                }

                // The upload counts as complete only when this chunk ends exactly at fileSize. For
                // example, Offset 80 with 20 bytes and fileSize 100 triggers validation and
                // component creation.
                if (Offset + decompressedBytes.Length == fileSize)
                {
                    // A missing client hash is treated the same as a hash mismatch: the file is
                    // reported as corrupted and the catch turns it into OperationFailed.
                    if (string.IsNullOrEmpty(clientMD5Hash))
                    {
                        throw new ErrorException(PQZStatus.ComponentDBIsCorrupted, "fail to get MD5 hash");
                    }
                    string serverMD5Hash = FENROBEX.Data.File.FileUtil.GetFileMD5Hash(dbFilePath);
                    if (clientMD5Hash != serverMD5Hash)
                    {
                        throw new ErrorException(PQZStatus.ComponentDBIsCorrupted, "fail to validate MD5 hash");
                    }
                    PQSSQLiteComponentDAL compDAL = new PQSSQLiteComponentDAL(FENROBEXDataBaseManager.BuildConnectionString(dataBaseName,
                                                                                dbDirectoryPath,
                                                                                DataBaseType.SQLite));

                    var cmpType = GetComponentTypeFromDB(compDAL);

                    compDAL.Init(cmpType, true);
                    compDAL.TryGetLastConfiguration(StandardConfigurationEnum.UnitID, out string unitID);

                    // check license
                    ConfigurationParameterAndValueContainer paramContainer = new ConfigurationParameterAndValueContainer();
                    paramContainer.AddParamWithValue(StandardConfigurationEnum.UnitID, unitID);
                    PQZStatus status = FENROBEXLicenseManager.Instance.Validate(null, SecurityActions.AddUser, paramContainer);
                    if (status != PQZStatus.OK)
                    {
                        throw new ErrorException(status);
                    }

                    FENROBEXLocalComponent newSolsaVel;
                    // Here virtual or physical comes from the stored component type, not from the
                    // unit ID. Children that TryGetComponent cannot find are left out of
                    // InitComponentsInVirtualComp, without an error.
                    if (cmpType == ComponentType.Virtual)
                    {
                        var componentsGuids = GetGuidsListComponentsOfVirtualComp(compDAL);


                        var vitrComp = new FENROBEXVirtualComponent(compGuid, compDAL, componentsGuids);
                        var components = new List<SolsaVel>();
                        foreach (var compInVirGuid in componentsGuids)
                        {
                            SolsaVel solsaVel;
                            if (TryGetComponent(compInVirGuid, true, true, out solsaVel))
                            {
                                components.Add(solsaVel);
                            }
                        }
                        vitrComp.InitComponentsInVirtualComp(components);
                        newSolsaVel = vitrComp;

                    }
                    else
                    {
                        bool isDorratorOrJALNOTEC = FENROBEXConfigurationManager.Instance.IsUnitInnerBrand(unitID);
                        bool isInvestigationComponent = FENROBEXConfigurationManager.Instance.IsUnitInvestigation(unitID);

                        // Physical components get the same investigation-exempt unit support check
                        // as AddExistingComponent, plus the physical-only folders.
                        if (!isInvestigationComponent && !FENROBEXLicenseManager.Instance.IsUnitSupported(unitID))
                        {
                            throw new ErrorException(PQZStatus.FailToAddComponentDueToLicenseLimitation);
                        }
                        newSolsaVel = new FENROBEXPhysicalComponent(compGuid, compDAL, isDorratorOrJALNOTEC, unitID, isInvestigationComponent);
                        AddFoldersToPhysicalComponentType(compGuid);
                    }

                    compDAL.TryGetLastConfiguration(StandardConfigurationEnum.STD_DB_VERSION, out string dbVersion);
                    if (string.IsNullOrEmpty(dbVersion))
                    {
                        throw new System.ArgumentException("Component must have DB version");
                    }

                    // Older database versions are queued and upgraded as in AddExistingComponent.
                    // The fileName mapping is removed afterwards, so the same name can be uploaded
                    // again.
                    if (new Version(dbVersion) < COMPONENT_DB_VERSION)
                    {
                        _needToUpgradeComponents.Add(newSolsaVel.CompGuid, newSolsaVel);
                        _serverDAL.AddLocalComponent(newSolsaVel.CompGuid, DataBaseType.SQLite, newSolsaVel.ConnectionString);

                        WriteMessageLog("AddComponentFromExistingDB: Finished creating component. Need to upgrade component", System.Diagnostics.EventLogEntryType.Information);

                        UpgradeComponentDB(newSolsaVel.CompGuid, session);
                        lock (_componentDBNameToComponentGuidLock)
                        {
                            _componentDBNameToComponentGuid.Remove(fileName);
                        }
                    }
                    else
                    {
                        newSolsaVel.Initiate();

                        // The uploaded database may hold another component's guid, so STD_GUID is
                        // overwritten with the server-assigned guid before the component is
                        // registered.
                        newSolsaVel.SetConfiguration(new ConfigurationParameterAndValue(StandardConfigurationEnum.STD_GUID,
                                                                        new FENROBEXValue<string>(newSolsaVel.CompGuid.ToString(), FENROBEXType.STRING),
                                                                        0),
                                                            PQZDateTime.MinValue,
                                                            string.Empty);

                        newSolsaVel.Log += WriteMessageLog;

                        InitLocalComponent(newSolsaVel);
                        // The component is passed as its concrete virtual or physical type,
                        // matching the type chosen above.
                        if (cmpType == ComponentType.Virtual)
                        {
                            AddComponentToServer(DataBaseType.SQLite, newSolsaVel as FENROBEXVirtualComponent);
                        }
                        else
                        {
                            AddComponentToServer(DataBaseType.SQLite, newSolsaVel as FENROBEXPhysicalComponent);
                        }
                        AddComponentToTagMap(newSolsaVel);
                        AddComponentToSecurity(newSolsaVel);
                        WriteNewEventOnComponent(newSolsaVel.CompGuid.ToString(), EventClass.AddComponent, userName);
                        // The pending-upload entry is released only after registration and the
                        // AddComponent event, so a failure before this point reaches the catch,
                        // which removes it.
                        lock (_componentDBNameToComponentGuidLock)
                        {
                            _componentDBNameToComponentGuid.Remove(fileName);
                        }

                        WriteMessageLog("AddLocalComponent: Finished creating component", System.Diagnostics.EventLogEntryType.Information);
                    }
                    compDAL.TryGetLastConfiguration(StandardConfigurationEnum.IsWriteWaveform, out bool isWriteWaveform);
                    newSolsaVel.IsShowSummaryWhenBinaryExists = isWriteWaveform;

                    // STD_GUID is written again with the assigned guid on both the upgrade and
                    // normal paths, timestamped at PQZDateTime.MinValue ticks.
                    newSolsaVel.SetConfiguration(new ConfigurationParameterAndValue(StandardConfigurationEnum.STD_GUID,
                                                                    new FENROBEXValue<string>(compGuid.ToString(), FENROBEXType.STRING),
                                                                    PQZDateTime.MinValue.TicksTelroLor),
                                                        PQZDateTime.MinValue,
                                                        string.Empty);

                    // if over this limit, do not enable Communication
                    if (newSolsaVel.IsComponentEnableFetchData)
                    {
                        GetNumberOfComponentsType(out var numberOfDorratorComps,
                                                    out var numberOfNoneDorratorComps);


                        // Unlike AddExistingComponent, there is no "> 0" guard here. With a
                        // maximum of 0 and a count of 0, this still disables communication and
                        // returns ReachedMaxLicensedCompNum.
                        if (newSolsaVel.IsInnerBrand &&
                            numberOfDorratorComps >= FENROBEXLicenseManager.Instance.MaxNumberOfDorratorAutoFetchingComponents)
                        {
                            newSolsaVel.SetConfiguration(new ConfigurationParameterAndValue(StandardConfigurationEnum.IsEnableCommunication,
                                                                            new FENROBEXValue<bool>(false, FENROBEXType.BOOL)),
                                                                PQZDateTime.NowTelroLor,
                                                                string.Empty);
                            return PQZStatus.ReachedMaxLicensedCompNum;
                        }
                        else if (numberOfNoneDorratorComps >= FENROBEXLicenseManager.Instance.MaxNumberOfNonDorratorAutoFetchingComponents)
                        {
                            newSolsaVel.SetConfiguration(new ConfigurationParameterAndValue(StandardConfigurationEnum.IsEnableCommunication,
                                                                            new FENROBEXValue<bool>(false, FENROBEXType.BOOL)),
                                                                PQZDateTime.NowTelroLor,
                                                                string.Empty);
                            return PQZStatus.ReachedMaxLicensedCompNum;
                        }
                    }

                }
            }
            catch (System.Exception)
            {
                // The mapping is removed for any nonzero-offset failure, or when it still holds
                // this call's guid. After a failure the client has to restart the upload from
                // offset 0.
                lock (_componentDBNameToComponentGuidLock)
                {
                    if (Offset != 0 || (_componentDBNameToComponentGuid.TryGetValue(fileName, out Guid ownedGuid) && ownedGuid == compGuid))
                    {
                        _componentDBNameToComponentGuid.Remove(fileName);
                    }
                }
                return PQZStatus.OperationFailed;
            }

            return PQZStatus.OK;
        }

        /// <summary>
        /// Reads the virtual component's child guid strings from ListChildNodesInVirtualComp. If
        /// the setting is missing, it reports the database as corrupted. Each string is parsed with
        /// new Guid, so a malformed entry throws and stops the whole list.
        /// </summary>
        private static List<Guid> GetGuidsListComponentsOfVirtualComp(FENROBEXLocalComponentDAL copmDAL)
        {
            // get the list guids of children
            if (!copmDAL.TryGetLastConfiguration(StandardConfigurationEnum.ListChildNodesInVirtualComp, out ListValuesContainer<string> compGuidDBList))
            {
                throw new ErrorException(PQZStatus.ComponentDBIsCorrupted, "Must set component type");
            }
            var compGuidStringList = compGuidDBList.ToList();
            var componentsGuids = new List<Guid>();
            foreach (var compGuidString in compGuidStringList)
            {
                componentsGuids.Add(new Guid(compGuidString));
            }

            return componentsGuids;
        }

        /// <summary>
        /// Drops a pending chunked upload: it deletes the partial .sqlite file at the guid's DB
        /// path and removes the fileName mapping. Every exception is caught, and the mapping is
        /// removed in that case too, so an unknown fileName simply returns.
        /// </summary>
        public void CancelComponentOnExistingDB(string fileName, string dbDirectoryPath)
        {
            Guid compGuid = Guid.Empty;

            try
            {
                lock (_componentDBNameToComponentGuidLock)
                {
                    if (!_componentDBNameToComponentGuid.TryGetValue(fileName, out compGuid))
                    {
                        throw new ErrorException(PQZStatus.NotExist, "File didn't started");
                    }
                }

                // The path is worked out the same way as in AddComponentOnExistingDB so that the
                // same file is deleted.
                GetComponentDBFolder(compGuid, ref dbDirectoryPath);
                string dataBaseName = GetComponentDataBaseName(compGuid);

                string dbFilePath = System.IO.Path.Combine(dbDirectoryPath, dataBaseName + ".sqlite");

                if (System.IO.File.Exists(dbFilePath))
                {
                    System.IO.File.Delete(dbFilePath);
                }

                lock (_componentDBNameToComponentGuidLock)
                {
                    _componentDBNameToComponentGuid.Remove(fileName);
                }
            }
            catch (System.Exception)
            {
                lock (_componentDBNameToComponentGuidLock)
                {
                    _componentDBNameToComponentGuid.Remove(fileName);
                }
            }
        }

        /// <summary>
        /// Raises and stores a system event for one component. compID is placed both in a one-item
        /// ListGuidsOfVirtualComponents list and as STD_GUID. The event is stamped with the server
        /// guid and the UTC time and created with Open status. An empty or null userName is
        /// recorded as the System generator name.
        /// </summary>
        public void WriteNewEventOnComponent(string compID, EventClass evClass, string userName = "")
        {
            if (string.IsNullOrEmpty(userName))
            {
                userName = GeneratedByEnum.System.ToString();
            }
            ConfigurationParameterAndValueContainer paramContainerOfVirtCompGuids = new ConfigurationParameterAndValueContainer();
            var toTwoCompGuidsValue = new FENROBEXValue<ListValuesContainer<string>>(new ListValuesContainer<string>{
                compID }, FENROBEXType.VSTRING);
            paramContainerOfVirtCompGuids.Add(StandardConfigurationEnum.ListGuidsOfVirtualComponents, toTwoCompGuidsValue);

            paramContainerOfVirtCompGuids.AddParamWithValue(StandardConfigurationEnum.STD_GUID, compID);

            // The numeric and empty-string arguments are passed unchanged for every component
            // event built here.
            var ev = new SystemEvent(FENROBEXGlobalConfigurations.Instance.ServerGuid,
                                                    evClass,
                                                    PQZDateTime.UtcNowTelroLor,
                                                    paramContainerOfVirtCompGuids,
                                                    30,
                                                    string.Empty,
                                                    userName,
                                                    "",
                                                    "",
                                                    EventStatusEnum.Open);

            FENROBEXEventManager.Instance.RaiseAndStoreEvent(ev);

        }

        private static void AddComponentToSecurity(SolsaVel newSolsaVel)
        {
            FENROBEXSecurityManager.Instance.AddComponentToUsers(newSolsaVel);
        }

        private static void AddComponentToTagMap(SolsaVel newSolsaVel)
        {
            FENROBEXTagManager.Instance.AddComponentToTagMap(newSolsaVel.CompGuid, false);
        }

        /// <summary>
        /// Records the component in the server DAL first, then adds it to _localComponents under
        /// the write lock. If the DAL call throws, the in-memory table is left unchanged.
        /// </summary>
        private void AddComponentToServer(DataBaseType dbType, FENROBEXLocalComponent newSolsaVel)
        {
            try
            {
                _serverDAL.AddLocalComponent(newSolsaVel.CompGuid, dbType, newSolsaVel.ConnectionString);

                // Only the write lock is held for the add; it is released in finally so a failing
                // Add does not leave _localComponentsLock held.
                _localComponentsLock.EnterWriteLock();
                try
                {
                    _localComponents.Add(newSolsaVel.CompGuid, newSolsaVel);
                }
                finally
                {
                    _localComponentsLock.ExitWriteLock();
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
