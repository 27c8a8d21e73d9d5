-- One row per stored chunk of binary data (times in ticks); the data tables the DAL creates refer to its TimeID, the
-- new TimeIDs are read through MAX(TimeID). A recalculation takes its time ranges from the valid rows.
CREATE TABLE Binary_Index (
    TimeID SERIAL PRIMARY KEY,
    StartTime BIGINT NOT NULL,
    EndTime BIGINT NOT NULL,
    NumberOfCycles INTEGER,
    Quality TEXT,
    IsValid BOOLEAN NOT NULL
);
GO
