-- 4.1.0 switches supported parameters on and off by data coordinator setting. The column and the
-- procedure are made here; the code step Upgrade_SupportedParameters then calls the procedure.
IF COL_LENGTH(N'[dbo].[Sig_SupportedParameters]', N'ParamsGroup') IS NULL
    ALTER TABLE [dbo].[Sig_SupportedParameters] ADD [ParamsGroup] [nvarchar](255) NULL
GO
IF OBJECT_ID(N'[dbo].[Sig_Summary_Update_SupportedParams_Status]', N'P') IS NOT NULL
    DROP PROCEDURE [dbo].[Sig_Summary_Update_SupportedParams_Status]
GO
CREATE PROCEDURE [dbo].[Sig_Summary_Update_SupportedParams_Status]
    @ParamGroup nvarchar(255),
    @Status int
AS
BEGIN
    UPDATE [dbo].[Sig_SupportedParameters] SET [Enabled] = @Status WHERE [ParamsGroup] = @ParamGroup
END
GO
