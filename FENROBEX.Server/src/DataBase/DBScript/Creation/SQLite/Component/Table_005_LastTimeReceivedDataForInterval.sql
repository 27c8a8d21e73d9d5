-- The end time (ticks) of the last data fetched per fetching interval and fetch type; InsertHistoricalDataLastTimeInInterval
-- updates the row and relies on the key in its INSERT OR IGNORE.
CREATE TABLE LastTimeReceivedDataForInterval (
    TimeInterval REAL NOT NULL,
    EndTime INTEGER,
    FetchType INTEGER NOT NULL,
    PRIMARY KEY (TimeInterval, FetchType)
);
GO
