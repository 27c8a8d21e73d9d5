-- Files attached to a task result.
CREATE TABLE Tasks_Results_Attach (
    ResultID INTEGER NOT NULL,
    AttachFullName TEXT,
    AttachType TEXT,
    AttachComponentsList TEXT
);
CREATE INDEX IX_Tasks_Results_Attach_ResultID ON Tasks_Results_Attach (ResultID);
GO
