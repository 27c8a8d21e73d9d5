-- The component's system events (start time in ticks); InsertEvent writes the columns without naming them, in this order.
CREATE TABLE Ev_SystemEvents (
    ID BIGINT,
    StartTime BIGINT,
    Severity SMALLINT,
    Additional_Data TEXT
);
GO
