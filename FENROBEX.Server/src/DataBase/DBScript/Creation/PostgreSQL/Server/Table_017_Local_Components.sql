-- Components whose databases this server holds; read by position: GUID, DBType, ConnectionString (encrypted).
CREATE TABLE Local_Components (
    GUID TEXT PRIMARY KEY,
    DBType TEXT NOT NULL,
    ConnectionString TEXT
);
GO
