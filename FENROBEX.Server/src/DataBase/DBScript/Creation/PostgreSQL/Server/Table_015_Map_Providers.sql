-- Map providers (InsertMapProvider writes Map_Code, Status as True/False, License in this order).
CREATE TABLE Map_Providers (
    Map_Code TEXT PRIMARY KEY,
    Status BOOLEAN NOT NULL,
    License TEXT
);
GO
