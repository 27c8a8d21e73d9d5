-- The last event ID received from each remote source (InsertRemoteEvent writes Guid, LastEventID in this order).
CREATE TABLE Remote_Events (
    Guid TEXT PRIMARY KEY,
    LastEventID INTEGER NOT NULL
);
GO
