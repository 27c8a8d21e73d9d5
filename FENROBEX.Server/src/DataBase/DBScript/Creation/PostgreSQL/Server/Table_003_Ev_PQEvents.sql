-- Power-quality events: times and duration in PQZ ticks, up to four channels, three feeders and three networks.
CREATE TABLE Ev_PQEvents (
    ID BIGINT PRIMARY KEY,
    StartTime BIGINT NOT NULL,
    EndTime BIGINT NOT NULL,
    Duration BIGINT NOT NULL,
    Event_Configuration_ID INTEGER NOT NULL,
    UserTag SMALLINT,
    Severity SMALLINT,
    Value REAL,
    Deviation REAL,
    CH_a INTEGER, CH_b INTEGER, CH_c INTEGER, CH_d INTEGER,
    Feeder_a BIGINT, Feeder_b BIGINT, Feeder_c BIGINT,
    Network_a BIGINT, Network_b BIGINT, Network_c BIGINT,
    Phases SMALLINT,
    Additional_Data TEXT
);
CREATE INDEX IX_Ev_PQEvents_StartTime ON Ev_PQEvents (StartTime, EndTime);
GO
