-- System events; InsertEvent writes the columns without naming them, in this order.
CREATE TABLE Ev_SystemEvents (
    ID INTEGER PRIMARY KEY,
    StartTime INTEGER NOT NULL,
    Severity INTEGER NOT NULL,
    Additional_Data TEXT
);
CREATE INDEX IX_Ev_SystemEvents_StartTime ON Ev_SystemEvents (StartTime);
GO
