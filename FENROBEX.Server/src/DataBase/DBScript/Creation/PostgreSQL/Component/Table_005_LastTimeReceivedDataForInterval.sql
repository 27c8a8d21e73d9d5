-- The end time (ticks) of the last data fetched per fetching interval and fetch type; InsertHistoricalDataLastTimeInInterval
-- updates the row and relies on the key in its ON CONFLICT DO NOTHING.
CREATE TABLE LastTimeReceivedDataForInterval (
    TimeInterval DOUBLE PRECISION NOT NULL,
    EndTime BIGINT,
    FetchType INTEGER NOT NULL,
    PRIMARY KEY (TimeInterval, FetchType)
);
GO
