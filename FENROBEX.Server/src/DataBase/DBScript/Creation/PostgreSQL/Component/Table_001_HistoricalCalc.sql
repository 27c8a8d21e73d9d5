-- Time ranges waiting for the history calculation (times in ticks), per resolution and recalc group, with their
-- CalcEnum status (the row layout of PQSSQLComponentDAL's bulk insert); InsertNewRecordForCalculation relies on the
-- key in its ON CONFLICT DO NOTHING.
CREATE TABLE HistoricalCalc (
    StartTime BIGINT NOT NULL,
    EndTime BIGINT NOT NULL,
    Status SMALLINT,
    Resolution SMALLINT,
    RecalcGroup SMALLINT,
    PRIMARY KEY (StartTime, EndTime, Resolution, RecalcGroup)
);
GO
