-- 3.3.0 keeps job settings as named, typed rows instead of the serialized JobData blob. The tables
-- are made here; the code step UpgradeJobData then moves each job's settings into them.
IF OBJECT_ID(N'[dbo].[Scd_JobParameters]', N'U') IS NULL
CREATE TABLE [dbo].[Scd_JobParameters] (
    [JobName] [nvarchar](200) NOT NULL,
    [ParameterName] [nvarchar](255) NOT NULL,
    [ParameterType] [nvarchar](50) NOT NULL,
    [ParameterValue] [nvarchar](max) NULL,
    CONSTRAINT [PK_Scd_JobParameters] PRIMARY KEY CLUSTERED ([JobName] ASC, [ParameterName] ASC)
)
GO
IF OBJECT_ID(N'[dbo].[EvTrig_JobParameters]', N'U') IS NULL
CREATE TABLE [dbo].[EvTrig_JobParameters] (
    [JobName] [nvarchar](200) NOT NULL,
    [ParameterName] [nvarchar](255) NOT NULL,
    [ParameterType] [nvarchar](50) NOT NULL,
    [ParameterValue] [nvarchar](max) NULL,
    CONSTRAINT [PK_EvTrig_JobParameters] PRIMARY KEY CLUSTERED ([JobName] ASC, [ParameterName] ASC)
)
GO
