-- The parameters of the unit type and how each is fetched (ParameterOfUnit; flags 0/1, enums by value, periods in
-- the unit of the fetch settings); InsertParameters relies on the key in its INSERT OR IGNORE.
CREATE TABLE MeasurementParameters (
    Parameter TEXT NOT NULL,
    Quantity INTEGER NOT NULL,
    Interval TEXT NOT NULL,
    SupportInstant INTEGER,
    SupportFetchingMethod INTEGER,
    FetchDataMethodFlag INTEGER,
    FetchingPeriod REAL,
    FetchingHistoricalPeriod REAL,
    Resolution_2 INTEGER,
    Resolution_3 INTEGER,
    SupportChannelType INTEGER,
    FENROBEXType INTEGER,
    Details TEXT,
    PRIMARY KEY (Parameter, Quantity, Interval)
);
GO
