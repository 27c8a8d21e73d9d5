-- The site's components (nodes and servers it syncs with) and their parameters, as FENROBEX.Site.DAL
-- reads and writes them.
CREATE TABLE [dbo].[Comp_Components] (
    [ID] [int] IDENTITY(1,1) NOT NULL,
    [PhysicalName] [nvarchar](255) NOT NULL,
    [Description] [nvarchar](1024) NULL,
    [ComponentType] [int] NOT NULL DEFAULT (0),
    [URL] [nvarchar](1024) NULL,
    [Path] [nvarchar](1024) NULL,
    [Status] [int] NOT NULL DEFAULT (1),
    [LastConnection] [datetime] NULL,
    [LastSync] [datetime] NULL,
    [Deleted] [bit] NOT NULL DEFAULT (0),
    CONSTRAINT [PK_Comp_Components] PRIMARY KEY CLUSTERED ([ID] ASC),
    CONSTRAINT [IX_Comp_Components_PhysicalName] UNIQUE ([PhysicalName])
)
GO
CREATE TABLE [dbo].[Comp_ComponentParams] (
    [ComponentID] [int] NOT NULL,
    [ParamName] [nvarchar](255) NOT NULL,
    [ParamValue] [nvarchar](4000) NULL,
    CONSTRAINT [PK_Comp_ComponentParams] PRIMARY KEY CLUSTERED ([ComponentID] ASC, [ParamName] ASC),
    CONSTRAINT [FK_Comp_ComponentParams_Comp_Components] FOREIGN KEY ([ComponentID]) REFERENCES [dbo].[Comp_Components] ([ID]) ON DELETE CASCADE
)
GO
-- Adds a component, or updates the one with this name; only the values passed are changed.
-- Returns the component's ID.
CREATE PROCEDURE [dbo].[Comp_Components_INSERT]
    @PhysicalName nvarchar(255),
    @Description nvarchar(1024) = NULL,
    @ComponentType int = NULL,
    @URL nvarchar(1024) = NULL,
    @Path nvarchar(1024) = NULL,
    @Status int = NULL,
    @LastConnection datetime = NULL,
    @LastSync datetime = NULL
AS
BEGIN
    DECLARE @ID int
    SELECT @ID = [ID] FROM [dbo].[Comp_Components] WHERE [PhysicalName] = @PhysicalName
    IF @ID IS NULL
    BEGIN
        INSERT INTO [dbo].[Comp_Components] ([PhysicalName], [Description], [ComponentType], [URL], [Path], [Status], [LastConnection], [LastSync])
        VALUES (@PhysicalName, @Description, ISNULL(@ComponentType, 0), @URL, @Path, ISNULL(@Status, 1), @LastConnection, @LastSync)
        SET @ID = SCOPE_IDENTITY()
    END
    ELSE
        UPDATE [dbo].[Comp_Components] SET
            [Description] = ISNULL(@Description, [Description]),
            [ComponentType] = ISNULL(@ComponentType, [ComponentType]),
            [URL] = ISNULL(@URL, [URL]),
            [Path] = ISNULL(@Path, [Path]),
            [Status] = ISNULL(@Status, [Status]),
            [LastConnection] = ISNULL(@LastConnection, [LastConnection]),
            [LastSync] = ISNULL(@LastSync, [LastSync]),
            [Deleted] = 0
        WHERE [ID] = @ID
    RETURN @ID
END
GO
-- Marks the component deleted and drops its parameters.
CREATE PROCEDURE [dbo].[Comp_Components_DELETE]
    @PhysicalName nvarchar(255)
AS
BEGIN
    DELETE FROM [dbo].[Comp_ComponentParams]
    WHERE [ComponentID] IN (SELECT [ID] FROM [dbo].[Comp_Components] WHERE [PhysicalName] = @PhysicalName)
    UPDATE [dbo].[Comp_Components] SET [Deleted] = 1 WHERE [PhysicalName] = @PhysicalName
END
GO
CREATE PROCEDURE [dbo].[Comp_Components_GET]
    @PhysicalName nvarchar(255) = NULL,
    @ComponentType int = NULL,
    @IgnoreDeleted bit = 0
AS
BEGIN
    SET NOCOUNT ON;
    SELECT [ID], [PhysicalName], [URL], [Path], [Status], [Description], [ComponentType], [LastConnection], [LastSync]
    FROM [dbo].[Comp_Components]
    WHERE (@PhysicalName IS NULL OR [PhysicalName] = @PhysicalName)
      AND (@ComponentType IS NULL OR [ComponentType] = @ComponentType)
      AND (@IgnoreDeleted = 0 OR [Deleted] = 0)
END
GO
-- Adds or replaces one parameter of a component.
CREATE PROCEDURE [dbo].[Comp_ComponentParam_INSERT]
    @ComponentID int,
    @ParamName nvarchar(255),
    @ParamValue nvarchar(4000)
AS
BEGIN
    UPDATE [dbo].[Comp_ComponentParams] SET [ParamValue] = @ParamValue WHERE [ComponentID] = @ComponentID AND [ParamName] = @ParamName
    IF @@ROWCOUNT = 0
        INSERT INTO [dbo].[Comp_ComponentParams] ([ComponentID], [ParamName], [ParamValue]) VALUES (@ComponentID, @ParamName, @ParamValue)
END
GO
-- @ComponentIDs is a comma-separated list of component IDs, e.g. '3,7,12'.
CREATE PROCEDURE [dbo].[Comp_ComponentParams_GET]
    @ComponentIDs nvarchar(4000)
AS
BEGIN
    SET NOCOUNT ON;
    SELECT [ComponentID], [ParamName], [ParamValue]
    FROM [dbo].[Comp_ComponentParams]
    WHERE ',' + @ComponentIDs + ',' LIKE '%,' + CAST([ComponentID] AS nvarchar(20)) + ',%'
END
GO
