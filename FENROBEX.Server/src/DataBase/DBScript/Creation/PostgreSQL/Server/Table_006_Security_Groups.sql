-- Groups; GetGroup reads SELECT * by position: ID, GroupName, Permissions, Priority.
CREATE TABLE Security_Groups (
    ID TEXT PRIMARY KEY,
    GroupName TEXT NOT NULL,
    Permissions TEXT NOT NULL,
    Priority INTEGER
);
GO
