/*
 * Appends one formatted line to a per-connection log file, after looking up in a DBLog table,
 * through the in-process SQL context connection, where and whether to log. logMessage first calls
 * getConnectionDetails to read the job, thread, level, file name, instance and process name for
 * the connection ID. It then calls getLogDirectory, which finds the directory from a registry
 * value keyed by the instance and creates the directory if it is missing. The directory is cached
 * in a static field, so the first instance name seen decides it for all later calls in the same
 * AppDomain.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;

using System.IO;
using Microsoft.SqlServer.Server;
using Microsoft.Win32;
using System.Diagnostics;
using System.Text;

public class DBLog_Base
{
    private readonly string LogDBName = "DBLog";
    /// <summary>
    /// Six slots: process ID, thread ID in hex, timestamp, job ID, "[process]procedure()", and then
    /// the message after "---".
    /// </summary>
    private readonly string logFormat = "{0} {1} {2} {3} {4} --- {5}";
    static string logDirectory;

    public void getConnectionDetails(int connectionID, out int jobID, out int threadID, out int loggingLevel, out string logfileName, out string instanceName, out string processName)
    {
        // A jobID of -1 marks "no row found", which logMessage tests before writing anything.
        jobID = threadID = loggingLevel = -1;
        logfileName = instanceName = null;
        processName = null;

        // The context connection runs in the calling session, so this works only when invoked from
        // SQL Server CLR.
        using (SqlConnection cnn = new SqlConnection("context connection = true"))
        {
            try
            {
                SqlDataAdapter sqlAptr = new SqlDataAdapter(string.Format("SELECT jobID, threadID, loggingLevel, logfileName, vmInstance,processName FROM {0} WHERE connectionID = @CONNECTIONID"
                , LogDBName), cnn);
                sqlAptr.SelectCommand.Parameters.Add("@CONNECTIONID", SqlDbType.Int).Value = connectionID;

                DataTable connectionTable = new DataTable();
                sqlAptr.Fill(connectionTable);

                // Only the first matching row is used if several rows share the connection ID.
                if (connectionTable.Rows.Count >= 1)
                {
                    jobID = Convert.ToInt32(connectionTable.Rows[0]["jobID"]);
                    threadID = Convert.ToInt32(connectionTable.Rows[0]["threadID"]);
                    loggingLevel = Convert.ToInt32(connectionTable.Rows[0]["loggingLevel"]);
                    logfileName = Convert.ToString(connectionTable.Rows[0]["logfileName"]);
                    instanceName = Convert.ToString(connectionTable.Rows[0]["vmInstance"]);
                    processName = Convert.ToString(connectionTable.Rows[0]["processName"]);
                }
            }
            catch (Exception ex)
            {
                // Failures are reported to the client, and the out values keep their defaults of
                // -1 and null.
                SqlContext.Pipe.Send(ex.Message);
                SqlContext.Pipe.Send(ex.StackTrace);
            }
        }//SQLConn
    }

    public String getLogDirectory(String vmInstance)
    {
        // Computed once per AppDomain; after that, vmInstance is ignored.
        if (logDirectory == null)
        {
            RegistryKey reg = Registry.LocalMachine;

            reg = reg.OpenSubKey(string.Format(@"SOFTWARE\PelveVel Systems\Galaxy\{0}\EventManager", vmInstance));

            logDirectory = reg.GetValue("dEVLOGDIR").ToString();

            reg.Close();

            if (!Directory.Exists(logDirectory))
            {
                Directory.CreateDirectory(logDirectory);
            }
        }

        return logDirectory;
    }

    public void logMessage(int connectionID, int loggingLevel_in, String procName, String Message)
    {
        int jobID, threadID, loggingLevel;
        string logfileName, instanceName, processName;
        
        getConnectionDetails(connectionID, out jobID, out threadID, out loggingLevel, out logfileName, out instanceName, out processName);

        // Writes only when a row was found and the configured level is at least the requested one;
        // for example, a configured level of 3 logs requests at levels 1 to 3 and skips level 4.
        if (jobID != -1 && loggingLevel >= loggingLevel_in)
        {
            logDirectory = getLogDirectory(instanceName);

            string logPath = logDirectory + "\\" + logfileName;

            // Append mode with FileShare.ReadWrite lets other writers share the file, and
            // WriteThrough with a 64-byte buffer pushes each line through to disk.
            StreamWriter w = new StreamWriter(new FileStream(logPath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite, 64, FileOptions.WriteThrough), Encoding.UTF8);

            try
            {
                // Example: process 12 becomes "0012", thread 255 becomes "ff", job 7 becomes
                // "007", and job 0 is shown as "###".
                w.WriteLine(string.Format(logFormat,
                    Process.GetCurrentProcess().Id.ToString().PadLeft(4, '0'),
                    threadID.ToString("x"),
                    DateTime.Now.ToString("MM'/'dd HH':'mm':'ss"),
                    (jobID == 0) ? "###" : jobID.ToString().PadLeft(3, '0'),
                    string.Format("[{0}]{1}()", processName, procName),
                    Message));
            }
            catch (Exception ex)
            {
                SqlContext.Pipe.Send(ex.Message);
            }
            finally
            {
                // Runs even when formatting fails, so the file handle is always released.
                w.Flush();
                w.Close();
            }
        }
    }


}
