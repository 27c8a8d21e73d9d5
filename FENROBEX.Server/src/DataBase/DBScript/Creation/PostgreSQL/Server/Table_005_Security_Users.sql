-- Users; GetUser reads SELECT * by position: ID, UserName, Password, Salt, Permissions, Mail, Priority.
-- InsertUser's ON CONFLICT DO NOTHING relies on the key on ID.
CREATE TABLE Security_Users (
    ID TEXT PRIMARY KEY,
    UserName TEXT NOT NULL,
    Password TEXT NOT NULL,
    Salt TEXT NOT NULL,
    Permissions TEXT NOT NULL,
    Mail TEXT,
    Priority INTEGER
);
GO
