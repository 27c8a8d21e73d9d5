-- System events; InsertEvent writes the columns without naming them, in this order.
CREATE TABLE Ev_SystemEvents (
    ID BIGINT PRIMARY KEY,
    StartTime BIGINT NOT NULL,
    Severity SMALLINT NOT NULL,
    Additional_Data TEXT
);
CREATE INDEX IX_Ev_SystemEvents_StartTime ON Ev_SystemEvents (StartTime);
GO
