-- The explore-event configurations (XML) and whether each is enabled; the ID is read back as the configuration's ID.
CREATE TABLE EventsConfiguration (
    ID SERIAL PRIMARY KEY,
    EventType TEXT,
    XMLConfiguration TEXT,
    IsEnable BOOLEAN
);
GO
