-- The component's power-quality events: times and duration in ticks, up to four channels, three feeders and three
-- networks, the voltage and current phases as bytes, and for an aggregated event the IDs it joins (comma-separated).
CREATE TABLE Ev_PQEvents (
    ID INTEGER PRIMARY KEY,
    StartTime INTEGER,
    EndTime INTEGER,
    Duration INTEGER,
    Event_Configuration_ID INTEGER,
    UserTag INTEGER,
    Severity INTEGER,
    Value REAL,
    Deviation REAL,
    ActivateThreshold REAL,
    CH_a INTEGER, CH_b INTEGER, CH_c INTEGER, CH_d INTEGER,
    Feeder_a INTEGER, Feeder_b INTEGER, Feeder_c INTEGER,
    Network_a INTEGER, Network_b INTEGER, Network_c INTEGER,
    VoltagePhases INTEGER,
    CurrentPhases INTEGER,
    IsAggregated INTEGER,
    IDSet TEXT,
    Additional_Data TEXT
);
GO
