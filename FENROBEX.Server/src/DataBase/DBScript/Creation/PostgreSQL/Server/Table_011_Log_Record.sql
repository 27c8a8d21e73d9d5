-- Log entries; their optional details go to Log_Data under the same ID (lastval()).
CREATE TABLE Log_Record (
    ID BIGSERIAL PRIMARY KEY,
    LevelType SMALLINT NOT NULL,
    Message TEXT,
    KeyWordTag SMALLINT,
    Owner TEXT,
    LogTime BIGINT NOT NULL
);
CREATE INDEX IX_Log_Record_LogTime ON Log_Record (LogTime);
GO
