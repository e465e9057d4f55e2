/*
 * Runs PowerShell management cmdlets in local runspaces to mount or dismount mail databases and to
 * list storage groups, databases, public folders, mailboxes, cluster nodes, copy status and
 * backups, copying chosen properties of each returned object into result structs. Each public
 * method opens its own runspace with a snap-in that is either named in place or picked by
 * ReadExchangeConfig from the version registry checks. It then runs cmdlets either as a Command
 * with parameters or as script text through RunCommandString. Server arguments mostly pass first
 * through a DNS lookup. The class holds no fields, so calls share no state; most methods catch
 * failures into the message argument and return -1, false, an empty string or an empty list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using System.Net;

using System.Management.Automation.Runspaces;
using System.ComponentModel;
using System.Management.Automation;
using System.Collections.ObjectModel;

using System.IO;

using Microsoft.Win32;


namespace MonadCmdlets
{
    /// <summary>
    /// Summary description for MonadCmdletSrvr.
    /// </summary>
    [Guid("C6659361-1625-4746-931C-36014B146679")]
    public class MonadCmdletSrvr:IMonadCmdletSrvr
    {
        /// <summary>
        /// Nothing to initialise: every method builds and tears down its own runspace, so an
        /// instance holds no state between calls.
        /// </summary>
        public MonadCmdletSrvr()
        {
        }
        ~MonadCmdletSrvr()
        {
        }

        /*++ 

            Function :      MountDatabase

            Description :   This function will mount the Exchange database
        
            Arguments :     strDbDN - Database Distinguished Name

            Return Value : 0 on success, non zero error code otherwise  
           
            Notes: errExceptionMsg contains exception, if any.
        
        --*/
        public int MountDatabase(string strDbDN, ref string errExceptionMsg)
        {
            // Everything that can throw, from building the runspace to running the cmdlet, sits in
            // this try, so a failure anywhere becomes -1 with the exception text in
            // errExceptionMsg. On success errExceptionMsg is not written, so a caller reusing the
            // variable should clear it first.
            try
            {
                // A null or empty DN is rejected before any runspace is created; this path returns
                // -1 but leaves errExceptionMsg unchanged, which is how it differs from a cmdlet
                // failure.
                if (strDbDN == null || strDbDN == "")
                    return -1;
                // Create a runspace configuration and add the snapin to it.
                RunspaceConfiguration rsConfig = RunspaceConfiguration.Create();
                PSSnapInException snapInException = null;

                // ReadExchangeConfig checks the registry for the installed version and returns the
                // snap-in name loaded below; the default-constructed value is replaced straight
                // away.
                sExchangeConfig sExchConfig = new sExchangeConfig();
                sExchConfig = ReadExchangeConfig();
                // The out parameter receives the snap-in load report and is not read afterwards,
                // so only a thrown exception stops the method at this step.
                rsConfig.AddPSSnapIn(sExchConfig.strPowershellSnapinName, out snapInException);

                // This will create the RunSpace.
                Runspace rsPshell = RunspaceFactory.CreateRunspace(rsConfig);
                // Opening loads the snap-in into the runspace; CreatePipeline below needs an open
                // runspace.
                rsPshell.Open();

                // The using block disposes the pipeline whether Invoke returns or throws; the
                // runspace itself is closed after the block.
                Pipeline pipeline = rsPshell.CreatePipeline();
                using (pipeline)
                {
                    // Construct the Command object around the cmdlet that we want to run
                    // Add the parameters to the command
                    Command cmdletCommand = new Command("Mount-Database");
                    // The guard above already excludes null, so Identity is set to the DN on every
                    // call that gets this far.
                    if (strDbDN != null)
                    {
                        cmdletCommand.Parameters.Add("Identity", strDbDN);
                    }
                    // Add the command in our pipeline
                    pipeline.Commands.Add(cmdletCommand);

                    // Invoke() executes all commands in the pipeline and throws a RuntimeException if an error occurs
                    Collection<System.Management.Automation.PSObject> returnResults = pipeline.Invoke();

                }
                // Reached only after Invoke returned without throwing; the result objects are not
                // examined, so success means only that no terminating error was raised.
                pipeline = null;
                rsPshell.Close();
                rsPshell = null;
            }
            catch (Exception e)
            {
                // Exception.ToString gives the type, message, inner exceptions and stack trace, so
                // the caller receives more than a bare message.
                errExceptionMsg = e.ToString();
                return -1;
            }

            // Non-terminating errors written to the pipeline's error stream are not checked, so
            // they still yield 0.
            return 0;
        }




        /*++ 

            Function :      DismountDatabase

            Description :   This function will dismount the Exchange database
        
            Arguments :     strDbDN - Database Distinguished Name

            Return Value : 0 on success, non zero error code otherwise  
           
            
            Notes: errExceptionMsg contains exception, if any.
        
        --*/
        public int DismountDatabase(string strDbDN, ref string errExceptionMsg)
        {
            // Same shape as MountDatabase: any exception after this point becomes -1 with its text
            // in errExceptionMsg, and success leaves that argument as it was.
            try
            {
                // Null or empty input returns -1 before the snap-in is loaded, without setting a
                // message.
                if (strDbDN == null || strDbDN == "")
                    return -1;
                // Create a runspace configuration and add the snapin to it.
                RunspaceConfiguration rsConfig = RunspaceConfiguration.Create();
                PSSnapInException snapInException = null;

                sExchangeConfig sExchConfig = new sExchangeConfig();
                sExchConfig = ReadExchangeConfig();
                // Loads whichever management snap-in ReadExchangeConfig picked for the installed
                // version; its out report is not consulted.
                rsConfig.AddPSSnapIn(sExchConfig.strPowershellSnapinName,out snapInException);

                // This will create the RunSpace.
                Runspace rsPshell = RunspaceFactory.CreateRunspace(rsConfig);
                rsPshell.Open();

                Pipeline pipeline = rsPshell.CreatePipeline();

                // Disposal of the pipeline is tied to this block; the runspace is closed
                // separately after it.
                using (pipeline)
                {
                    // Construct the Command object around the cmdlet that we want to run
                    // Add the parameters to the command
                    Command cmdletCommand = new Command("Dismount-Database");
                    if (strDbDN != null)
                    {
                        cmdletCommand.Parameters.Add("Identity", strDbDN);
                        // Passing Confirm as false keeps the cmdlet from asking for confirmation
                        // before it dismounts; MountDatabase passes no such parameter.
                        cmdletCommand.Parameters.Add("Confirm", false);
                    }
                    // Add the command in our pipeline
                    pipeline.Commands.Add(cmdletCommand);
                    // Invoke() executes all commands in the pipeline and throws a RuntimeException if an error occurs
                    Collection<System.Management.Automation.PSObject> returnResults = pipeline.Invoke();

                }
                // Reached only when Invoke did not throw; Invoke's output is unused, so 0 is
                // returned whatever the cmdlet wrote to its output.
                pipeline = null;
                rsPshell.Close();
                rsPshell = null;
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }

            return 0;
        }


        /// <summary>
        /// Returns the names of recovery storage groups, optionally limited to one server. An empty
        /// list can mean either that none exist or that a call failed; errExceptionMsg tells the
        /// two apart, since it is set only in the catch.
        /// </summary>
        public List<string> GetRecoverySGs(string strExchSrvr, ref string errExceptionMsg)
        {
            // Create a list to collect the result and defoult to null return value.
            List<string> Results = new List<string>();
            Collection<System.Management.Automation.PSObject> returnResults = null;
            try
            {
                // Turns an IP address or short name into the DNS host name; null and empty pass
                // through unchanged, and a failed lookup throws into the catch below, giving an
                // empty list.
                strExchSrvr = GetHostNameFromIpOrHostName(strExchSrvr);
                string cmdString;
                // With a server, the name is embedded in single quotes in script text, for example
                // get-storagegroup -Server:'EX1'; a null server runs the cmdlet without a server
                // filter.
                if (strExchSrvr != null)
                    cmdString = "get-storagegroup -Server:'" + strExchSrvr + "'";
                else
                {
                    cmdString = "get-storagegroup" ;
                }
                // RunCommandString opens and closes its own runspace and hands back the objects,
                // which the loop below reads after that runspace is closed.
                returnResults = RunCommandString(cmdString);

                foreach (System.Management.Automation.PSObject returnResult in returnResults)
                {
                    // Properties lookups give null when an object lacks the named property, hence
                    // the null checks before Value is read.
                    PSPropertyInfo nameParamer = returnResult.Properties["Name"];
                    PSPropertyInfo recoveryOnlyParamer = returnResult.Properties["RecoveryOnly"];

                    // Only groups whose RecoveryOnly value is true are kept. Example: results SG1
                    // with RecoveryOnly false and RSG1 with true give the list [RSG1]. The cast
                    // needs the value to be a boxed bool.
                    if (recoveryOnlyParamer != null && (bool)recoveryOnlyParamer.Value)
                    {
                        if (nameParamer != null && nameParamer.Value != null)
                        {
                            Results.Add(nameParamer.Value.ToString());
                        }
                    }
                }
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
                // Clearing drops any names gathered before the exception, so a failure returns an
                // empty list alongside the message rather than a partial one.
                Results.Clear();
            }
            return Results;
        }


        /// <summary>
        /// Lists servers, or the one named server, with name, distinguished name, domain and the
        /// five role flags reported by get-exchangeserver.
        /// </summary>
        public List<sExchSrvr> GetExchangeServers(string strExchSrvr, ref string errExceptionMsg)
        {
            // Create a list to collect the result and defoult to null return value.
            List<sExchSrvr> oResults = new List<sExchSrvr>();
            Collection<System.Management.Automation.PSObject> returnResults = null;
            try
            {
                // DNS-normalises the server argument first; null or empty comes back unchanged and
                // selects the unfiltered command below.
                strExchSrvr = GetHostNameFromIpOrHostName(strExchSrvr);
                string cmdString;
                // Unlike GetRecoverySGs this also tests for an empty string, and passes the server
                // as a quoted positional identity, for example get-exchangeserver 'EX1'.
                if ( strExchSrvr != null  && strExchSrvr != "" )
                    cmdString = "get-exchangeserver '" + strExchSrvr + "'";
                else
                {
                    cmdString = "get-exchangeserver" ;
                }
                 returnResults = RunCommandString(cmdString);

                // The property holders are reused for each object; all eight are reassigned at the
                // top of every loop pass, so nothing carries over from one server to the next.
                PSPropertyInfo nameParamer = null;
                PSPropertyInfo dnParamer = null;
                PSPropertyInfo domParamer = null;
                PSPropertyInfo bhsParamer = null;
                PSPropertyInfo casParamer = null;
                PSPropertyInfo gsParamer = null;
                PSPropertyInfo msParamer = null;
                PSPropertyInfo usParamer = null;
                String strTemp;
                bool b;
                sExchSrvr oTemp;
                foreach (System.Management.Automation.PSObject returnResult in returnResults)
                {
                    // A new result per returned object; text fields whose property is absent or
                    // null keep their default value.
                    oTemp = new sExchSrvr();
                    nameParamer = returnResult.Properties["Name"];
                    dnParamer = returnResult.Properties["DistinguishedName"];
                    domParamer = returnResult.Properties["Domain"];
                    bhsParamer = returnResult.Properties["IsBridgeHeadServer"];
                    casParamer = returnResult.Properties["IsClientAccessServer"];
                    gsParamer = returnResult.Properties["IsGatewayServer"];
                    msParamer = returnResult.Properties["IsMailboxServer"];
                    usParamer = returnResult.Properties["IsUnifiedMessagingServer"];
                    if (nameParamer != null && nameParamer.Value != null)
                        oTemp.strName = nameParamer.Value.ToString ();
                    if (dnParamer != null && dnParamer.Value != null)
                        oTemp.strDistinguishedName =dnParamer.Value.ToString ();
                    if (domParamer != null && domParamer.Value != null)
                        oTemp.strDomain =domParamer.Value.ToString ();
                    // The role flags are tested only for the property being present; the cast then
                    // requires the value to be a boxed bool.
                    if (bhsParamer != null)
                        oTemp.bIsBridgeHeadSrvr = (bool) bhsParamer.Value;
                    if (casParamer != null)
                        oTemp.bIsClientAccessSrvr = (bool) casParamer.Value;
                    if (gsParamer != null)
                        oTemp.bIsGatewaySrvr = (bool) gsParamer.Value;
                    if (msParamer != null)
                        oTemp.bIsMbxSrvr = (bool) msParamer.Value;
                    if (usParamer != null)
                        oTemp.bIsUnifiedSrvr = (bool) usParamer.Value;
                    oResults.Add(oTemp);
                }
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
                // On any exception the list is emptied, so a failure yields an empty list together
                // with the message, not a partial server list.
                oResults.Clear();
            }
            return oResults;
        }

        /*
            This function returns whether the storage group has local replication associated.
        */
        public bool IsLocalReplication(string strSG, ref string errExceptionMsg)
        {
            // defalut to null return value
            PSPropertyInfo localReplParamer = null;
            // Exceptions raised inside this block return false with the message set, the same
            // value a group without a local copy gives.
            try
            {
                // The storage group name is placed inside single quotes in script text, for
                // example get-storagegroup 'SG1'.
                string cmdString = "get-storagegroup '" + strSG + "'";
                 Collection<System.Management.Automation.PSObject> returnResults = RunCommandString(cmdString);
                // Each pass overwrites the holder, so when the cmdlet returns several groups the
                // HasLocalCopy of the last one decides the result.
                foreach (System.Management.Automation.PSObject returnResult in returnResults)
                {
                    localReplParamer = returnResult.Properties["HasLocalCopy"];
                }
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
                return false;
            }
            // Unboxes the last HasLocalCopy value read; true means the group reports a local copy.
            return (bool)localReplParamer.Value;
        }


        /// <summary>
        /// Collects the JournalRecipient of each mailbox database matching the given identity, in
        /// cmdlet output order.
        /// </summary>
        public List<string> GetJournalMailboxes(string strMbxDb, ref string errExceptionMsg)
        {
            // Create a list to collect the result and defoult to null return value.
            List<string> oResults = new List<string>();
            try
            {
                // The database name is passed as a quoted positional identity in script text, for
                // example get-mailboxdatabase 'DB1'.
                string cmdString = "get-mailboxdatabase '" + strMbxDb + "'";
                Collection<System.Management.Automation.PSObject> returnResults = RunCommandString(cmdString);
                PSPropertyInfo journalRecipientParamer = null;
                foreach (System.Management.Automation.PSObject returnResult in returnResults)
                {
                    journalRecipientParamer = returnResult.Properties["JournalRecipient"];
                    // Databases without a journal recipient are skipped, so the list can be
                    // shorter than the number of databases returned, and it can repeat a recipient
                    // that several databases share.
                    if (journalRecipientParamer != null && journalRecipientParamer.Value != null)
                    {
                        oResults.Add(journalRecipientParamer.Value.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
                // Any failure empties the list; a non-empty errExceptionMsg is the only sign that
                // an empty result came from an error.
                oResults.Clear();
            }
            return oResults;
        }

        /// <summary>
        /// Lists storage groups with their log and system folder paths, copy paths and recovery and
        /// replication flags, optionally for one server.
        /// </summary>
        public List<sStorageGroup> GetStorageGroups(string strExchSrvr, ref string errExceptionMsg)
        {
            // Create a list to collect the result and defoult to null return value.
            List<sStorageGroup> oResults = new List<sStorageGroup>();
            try
            {
                // Resolved before the runspace is built, so a DNS failure ends the call in the
                // catch with an empty list and no runspace opened.
                strExchSrvr = GetHostNameFromIpOrHostName(strExchSrvr);
                // Create a runspace configuration and add the snapin to it.
                RunspaceConfiguration rsConfig = RunspaceConfiguration.Create();
                PSSnapInException snapInException = null;

                // The snap-in choice depends on the installed version found in the registry.
                sExchangeConfig sExchConfig = ReadExchangeConfig();
                rsConfig.AddPSSnapIn(sExchConfig.strPowershellSnapinName, out snapInException);

                // This will create the RunSpace.
                Runspace rsPshell = RunspaceFactory.CreateRunspace(rsConfig);
                rsPshell.Open();

                Collection<System.Management.Automation.PSObject> returnResults = null;
                // This method builds a Command object instead of script text, so the server name
                // is passed as a parameter value and needs no quoting.
                Pipeline pipeline = rsPshell.CreatePipeline();
                using (pipeline)
                {
                    // Construct the Command object around the cmdlet that we want to run
                    // Add the parameters to the command
                    Command cmdletCommand = new Command("Get-StorageGroup");

                    // A null server leaves out the Server parameter and the cmdlet runs without a
                    // server filter.
                    if (strExchSrvr != null)
                    {
                        cmdletCommand.Parameters.Add("Server", strExchSrvr);
                    }
                    // Add the command in our pipeline
                    pipeline.Commands.Add(cmdletCommand);

                    // Invoke() executes all commands in the pipeline and throws a RuntimeException if an error occurs
                    returnResults = pipeline.Invoke();

                    // Guards the loop against a null or empty result, in which case an empty list
                    // is returned without a message.
                    if (returnResults != null && returnResults.Count > 0)
                    {
                        sStorageGroup oTemp;
                        foreach (PSObject pso in returnResults)
                        {
                            oTemp = new sStorageGroup();
                            // Members lookups give null for a missing member, and both the member
                            // and its value are checked before ToString or a cast, so absent data
                            // leaves the field at its default.
                            if (pso.Members["Name"] != null && pso.Members["Name"].Value != null)
                                oTemp.strName = pso.Members["Name"].Value.ToString();
                            if (pso.Members["LogFilePrefix"] != null && pso.Members["LogFilePrefix"].Value != null)
                                oTemp.strLogPrefix = pso.Members["LogFilePrefix"].Value.ToString();
                            if (pso.Members["LogFolderPath"] != null && pso.Members["LogFolderPath"].Value != null)
                                oTemp.strLogFolderPath = pso.Members["LogFolderPath"].Value.ToString();
                            if (pso.Members["CopyLogFolderPath"] != null && pso.Members["CopyLogFolderPath"].Value != null)
                                oTemp.strCopyLogFolderPath = pso.Members["CopyLogFolderPath"].Value.ToString();
                            if (pso.Members["SystemFolderPath"] != null && pso.Members["SystemFolderPath"].Value != null)
                                oTemp.strSystemFolderPath = pso.Members["SystemFolderPath"].Value.ToString();
                            if (pso.Members["CopySystemFolderPath"] != null && pso.Members["CopySystemFolderPath"].Value != null)
                                oTemp.strCopySystemFolderPath = pso.Members["CopySystemFolderPath"].Value.ToString();
                            if (pso.Members["DistinguishedName"] != null && pso.Members["DistinguishedName"].Value != null)
                                oTemp.strDistinguishedName = pso.Members["DistinguishedName"].Value.ToString();
                            if (pso.Members["ServerName"] != null && pso.Members["ServerName"].Value != null)
                                oTemp.strServerName = pso.Members["ServerName"].Value.ToString();
                            // The boolean fields also check for a null value before unboxing,
                            // unlike the flag reads in GetExchangeServers.
                            if (pso.Members["RecoveryOnly"] != null && pso.Members["RecoveryOnly"].Value != null)
                                oTemp.bIsRecovery = (bool)pso.Members["RecoveryOnly"].Value;
                            if (pso.Members["HasLocalCopy"] != null && pso.Members["HasLocalCopy"].Value != null)
                                oTemp.bLocalRepl = (bool)pso.Members["HasLocalCopy"].Value;
                            if (pso.Members["RecoveryEnabled"] != null && pso.Members["RecoveryEnabled"].Value != null)
                                oTemp.bRecoveryEnabled = (bool)pso.Members["RecoveryEnabled"].Value;

                            oResults.Add(oTemp);
                        }
                    }
                }
                // Close comes after the loop has copied every object, so the returned structs hold
                // plain values and no longer depend on the runspace.
                pipeline = null;
                rsPshell.Close();
                rsPshell = null;
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
                oResults.Clear();
            }
            return oResults;
        }

        /// <summary>
        /// Lists mailbox databases for a server, a storage group, or a group on a given server,
        /// with paths, identity values and mount, backup and restore flags.
        /// </summary>
        public List<sMbxDatabase> GetMailboxDatabase(string strExchSrvr, string strSG, ref string errExceptionMsg)
        {
            // Create a list to collect the result and defoult to null return value.
            List<sMbxDatabase> oResults = new List<sMbxDatabase>();

            // defalut to null return value
            Collection<System.Management.Automation.PSObject> returnResults = null;
            try
            {
                strExchSrvr = GetHostNameFromIpOrHostName(strExchSrvr);
                // Create a runspace configuration and add the snapin to it.
                RunspaceConfiguration rsConfig = RunspaceConfiguration.Create();
                PSSnapInException snapInException = null;

                sExchangeConfig sExchConfig = new sExchangeConfig();
                // The config is kept for the loop, where bIsLogPerDatabase decides whether a
                // per-database log path is read.
                sExchConfig = ReadExchangeConfig();
                rsConfig.AddPSSnapIn(sExchConfig.strPowershellSnapinName, out snapInException);

                // This will create the RunSpace.
                Runspace rsPshell = RunspaceFactory.CreateRunspace(rsConfig);
                rsPshell.Open();

                Pipeline pipeline = rsPshell.CreatePipeline();
                using (pipeline)
                {
                    // Construct the Command object around the cmdlet that we want to run
                    // Add the parameters to the command
                    Command cmdletCommand = new Command("Get-MailboxDatabase");
                    // Chooses the filter from which arguments are non-empty: neither gives no
                    // filter; only the group gives StorageGroup SG1; only the server gives Server
                    // EX1; both give StorageGroup EX1\SG1, the group qualified by its server.
                    if (strExchSrvr == null || strExchSrvr == "")
                    {
                        if (strSG != null && strSG != "")
                        {
                            cmdletCommand.Parameters.Add("StorageGroup", strSG);
                        }
                    }
                    else
                    {
                        if (strSG == null || strSG == "")
                        {
                            cmdletCommand.Parameters.Add("Server", strExchSrvr);
                        }
                        else
                        {
                            cmdletCommand.Parameters.Add("StorageGroup", strExchSrvr + "\\" + strSG);
                        }
                    }
                    // Add the command in our pipeline
                    pipeline.Commands.Add(cmdletCommand);

                    // Invoke() executes all commands in the pipeline and throws a RuntimeException if an error occurs
                    returnResults = pipeline.Invoke();

                    // ReadToEnd drains the error stream and each item is discarded, so
                    // non-terminating errors neither reach the caller nor change the result list.
                    if (pipeline.Error != null && pipeline.Error.Count > 0)
                    {
                        foreach (object item in pipeline.Error.ReadToEnd())
                        {
                        }
                    }

                    // A null or empty result falls through to return an empty list with no
                    // message, the same as no matches.
                    if (returnResults != null && returnResults.Count > 0)
                    {
                        sMbxDatabase oTemp;
                        foreach (PSObject pso in returnResults)
                        {
                            oTemp = new sMbxDatabase();
                            if (pso.Members["Name"] != null && pso.Members["Name"].Value != null)
                                oTemp.strName = pso.Members["Name"].Value.ToString();
                            if (pso.Members["StorageGroupName"] != null && pso.Members["StorageGroupName"].Value != null)
                                oTemp.strSGName = pso.Members["StorageGroupName"].Value.ToString();
                            if (pso.Members["CopyEdbFilePath"] != null && pso.Members["CopyEdbFilePath"].Value != null)
                                oTemp.strCopyEdbPath = pso.Members["CopyEdbFilePath"].Value.ToString();
                            if (pso.Members["DistinguishedName"] != null && pso.Members["DistinguishedName"].Value != null)
                                oTemp.strDistinguishedName = pso.Members["DistinguishedName"].Value.ToString();
                            if (pso.Members["EdbFilePath"] != null && pso.Members["EdbFilePath"].Value != null)
                                oTemp.strEdbPath = pso.Members["EdbFilePath"].Value.ToString();
                            // The log folder is read per database only when the config marks logs
                            // as per database; otherwise strLogPath stays at its default, and on
                            // that setup GetStorageGroups reads log paths per storage group.
                            if (sExchConfig.bIsLogPerDatabase)
                            {
                                if (pso.Members["LogFolderPath"] != null && pso.Members["LogFolderPath"].Value != null)
                                    oTemp.strLogPath = pso.Members["LogFolderPath"].Value.ToString();
                            }
                            if (pso.Members["ServerName"] != null && pso.Members["ServerName"].Value != null)
                                oTemp.strServerName = pso.Members["ServerName"].Value.ToString();
                            if (pso.Members["JournalRecipient"] != null && pso.Members["JournalRecipient"].Value != null)
                                oTemp.strJournalRecp = pso.Members["JournalRecipient"].Value.ToString();
                            // The Guid value is kept only in its string form.
                            if (pso.Members["Guid"] != null && pso.Members["Guid"].Value != null)
                                oTemp.strGUID = pso.Members["Guid"].Value.ToString();
                            if (pso.Members["BackupInProgress"] != null && pso.Members["BackupInProgress"].Value != null)
                                oTemp.bBackupInProg = (bool)pso.Members["BackupInProgress"].Value;
                            if (pso.Members["HasLocalCopy"] != null && pso.Members["HasLocalCopy"].Value != null)
                                oTemp.bLocalRepl = (bool)pso.Members["HasLocalCopy"].Value;
                            if (pso.Members["MountAtStartup"] != null && pso.Members["MountAtStartup"].Value != null)
                                oTemp.bMountAtStartup = (bool)pso.Members["MountAtStartup"].Value;
                            if (pso.Members["Mounted"] != null && pso.Members["Mounted"].Value != null)
                                oTemp.bMounted = (bool)pso.Members["Mounted"].Value;
                            if (pso.Members["RestoreDatabase"] != null && pso.Members["RestoreDatabase"].Value != null)
                                oTemp.bRestoreDb = (bool)pso.Members["RestoreDatabase"].Value;
                            if (pso.Members["RestoreInProgress"] != null && pso.Members["RestoreInProgress"].Value != null)
                                oTemp.bRestoreInProg = (bool)pso.Members["RestoreInProgress"].Value;

                            oResults.Add(oTemp);
                        }
                    }
                }
                // The using block has already disposed the pipeline when the runspace is closed
                // here.
                pipeline = null;
                rsPshell.Close();
                rsPshell = null;
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
                oResults.Clear();
            }
            return oResults;
        }



        /// <summary>
        /// Lists public folder databases with the same server and storage group filtering as
        /// GetMailboxDatabase, copying many more descriptive and state properties.
        /// </summary>
        public List<sPubDatabase> GetPublicDatabase(string strExchSrvr, string strSG, ref string errExceptionMsg)
        {
            // Create a list to collect the result and defoult to null return value.
            List<sPubDatabase> oResults = new List<sPubDatabase>();

            // defalut to null return value
            Collection<System.Management.Automation.PSObject> returnResults = null;
            try
            {
                strExchSrvr = GetHostNameFromIpOrHostName(strExchSrvr);
                // Create a runspace configuration and add the snapin to it.
                RunspaceConfiguration rsConfig = RunspaceConfiguration.Create();
                PSSnapInException snapInException = null;

                sExchangeConfig sExchConfig = new sExchangeConfig();
                // Config is read once per call; its per-database log flag is consulted for each
                // returned database.
                sExchConfig = ReadExchangeConfig();
                rsConfig.AddPSSnapIn(sExchConfig.strPowershellSnapinName, out snapInException);

                // This will create the RunSpace.
                Runspace rsPshell = RunspaceFactory.CreateRunspace(rsConfig);
                rsPshell.Open();

                Pipeline pipeline = rsPshell.CreatePipeline();
                using (pipeline)
                {
                    // Construct the Command object around the cmdlet that we want to run
                    // Add the parameters to the command
                    Command cmdletCommand = new Command("Get-PublicFolderDatabase");
                    // Filter choice mirrors GetMailboxDatabase: a server plus group becomes
                    // StorageGroup EX1\SG1, a server alone becomes Server, and a group alone is
                    // passed unqualified.
                    if (strExchSrvr == null || strExchSrvr == "")
                    {
                        if (strSG != null && strSG != "")
                        {
                            cmdletCommand.Parameters.Add("StorageGroup", strSG);
                        }
                    }
                    else
                    {
                        if (strSG == null || strSG == "")
                        {
                            cmdletCommand.Parameters.Add("Server", strExchSrvr);
                        }
                        else
                        {
                            cmdletCommand.Parameters.Add("StorageGroup", strExchSrvr + "\\" + strSG);
                        }
                    }
                    // Add the command in our pipeline
                    pipeline.Commands.Add(cmdletCommand);

                    // Invoke() executes all commands in the pipeline and throws a RuntimeException if an error occurs
                    returnResults = pipeline.Invoke();

                    // Error records are read off and ignored; only the objects returned by Invoke
                    // shape the result.
                    if (pipeline.Error != null && pipeline.Error.Count > 0)
                    {
                        foreach (object item in pipeline.Error.ReadToEnd())
                        {
                        }
                    }

                    if (returnResults != null && returnResults.Count > 0)
                    {
                        sPubDatabase oTemp;
                        foreach (PSObject pso in returnResults)
                        {
                            oTemp = new sPubDatabase();
                            if (pso.Members["Name"] != null && pso.Members["Name"].Value != null)
                                oTemp.strName = pso.Members["Name"].Value.ToString();
                            if (pso.Members["AdminName"] != null && pso.Members["AdminName"].Value != null)
                                oTemp.strAdminName = pso.Members["AdminName"].Value.ToString();
                            if (pso.Members["Alias"] != null && pso.Members["Alias"].Value != null)
                                oTemp.strAlias = pso.Members["Alias"].Value.ToString();
                            if (pso.Members["Description"] != null && pso.Members["Description"].Value != null)
                                oTemp.strDescription = pso.Members["Description"].Value.ToString();
                            if (pso.Members["DistinguishedName"] != null && pso.Members["DistinguishedName"].Value != null)
                                oTemp.strDistinguishedName = pso.Members["DistinguishedName"].Value.ToString();
                            if (pso.Members["EdbFilePath"] != null && pso.Members["EdbFilePath"].Value != null)
                                oTemp.strEdbFilePath = pso.Members["EdbFilePath"].Value.ToString();
                            if (pso.Members["CopyEdbFilePath"] != null && pso.Members["CopyEdbFilePath"].Value != null)
                                oTemp.strCopyEdbFilePath = pso.Members["CopyEdbFilePath"].Value.ToString();
                            // As for mailbox databases, LogFolderPath is read only when the
                            // installed version keeps logs per database.
                            if (sExchConfig.bIsLogPerDatabase)
                            {
                                if (pso.Members["LogFolderPath"] != null && pso.Members["LogFolderPath"].Value != null)
                                    oTemp.strLogPath = pso.Members["LogFolderPath"].Value.ToString();
                            }
                            if (pso.Members["ExchangeLegacyDN"] != null && pso.Members["ExchangeLegacyDN"].Value != null)
                                oTemp.strExchangeLegacyDN = pso.Members["ExchangeLegacyDN"].Value.ToString();
                            if (pso.Members["ServerName"] != null && pso.Members["ServerName"].Value != null)
                                oTemp.strServerName = pso.Members["ServerName"].Value.ToString();
                            if (pso.Members["StorageGroupName"] != null && pso.Members["StorageGroupName"].Value != null)
                                oTemp.strStorageGroupName = pso.Members["StorageGroupName"].Value.ToString();
                            if (pso.Members["OriginatingServer"] != null && pso.Members["OriginatingServer"].Value != null)
                                oTemp.strOriginatingServer = pso.Members["OriginatingServer"].Value.ToString();
                            if (pso.Members["Guid"] != null && pso.Members["Guid"].Value != null)
                                oTemp.strGUID = pso.Members["Guid"].Value.ToString();
                            // From here on each flag is unboxed only when both the member and its
                            // value exist; a missing one keeps the field's default, which looks
                            // the same as a reported false.
                            if (pso.Members["AllowFileRestore"] != null && pso.Members["AllowFileRestore"].Value != null)
                                oTemp.bAllowFileRestore = (bool)pso.Members["AllowFileRestore"].Value;
                            if (pso.Members["BackupInProgress"] != null && pso.Members["BackupInProgress"].Value != null)
                                oTemp.bBackupInProgress = (bool)pso.Members["BackupInProgress"].Value;
                            if (pso.Members["DatabaseCreated"] != null && pso.Members["DatabaseCreated"].Value != null)
                                oTemp.bDatabaseCreated = (bool)pso.Members["DatabaseCreated"].Value;
                            if (pso.Members["FirstInstance"] != null && pso.Members["FirstInstance"].Value != null)
                                oTemp.bFirstInstance = (bool)pso.Members["FirstInstance"].Value;
                            if (pso.Members["HasLocalCopy"] != null && pso.Members["HasLocalCopy"].Value != null)
                                oTemp.bHasLocalCopy = (bool)pso.Members["HasLocalCopy"].Value;
                            if (pso.Members["IsReadOnly"] != null && pso.Members["IsReadOnly"].Value != null)
                                oTemp.bIsReadOnly = (bool)pso.Members["IsReadOnly"].Value;
                            if (pso.Members["IsValid"] != null && pso.Members["IsValid"].Value != null)
                                oTemp.bIsValid = (bool)pso.Members["IsValid"].Value;
                            if (pso.Members["MountAtStartup"] != null && pso.Members["MountAtStartup"].Value != null)
                                oTemp.bMountAtStartup = (bool)pso.Members["MountAtStartup"].Value;
                            if (pso.Members["Mounted"] != null && pso.Members["Mounted"].Value != null)
                                oTemp.bMounted = (bool)pso.Members["Mounted"].Value;
                            if (pso.Members["OnlineMaintenanceInProgress"] != null && pso.Members["OnlineMaintenanceInProgress"].Value != null)
                                oTemp.bOnlineMaintenanceInProgress = (bool)pso.Members["OnlineMaintenanceInProgress"].Value;
                            if (pso.Members["RestoreInProgress"] != null && pso.Members["RestoreInProgress"].Value != null)
                                oTemp.bRestoreInProgress = (bool)pso.Members["RestoreInProgress"].Value;
                            if (pso.Members["RetainDeletedItemsUntilBackup"] != null && pso.Members["RetainDeletedItemsUntilBackup"].Value != null)
                                oTemp.bRetainDeletedItemsUntilBackup = (bool)pso.Members["RetainDeletedItemsUntilBackup"].Value;

                            oResults.Add(oTemp);
                        }
                    }
                }
                pipeline = null;
                rsPshell.Close();
                rsPshell = null;
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
                oResults.Clear();
            }
            return oResults;
        }

        /// <summary>
        /// Lists public folders with name, parent path and folder flags, filtered by server or by
        /// storage group.
        /// </summary>
        public List<sPubFolder> GetPublicFolders(string strExchSrvr, string strSG, ref string errExceptionMsg)
        {
            // Create a list to collect the result and defoult to null return value.
            List<sPubFolder> oReturnResult = new List<sPubFolder>();

            // defalut to null return value
            Collection<System.Management.Automation.PSObject> returnResults = null;
            try
            {
                strExchSrvr = GetHostNameFromIpOrHostName(strExchSrvr);
                string cmdString;
                // The server filter takes precedence: strSG is used only when no server was given.
                // Examples: server EX1 gives Get-PublicFolder -Server:'EX1'; no server and group
                // SG1 gives -StorageGroup:'SG1'; neither gives the bare cmdlet.
                if (strExchSrvr != null)
                    cmdString = "Get-PublicFolder -Server:'" + strExchSrvr + "'";
                else
                {
                    if (strSG != null)
                        cmdString = "Get-PublicFolder -StorageGroup:'" + strSG + "'";
                    else
                        cmdString = "Get-PublicFolder";

                }
                // Runs in a runspace of its own and returns the objects for the loop below.
                returnResults = RunCommandString(cmdString);
                sPubFolder oextTempFolder;

                PSPropertyInfo nameParamer = null;
                PSPropertyInfo parentPathParamer = null;
                PSPropertyInfo hasSubFoldersParamer = null;
                PSPropertyInfo isValidParamer = null;
                PSPropertyInfo mailEnabledParamer = null;
                PSPropertyInfo perUserReadStateEnabledParamer = null;
                PSPropertyInfo useDatabaseAgeDefaultsParamer = null;
                PSPropertyInfo useDatabaseQuotaDefaultsParamer = null;
                PSPropertyInfo useDatabaseReplicationScheduleParamer = null;
                PSPropertyInfo useDatabaseRetentionDefaultsParamer = null;
                // The ten property holders are reassigned for each folder before use.
                foreach (System.Management.Automation.PSObject returnResult in returnResults)
                {
                    oextTempFolder = new sPubFolder();
                    nameParamer = returnResult.Properties["Name"];
                    parentPathParamer = returnResult.Properties["ParentPath"];
                    hasSubFoldersParamer = returnResult.Properties["HasSubFolders"];
                    isValidParamer = returnResult.Properties["IsValid"];
                    mailEnabledParamer = returnResult.Properties["MailEnabled"];
                    perUserReadStateEnabledParamer = returnResult.Properties["PerUserReadStateEnabled"];
                    useDatabaseAgeDefaultsParamer = returnResult.Properties["UseDatabaseAgeDefaults"];
                    useDatabaseQuotaDefaultsParamer = returnResult.Properties["UseDatabaseQuotaDefaults"];
                    useDatabaseReplicationScheduleParamer = returnResult.Properties["UseDatabaseReplicationSchedule"];
                    useDatabaseRetentionDefaultsParamer = returnResult.Properties["UseDatabaseRetentionDefaults"];

                    if (nameParamer != null && nameParamer.Value != null)
                        oextTempFolder.strName = nameParamer.Value.ToString();
                    if (parentPathParamer != null && parentPathParamer.Value != null)
                        oextTempFolder.strParentPath = parentPathParamer.Value.ToString();
                    // Flags are read when the property exists; the cast needs the value to be a
                    // boxed bool.
                    if (hasSubFoldersParamer != null)
                        oextTempFolder.bHasSubFolders = (bool)hasSubFoldersParamer.Value;
                    if (isValidParamer != null)
                        oextTempFolder.bIsValid = (bool)isValidParamer.Value;
                    if (mailEnabledParamer != null)
                        oextTempFolder.bIsMailEnabled = (bool)mailEnabledParamer.Value;
                    if (perUserReadStateEnabledParamer != null)
                        oextTempFolder.bPerUserReadStateEnabled = (bool)perUserReadStateEnabledParamer.Value;
                    if (useDatabaseAgeDefaultsParamer != null)
                        oextTempFolder.bUseDatabaseAgeDefaults = (bool)useDatabaseAgeDefaultsParamer.Value;
                    if (useDatabaseQuotaDefaultsParamer != null)
                        oextTempFolder.bUseDatabaseQuotaDefaults = (bool)useDatabaseQuotaDefaultsParamer.Value;
                    if (useDatabaseReplicationScheduleParamer != null)
                        oextTempFolder.bUseDatabaseReplicationSchedule = (bool)useDatabaseReplicationScheduleParamer.Value;
                    if (useDatabaseRetentionDefaultsParamer != null)
                        oextTempFolder.bUseDatabaseRetentionDefaults = (bool)useDatabaseRetentionDefaultsParamer.Value;

                    oReturnResult.Add(oextTempFolder);
                }
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
                // Failure discards folders already read and returns an empty list.
                oReturnResult.Clear();
            }
            return oReturnResult;
        }

        /// <summary>
        /// Lists mailboxes in a database named by some mix of server, storage group and database
        /// name, copying name, distinguished name, server name and the enabled flag.
        /// </summary>
        public List<sMailbox> GetMailboxes(string strExchSrvr, string strSG, string strMbxDb, ref string errExceptionMsg)
        {
            // Create a list to collect the result and defoult to null return value.
            List<sMailbox> oReturnResult = new List<sMailbox>();
            Collection<System.Management.Automation.PSObject> returnResults = null;
            try
            {
                // Only the server goes through DNS; group and database names are used as given.
                strExchSrvr = GetHostNameFromIpOrHostName(strExchSrvr);
                // Starts empty and stays empty when server, group and database are all null,
                // because no branch below sets it then.
                string cmdString = "";
                // Builds the -Database identity from what is present. Examples: DB1 alone gives
                // 'DB1'; SG1 alone gives 'SG1'; SG1 and DB1 give 'SG1\DB1'; EX1 and DB1 give
                // 'EX1\DB1'; EX1, SG1 and DB1 give 'EX1\SG1\DB1'.
                if (strExchSrvr == null)
                {
                    if (strSG == null)
                    {
                        if (strMbxDb != null)
                            cmdString = string.Concat("get-mailbox -Database:'", strMbxDb, "'");
                    }
                    else
                    {
                        if (strMbxDb == null)
                            cmdString = string.Concat("get-mailbox -Database:'", strSG, "'");
                        else cmdString = string.Concat("get-mailbox -Database:'", strSG, "\\", strMbxDb, "'");
                    }
                }
                else
                {
                    // With a server given and no database name, the group is dropped and the
                    // identity is the server alone, 'EX1'; the group is used only when the
                    // database name is also present.
                    if (strSG == null)
                    {
                        if (strMbxDb == null)
                            cmdString = string.Concat("get-mailbox -Database:'", strExchSrvr, "'");
                        else cmdString = string.Concat("get-mailbox -Database:'", strExchSrvr, "\\", strMbxDb, "'");
                    }
                    else
                    {
                        if (strMbxDb == null)
                            cmdString = string.Concat("get-mailbox -Database:'", strExchSrvr, "'");
                        else cmdString = string.Concat("get-mailbox -Database:'", strExchSrvr, "\\", strSG, "\\", strMbxDb, "'");
                    }

                }
                returnResults = RunCommandString(cmdString);
                sMailbox oextTempMbxEntry;


                PSPropertyInfo nameParamer = null;
                PSPropertyInfo distinguishedNameParamer = null;
                PSPropertyInfo serverNameParamer = null;
                PSPropertyInfo whenCreatedParamer = null;
                PSPropertyInfo isMailboxEnabledParamer = null;
                // Each returned mailbox becomes one entry, in cmdlet output order.
                foreach (System.Management.Automation.PSObject returnResult in returnResults)
                {
                    oextTempMbxEntry = new sMailbox();
                    nameParamer = returnResult.Properties["Name"];
                    distinguishedNameParamer = returnResult.Properties["DistinguishedName"];
                    serverNameParamer = returnResult.Properties["ServerName"];
                    whenCreatedParamer = returnResult.Properties["WhenCreated"];
                    isMailboxEnabledParamer = returnResult.Properties["IsMailboxEnabled"];

                    if (nameParamer != null && nameParamer.Value != null)
                        oextTempMbxEntry.strName = nameParamer.Value.ToString();
                    if (distinguishedNameParamer != null && distinguishedNameParamer.Value != null)
                        oextTempMbxEntry.strDistinguishedName = distinguishedNameParamer.Value.ToString();
                    if (serverNameParamer != null && serverNameParamer.Value != null)
                        oextTempMbxEntry.strServerName = serverNameParamer.Value.ToString();
                    // The enabled flag is read when the property exists; the cast needs a boxed
                    // bool.
                    if (isMailboxEnabledParamer != null)
                        oextTempMbxEntry.bIsMbxEnabled = (bool)isMailboxEnabledParamer.Value;

                    oReturnResult.Add(oextTempMbxEntry);
                }
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
                oReturnResult.Clear();
            }
            return oReturnResult;
        }

        /// <summary>
        /// Reads clustered mailbox server status and returns identity, clustered server name and
        /// validity for each object the cmdlet returns.
        /// </summary>
        public List<sCCRMbxSrvr> GetCCRInfo(ref string errExceptionMsg)
        {
            // Create a list to collect the result and defoult to null return value.
            List<sCCRMbxSrvr> oResults = new List<sCCRMbxSrvr>();
            // defalut to null return value
            Collection<System.Management.Automation.PSObject> returnResults = null;
            try
            {
                // Create a runspace configuration and add the snapin to it.
                RunspaceConfiguration rsConfig = RunspaceConfiguration.Create();
                PSSnapInException snapInException = null;
                // Names the Admin snap-in directly instead of asking ReadExchangeConfig, as the
                // other clustered-status methods also do.
                rsConfig.AddPSSnapIn("Microsoft.Exchange.Management.PowerShell.Admin", out snapInException);
                // This will create the RunSpace.
                Runspace rsPshell = RunspaceFactory.CreateRunspace(rsConfig);
                rsPshell.Open();
                Pipeline pipeline = rsPshell.CreatePipeline();
                using (pipeline)
                {
                    // Construct the Command object around the cmdlet that we want to run
                    // Add the parameters to the command
                    Command cmdletCommand = new Command("Get-ClusteredMailboxServerStatus");
                    // Add the command in our pipeline
                    pipeline.Commands.Add(cmdletCommand);
                    // Invoke() executes all commands in the pipeline and throws a RuntimeException if an error occurs
                    returnResults = pipeline.Invoke();
                    if (returnResults != null && returnResults.Count > 0)
                    {
                        sCCRMbxSrvr sTemp;
                        foreach (PSObject pso in returnResults)
                        {
                            sTemp = new sCCRMbxSrvr();
                            // Missing text values become an empty string here rather than being
                            // left unset, so callers can read these two fields without null
                            // checks.
                            if (pso.Members["Identity"] != null && pso.Members["Identity"].Value != null)
                                sTemp.strIdentity = pso.Members["Identity"].Value.ToString();
                            else sTemp.strIdentity = "";
                            if (pso.Members["ClusteredMailboxServerName"] != null && pso.Members["ClusteredMailboxServerName"].Value != null)
                                sTemp.strCCRMbxSrvrName = pso.Members["ClusteredMailboxServerName"].Value.ToString();
                            else sTemp.strCCRMbxSrvrName = "";
                            // The validity flag is left at its default when the member or its
                            // value is missing.
                            if (pso.Members["IsValid"] != null && pso.Members["IsValid"].Value != null)
                                sTemp.bIsValid = (bool)pso.Members["IsValid"].Value;
                            oResults.Add(sTemp);
                        }
                    }
                }
                pipeline = null;
                rsPshell.Close();
                rsPshell = null;
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
                oResults.Clear();
            }
            return oResults;
        }

        /// <summary>
        /// Finds the node marked active in the OperationalMachines list and returns its name, or an
        /// empty string when none is marked or an error occurs.
        /// </summary>
        public string GetCCRActiveNode(ref string errExceptionMsg)
        {
            // defalut to null return value
            Collection<System.Management.Automation.PSObject> returnResults = null;
            string[] strArrray;
            string strActiveNode = "";
            try
            {
                // Create a runspace configuration and add the snapin to it.
                RunspaceConfiguration rsConfig = RunspaceConfiguration.Create();
                PSSnapInException snapInException = null;
                rsConfig.AddPSSnapIn("Microsoft.Exchange.Management.PowerShell.Admin", out snapInException);
                // This will create the RunSpace.
                Runspace rsPshell = RunspaceFactory.CreateRunspace(rsConfig);
                rsPshell.Open();
                // No using block covers this pipeline, so it is disposed and the runspace closed
                // by hand on both return paths below.
                Pipeline pipeline = rsPshell.CreatePipeline();
                // Construct the Command object around the cmdlet that we want to run
                // Add the parameters to the command
                Command cmdletCommand = new Command("Get-ClusteredMailboxServerStatus");
                // Add the command in our pipeline
                pipeline.Commands.Add(cmdletCommand);
                // Invoke() executes all commands in the pipeline and throws a RuntimeException if an error occurs
                returnResults = pipeline.Invoke();
                if (returnResults != null && returnResults.Count > 0)
                {
                    foreach (PSObject pso in returnResults)
                    {
                        // OperationalMachines is cast to a string array whose entries are parsed
                        // as a name, a space, then a tag starting with a less-than sign.
                        if (pso.Members["OperationalMachines"] != null && pso.Members["OperationalMachines"].Value != null)
                        {
                            strArrray = (string[])pso.Members["OperationalMachines"].Value;

                            for (int i = 0; i <= (strArrray.Length - 1); i++)
                            {
                                // The first entry containing <Active wins, and the scan stops
                                // there.
                                if (strArrray[i].Contains("<Active"))
                                {
                                    int itemp;
                                    itemp = strArrray[i].IndexOf("<Active");
                                    // Takes the text before the space that precedes the tag.
                                    // Example: NODE1 <Active> gives IndexOf 6 and Substring(0, 5),
                                    // which is NODE1.
                                    strActiveNode = strArrray[i].Substring(0, itemp - 1);
                                    // Cleanup has to happen before this early return because no
                                    // using block covers the pipeline or the runspace.
                                    pipeline.Dispose();
                                    pipeline = null;
                                    rsPshell.Close();
                                    rsPshell = null;
                                    return strActiveNode;
                                }
                            }
                        }
                    }
                }
                // No active entry found: the same cleanup runs and the method falls through to
                // return an empty string.
                pipeline.Dispose();
                pipeline = null;
                rsPshell.Close();
                rsPshell = null;
            }
            catch (Exception e)
            {
                // The message is set but the return value is still the empty string, the same as
                // when no node is active.
                errExceptionMsg = e.ToString();
            }
            return "";
        }


        /// <summary>
        /// Reports whether the given node name is the one marked active in the clustered status
        /// output.
        /// </summary>
        public bool IsNodeActive(string strCCRNode, ref string errExceptionMsg)
        {
            // defalut to null return value
            Collection<System.Management.Automation.PSObject> returnResults = null;
            string[] strArrray;
            string strActiveNode = "";
            try
            {
                // Create a runspace configuration and add the snapin to it.
                RunspaceConfiguration rsConfig = RunspaceConfiguration.Create();
                PSSnapInException snapInException = null;
                rsConfig.AddPSSnapIn("Microsoft.Exchange.Management.PowerShell.Admin", out snapInException);
                // This will create the RunSpace.
                Runspace rsPshell = RunspaceFactory.CreateRunspace(rsConfig);
                rsPshell.Open();
                Pipeline pipeline = rsPshell.CreatePipeline();
                // Stacked using blocks dispose both the pipeline and the runspace, so the early
                // return true below needs no explicit cleanup.
                using (rsPshell)
                using (pipeline)
                {
                    // Construct the Command object around the cmdlet that we want to run
                    // Add the parameters to the command
                    Command cmdletCommand = new Command("Get-ClusteredMailboxServerStatus");
                    // Add the command in our pipeline
                    pipeline.Commands.Add(cmdletCommand);
                    // Invoke() executes all commands in the pipeline and throws a RuntimeException if an error occurs
                    returnResults = pipeline.Invoke();
                    PSPropertyInfo operationalMachinesParamer = null;
                    if (returnResults != null && returnResults.Count > 0)
                    {
                        foreach (PSObject pso in returnResults)
                        {
                            // Properties is used here where GetCCRActiveNode uses Members; both
                            // give null for a missing name.
                            operationalMachinesParamer = pso.Properties["OperationalMachines"];
                            if (operationalMachinesParamer != null && operationalMachinesParamer.Value != null)
                            {
                                strArrray = (string[])operationalMachinesParamer.Value;
                                for (int i = 0; i <= (strArrray.Length - 1); i++)
                                {
                                    if (strArrray[i].Contains("<Active"))
                                    {
                                        int itemp;
                                        itemp = strArrray[i].IndexOf("<Active");
                                        // Extracts the node name the same way as GetCCRActiveNode:
                                        // NODE1 <Active> gives NODE1.
                                        strActiveNode = strArrray[i].Substring(0, itemp-1);
                                        // The comparison ignores case, so node1 matches NODE1. An
                                        // active entry that doesn't match does not end the scan;
                                        // later entries and objects are still checked.
                                        if (strActiveNode.Equals(strCCRNode, StringComparison.OrdinalIgnoreCase))
                                        {
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // An exception makes the result false, the same value as an inactive node, with
                // errExceptionMsg as the only difference.
                errExceptionMsg = e.ToString();
            }
            return false;
        }

        /*
            This function returns the passive nodes names.
        */
        public List<string> GetCCRPassiveNodes(ref string errExceptionMsg)
        {
            // defalut to null return value
            Collection<System.Management.Automation.PSObject> returnResults = null;
            string[] strArrray = null;
            // Gathers names of every OperationalMachines entry not marked active, across all
            // returned objects, in the order they appear.
            List<string> oResults = new List<string>();
            int itemp=0;
            try
            {
                // Create a runspace configuration and add the snapin to it.
                RunspaceConfiguration rsConfig = RunspaceConfiguration.Create();
                PSSnapInException snapInException = null;
                rsConfig.AddPSSnapIn("Microsoft.Exchange.Management.PowerShell.Admin", out snapInException);
                // This will create the RunSpace.
                Runspace rsPshell = RunspaceFactory.CreateRunspace(rsConfig);
                rsPshell.Open();
                Pipeline pipeline = rsPshell.CreatePipeline();
                using (pipeline)
                {
                    // Construct the Command object around the cmdlet that we want to run
                    // Add the parameters to the command
                    Command cmdletCommand = new Command("Get-ClusteredMailboxServerStatus");
                    // Add the command in our pipeline
                    pipeline.Commands.Add(cmdletCommand);
                    // Invoke() executes all commands in the pipeline and throws a RuntimeException if an error occurs
                    returnResults = pipeline.Invoke();
                    if (returnResults != null && returnResults.Count > 0)
                    {
                        foreach (PSObject pso in returnResults)
                        {
                            if (pso.Members["OperationalMachines"] != null && pso.Members["OperationalMachines"].Value != null)
                            {
                                strArrray = (string[])pso.Members["OperationalMachines"].Value;
                                for (int i = 0; i <= (strArrray.Length - 1); i++)
                                {
                                    // Entries without the <Active tag count as passive, whether or
                                    // not they carry some other tag.
                                    if (!strArrray[i].Contains("<Active"))
                                    {
                                        if (strArrray[i].Contains("<"))
                                        {
                                            // Remove(itemp - 1) cuts from the space before the tag
                                            // onward. Example: NODE2 <tag> has the tag at index 6,
                                            // so Remove(5) gives NODE2, while a plain NODE3 is
                                            // added whole by the else branch.
                                            itemp = strArrray[i].IndexOf("<");
                                            oResults.Add(strArrray[i].Remove(itemp - 1));
                                        }
                                        else
                                        {
                                            oResults.Add(strArrray[i]);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                pipeline = null;
                rsPshell.Close();
                rsPshell = null;
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
                // A failure clears names already collected, so the caller gets an empty list with
                // the message.
                oResults.Clear();
            }
            return oResults;
        }

        /*
            This function returns status of the Storage Group replication for other nodes in the cluster.
        */
        public string GetSGCopyStatus(string strExchSrvr, string strSG, ref string errExceptionMsg)
        {
            // defalut to null return value
            Collection<System.Management.Automation.PSObject> returnResults = null;
            // Returned as is when no status is found or an exception occurs, so an empty string
            // does not by itself mean failure.
            string strStatus="";
            try
            {
                strExchSrvr = GetHostNameFromIpOrHostName(strExchSrvr);
                string cmdString;
                PSPropertyInfo mbxServerParamer = null;
                // Both server and group are needed to build the identity, for example
                // Get-StorageGroupCopyStatus -Identity:'EX1\SG1'.
                if (strExchSrvr != null && strSG != null)
                    cmdString = "Get-StorageGroupCopyStatus -Identity:'" + strExchSrvr + "\\" + strSG + "'";
                else
                {
                    cmdString = "";
                }
                returnResults = RunCommandString(cmdString);
                // Each object overwrites strStatus, so with several results the last
                // SummaryCopyStatus is returned, in its string form.
                foreach (System.Management.Automation.PSObject returnResult in returnResults)
                {
                    mbxServerParamer = returnResult.Properties["SummaryCopyStatus"];
                    if (mbxServerParamer != null && mbxServerParamer.Value != null)
                    {
                        strStatus = mbxServerParamer.Value.ToString();
                    }
                }
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
            }
            return strStatus;
        }



        /// <summary>
        /// True when Get-ClusteredMailboxServerStatus returns at least one object. An exception
        /// returns false, after setting errExceptionMsg.
        /// </summary>
        public bool IsCCREnabled(ref string errExceptionMsg)
        {
            // defalut to null return value
            Collection<System.Management.Automation.PSObject> returnResults = null;
            try
            {
                // Create a runspace configuration and add the snapin to it.
                RunspaceConfiguration rsConfig = RunspaceConfiguration.Create();
                PSSnapInException snapInException = null;
                // The Admin snap-in is named directly; ReadExchangeConfig is not consulted.
                rsConfig.AddPSSnapIn("Microsoft.Exchange.Management.PowerShell.Admin", out snapInException);
                // This will create the RunSpace.
                Runspace rsPshell = RunspaceFactory.CreateRunspace(rsConfig);
                rsPshell.Open();
                returnResults = null;
                Pipeline pipeline = rsPshell.CreatePipeline();
                using (pipeline)
                {
                    // Construct the Command object around the cmdlet that we want to run
                    // Add the parameters to the command
                    Command cmdletCommand = new Command("Get-ClusteredMailboxServerStatus");
                    // Add the command in our pipeline
                    pipeline.Commands.Add(cmdletCommand);
                    // Invoke() executes all commands in the pipeline and throws a RuntimeException if an error occurs
                    returnResults = pipeline.Invoke();
                    if (returnResults != null && returnResults.Count > 0)
                    {
                        // This early return leaves the using block, which disposes the pipeline,
                        // so the runspace is closed here because rsPshell.Close below is skipped.
                        rsPshell.Close();
                        return true;
                    }
                }
                pipeline = null;
                rsPshell.Close();
                rsPshell = null;
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
                return false;
            }
            return false;
        }

        /*
            This function returns the GUID of the specified Storage Group.
        */
        public string GetStorageGroupGUID(string strExchSrvr, string strSG, ref string errExceptionMsg)
        {
            // Create a runspace configuration and add the snapin to it.
            RunspaceConfiguration rsConfig = RunspaceConfiguration.Create();
            // Runspace setup sits before the try, so an exception while loading the snap-in or
            // opening the runspace goes to the caller instead of into errExceptionMsg.
            PSSnapInException snapInException = null;
            rsConfig.AddPSSnapIn("Microsoft.Exchange.Management.PowerShell.Admin", out snapInException);

            // This will create the RunSpace.
            Runspace rsPshell = RunspaceFactory.CreateRunspace(rsConfig);
            rsPshell.Open();

            // Create a list to collect the result and defoult to null return value.
            List<sStorageGroup> oResults = new List<sStorageGroup>();
            
            // defalut to null return value
            Collection<System.Management.Automation.PSObject> returnResults = null;

            // The finally block closes the runspace on every exit from this try, including the
            // early returns inside it.
            try
            {
                Pipeline pipeline = rsPshell.CreatePipeline();
                using (pipeline)
                {
                    // Construct the Command object around the cmdlet that we want to run
                    // Add the parameters to the command
                    Command cmdletCommand = new Command("Get-StorageGroup");
                    // Checked after the pipeline exists; a null group sets a message and returns
                    // an empty string, and the finally still closes the runspace.
                    if (strSG == null)
                    {
                        errExceptionMsg = "Storage group parameter empty.";
                        return "";
                    }
                    // Without a server the group name alone is the identity; with one it is
                    // qualified, so EX1 and SG1 give EX1\SG1.
                    if (strExchSrvr == null)
                    {
                        cmdletCommand.Parameters.Add("Identity", strSG);
                    }
                    else
                    {
                        string strGroupName = strExchSrvr + "\\" + strSG;
                        cmdletCommand.Parameters.Add("Identity", strGroupName);
                    }
                    pipeline.Commands.Add(cmdletCommand);

                    returnResults = pipeline.Invoke();

                    // Error records are read off and dropped; an identity the cmdlet can't find
                    // then ends with no matching object and an empty return.
                    if (pipeline.Error != null && pipeline.Error.Count > 0)
                    {
                        foreach (object item in pipeline.Error.ReadToEnd())
                        {
                        }
                    }

                    if (returnResults != null && returnResults.Count > 0)
                    {
                        string sSGName;
                        foreach (PSObject pso in returnResults)
                        {
                            if (pso.Members["Name"] != null && pso.Members["Name"].Value != null)
                            {
                                sSGName = pso.Members["Name"].Value.ToString();
                                // Only an object whose Name equals strSG, ignoring case, supplies
                                // the result; other objects are skipped.
                                if (sSGName.Equals(strSG, StringComparison.OrdinalIgnoreCase))
                                {
                                    if (pso.Members["Guid"] != null && pso.Members["Guid"].Value != null)
                                    {
                                        // The first matching group's Guid is returned as text.
                                        return pso.Members["Guid"].Value.ToString();
                                    }
                                    else
                                    {
                                        // A matching group without a Guid value is reported
                                        // through the message and an empty return.
                                        errExceptionMsg = "Storage group GUID return value empty.";
                                        return "";
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
            }
            finally
            {
                rsPshell.Close();
            }
            // No matching group, or a caught exception: an empty string, with errExceptionMsg set
            // only in the exception case.
            return "";
        }
        public List<sDBCopyStatus> GetDatabaseCopyStatus(string strDBName, ref string errExceptionMsg)
        {
            // Runs before the try, so on other versions the InvalidOperationException reaches the
            // caller rather than errExceptionMsg; passing needs the v14 or v15 setup key with the
            // matching major version.
            if (!IsExchange2010() && !IsExchange2013())
            {
                throw (new InvalidOperationException("The method could not be called on this exchange version."));
            }
            
            // A null or empty name returns null, not an empty list, so callers must handle both.
            if (strDBName == null || strDBName == "")
                return null;

            Collection<System.Management.Automation.PSObject> returnResults = null;
            List<sDBCopyStatus> oReturnResult = new List<sDBCopyStatus>();
            try
            {
                // Create a runspace configuration and add the snapin to it.
                RunspaceConfiguration rsConfig = RunspaceConfiguration.Create();
                PSSnapInException snapInException = null;
                // The E2010 snap-in is named here, the same one ReadExchangeConfig picks on both
                // versions this method accepts.
                rsConfig.AddPSSnapIn("Microsoft.Exchange.Management.PowerShell.E2010", out snapInException);

                // This will create the RunSpace.
                Runspace rsPshell = RunspaceFactory.CreateRunspace(rsConfig);
                rsPshell.Open();

                Pipeline pipeline = rsPshell.CreatePipeline();
                // Both using blocks dispose their objects on exit, so no explicit Close is needed
                // here.
                using (rsPshell)
                using (pipeline)
                {
                    // Construct the Command object around the cmdlet that we want to run
                    // Add the parameters to the command
                    Command cmdletCommand = new Command("Get-MailboxDatabaseCopyStatus");
                    cmdletCommand.Parameters.Add("Identity", strDBName);
                    pipeline.Commands.Add(cmdletCommand);

                    returnResults = pipeline.Invoke();

                    if (pipeline.Error != null && pipeline.Error.Count > 0)
                    {
                        foreach (object item in pipeline.Error.ReadToEnd())
                        {
                        }
                    }

                    if (returnResults != null && returnResults.Count > 0)
                    {
                        sDBCopyStatus oTemp;
                        foreach (PSObject pso in returnResults)
                        {
                            oTemp = new sDBCopyStatus();
                            // The database name comes from the argument, not from the returned
                            // object, so each entry carries the name the caller asked for.
                            oTemp.strDatabaseName = strDBName;
                            // If MailboxServer or Status is missing, the resulting exception is
                            // caught; the list is not cleared there, so entries added before it
                            // are still returned next to the message.
                            oTemp.strServerName = ((PSMemberInfo)pso.Properties["MailboxServer"]).Value.ToString();
                            oTemp.strStatus = ((PSMemberInfo)pso.Properties["Status"]).Value.ToString();
                            oReturnResult.Add(oTemp);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
            }
            return oReturnResult;
        }

        /// <summary>
        /// Orders copies by database name, then within one database by activation preference
        /// ascending. Example: (DB2,1), (DB1,2), (DB1,1) sort to (DB1,1), (DB1,2), (DB2,1).
        /// </summary>
        private static int CompareDBCopyStatusByDBNameAndActivePref(sDBCopyStatusEx x, sDBCopyStatusEx y)
        {
            // Equality here uses ordinal ==, while the ordering below uses the culture-aware
            // string CompareTo.
            if(x.strDatabaseName == y.strDatabaseName)
            {
                return x.iActivationPreference.CompareTo(y.iActivationPreference);
            }
            else
            {
                return x.strDatabaseName.CompareTo(y.strDatabaseName);
            }
        }

        /// <summary>
        /// Returns copy status entries for the databases on the given servers, each tagged with its
        /// activation preference and sorted by database then preference. Two passes share one
        /// runspace: the first maps each database to its per-server preferences, the second reads
        /// copy status and looks the preference up.
        /// </summary>
        public List<sDBCopyStatusEx> GetDatabaseCopyStatusFromServers(Collection<string> Servers, ref string errExceptionMsg)
        {
            if (!IsExchange2010() && !IsExchange2013())
            {
                throw (new InvalidOperationException("The method could not be called on this exchange version."));
            }

            Collection<System.Management.Automation.PSObject> returnResults = null;
            
            List<sDBCopyStatusEx> oReturnResult = new List<sDBCopyStatusEx>();
            // Declared before the try so the finally can dispose it whatever happens after it is
            // created.
            Runspace rsPshell = null;
            try
            {
                // Create a runspace configuration and add the snapin to it.
                RunspaceConfiguration rsConfig = RunspaceConfiguration.Create();
                PSSnapInException snapInException = null;
                rsConfig.AddPSSnapIn("Microsoft.Exchange.Management.PowerShell.E2010", out snapInException);

                // This will create the RunSpace.
                rsPshell = RunspaceFactory.CreateRunspace(rsConfig);
                rsPshell.Open();

                // Maps a database name to a map from upper-cased server name to activation
                // preference.
                Dictionary<string, Dictionary<string, int>> oActivationPreferences = new Dictionary<string, Dictionary<string, int>>();

                // First pass runs Get-MailboxDatabase per server; a database seen through more
                // than one server has its entry overwritten by the later read.
                foreach (string strExchSrvr in Servers)
                {
                    Pipeline pipeline = rsPshell.CreatePipeline();
                    using (pipeline)
                    {
                        // Construct the Command object around the cmdlet that we want to run
                        // Add the parameters to the command
                        Command cmdletCommand = new Command("Get-MailboxDatabase");
                        // An empty string leaves out the Server filter, so that pass reads
                        // databases without a server filter.
                        if (strExchSrvr != "")
                        {
                            cmdletCommand.Parameters.Add("Server", strExchSrvr);
                        }
                        pipeline.Commands.Add(cmdletCommand);

                        returnResults = pipeline.Invoke();

                        // The first error record ends the method: its text becomes errExceptionMsg
                        // and the unsorted list built so far is returned, with the finally still
                        // disposing the runspace.
                        if (pipeline.Error != null && pipeline.Error.Count > 0)
                        {
                            foreach (object item in pipeline.Error.ReadToEnd())
                            {
                                errExceptionMsg = item.ToString();
                                return oReturnResult;
                            }
                        }

                        if (returnResults != null && returnResults.Count > 0)
                        {
                            foreach (PSObject pso in returnResults)
                            {
                                Dictionary<string, int> oActPrefTemp = new Dictionary<string, int>();
                                // ActivationPreference is enumerated as a sequence; the string
                                // form of each item is parsed as a bracketed server and number
                                // pair.
                                System.Collections.IEnumerable oActTemp = (System.Collections.IEnumerable)((PSMemberInfo)pso.Properties["ActivationPreference"]).Value;
                                foreach (object obj in oActTemp)
                                {
                                    string strObj = obj.ToString();
                                    // Splitting on brackets, spaces and commas with empty entries
                                    // removed turns [EX1, 2] into EX1 and 2; the server key is
                                    // upper-cased so the later lookup ignores case.
                                    char[] strSep = { '[', ']', ' ', ',' };
                                    string[] strActTempTemp = strObj.Split(strSep,  StringSplitOptions.RemoveEmptyEntries);
                                    // int.Parse throws on a non-numeric second part, which the
                                    // catch turns into a message.
                                    oActPrefTemp[strActTempTemp[0].ToUpper()] = int.Parse(strActTempTemp[1]);
                                }
                                // The outer key is the database Name exactly as returned, so the
                                // lookup in the second pass must match its case.
                                oActivationPreferences[((PSMemberInfo)pso.Properties["Name"]).Value.ToString()] = oActPrefTemp;
                            }
                        }
                    }
                }
                // Second pass reads copy status per server through the same runspace, with the
                // same empty-string rule for the Server filter.
                foreach (string strExchSrvr in Servers)
                {
                    Pipeline pipeline = rsPshell.CreatePipeline();
                    using (pipeline)
                    {
                        // Construct the Command object around the cmdlet that we want to run
                        // Add the parameters to the command
                        Command cmdletCommand = new Command("Get-MailboxDatabaseCopyStatus");
                        if (strExchSrvr != "")
                        {
                            cmdletCommand.Parameters.Add("Server", strExchSrvr);
                        }
                        pipeline.Commands.Add(cmdletCommand);

                        returnResults = pipeline.Invoke();

                        if (pipeline.Error != null && pipeline.Error.Count > 0)
                        {
                            foreach (object item in pipeline.Error.ReadToEnd())
                            {
                                errExceptionMsg = item.ToString();
                                return oReturnResult;
                            }
                        }

                        
                        if (returnResults != null && returnResults.Count > 0)
                        {
                            foreach (PSObject pso in returnResults)
                            {
                                sDBCopyStatusEx oTemp = new sDBCopyStatusEx();
                                oTemp.strDatabaseName = ((PSMemberInfo)pso.Properties["DatabaseName"]).Value.ToString();
                                oTemp.strServerName = ((PSMemberInfo)pso.Properties["MailboxServer"]).Value.ToString();
                                oTemp.strStatus = ((PSMemberInfo)pso.Properties["Status"]).Value.ToString();
                                // Looks up the preference by database name and upper-cased server;
                                // a pair absent from the first pass throws KeyNotFoundException,
                                // which ends in the catch with the entries so far, unsorted.
                                oTemp.iActivationPreference = oActivationPreferences[oTemp.strDatabaseName][oTemp.strServerName.ToUpper()];
                                oReturnResult.Add(oTemp);
                            }
                        }
                    }
                }
                // Sorts in place with the comparator above; this runs only when both passes
                // finish.
                oReturnResult.Sort(CompareDBCopyStatusByDBNameAndActivePref);
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
            }
            finally
            {
                // Dispose closes the runspace; the null check covers a failure before it was
                // created.
                if (rsPshell != null)
                    rsPshell.Dispose();
            }

            return oReturnResult;
        }

        /// <summary>
        /// Batch form of the single-name overload: one runspace serves every name, and entries come
        /// out grouped in the order of DBNames.
        /// </summary>
        public List<sDBCopyStatus> GetDatabaseCopyStatus(Collection<string> DBNames, ref string errExceptionMsg)
        {
            if (!IsExchange2010() && !IsExchange2013())
            {
                throw (new InvalidOperationException("The method could not be called on this exchange version."));
            }

            // Null or empty input returns null, while a failure later returns the entries gathered
            // so far.
            if (DBNames == null || DBNames.Count == 0)
                return null;

            Collection<System.Management.Automation.PSObject> returnResults = null;
            List<sDBCopyStatus> oReturnResult = new List<sDBCopyStatus>();
            Runspace rsPshell = null;
            try
            {
                // Create a runspace configuration and add the snapin to it.
                RunspaceConfiguration rsConfig = RunspaceConfiguration.Create();
                PSSnapInException snapInException = null;
                rsConfig.AddPSSnapIn("Microsoft.Exchange.Management.PowerShell.E2010", out snapInException);

                // This will create the RunSpace.
                rsPshell = RunspaceFactory.CreateRunspace(rsConfig);
                rsPshell.Open();

                // Each name gets its own pipeline on the shared runspace, created and disposed
                // within the loop pass.
                foreach (string DBName in DBNames)
                {
                    Pipeline pipeline = rsPshell.CreatePipeline();
                    using (pipeline)
                    {
                        // Construct the Command object around the cmdlet that we want to run
                        // Add the parameters to the command
                        Command cmdletCommand = new Command("Get-MailboxDatabaseCopyStatus");
                        cmdletCommand.Parameters.Add("Identity", DBName);
                        pipeline.Commands.Add(cmdletCommand);

                        returnResults = pipeline.Invoke();

                        if (pipeline.Error != null && pipeline.Error.Count > 0)
                        {
                            foreach (object item in pipeline.Error.ReadToEnd())
                            {
                            }
                        }

                        if (returnResults != null && returnResults.Count > 0)
                        {
                            sDBCopyStatus oTemp;
                            foreach (PSObject pso in returnResults)
                            {
                                oTemp = new sDBCopyStatus();
                                // Entries carry the requested name as given, not a name read from
                                // the result object.
                                oTemp.strDatabaseName = DBName;
                                oTemp.strServerName = ((PSMemberInfo)pso.Properties["MailboxServer"]).Value.ToString();
                                oTemp.strStatus = ((PSMemberInfo)pso.Properties["Status"]).Value.ToString();
                                oReturnResult.Add(oTemp);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
            }
            finally
            {
                // Disposes the shared runspace on every path, including when Invoke throws.
                if (rsPshell != null)
                    rsPshell.Dispose();
            }
            return oReturnResult;
        }

        /// <summary>
        /// Reads backup records from the backup snap-in's Get-Backup cmdlet, optionally for one
        /// server, keeping those that report a Backup value.
        /// </summary>
        public List<sGaldaLorBackup> GetGaldaLorBackups(string strServer, ref string strExceptionMsg)
        {
            Collection<System.Management.Automation.PSObject> returnResults = null;
            List<sGaldaLorBackup> oReturnResult = new List<sGaldaLorBackup>();
            // Create a runspace configuration and add the snapin to it.
            RunspaceConfiguration rsConfig = RunspaceConfiguration.Create();
            PSSnapInException snapInException = null;
            // Snap-in load and runspace open happen before the try, so failures there reach the
            // caller.
            rsConfig.AddPSSnapIn("GaldaLor.SnapManager.Exchange.PS.Admin", out snapInException);

            // This will create the RunSpace.
            Runspace rsPshell = RunspaceFactory.CreateRunspace(rsConfig);
            rsPshell.Open();

            Pipeline pipeline = rsPshell.CreatePipeline();
            // Unlike the other methods, the message argument is reset at the start, so it is empty
            // after a clean run.
            strExceptionMsg = "";
            bool bDataFound;
            try
            {
                using (pipeline)
                {
                    // Construct the Command object around the cmdlet that we want to run
                    // Add the parameters to the command
                    Command cmdletCommand = new Command("Get-Backup");

                    // The command is added to the pipeline before its parameters; the pipeline
                    // holds the same Command object, so parameters added afterwards are still
                    // passed.
                    pipeline.Commands.Add(cmdletCommand);
                    if (strServer != null && strServer != "")
                    {
                        cmdletCommand.Parameters.Add("Server", strServer);
                        // Only when a server is given, the FileVersion value under this registry
                        // key decides whether to add Details: versions starting with 5 or 6 get
                        // it, so 6.1 does and 4.0 does not.
                        Microsoft.Win32.RegistryKey GaldaLorKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Network Appliance\\SnapManager for Exchange");
                        string filver = (string)GaldaLorKey.GetValue("FileVersion");
                        if (filver.StartsWith("5") || filver.StartsWith("6"))
                        {
                            // Added with no value, so it is passed as a switch.
                            cmdletCommand.Parameters.Add("Details");
                        }
                    }

                    returnResults = pipeline.Invoke();

                    if (pipeline.Error != null && pipeline.Error.Count > 0)
                    {
                        // Each error record prints a line to the console; the records themselves
                        // are discarded and only a fixed message is kept.
                        foreach (object item in pipeline.Error.ReadToEnd())
                        {
                            Console.WriteLine("Encountered a pipeline error.\n");
                        }
                        // Result objects are still processed after this, so the caller can get
                        // both data and this message.
                        strExceptionMsg = "Encountered a pipeline error while reading from GaldaLor powershell.";
                    }

                    if (returnResults != null && returnResults.Count > 0)
                    {
                        // Tracks whether any returned object had a Backup value.
                        bDataFound = false;
                        foreach (PSObject pso in returnResults)
                        {
                           bool bResult = false;
                            sGaldaLorBackup oTemp = new sGaldaLorBackup();
                            PSPropertyInfo strParamer1 = pso.Properties["Backup"];
                            PSPropertyInfo strParamer2 = pso.Properties["StorageGroup"];
                            PSPropertyInfo strParamer3 = pso.Properties["BackupTime"];
                            PSPropertyInfo strParamer4 = pso.Properties["RetentionType"];
                            PSPropertyInfo strParamer5 = pso.Properties["DatabaseVerification"];
                            PSPropertyInfo strParamer6 = pso.Properties["LogVerification"];
                            PSPropertyInfo strParamer7 = pso.Properties["SnapInfoPath"];
                            // An object is kept only when its Backup property has a value; the
                            // other six properties are optional and their fields stay at default
                            // when missing.
                            if (strParamer1 != null && strParamer1.Value != null)
                            {
                                bResult = true;
                                oTemp.strBackup = strParamer1.Value.ToString();
                            }
                            if (strParamer2 != null && strParamer2.Value != null)
                                oTemp.strStorageGroup = strParamer2.Value.ToString();
                            if (strParamer3 != null && strParamer3.Value != null)
                                oTemp.strBackupTime = strParamer3.Value.ToString();
                            if (strParamer4 != null && strParamer4.Value != null)
                                oTemp.strRetentionType = strParamer4.Value.ToString();
                            if (strParamer5 != null && strParamer5.Value != null)
                                oTemp.strDatabaseVerification = strParamer5.Value.ToString();
                            if (strParamer6 != null && strParamer6.Value != null)
                                oTemp.strLogVerification = strParamer6.Value.ToString();
                            if (strParamer7 != null && strParamer7.Value != null)
                                oTemp.strSnapInfoPath = strParamer7.Value.ToString();

                            if (bResult)
                            {
                                bDataFound = true;
                                oReturnResult.Add(oTemp);
                            }
                        }
                        // Appended right after any pipeline-error text with no separator; when
                        // Invoke returned no objects at all this check is skipped and no such text
                        // is added.
                        if (!bDataFound)
                            strExceptionMsg += "No Data Found";
                    }
                }
            }
            catch (Exception e)
            {
                // += keeps any earlier text, then adds a fixed line and the exception details.
                strExceptionMsg += "Encountered a error while reading from GaldaLor powershell.\n";
                strExceptionMsg += e.ToString() ;
            }

            // Runs after the try/catch on both paths, because the catch does not return.
            pipeline = null;
            rsPshell.Close();
            rsPshell = null;

            return oReturnResult;
        }


        /// <summary>
        /// SQL counterpart of GetGaldaLorBackups. It filters by ServerInstance instead of Server and
        /// keeps only objects that have a SnapManager_SnapInfo value.
        /// </summary>
        public List<sGaldaLorBackupSQL> GetGaldaLorBackupsSQL(string strServer, ref string strExceptionMsg)
        {
            Collection<System.Management.Automation.PSObject> returnResults = null;
            List<sGaldaLorBackupSQL> oReturnResult = new List<sGaldaLorBackupSQL>();
                            
            // Create a runspace configuration and add the snapin to it.
            RunspaceConfiguration rsConfig = RunspaceConfiguration.Create();
            PSSnapInException snapInException = null;
            // Loads the SQL variant of the backup snap-in, again before the try, so load or open
            // failures reach the caller.
            rsConfig.AddPSSnapIn("GaldaLor.SnapManager.SQL.PS.Admin", out snapInException);


            // This will create the RunSpace.
            Runspace rsPshell = RunspaceFactory.CreateRunspace(rsConfig);
            rsPshell.Open();

            Pipeline pipeline = rsPshell.CreatePipeline();
            strExceptionMsg = "";
            bool bDataFound;
            try
            {
                using (pipeline)
                {
                    // Construct the Command object around the cmdlet that we want to run
                    // Add the parameters to the command
                    Command cmdletCommand = new Command("Get-Backup");

                    pipeline.Commands.Add(cmdletCommand);
                    if (strServer != null && strServer != "")
                    {
                        // Filters by ServerInstance when a value is given; there is no registry
                        // check or Details switch in this variant.
                        cmdletCommand.Parameters.Add("ServerInstance", strServer);
                    }

                    returnResults = pipeline.Invoke();

                    if (pipeline.Error != null && pipeline.Error.Count > 0)
                    {
                        foreach (object item in pipeline.Error.ReadToEnd())
                        {
                            Console.WriteLine("Encountered a pipeline error.\n");
                        }
                        strExceptionMsg = "Encountered a pipeline error while reading from GaldaLor powershell.";
                    }

                    if (returnResults != null && returnResults.Count > 0)
                    {
                        bDataFound = false;
                        foreach (PSObject pso in returnResults)
                        {
                            bool bResult = false;
                            sGaldaLorBackupSQL oTemp = new sGaldaLorBackupSQL();
                                                         
                            PSPropertyInfo strParamer1 = pso.Properties["Retention_Type"];
                            PSPropertyInfo strParamer2 = pso.Properties["SnapManager_SnapInfo"];
                            PSPropertyInfo strParamer3 = pso.Properties["Time_Stamp"];
                            PSPropertyInfo strParamer4 = pso.Properties["Instance"];
                            PSPropertyInfo strParamer5 = pso.Properties["Host"];
                            PSPropertyInfo strParamer6 = pso.Properties["Database"];
                            PSPropertyInfo strParamer7 = pso.Properties["Backup"];

  
                            // Inclusion here depends on the SnapManager_SnapInfo property rather
                            // than on Backup; an object without it is dropped even if other fields
                            // are present.
                            if (strParamer2 != null && strParamer2.Value != null)
                            {
                                bResult = true;
                                oTemp.strSnapManager_SnapInfo = strParamer2.Value.ToString();
                            }
                            if (strParamer3 != null && strParamer3.Value != null)
                                oTemp.strTime_Stamp = strParamer3.Value.ToString();
                            if (strParamer4 != null && strParamer4.Value != null)
                                oTemp.strInstance = strParamer4.Value.ToString();
                            if (strParamer5 != null && strParamer5.Value != null)
                                oTemp.strHost = strParamer5.Value.ToString();
                            if (strParamer6 != null && strParamer6.Value != null)
                                oTemp.strDatabase = strParamer6.Value.ToString();
                            if (strParamer7 != null && strParamer7.Value != null)
                                oTemp.strBackup = strParamer7.Value.ToString();
                            if (strParamer1 != null && strParamer1.Value != null)
                                oTemp.strRetention_Type = strParamer1.Value.ToString();


                            if (bResult)
                            {
                                bDataFound = true;
                                oReturnResult.Add(oTemp);
                            }
                        }
                        // Set only when at least one object came back; an empty result leaves the
                        // message as it was.
                        if (!bDataFound)
                            strExceptionMsg += "No Data Found";
                    }
                }
            }
            catch (Exception e)
            {
                strExceptionMsg += "Encountered a error while reading from GaldaLor powershell.\n";
                strExceptionMsg += e.ToString();
            }

            pipeline = null;
            rsPshell.Close();
            rsPshell = null;

            return oReturnResult;
        }


        /// <summary>
        /// True only when the v14 Setup key exists and its MsiProductMajor value is 14; a missing
        /// key leaves the version at 0 and returns false.
        /// </summary>
        private bool IsExchange2010()
        {
            int exchMajorVer = 0;
            RegistryKey oKey = Registry.LocalMachine;
            RegistryKey oSubKey = oKey.OpenSubKey(@"SOFTWARE\\Microsoft\\ExchangeServer\\v14\\Setup");
            if (oSubKey != null)
            {
                // GetValue returns a DWORD registry value as a boxed int, which this cast unboxes.
                exchMajorVer = (int)oSubKey.GetValue("MsiProductMajor");
                oSubKey.Close();
                oKey.Close();
            }

            return (exchMajorVer == 14);
        }

        /// <summary>
        /// Same test against the v15 Setup key, true only for major version 15.
        /// </summary>
        private bool IsExchange2013()
        {
            int exchMajorVer = 0;
            RegistryKey oKey = Registry.LocalMachine;
            RegistryKey oSubKey = oKey.OpenSubKey(@"SOFTWARE\\Microsoft\\ExchangeServer\\v15\\Setup");
            if (oSubKey != null)
            {
                exchMajorVer = (int)oSubKey.GetValue("MsiProductMajor");
                oSubKey.Close();
                oKey.Close();
            }

            return (exchMajorVer == 15);
        }

        // Runs a command line in a runspace with the server's snap-in, as the methods that build a Command run theirs.
        private Collection<System.Management.Automation.PSObject> RunCommandString(string cmdString)
        {
            RunspaceConfiguration rsConfig = RunspaceConfiguration.Create();
            PSSnapInException snapInException = null;
            // ReadExchangeConfig runs afresh on every call, so each command repeats the registry
            // checks and builds a new runspace.
            rsConfig.AddPSSnapIn(ReadExchangeConfig().strPowershellSnapinName, out snapInException);
            Runspace rsPshell = RunspaceFactory.CreateRunspace(rsConfig);
            rsPshell.Open();
            // CreatePipeline with text parses it as script, so the quoted names the callers embed
            // are parsed by PowerShell rather than passed as separate parameter values.
            using (Pipeline pipeline = rsPshell.CreatePipeline(cmdString))
            {
                Collection<System.Management.Automation.PSObject> returnResults = pipeline.Invoke();
                // The runspace is closed before returning; callers then read properties from the
                // returned objects.
                rsPshell.Close();
                return returnResults;
            }
        }

        /// <summary>
        /// Picks the snap-in and the per-database-log flag: Admin and false by default, E2010 and
        /// true when either the v14 or the v15 check succeeds. Example: a host with only the v15
        /// key at major 15 gets E2010 and true.
        /// </summary>
        private sExchangeConfig ReadExchangeConfig()
        {
            sExchangeConfig sRetVal = new sExchangeConfig();

            sRetVal.strPowershellSnapinName = "Microsoft.Exchange.Management.PowerShell.Admin";
            sRetVal.bIsLogPerDatabase = false;

            if (IsExchange2010())
            {
                sRetVal.strPowershellSnapinName = "Microsoft.Exchange.Management.PowerShell.E2010";
                sRetVal.bIsLogPerDatabase = true;
            }

            // Checked independently of the test above; both branches set the same values, so their
            // order does not matter.
            if (IsExchange2013())
            {
                sRetVal.strPowershellSnapinName = "Microsoft.Exchange.Management.PowerShell.E2010";
                sRetVal.bIsLogPerDatabase = true;
            }

            return sRetVal;
        }

        /// <summary>
        /// Normalises a server argument: an IP address is reverse-resolved and a name is looked up,
        /// and the host name DNS reports is returned.
        /// </summary>
        private string GetHostNameFromIpOrHostName(string ipOrHostName)
        {
            // Null and empty come back unchanged so the callers' null and empty checks still
            // select their unfiltered commands.
            if (ipOrHostName == null || ipOrHostName == string.Empty)
            {
                return ipOrHostName;
            }
            
            // A failed lookup throws a SocketException; each caller makes this call inside its
            // try, so it ends up in errExceptionMsg.
            IPHostEntry ipHostEntry = Dns.GetHostEntry(ipOrHostName);
            return ipHostEntry.HostName;
        }
    }  
}
