-- The component's power-quality events: times and duration in ticks, up to four channels, three feeders and three
-- networks, the voltage and current phases as bytes, and for an aggregated event the IDs it joins (comma-separated);
-- GetPQEvents groups by Ev_PQEvents.ID and selects the other columns, which the key allows.
CREATE TABLE Ev_PQEvents (
    ID BIGINT PRIMARY KEY,
    StartTime BIGINT,
    EndTime BIGINT,
    Duration BIGINT,
    Event_Configuration_ID INTEGER,
    UserTag SMALLINT,
    Severity SMALLINT,
    Value REAL,
    Deviation REAL,
    ActivateThreshold REAL,
    CH_a INTEGER, CH_b INTEGER, CH_c INTEGER, CH_d INTEGER,
    Feeder_a BIGINT, Feeder_b BIGINT, Feeder_c BIGINT,
    Network_a BIGINT, Network_b BIGINT, Network_c BIGINT,
    VoltagePhases SMALLINT,
    CurrentPhases SMALLINT,
    IsAggregated BOOLEAN,
    IDSet TEXT,
    Additional_Data TEXT
);
GO
