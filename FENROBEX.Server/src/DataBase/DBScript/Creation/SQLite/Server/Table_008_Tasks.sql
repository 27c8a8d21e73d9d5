-- Task definitions; InsertTask writes every column without naming them, in this order.
CREATE TABLE Tasks (
    ID TEXT PRIMARY KEY,
    Name TEXT,
    Task_Code TEXT,
    Task_Version TEXT,
    Trigger_Type TEXT,
    Trigger_Conf TEXT,
    Components_Conf TEXT,
    RequiredNotifications TEXT,
    Task_Conf TEXT,
    Task_Type TEXT,
    Last_Status TEXT,
    Is_Inner_Task INTEGER
);
GO
