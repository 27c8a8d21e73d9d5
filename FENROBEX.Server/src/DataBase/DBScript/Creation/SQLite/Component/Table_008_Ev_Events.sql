-- The component's events: every event's base row; its ID (the rowid) is shared by the row of its kind in Ev_SystemEvents
-- or Ev_PQEvents, which InsertEvent adds through last_insert_rowid().
CREATE TABLE Ev_Events (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    DeviceID INTEGER,
    Class INTEGER,
    EventStatus INTEGER,
    GeneratedBy TEXT,
    Note TEXT,
    Attachments TEXT,
    IsMasked INTEGER
);
GO
