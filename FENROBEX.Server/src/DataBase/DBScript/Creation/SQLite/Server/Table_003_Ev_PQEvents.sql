-- Power-quality events: times and duration in PQZ ticks, up to four channels, three feeders and three networks.
CREATE TABLE Ev_PQEvents (
    ID INTEGER PRIMARY KEY,
    StartTime INTEGER NOT NULL,
    EndTime INTEGER NOT NULL,
    Duration INTEGER NOT NULL,
    Event_Configuration_ID INTEGER NOT NULL,
    UserTag INTEGER,
    Severity INTEGER,
    Value REAL,
    Deviation REAL,
    CH_a INTEGER, CH_b INTEGER, CH_c INTEGER, CH_d INTEGER,
    Feeder_a INTEGER, Feeder_b INTEGER, Feeder_c INTEGER,
    Network_a INTEGER, Network_b INTEGER, Network_c INTEGER,
    Phases INTEGER,
    Additional_Data TEXT
);
CREATE INDEX IX_Ev_PQEvents_StartTime ON Ev_PQEvents (StartTime, EndTime);
GO
