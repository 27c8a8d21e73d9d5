-- The explore-event configurations (XML) and whether each is enabled (0/1); the ID is read back as the configuration's ID.
CREATE TABLE EventsConfiguration (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    EventType TEXT,
    XMLConfiguration TEXT,
    IsEnable INTEGER
);
GO
