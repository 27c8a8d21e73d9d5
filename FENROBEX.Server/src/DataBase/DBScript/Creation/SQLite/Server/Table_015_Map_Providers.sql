-- Map providers (InsertMapProvider writes Map_Code, Status, License in this order).
CREATE TABLE Map_Providers (
    Map_Code TEXT PRIMARY KEY,
    Status INTEGER NOT NULL,
    License TEXT
);
GO
