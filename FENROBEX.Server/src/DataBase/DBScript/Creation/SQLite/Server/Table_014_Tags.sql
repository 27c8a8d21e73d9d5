-- Tag configurations (AddTagConfiguration writes name and type in this order, once each).
CREATE TABLE Tags (
    ConfigurationName TEXT NOT NULL,
    ConfigurationType TEXT NOT NULL,
    PRIMARY KEY (ConfigurationName, ConfigurationType)
);
GO
