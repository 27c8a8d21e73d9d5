-- Time ranges waiting for the history calculation (times in ticks), per resolution and recalc group, with their
-- CalcEnum status; the layout of the upgrade item 1.0.0.6 -> 1.0.0.7 (UpdateInBase10MINTables). InsertNewRecordForCalculation
-- relies on the key in its INSERT OR IGNORE.
CREATE TABLE HistoricalCalc (
    StartTime INTEGER NOT NULL,
    EndTime INTEGER NOT NULL,
    Status INTEGER,
    Resolution INTEGER,
    RecalcGroup INTEGER,
    PRIMARY KEY (StartTime, EndTime, Resolution, RecalcGroup)
);
GO
