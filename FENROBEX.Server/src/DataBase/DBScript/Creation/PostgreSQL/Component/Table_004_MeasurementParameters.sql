-- The parameters of the unit type and how each is fetched (ParameterOfUnit; enums by value, periods in the unit of the
-- fetch settings); InsertParameters relies on the key in its ON CONFLICT (Parameter,Quantity,Interval) DO NOTHING.
CREATE TABLE MeasurementParameters (
    Parameter TEXT NOT NULL,
    Quantity SMALLINT NOT NULL,
    Interval TEXT NOT NULL,
    SupportInstant SMALLINT,
    SupportFetchingMethod SMALLINT,
    FetchDataMethodFlag SMALLINT,
    FetchingPeriod REAL,
    FetchingHistoricalPeriod REAL,
    Resolution_2 BOOLEAN,
    Resolution_3 BOOLEAN,
    SupportChannelType SMALLINT,
    FENROBEXType SMALLINT,
    Details TEXT,
    PRIMARY KEY (Parameter, Quantity, Interval)
);
GO
