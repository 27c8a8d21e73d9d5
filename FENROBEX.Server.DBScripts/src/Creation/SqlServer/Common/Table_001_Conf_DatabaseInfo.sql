-- Schema version of the database. DataAgent.GetDatabaseVersion calls spDatabaseInfo_GET and reads
-- the version from its fourth column ("Version"); the newest row holds the current version.
CREATE TABLE [dbo].[Conf_DatabaseInfo] (
    [RowID] [int] IDENTITY(1,1) NOT NULL,
    [DatabaseName] [nvarchar](255) NULL,
    [UpdateTime] [datetime] NOT NULL DEFAULT (GETUTCDATE()),
    [Version] [nvarchar](50) NOT NULL,
    CONSTRAINT [PK_Conf_DatabaseInfo] PRIMARY KEY CLUSTERED ([RowID] ASC)
)
GO
CREATE PROCEDURE [dbo].[spDatabaseInfo_GET]
AS
BEGIN
    SET NOCOUNT ON;
    SELECT TOP 1 [RowID], [DatabaseName], [UpdateTime], [Version]
    FROM [dbo].[Conf_DatabaseInfo]
    ORDER BY [RowID] DESC
END
GO
