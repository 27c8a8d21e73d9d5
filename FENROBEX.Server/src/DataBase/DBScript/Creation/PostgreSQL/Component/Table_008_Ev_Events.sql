-- The component's events: every event's base row; its ID (from the sequence) is shared by the row of its kind in
-- Ev_SystemEvents or Ev_PQEvents, which InsertEvent adds through lastval().
CREATE TABLE Ev_Events (
    ID BIGSERIAL PRIMARY KEY,
    DeviceID BIGINT,
    Class INTEGER,
    EventStatus SMALLINT,
    GeneratedBy TEXT,
    Note TEXT,
    Attachments TEXT,
    IsMasked BOOLEAN
);
GO
