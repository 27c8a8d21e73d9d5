-- Line diagram images (INSERT ... ON CONFLICT (ID) DO UPDATE).
CREATE TABLE Line_Diagrams (
    ID TEXT PRIMARY KEY,
    Name TEXT,
    Type TEXT,
    FilePath TEXT
);
GO
