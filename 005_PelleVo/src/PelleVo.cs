/*
 * Provides SQL Server CLR stored procedures that back up one database, all databases but tempdb,
 * or the databases listed in a file, by running an external batch script once per database. Each
 * procedure asks the context connection for the server name and builds the script path from two
 * registry reads under the local machine hive: a base directory, and a script file name that has a
 * built-in default. Each database is then handed to BackupPrivate, which refuses shell
 * metacharacters, quotes arguments, runs the script hidden and relays its output and result
 * through SqlContext.Pipe. Exceptions are sent to the pipe as text instead of being raised to the
 * caller.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using Microsoft.SqlServer.Server;
using System.Text;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using System.Collections.Generic;


namespace PelleVo
{

    public class PelleVo
    {
        public const string GALAXY_REG_ROOT                 = @"SOFTWARE\PelveVel Systems\Galaxy";
        public const string EVENTMANAGERKEY                 = "EventManager";
        public const string DRARANOR                      = "DraraNo";
        public const string BASE                            = @"Base";
        public const string dBASEHOME                       = @"dBASEHOME";
        public const string GALAXYINSTANCE                  = @"Instance001";
        public const string SCRIPTNAME                      = "PridaRaUtility.bat";
        public const string MSSQLAGENT                      = @"MSSQLAgent";
        public const string CMDSCRIPTNAMEKEY                = "sScriptName";

        /// <summary>
        /// A string argument containing any of these is refused before a process starts, since each
        /// could change the command line the script receives; the double quote is included, so
        /// QuoteArgument's wrapping cannot be closed early by the value itself.
        /// </summary>
        private static readonly char[] ShellMetacharacters = { '&', '|', '<', '>', '^', '"', '%', '\r', '\n' };

        /// <summary>
        /// Any of these characters splits or changes a batch argument, so a value containing one is
        /// wrapped in double quotes by QuoteArgument.
        /// </summary>
        private static readonly char[] ArgumentDelimiters = { ' ', '\t', ',', ';', '=', '(', ')' };

        /// <summary>
        /// Backs up one database with the caller's sync mode; failures, including those from the
        /// server name query, are sent to the pipe rather than raised.
        /// </summary>
        [SqlProcedure()]
        public static void Backup(string databaseName, string backupType, int syncMode)
        {
            try
            {
                string serverName;
                // The context connection reuses the calling session, so the name returned is that
                // of the server running the procedure.
                using (SqlConnection conn = new SqlConnection("context connection=true"))
                {
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand(@"SELECT SERVERPROPERTY(N'ServerName')", conn))
                    {
                        serverName = (string)cmd.ExecuteScalar();
                    }
                }

                {
                    // The directory comes from GetGalaxyPath and the file name from GetScriptName,
                    // joined with a single backslash.
                    string scriptname = (GetGalaxyPath() + @"\" + GetScriptName());

                    BackupPrivate(serverName, databaseName, backupType, scriptname, syncMode);
                }
            }
            catch (Exception ex)
            {
                SqlContext.Pipe.Send(ex.ToString());
            }
        }

        private static bool HasShellMetacharacters(string value)
        {
            return value != null && value.IndexOfAny(ShellMetacharacters) >= 0;
        }

        /// <summary>
        /// Example: Sales stays Sales, Sales Data becomes "Sales Data" with quotes, and a null or
        /// empty value becomes a pair of empty quotes so its argument position is kept.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            if (string.IsNullOrEmpty(value) || value.IndexOfAny(ArgumentDelimiters) >= 0)
            {
                return "\"" + value + "\"";
            }
            return value;
        }

        /// <summary>
        /// Runs the script once for a database and reports the start, the script output and the
        /// result on the pipe; every exception is caught and sent as text, so callers never see it
        /// thrown.
        /// </summary>
        public static void BackupPrivate(string serverName, string databaseName, string backupType, string scriptName, int syncMode)
        {
            try
            {
                string sMessage = string.Format("Started backup of type {0} for database {1}", backupType, databaseName);
                SqlContext.Pipe.Send(sMessage);

                // Checked before any process starts; syncMode needs no check because it is an int.
                if (HasShellMetacharacters(serverName) || HasShellMetacharacters(databaseName) || HasShellMetacharacters(backupType))
                {
                    SqlContext.Pipe.Send("Backup arguments contain characters that are not allowed.");
                    return;
                }

                string sArgument;
                // Arguments go in the order server, backup type, database, sync mode; for example
                // SRV1, FULL, Sales Data and 1 give SRV1 FULL "Sales Data" 1.
                sArgument = string.Format("{0} {1} {2} {3}", QuoteArgument(serverName), QuoteArgument(backupType), QuoteArgument(databaseName), syncMode);


                ProcessStartInfo start = new ProcessStartInfo(scriptName);
                start.RedirectStandardOutput = true;
                start.WindowStyle = ProcessWindowStyle.Hidden;
                // Redirecting standard output requires UseShellExecute to be false, so the script
                // path is started directly rather than through the shell.
                start.UseShellExecute = false;
                start.Arguments = sArgument;

                Process script = Process.Start(start);


                StreamReader out_stream = script.StandardOutput;

                // Output is read to the end before waiting, because waiting first could block if
                // the script fills the pipe buffer and stalls on its next write.
                string output = out_stream.ReadToEnd();

                script.WaitForExit();

                if (script.HasExited)
                {
                    SqlContext.Pipe.Send(output);
                }

                // The exit code is the only failure signal taken from the script; its output has
                // already been relayed above either way.
                if (script.ExitCode != 0)
                {
                    sMessage = string.Format("Backup of type {0} for database {1} failed with exit code {2}.", backupType, databaseName, script.ExitCode);
                    SqlContext.Pipe.Send(sMessage);
                    return;
                }

                // Sent only when the script exited with code zero.
                sMessage = string.Format("Backup of type {0} for database {1} completed successfully.", backupType, databaseName);
                SqlContext.Pipe.Send(sMessage);
            }
            catch (Exception ex)
            {
                SqlContext.Pipe.Send(ex.ToString());
            }
        }


        /// <summary>
        /// Backs up every database returned by sp_databases except tempdb, always with sync mode 1.
        /// </summary>
        [SqlProcedure()]
        public static void BackupAllDbs(string backupType)
        {
            try
            {
                string serverName;
                List<string> dbList = new List<string>();

                using (SqlConnection conn = new SqlConnection("context connection=true"))
                {
                    conn.Open();
                    using (SqlCommand serverNameCmd = new SqlCommand(@"SELECT SERVERPROPERTY(N'ServerName')", conn))
                    {
                        serverName = (string)serverNameCmd.ExecuteScalar();
                    }

                  

                            // sp_databases gives the database name in its first column; the
                            // comparison ignores case, so tempdb in any casing is skipped.
                            using (SqlCommand dbNameCmd = new SqlCommand(@"EXEC sp_databases", conn))
                            {
                                SqlDataReader dbMeta = dbNameCmd.ExecuteReader();
                                while (dbMeta.Read())
                                {
                                    string value = dbMeta.GetString(0);
                                    if (String.Compare("TempDB", value, true) != 0)
                                    {
                                        dbList.Add(value);
                                    }
                                }
                            }

                   

                }
    

                 {
                        
       
                     string scriptName  = (GetGalaxyPath() + @"\" + GetScriptName());
                     // Names are collected first and the connection is closed before any script
                     // runs; each call has its own try block, so an exception escaping one
                     // database is reported and the rest still run.
                     foreach (string dbName in dbList)
                     {
                         try
                         {
                             BackupPrivate(serverName, dbName, backupType, scriptName, 1);
                         }
                         catch (Exception ex)
                         {
                             SqlContext.Pipe.Send(ex.ToString());
                         }
                     }

               
                }
            }
            catch (Exception ex)
            {
                SqlContext.Pipe.Send(ex.ToString());
            }
        }


        /// <summary>
        /// Backs up the databases named in a text file, one name per line, with sync mode 1; the
        /// path is opened by the server process, so it must be reachable from the server.
        /// </summary>
        [SqlProcedure()]
        public static void BackupDbs(string inputFile, string backupType)
        {
            try
            {
                string serverName;
                List<string> dbList = new List<string>();

                using (SqlConnection conn = new SqlConnection("context connection=true"))
                {
                    conn.Open();
                    using (SqlCommand serverNameCmd = new SqlCommand(@"SELECT SERVERPROPERTY(N'ServerName')", conn))
                    {
                        serverName = (string)serverNameCmd.ExecuteScalar();
                    }

                    // Returning here leaves the using block, which disposes the connection, and no
                    // backup is started.
                    if (File.Exists(inputFile) == false)
                    {
                        SqlContext.Pipe.Send("Input File doesn't exist");
                        return;
                    }
                    // Names are compared ignoring case, so a file line sales matches a database
                    // named Sales and is passed on spelled as in the file.
                    Dictionary<string, bool> existingDbs = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
                    using (SqlCommand dbNameCmd = new SqlCommand(@"EXEC sp_databases", conn))
                    using (SqlDataReader dbMeta = dbNameCmd.ExecuteReader())
                    {
                        while (dbMeta.Read())
                        {
                            existingDbs[dbMeta.GetString(0)] = true;
                        }
                    }
                    // Duplicate lines are kept, so a name listed twice is backed up twice.
                    String[] FileInfo = System.IO.File.ReadAllLines(inputFile);

                    foreach (string value in FileInfo)
                    {
                        // Lines are taken as they are, untrimmed, and only a line naming an
                        // existing database is kept. Each line is one database name.
                        if (String.Compare("TempDB", value, true) != 0 && existingDbs.ContainsKey(value))
                        {
                            dbList.Add(value);
                        }

                    }
                }

                {

                    string scriptName = (GetGalaxyPath() + @"\" + GetScriptName());
                    foreach (string dbName in dbList)
                    {
                        try
                        {
                            BackupPrivate(serverName, dbName, backupType, scriptName, 1);
                        }
                        catch (Exception ex)
                        {
                            SqlContext.Pipe.Send(ex.ToString());
                        }
                    }


                }
            }
            catch (Exception ex)
            {
                SqlContext.Pipe.Send(ex.ToString());
            }
        }
 


        /// <summary>
        /// Reads the base directory from the local machine registry; an exception, such as the one
        /// a missing key causes, is sent to the pipe and leaves the empty string, while a missing
        /// value yields null.
        /// </summary>
        public static String GetGalaxyPath()
        {
            String sGalaxyPath = "";
            try
            {

                RegistryKey baseKey = Registry.LocalMachine.OpenSubKey(PelleVo.GALAXY_REG_ROOT + @"\" + PelleVo.GALAXYINSTANCE + @"\" + PelleVo.BASE);
            
                   sGalaxyPath = (string)baseKey.GetValue(PelleVo.dBASEHOME);
                   
               
            }
            catch (Exception ex)
            {
                SqlContext.Pipe.Send(ex.ToString());
            }

            return sGalaxyPath;
        }



        /// <summary>
        /// Returns the script file name from the registry, falling back to SCRIPTNAME when the key
        /// or value is absent or reading it throws, so the result is never null.
        /// </summary>
        public static string GetScriptName()
        {
           string sScriptName = "";
            try
            {


                RegistryKey srvKey = Registry.LocalMachine.OpenSubKey(PelleVo.GALAXY_REG_ROOT + @"\" + PelleVo.GALAXYINSTANCE + @"\" + PelleVo.MSSQLAGENT);
                if (srvKey == null)
                {
                    sScriptName = SCRIPTNAME;
                   return sScriptName;
                }

                sScriptName = (string)srvKey.GetValue(PelleVo.CMDSCRIPTNAMEKEY);
                if (sScriptName == null)
                {
                    sScriptName = SCRIPTNAME;
                    return sScriptName;
                }

            }
            catch (Exception ex)
            {
                SqlContext.Pipe.Send(ex.ToString());
                sScriptName = SCRIPTNAME;
            }

            return sScriptName;
        }

       
    };

}
