-- One row per stored chunk of binary data (times in ticks); the data tables the DAL creates refer to its TimeID, the
-- new TimeID is read through last_insert_rowid(). A recalculation takes its time ranges from the valid rows.
CREATE TABLE Binary_Index (
    TimeID INTEGER PRIMARY KEY AUTOINCREMENT,
    StartTime INTEGER NOT NULL,
    EndTime INTEGER NOT NULL,
    NumberOfCycles INTEGER,
    Quality TEXT,
    IsValid INTEGER NOT NULL
);
GO
