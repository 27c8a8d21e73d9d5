-- Electric diagrams (INSERT ... ON CONFLICT (ID) DO UPDATE).
CREATE TABLE Electric_Diagrams (
    ID TEXT PRIMARY KEY,
    Name TEXT,
    Type TEXT,
    FilePath TEXT
);
GO
