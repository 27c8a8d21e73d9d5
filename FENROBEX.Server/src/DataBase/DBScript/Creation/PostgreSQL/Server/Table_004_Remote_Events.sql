-- The last event ID received from each remote source (InsertRemoteEvent writes Guid, LastEventID in this order).
CREATE TABLE Remote_Events (
    Guid TEXT PRIMARY KEY,
    LastEventID BIGINT NOT NULL
);
GO
