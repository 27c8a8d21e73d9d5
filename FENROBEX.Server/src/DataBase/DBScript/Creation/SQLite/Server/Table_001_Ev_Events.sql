-- Every event's base row; its ID (the rowid) is shared by the row of its kind in Ev_SystemEvents or
-- Ev_PQEvents, which InsertEvent adds through last_insert_rowid().
CREATE TABLE Ev_Events (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    DeviceID INTEGER NOT NULL,
    Class INTEGER NOT NULL,
    EventStatus INTEGER NOT NULL DEFAULT 0,
    GeneratedBy TEXT,
    Note TEXT,
    Attachments TEXT,
    IsMasked INTEGER NOT NULL DEFAULT 0
);
GO
