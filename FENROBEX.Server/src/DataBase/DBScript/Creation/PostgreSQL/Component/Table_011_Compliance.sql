-- Compliance results per compliance, time range (ticks) and measuring point; InsertOrUpdateCompliance writes the columns
-- without naming them, in this order, and relies on the key in its ON CONFLICT (...) DO NOTHING.
CREATE TABLE Compliance (
    ComplianceName TEXT NOT NULL,
    StartTime BIGINT NOT NULL,
    EndTime BIGINT NOT NULL,
    Source INTEGER NOT NULL,
    Feeder INTEGER NOT NULL,
    Network INTEGER NOT NULL,
    XMLOnlyChapterSummary TEXT,
    XMLFullSummary BYTEA,
    PRIMARY KEY (ComplianceName, StartTime, EndTime, Source, Feeder, Network)
);
GO
