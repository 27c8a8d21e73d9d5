-- Compliance results per compliance, time range (ticks) and measuring point; InsertOrUpdateCompliance writes the columns
-- without naming them, in this order, and relies on the key in its INSERT OR IGNORE.
CREATE TABLE Compliance (
    ComplianceName TEXT NOT NULL,
    StartTime INTEGER NOT NULL,
    EndTime INTEGER NOT NULL,
    Source INTEGER NOT NULL,
    Feeder INTEGER NOT NULL,
    Network INTEGER NOT NULL,
    XMLOnlyChapterSummary TEXT,
    XMLFullSummary BLOB,
    PRIMARY KEY (ComplianceName, StartTime, EndTime, Source, Feeder, Network)
);
GO
