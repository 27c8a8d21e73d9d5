-- Line diagram images (INSERT OR REPLACE by ID).
CREATE TABLE Line_Diagrams (
    ID TEXT PRIMARY KEY,
    Name TEXT,
    Type TEXT,
    FilePath TEXT
);
GO
