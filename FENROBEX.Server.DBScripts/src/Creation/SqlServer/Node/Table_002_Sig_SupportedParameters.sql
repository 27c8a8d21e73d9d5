-- The summary parameters a node computes. ParamsGroup is the data coordinator setting that
-- switches a parameter on or off (for example DATACOORDINATOR_COMPUTE_CLASS_A_CURRENT).
CREATE TABLE [dbo].[Sig_SupportedParameters] (
    [ParameterName] [nvarchar](255) NOT NULL,
    [SummaryColumn] [nvarchar](255) NOT NULL,
    [Group] [nvarchar](255) NOT NULL,
    [ParamsGroup] [nvarchar](255) NULL,
    [ClassID] [int] NOT NULL,
    [IndexType] [int] NOT NULL,
    [Enabled] [int] NOT NULL DEFAULT (0),
    CONSTRAINT [PK_Sig_SupportedParameters] PRIMARY KEY CLUSTERED ([ParameterName] ASC, [IndexType] ASC)
)
GO
CREATE PROCEDURE [dbo].[Sig_Summary_Update_SupportedParams_Status]
    @ParamGroup nvarchar(255),
    @Status int
AS
BEGIN
    UPDATE [dbo].[Sig_SupportedParameters] SET [Enabled] = @Status WHERE [ParamsGroup] = @ParamGroup
END
GO
