-- The component's system events (start time in ticks); InsertEvent writes the columns without naming them, in this order.
CREATE TABLE Ev_SystemEvents (
    ID INTEGER,
    StartTime INTEGER,
    Severity INTEGER,
    Additional_Data TEXT
);
GO
