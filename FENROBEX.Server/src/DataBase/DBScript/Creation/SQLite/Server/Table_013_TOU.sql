-- Time-of-use information per PQZ ID (InsertOrUpdateTOU relies on ID being unique).
CREATE TABLE TOU (
    ID TEXT PRIMARY KEY,
    TOUInfo TEXT
);
GO
