-- Parameter names and their numeric IDs; the summary tables refer to a parameter by ParamID.
CREATE TABLE [dbo].[Dat_Params] (
    [ParamID] [int] IDENTITY(1,1) NOT NULL,
    [ParamName] [nvarchar](255) NOT NULL,
    CONSTRAINT [PK_Dat_Params] PRIMARY KEY CLUSTERED ([ParamID] ASC),
    CONSTRAINT [IX_Dat_Params_ParamName] UNIQUE ([ParamName])
)
GO
