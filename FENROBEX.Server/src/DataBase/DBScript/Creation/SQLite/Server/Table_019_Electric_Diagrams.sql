-- Electric diagrams (INSERT OR REPLACE by ID).
CREATE TABLE Electric_Diagrams (
    ID TEXT PRIMARY KEY,
    Name TEXT,
    Type TEXT,
    FilePath TEXT
);
GO
