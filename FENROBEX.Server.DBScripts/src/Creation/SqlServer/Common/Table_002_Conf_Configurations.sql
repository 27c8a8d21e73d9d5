-- Name/value settings read and written by FENROBEX.DAL's Configuration and by the upgrade steps.
CREATE TABLE [dbo].[Conf_Configurations] (
    [conf_name] [nvarchar](255) NOT NULL,
    [conf_value] [nvarchar](max) NULL,
    CONSTRAINT [PK_Conf_Configurations] PRIMARY KEY CLUSTERED ([conf_name] ASC)
)
GO
CREATE PROCEDURE [dbo].[Conf_Configurations_Get]
    @ConfName nvarchar(255)
AS
BEGIN
    SET NOCOUNT ON;
    SELECT [conf_name], [conf_value] FROM [dbo].[Conf_Configurations] WHERE [conf_name] = @ConfName
END
GO
CREATE PROCEDURE [dbo].[Conf_Configurations_GetAll]
AS
BEGIN
    SET NOCOUNT ON;
    SELECT [conf_name], [conf_value] FROM [dbo].[Conf_Configurations]
END
GO
-- Inserts or replaces one setting; the caller counts the write as done when a row is affected.
CREATE PROCEDURE [dbo].[Conf_Configurations_Set]
    @ConfName nvarchar(255),
    @ConfValue nvarchar(max)
AS
BEGIN
    UPDATE [dbo].[Conf_Configurations] SET [conf_value] = @ConfValue WHERE [conf_name] = @ConfName
    IF @@ROWCOUNT = 0
        INSERT INTO [dbo].[Conf_Configurations] ([conf_name], [conf_value]) VALUES (@ConfName, @ConfValue)
END
GO
CREATE PROCEDURE [dbo].[Conf_Configurations_Delete]
    @ConfName nvarchar(255)
AS
BEGIN
    DELETE FROM [dbo].[Conf_Configurations] WHERE [conf_name] = @ConfName
END
GO
