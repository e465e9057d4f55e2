// Stand-in for Analysis Services' management library (AMO, Microsoft.AnalysisServices): the major
// objects, collections and backup/restore descriptions that 071_LorroRix reads and fills in.
using System;
using System.Collections.Generic;

namespace Microsoft.AnalysisServices
{
    public class DatabaseCollection : List<Database>
    {
        /// <summary>
        /// The string indexer below matches Database.Name, ignoring case, and gives null when
        /// nothing matches. AMO's string indexer on its collections looks objects up by ID instead.
        /// </summary>
        public Database FindByName(string name)
        {
            return Find(database => string.Equals(database.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public Database this[string name] { get { return FindByName(name); } }
    }
    /// <summary>
    /// These collections are plain lists, so adding an object leaves its Parent or ParentCube null
    /// unless the caller sets it. AMO's collections set the parent on Add.
    /// </summary>
    public class CubeCollection : List<Cube> { }
    public class MeasureGroupCollection : List<MeasureGroup> { }
    public class PartitionCollection : List<Partition> { }
    public class RoleCollection : List<Role> { }
    public class RoleMemberCollection : List<RoleMember> { }

    public class Database
    {
        public string Name;
        public DateTime CreatedTimestamp;
        public CubeCollection Cubes = new CubeCollection();

        /// <summary>
        /// This stub's Backup always throws NotSupportedException. AMO's Database.Backup sends the
        /// backup command to the connected server.
        /// </summary>
        public void Backup(BackupInfo backupInfo)
        {
            throw new NotSupportedException("Backup needs an open XMLA session.");
        }
    }

    public class Cube
    {
        public string Name;
        public string StorageLocation;
        public Database Parent;
        public MeasureGroupCollection MeasureGroups = new MeasureGroupCollection();
    }

    public class MeasureGroup
    {
        public string Name;
        public PartitionCollection Partitions = new PartitionCollection();
    }

    public class Partition
    {
        public string Name;
        public string StorageLocation;
        public string RemoteDataSourceID;
        public DataSource DataSource;
        public DataSource RemoteDataSource;
        public Cube ParentCube;
        public MeasureGroup Parent;
    }

    public class ImpersonationInfo
    {
        public string Account;
        public string Password;
    }

    public class DataSource
    {
        public string Name;
        public string ConnectionString;
        public ImpersonationInfo ImpersonationInfo;
        public Server ParentServer;
    }

    public class Role
    {
        public string Name;
        public RoleMemberCollection Members = new RoleMemberCollection();
    }

    public class RoleMember
    {
        public string Name;
    }

    public class BackupLocation
    {
        public string File;
        public string DataSourceID;
    }

    public class BackupInfo
    {
        public string File;
        public bool AllowOverwrite;
        public bool BackupRemotePartitions;
        public BackupLocation[] Locations;
        public bool ApplyCompression;
        public string Password;

        public BackupInfo(string file, bool allowOverwrite, bool backupRemotePartitions, BackupLocation[] locations, bool applyCompression)
        {
            File = file;
            AllowOverwrite = allowOverwrite;
            BackupRemotePartitions = backupRemotePartitions;
            Locations = locations;
            ApplyCompression = applyCompression;
        }
    }

    public class RestoreFolder
    {
        public string Original;
        public string New;
    }

    public class RestoreLocation
    {
        public string File;
        public string DataSourceID;
        public string ConnectionString;
        public List<RestoreFolder> Folders = new List<RestoreFolder>();
    }

    public enum RestoreSecurity { CopyAll, SkipMembership, IgnoreSecurity }

    public class RestoreInfo
    {
        public string File;
        public string DatabaseName;
        public bool AllowOverwrite;
        public string Password;
        public RestoreSecurity Security;
        public RestoreLocation[] Locations;

        public RestoreInfo() { }

        public RestoreInfo(string file, string databaseName, bool allowOverwrite, RestoreLocation[] locations)
        {
            File = file;
            DatabaseName = databaseName;
            AllowOverwrite = allowOverwrite;
            Locations = locations;
        }
    }
}
