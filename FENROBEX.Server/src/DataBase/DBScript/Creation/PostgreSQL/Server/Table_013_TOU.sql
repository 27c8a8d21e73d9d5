-- Time-of-use information per PQZ ID (InsertOrUpdateTOU's ON CONFLICT DO NOTHING relies on the key on ID).
CREATE TABLE TOU (
    ID TEXT PRIMARY KEY,
    TOUInfo TEXT
);
GO
