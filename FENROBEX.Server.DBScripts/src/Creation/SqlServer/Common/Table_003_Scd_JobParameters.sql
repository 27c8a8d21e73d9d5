-- Job details and their named, typed parameters (FENROBEX.DAL's scheduler job store). The
-- parameter tables keep JobName, ParameterName, ParameterType, ParameterValue in this order:
-- the job store reads the last three by position.
CREATE TABLE [dbo].[Scd_JobDetails] (
    [JobName] [nvarchar](200) NOT NULL,
    [JobGroup] [nvarchar](200) NOT NULL,
    [Description] [nvarchar](250) NULL,
    [JobClassName] [nvarchar](250) NOT NULL,
    [IsDurable] [bit] NOT NULL,
    [IsVolatile] [bit] NOT NULL,
    [IsStateful] [bit] NOT NULL,
    [RequestsRecovery] [bit] NOT NULL,
    [JobData] [varbinary](max) NULL,
    CONSTRAINT [PK_Scd_JobDetails] PRIMARY KEY CLUSTERED ([JobName] ASC, [JobGroup] ASC)
)
GO
CREATE TABLE [dbo].[Scd_JobParameters] (
    [JobName] [nvarchar](200) NOT NULL,
    [ParameterName] [nvarchar](255) NOT NULL,
    [ParameterType] [nvarchar](50) NOT NULL,
    [ParameterValue] [nvarchar](max) NULL,
    CONSTRAINT [PK_Scd_JobParameters] PRIMARY KEY CLUSTERED ([JobName] ASC, [ParameterName] ASC)
)
GO
CREATE TABLE [dbo].[EvTrig_JobParameters] (
    [JobName] [nvarchar](200) NOT NULL,
    [ParameterName] [nvarchar](255) NOT NULL,
    [ParameterType] [nvarchar](50) NOT NULL,
    [ParameterValue] [nvarchar](max) NULL,
    CONSTRAINT [PK_EvTrig_JobParameters] PRIMARY KEY CLUSTERED ([JobName] ASC, [ParameterName] ASC)
)
GO
