-- Registers the PelleVo CLR procedures in SQL Server, which hosts them.
-- Run with: sqlcmd -S <server> -d master -v AssemblyPath="<folder>\PelleVo.dll" -i PelleVo.sql
-- UNSAFE because the procedures read the registry and start the backup script.
EXEC sp_configure 'clr enabled', 1;
RECONFIGURE;
GO
CREATE ASSEMBLY [PelleVo] FROM N'$(AssemblyPath)' WITH PERMISSION_SET = UNSAFE;
GO
CREATE PROCEDURE [dbo].[Backup] @databaseName NVARCHAR(4000), @backupType NVARCHAR(4000), @syncMode INT
AS EXTERNAL NAME [PelleVo].[PelleVo.PelleVo].[Backup];
GO
CREATE PROCEDURE [dbo].[BackupAllDbs] @backupType NVARCHAR(4000)
AS EXTERNAL NAME [PelleVo].[PelleVo.PelleVo].[BackupAllDbs];
GO
CREATE PROCEDURE [dbo].[BackupDbs] @inputFile NVARCHAR(4000), @backupType NVARCHAR(4000)
AS EXTERNAL NAME [PelleVo].[PelleVo.PelleVo].[BackupDbs];
GO
