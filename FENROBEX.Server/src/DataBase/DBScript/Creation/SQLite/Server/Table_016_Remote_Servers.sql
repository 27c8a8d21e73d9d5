-- Remote servers; read by position: GUID, URI, UserName, Password.
CREATE TABLE Remote_Servers (
    GUID TEXT PRIMARY KEY,
    URI TEXT NOT NULL,
    UserName TEXT,
    Password TEXT
);
GO
