-- The component's log entries (time in ticks); their optional details go to Log_Data under the same ID (lastval()).
CREATE TABLE Log_Record (
    ID BIGSERIAL PRIMARY KEY,
    LevelType SMALLINT,
    Message TEXT,
    KeyWordTag SMALLINT,
    Owner TEXT,
    LogTime BIGINT
);
GO
