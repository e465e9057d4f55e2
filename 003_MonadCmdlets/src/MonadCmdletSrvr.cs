/*
 * Exposes Exchange administration queries and actions, plus a Get-Backup listing from two other
 * snap-ins, as public methods that return a status code, string, bool or list of field structs.
 * Most failures come back through a ref error string rather than as an exception. Methods that run
 * a cmdlet build their own RunspaceConfiguration with one snap-in, open a runspace, invoke a
 * single command in a pipeline, and copy named members of each returned PSObject into struct
 * fields once they are found to exist. The Exchange snap-in is either named in the method or
 * chosen by ReadExchangeConfig, which probes the local registry through IsExchange2010 and
 * IsExchange2013; the same probes gate the three copy-status methods, which throw
 * InvalidOperationException on any other version. The class keeps no fields, so calls share no
 * state and can be made in any order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;

using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Net.NetworkInformation;
using System.Net;

using Microsoft.Win32;

namespace MonadCmdlets
{

    /// <summary>
    /// The fixed Guid attribute gives the class a stable identity when it is exposed to COM, so
    /// clients that bind to it by that GUID depend on this value staying the same; the class
    /// implements IMonadCmdletSrvr.
    /// </summary>
    [Guid("C6659361-1625-4746-931C-36014B146679")]
    public class MonadCmdletSrvr : IMonadCmdletSrvr
    {

        public MonadCmdletSrvr()
        {//constructor
        }

        ~MonadCmdletSrvr()
        {//destructor
        }

        /// <summary>
        /// Runs Mount-Database with Identity set to strDbDN in a fresh runspace whose snap-in comes
        /// from ReadExchangeConfig. Returns 0 when Invoke completes without throwing and -1
        /// otherwise. A null or empty strDbDN returns -1 without touching errExceptionMsg, while an
        /// exception from the registry probe, snap-in load, runspace open or cmdlet stores its full
        /// text there. Errors the cmdlet writes to its error stream without throwing are not read,
        /// so 0 means only that no exception escaped.
        /// </summary>
        public int MountDatabase(string strDbDN, ref string errExceptionMsg)
        {
            try
            {
                // Checked inside the try but before any runspace work, so a missing identity costs
                // nothing and leaves the caller's message exactly as it was.
                if ((strDbDN == null) || (strDbDN == ""))
                {
                    return -1;
                }

                // Each call builds its own configuration and runspace and caches nothing, so every
                // mount pays the full snap-in load again.
                RunspaceConfiguration runspaceConfiguration = RunspaceConfiguration.Create();
                PSSnapInException warning = null;
                PSSnapInInfo snapin = null;

                // Read Exchange specific Powershell variables
                sExchangeConfig sExchConfig = ReadExchangeConfig();
                // The snap-in must be added to the configuration before CreateRunspace, because
                // the runspace is built from it and the Exchange cmdlets are only available if the
                // snap-in is registered first; if it is not installed on this host, AddPSSnapIn
                // throws and the catch returns -1.
                snapin = runspaceConfiguration.AddPSSnapIn(sExchConfig.strPowershellSnapinName, out warning);

                Runspace runspace = RunspaceFactory.CreateRunspace(runspaceConfiguration);
                runspace.Open();

                // The using block disposes the pipeline even when Invoke throws; the runspace is
                // closed separately after it.
                using (Pipeline pipeline = runspace.CreatePipeline())
                {
                    Command mountDbCmd = new Command("Mount-Database");
                    if (strDbDN != null)
                    {
                        mountDbCmd.Parameters.Add("Identity", strDbDN);
                    }

                    pipeline.Commands.Add(mountDbCmd);
                    // Output objects are discarded; only an exception thrown out of Invoke counts
                    // as failure.
                    pipeline.Invoke();
                }

                runspace.Close();

            }
            catch (Exception ex)
            {
                // ToString keeps the exception type, message and stack trace, so the caller
                // receives more than the bare message text.
                errExceptionMsg = ex.ToString();
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Same flow and the same 0 / -1 contract as MountDatabase, running Dismount-Database
        /// instead.
        /// </summary>
        public int DismountDatabase(string strDbDN, ref string errExceptionMsg)
        {
            try
            {
                if ((strDbDN == null) || (strDbDN == ""))
                {
                    return -1;
                }

                RunspaceConfiguration runspaceConfiguration = RunspaceConfiguration.Create();
                PSSnapInException warning = null;
                PSSnapInInfo snapin = null;

                // Read Exchange specific Powershell variables
                sExchangeConfig sExchConfig = ReadExchangeConfig();
                snapin = runspaceConfiguration.AddPSSnapIn(sExchConfig.strPowershellSnapinName, out warning);

                Runspace runspace = RunspaceFactory.CreateRunspace(runspaceConfiguration);
                runspace.Open();

                using (Pipeline pipeline = runspace.CreatePipeline())
                {
                    Command mountDbCmd = new Command("Dismount-Database");
                    if (strDbDN != null)
                    {
                        mountDbCmd.Parameters.Add("Identity", strDbDN);
                        // Passing Confirm as false suppresses the confirmation request the cmdlet
                        // would otherwise make, since nothing attached to this hosted runspace can
                        // answer one.
                        mountDbCmd.Parameters.Add("Confirm", false);
                    }

                    pipeline.Commands.Add(mountDbCmd);
                    pipeline.Invoke();
                }
                runspace.Close();
            }
            catch (Exception ex)
            {
                errExceptionMsg = ex.ToString();
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Collects the Name of each storage-group object in sgListResults whose RecoveryOnly value
        /// is true, after resolving strExchSrvr through DNS. Any exception, a failed DNS lookup
        /// included, leaves an empty list with the exception text in errExceptionMsg.
        /// </summary>
        public List<string> GetRecoverySGs(string strExchSrvr, ref string errExceptionMsg)
        {
            List<string> listsg = new List<string>();

            // Create command and parameter binding
            ICollection<PSObject> sgListResults = null;
            try
            {
                // Resolution runs first, so a server name DNS cannot resolve throws straight into
                // the catch.
                strExchSrvr = GetHostNameFromIpOrHostName(strExchSrvr);
                string sStrg = "get-storagegroup -Server:'" + strExchSrvr + "'";

                foreach (PSObject baseObject in sgListResults)
                {
                    // Add database base names
                    PSPropertyInfo sgName = baseObject.Properties["Name"];

                    // Add if the SG is in recovery
                    PSPropertyInfo sgRecov = baseObject.Properties["RecoveryOnly"];
                    // RecoveryOnly is cast straight to bool once the property exists, so a null or
                    // non-bool value throws, and through the catch it empties the whole list
                    // rather than skipping one group.
                    if (sgRecov != null && (bool)sgRecov.Value)
                    {
                        // A recovery group without a Name is skipped silently, so the list can be
                        // shorter than the number of recovery groups.
                        if (sgName != null && sgName.Value != null)
                        {
                            listsg.Add(sgName.Value.ToString());
                        }
                    }
                }
            }
            catch (System.Exception exc)
            {
                errExceptionMsg = exc.ToString();
                // Clearing makes the result all-or-nothing: names gathered before the failure are
                // dropped. Because an empty list is also a normal answer, callers can only detect
                // failure through a non-empty errExceptionMsg.
                listsg.Clear();
            }
            return listsg;
        }

        /// <summary>
        /// Maps each server object in sgListResults to an sExchSrvr. String fields are copied only
        /// when the property exists and its value is non-null, and each role flag only when its
        /// property exists. Any exception, DNS resolution of strExchSrvr included, clears the list
        /// and stores the message.
        /// </summary>
        public List<sExchSrvr> GetExchangeServers(string strExchSrvr, ref string errExceptionMsg)
        {
            List<sExchSrvr> listxs = new List<sExchSrvr>();

            // Create command and parameter binding
            ICollection<PSObject> sgListResults = null;
            try
            {
                // An unresolvable server throws here, before any objects are read, and ends in the
                // catch with an empty list.
                strExchSrvr = GetHostNameFromIpOrHostName(strExchSrvr);
                string sStrg = "get-exchangeserver '" + strExchSrvr + "'";

                foreach (PSObject baseObject in sgListResults)
                {
                    // Add member names
                    sExchSrvr srv;
                    // A new value per object; any field the checks below skip keeps whatever value
                    // a new sExchSrvr starts with.
                    srv = new sExchSrvr();

                    PSPropertyInfo name = baseObject.Properties["Name"];
                    PSPropertyInfo dn = baseObject.Properties["DistinguishedName"];
                    PSPropertyInfo domain = baseObject.Properties["Domain"];
                    PSPropertyInfo bridgeHeadServer = baseObject.Properties["IsBridgeHeadServer"];
                    PSPropertyInfo clientAccessServer = baseObject.Properties["IsClientAccessServer"];
                    PSPropertyInfo gatewayServer = baseObject.Properties["IsGatewayServer"];
                    PSPropertyInfo mbxServer = baseObject.Properties["IsMailboxServer"];
                    PSPropertyInfo unifiedMessagingServer = baseObject.Properties["IsUnifiedMessagingServer"];

                    if ((name != null) && (name.Value != null))
                    {
                        srv.strName = name.Value.ToString();
                    }
                    if ((dn != null) && (dn.Value != null))
                    {
                        srv.strDistinguishedName = dn.Value.ToString();
                    }
                    if ((domain != null) && (domain.Value != null))
                    {
                        srv.strDomain = domain.Value.ToString();
                    }
                    // Role flags test only that the property exists, not its value, so a null
                    // IsBridgeHeadServer value fails the bool cast and the catch empties the whole
                    // list.
                    if (bridgeHeadServer != null)
                    {
                        srv.bIsBridgeHeadSrvr = (bool)bridgeHeadServer.Value;
                    }
                    if (clientAccessServer != null)
                    {
                        srv.bIsClientAccessSrvr = (bool)clientAccessServer.Value;
                    }
                    if (gatewayServer != null)
                    {
                        srv.bIsGatewaySrvr = (bool)gatewayServer.Value;
                    }
                    if (mbxServer != null)
                    {
                        srv.bIsMbxSrvr = (bool)mbxServer.Value;
                    }
                    if (unifiedMessagingServer != null)
                    {
                        srv.bIsUnifiedSrvr = (bool)unifiedMessagingServer.Value;
                    }

                    listxs.Add(srv);
                }
            }
            catch (System.Exception exc)
            {
                errExceptionMsg = exc.ToString();

                listxs.Clear();
            }

            return listxs;
        }

        /// <summary>
        /// Returns the HasLocalCopy value from the last object the loop visits. An exception inside
        /// the try returns false with errExceptionMsg set.
        /// </summary>
        public bool IsLocalReplication(string strSG, ref string errExceptionMsg)
        {
            // Create command and parameter binding
            ICollection<PSObject> sgListResults = null;
            PSPropertyInfo localRep = null;

            try
            {
                string sStrg = "get-storagegroup '" + strSG + "'";

                foreach (PSObject baseObject in sgListResults)
                {
                    // Add member names
                    localRep = baseObject.Properties["HasLocalCopy"];
                }
            }
            catch (System.Exception exc)
            {
                errExceptionMsg = exc.ToString();

                return false;
            }

            return (bool)localRep.Value;
        }

        /// <summary>
        /// Collects the JournalRecipient of each mailbox-database object in sgListResults as a
        /// string. An exception empties the list and stores its text in errExceptionMsg.
        /// </summary>
        public List<string> GetJournalMailboxes(string strMbxDb, ref string errExceptionMsg)
        {
            List<string> listman = new List<string>();

            try
            {
                string sStrg = "get-mailboxdatabase '" + strMbxDb + "'";
                ICollection<PSObject> sgListResults = null;

                foreach (PSObject baseObject in sgListResults)
                {
                    // Add database instance names
                    PSPropertyInfo journalMailbox = baseObject.Properties["JournalRecipient"];

                    // Databases without a journal recipient contribute nothing, so an empty list
                    // with no message is a valid answer.
                    if ((journalMailbox != null) && (journalMailbox.Value != null))
                    {
                        listman.Add(journalMailbox.Value.ToString());
                    }
                }
            }
            catch (System.Exception exc)
            {
                errExceptionMsg = exc.ToString();

                listman.Clear();
            }

            return listman;
        }

        /// <summary>
        /// Runs Get-StorageGroup, filtered by Server when strExchSrvr is non-null after DNS
        /// resolution, and turns each result into an sStorageGroup. Every field is copied only when
        /// the member exists and its value is non-null. Boolean members are then cast to bool, so a
        /// present value of another type throws. Any exception returns an empty list with its text
        /// in errExceptionMsg.
        /// </summary>
        public List<sStorageGroup> GetStorageGroups(String strExchSrvr, ref string errExceptionMsg)
        {

            List<sStorageGroup> m_StorageGroups = new List<sStorageGroup>();

            try
            {
                // Resolution happens before the snap-in loads, so an unknown host fails fast
                // through the catch; null and empty values pass through unchanged.
                strExchSrvr = GetHostNameFromIpOrHostName(strExchSrvr);

                RunspaceConfiguration runspaceConfiguration = RunspaceConfiguration.Create();
                PSSnapInException warning = null;
                PSSnapInInfo snapin = null;

                // Read Exchange specific Powershell variables
                sExchangeConfig sExchConfig = ReadExchangeConfig();
                snapin = runspaceConfiguration.AddPSSnapIn(sExchConfig.strPowershellSnapinName, out warning);

                Runspace runspace = RunspaceFactory.CreateRunspace(runspaceConfiguration);
                runspace.Open();

                Collection<PSObject> results = null;

                using (Pipeline pipeline = runspace.CreatePipeline())
                {
                    Command getStorageGroupCmd = new Command("Get-StorageGroup");
                    // Only null skips the filter: an empty string survives resolution unchanged
                    // and is passed to the cmdlet as an empty Server value.
                    if (strExchSrvr != null)
                    {
                        getStorageGroupCmd.Parameters.Add("Server", strExchSrvr);
                    }
                    pipeline.Commands.Add(getStorageGroupCmd);
                    // Invoke returns the cmdlet's output collection; records the cmdlet writes to
                    // its error stream without stopping are not examined in this method.
                    results = pipeline.Invoke();

                    // A null or empty result yields an empty list with no message, the same shape
                    // as a failure, so callers must also check errExceptionMsg.
                    if ((results != null) && (results.Count > 0))
                    {
                        foreach (PSObject outputItem in results)
                        {
                            // One entry per output object, added even when none of the members
                            // below are present.
                            sStorageGroup strg = new sStorageGroup();

                            //loop through the properties and set the values of our properties
                            if (outputItem.Members["Name"] != null && outputItem.Members["Name"].Value != null)
                            {
                                strg.strName = outputItem.Members["Name"].Value.ToString();
                            }
                            if (outputItem.Members["LogFilePrefix"] != null && outputItem.Members["LogFilePrefix"].Value != null)
                            {
                                strg.strLogPrefix = outputItem.Members["LogFilePrefix"].Value.ToString();
                            }
                            if (outputItem.Members["LogFolderPath"] != null && outputItem.Members["LogFolderPath"].Value != null)
                            {
                                strg.strLogFolderPath = outputItem.Members["LogFolderPath"].Value.ToString();
                            }
                            if (outputItem.Members["CopyLogFolderPath"] != null && outputItem.Members["CopyLogFolderPath"].Value != null)
                            {
                                strg.strCopyLogFolderPath = outputItem.Members["CopyLogFolderPath"].Value.ToString();
                            }
                            if (outputItem.Members["SystemFolderPath"] != null && outputItem.Members["SystemFolderPath"].Value != null)
                            {
                                strg.strSystemFolderPath = outputItem.Members["SystemFolderPath"].Value.ToString();
                            }
                            if (outputItem.Members["CopySystemFolderPath"] != null && outputItem.Members["CopySystemFolderPath"].Value != null)
                            {
                                strg.strCopySystemFolderPath = outputItem.Members["CopySystemFolderPath"].Value.ToString();
                            }
                            if (outputItem.Members["DistinguishedName"] != null && outputItem.Members["DistinguishedName"].Value != null)
                            {
                                strg.strDistinguishedName = outputItem.Members["DistinguishedName"].Value.ToString();
                            }
                            if (outputItem.Members["ServerName"] != null && outputItem.Members["ServerName"].Value != null)
                            {
                                strg.strServerName = outputItem.Members["ServerName"].Value.ToString();
                            }
                            if (outputItem.Members["RecoveryOnly"] != null && outputItem.Members["RecoveryOnly"].Value != null)
                            {
                                // Unlike the property checks in the methods above, this also tests
                                // Value for null, so a present but null RecoveryOnly leaves the
                                // flag at its starting value instead of throwing.
                                strg.bIsRecovery = (bool)outputItem.Members["RecoveryOnly"].Value;
                            }
                            if (outputItem.Members["HasLocalCopy"] != null && outputItem.Members["HasLocalCopy"].Value != null)
                            {
                                strg.bLocalRepl = (bool)outputItem.Members["HasLocalCopy"].Value;
                            }
                            if (outputItem.Members["RecoveryEnabled"] != null && outputItem.Members["RecoveryEnabled"].Value != null)
                            {
                                strg.bRecoveryEnabled = (bool)outputItem.Members["RecoveryEnabled"].Value;
                            }
                            m_StorageGroups.Add(strg);
                        }
                    }//end if

                }//end using
                runspace.Close();
            }//end try
            catch (Exception ex)
            {
                errExceptionMsg = ex.ToString();

                // Partial results are discarded, so the caller never receives a mix of parsed
                // groups and a failure message.
                m_StorageGroups.Clear();
            }
            return m_StorageGroups;
        }

        /// <summary>
        /// Runs Get-MailboxDatabase scoped by server, storage group or both, and maps each result
        /// to an sMbxDatabase. The Exchange configuration read here decides both the snap-in and
        /// whether LogFolderPath is read per database. As in GetStorageGroups, members are copied
        /// only when present with a non-null value, and any exception returns an empty list with
        /// its text in errExceptionMsg.
        /// </summary>
        public List<sMbxDatabase> GetMailboxDatabase(String strExchSrvr, String strSG, ref string errExceptionMsg)
        {
            List<sMbxDatabase> m_MbxDbs = new List<sMbxDatabase>();

            ICollection<PSObject> results = null;
            try
            {
                strExchSrvr = GetHostNameFromIpOrHostName(strExchSrvr);

                RunspaceConfiguration runspaceConfiguration = RunspaceConfiguration.Create();
                PSSnapInException warning = null;
                PSSnapInInfo snapin = null;

                // Read Exchange specific Powershell variables
                sExchangeConfig sExchConfig = ReadExchangeConfig();
                snapin = runspaceConfiguration.AddPSSnapIn(sExchConfig.strPowershellSnapinName, out warning);

                Runspace runspace = RunspaceFactory.CreateRunspace(runspaceConfiguration);
                runspace.Open();

                using (Pipeline pipeline = runspace.CreatePipeline())
                {
                    Command getMailboxDatabaseCmd = new Command("Get-MailboxDatabase");
                    // Scope rules, with null and empty treated alike. No server and no group runs
                    // the cmdlet unfiltered. A group alone is passed as StorageGroup as given. A
                    // server alone is passed as Server. Both are passed together as StorageGroup
                    // "server\group", so a resolved host H and group SG1 give "H\SG1".
                    if ((strExchSrvr == null) || (strExchSrvr == ""))
                    {
                        if ((strSG != null) && (strSG != ""))
                        {
                            getMailboxDatabaseCmd.Parameters.Add("StorageGroup", strSG);
                        }
                    }
                    else
                    {
                        if ((strSG == null) || (strSG == ""))
                        {
                            getMailboxDatabaseCmd.Parameters.Add("Server", strExchSrvr);
                        }
                        else
                        {
                            getMailboxDatabaseCmd.Parameters.Add("StorageGroup", strExchSrvr + "\\" + strSG);
                        }
                    }
                    pipeline.Commands.Add(getMailboxDatabaseCmd);

                    results = pipeline.Invoke();

                    if (pipeline.Error != null && pipeline.Error.Count > 0)
                    {
                        foreach (object item in pipeline.Error.ReadToEnd())
                        {
                        }
                    }

                    // Null or empty results leave the list empty with no message set.
                    if ((results != null) && (results.Count > 0))
                    {
                        foreach (PSObject outputItem in results)
                        {
                            sMbxDatabase strdb;
                            strdb = new sMbxDatabase();

                            if (outputItem.Members["Name"] != null && outputItem.Members["Name"].Value != null)
                            {
                                strdb.strName = outputItem.Members["Name"].Value.ToString();
                            }
                            if (outputItem.Members["StorageGroupName"] != null && outputItem.Members["StorageGroupName"].Value != null)
                            {
                                strdb.strSGName = outputItem.Members["StorageGroupName"].Value.ToString();
                            }
                            if (outputItem.Members["CopyEdbFilePath"] != null && outputItem.Members["CopyEdbFilePath"].Value != null)
                            {
                                strdb.strCopyEdbPath = outputItem.Members["CopyEdbFilePath"].Value.ToString();
                            }
                            if (outputItem.Members["DistinguishedName"] != null && outputItem.Members["DistinguishedName"].Value != null)
                            {
                                strdb.strDistinguishedName = outputItem.Members["DistinguishedName"].Value.ToString();
                            }
                            if (outputItem.Members["EdbFilePath"] != null && outputItem.Members["EdbFilePath"].Value != null)
                            {
                                strdb.strEdbPath = outputItem.Members["EdbFilePath"].Value.ToString();
                            }
                            // LogFolderPath is read only when the configuration marks logs as per
                            // database, which ReadExchangeConfig does for version 14 or 15 hosts;
                            // otherwise strLogPath keeps its starting value.
                            if (sExchConfig.bIsLogPerDatabase)
                            {
                                if (outputItem.Members["LogFolderPath"] != null && outputItem.Members["LogFolderPath"].Value != null)
                                {
                                    strdb.strLogPath = outputItem.Members["LogFolderPath"].Value.ToString();
                                }
                            }
                            if (outputItem.Members["ServerName"] != null && outputItem.Members["ServerName"].Value != null)
                            {
                                strdb.strServerName = outputItem.Members["ServerName"].Value.ToString();
                            }
                            if (outputItem.Members["JournalRecipient"] != null && outputItem.Members["JournalRecipient"].Value != null)
                            {
                                strdb.strJournalRecp = outputItem.Members["JournalRecipient"].Value.ToString();
                            }
                            if (outputItem.Members["Guid"] != null && outputItem.Members["Guid"].Value != null)
                            {
                                // The Guid is stored as whatever string ToString gives for the
                                // member's value, not as a Guid.
                                strdb.strGUID = outputItem.Members["Guid"].Value.ToString();
                            }
                            if (outputItem.Members["BackupInProgress"] != null && outputItem.Members["BackupInProgress"].Value != null)
                            {
                                strdb.bBackupInProg = (bool)outputItem.Members["BackupInProgress"].Value;
                            }
                            if (outputItem.Members["HasLocalCopy"] != null && outputItem.Members["HasLocalCopy"].Value != null)
                            {
                                strdb.bLocalRepl = (bool)outputItem.Members["HasLocalCopy"].Value;
                            }
                            if (outputItem.Members["MountAtStartup"] != null && outputItem.Members["MountAtStartup"].Value != null)
                            {
                                strdb.bMountAtStartup = (bool)outputItem.Members["MountAtStartup"].Value;
                            }
                            if (outputItem.Members["Mounted"] != null && outputItem.Members["Mounted"].Value != null)
                            {
                                strdb.bMounted = (bool)outputItem.Members["Mounted"].Value;
                            }
                            if (outputItem.Members["RestoreDatabase"] != null && outputItem.Members["RestoreDatabase"].Value != null)
                            {
                                strdb.bRestoreDb = (bool)outputItem.Members["RestoreDatabase"].Value;
                            }
                            if (outputItem.Members["RestoreInProgress"] != null && outputItem.Members["RestoreInProgress"].Value != null)
                            {
                                strdb.bRestoreInProg = (bool)outputItem.Members["RestoreInProgress"].Value;
                            }

                            //now push the database onto our return
                            m_MbxDbs.Add(strdb);
                        }
                    }
                }
                runspace.Close();
            }
            catch (System.Exception exc)
            {
                errExceptionMsg = exc.ToString();

                m_MbxDbs.Clear();
            }
            return m_MbxDbs;
        }

        /// <summary>
        /// Applies the GetMailboxDatabase pattern to Get-PublicFolderDatabase, filling an
        /// sPubDatabase with a wider set of names, paths and state flags. It uses the same
        /// configuration-driven snap-in choice, the same server and group scoping, and the same
        /// empty-list-on-exception contract.
        /// </summary>
        public List<sPubDatabase> GetPublicDatabase(String strExchSrvr, String strSG, ref string errExceptionMsg)
        {
            List<sPubDatabase> m_PubDbs = new List<sPubDatabase>();

            ICollection<PSObject> results = null;
            try
            {
                strExchSrvr = GetHostNameFromIpOrHostName(strExchSrvr);

                // Read Exchange specific Powershell variables
                sExchangeConfig sExchConfig = ReadExchangeConfig();

                RunspaceConfiguration runspaceConfiguration = RunspaceConfiguration.Create();
                PSSnapInException warning = null;
                PSSnapInInfo snapin = null;
                // The configuration is read before the runspace configuration is created here. The
                // order is free because ReadExchangeConfig only reads the registry.
                snapin = runspaceConfiguration.AddPSSnapIn(sExchConfig.strPowershellSnapinName, out warning);

                Runspace runspace = RunspaceFactory.CreateRunspace(runspaceConfiguration);

                runspace.Open();

                using (Pipeline pipeline = runspace.CreatePipeline())
                {
                    Command getPublicDatabaseCmd = new Command("Get-PublicFolderDatabase");
                    // Same four-way scope choice as GetMailboxDatabase. A group with no server
                    // gives StorageGroup alone. A server alone gives Server. Both together give
                    // StorageGroup "server\group".
                    if ((strExchSrvr == null) || (strExchSrvr == ""))
                    {
                        if ((strSG != null) && (strSG != ""))
                        {
                            getPublicDatabaseCmd.Parameters.Add("StorageGroup", strSG);
                        }
                    }
                    else
                    {
                        if ((strSG == null)||(strSG == ""))
                        {
                            getPublicDatabaseCmd.Parameters.Add("Server", strExchSrvr);
                        }
                        else
                        {
                            getPublicDatabaseCmd.Parameters.Add("StorageGroup", strExchSrvr + "\\" + strSG);
                        }
                    }
                    pipeline.Commands.Add(getPublicDatabaseCmd);

                    results = pipeline.Invoke();

                    if (pipeline.Error != null && pipeline.Error.Count > 0)
                    {
                        foreach (object item in pipeline.Error.ReadToEnd())
                        {
                        }
                    }

                    if ((results != null) && (results.Count > 0))
                    {
                        foreach (PSObject outputItem in results)
                        {
                            sPubDatabase strdb;
                            strdb = new sPubDatabase();

                            if (outputItem.Members["Name"] != null && outputItem.Members["Name"].Value != null)
                            {
                                strdb.strName = outputItem.Members["Name"].Value.ToString();
                            }
                            if (outputItem.Members["AdminName"] != null && outputItem.Members["AdminName"].Value != null)
                            {
                                strdb.strAdminName = outputItem.Members["AdminName"].Value.ToString();
                            }
                            if (outputItem.Members["Alias"] != null && outputItem.Members["Alias"].Value != null)
                            {
                                strdb.strAlias = outputItem.Members["Alias"].Value.ToString();
                            }
                            if (outputItem.Members["Description"] != null && outputItem.Members["Description"].Value != null)
                            {
                                strdb.strDescription = outputItem.Members["Description"].Value.ToString();
                            }
                            if (outputItem.Members["DistinguishedName"] != null && outputItem.Members["DistinguishedName"].Value != null)
                            {
                                strdb.strDistinguishedName = outputItem.Members["DistinguishedName"].Value.ToString();
                            }
                            if (outputItem.Members["EdbFilePath"] != null && outputItem.Members["EdbFilePath"].Value != null)
                            {
                                strdb.strEdbFilePath = outputItem.Members["EdbFilePath"].Value.ToString();
                            }
                            if (outputItem.Members["CopyEdbFilePath"] != null && outputItem.Members["CopyEdbFilePath"].Value != null)
                            {
                                strdb.strCopyEdbFilePath = outputItem.Members["CopyEdbFilePath"].Value.ToString();
                            }
                            // The per-database log path is read only on hosts that
                            // ReadExchangeConfig marks as using per-database logs.
                            if (sExchConfig.bIsLogPerDatabase)
                            {
                                if (outputItem.Members["LogFolderPath"] != null && outputItem.Members["LogFolderPath"].Value != null)
                                {
                                    strdb.strLogPath = outputItem.Members["LogFolderPath"].Value.ToString();
                                }
                            }
                            if (outputItem.Members["ExchangeLegacyDN"] != null && outputItem.Members["ExchangeLegacyDN"].Value != null)
                            {
                                strdb.strExchangeLegacyDN = outputItem.Members["ExchangeLegacyDN"].Value.ToString();
                            }
                            if (outputItem.Members["ServerName"] != null && outputItem.Members["ServerName"].Value != null)
                            {
                                strdb.strServerName = outputItem.Members["ServerName"].Value.ToString();
                            }
                            if (outputItem.Members["StorageGroupName"] != null && outputItem.Members["StorageGroupName"].Value != null)
                            {
                                strdb.strStorageGroupName = outputItem.Members["StorageGroupName"].Value.ToString();
                            }
                            if (outputItem.Members["OriginatingServer"] != null && outputItem.Members["OriginatingServer"].Value != null)
                            {
                                strdb.strOriginatingServer = outputItem.Members["OriginatingServer"].Value.ToString();
                            }
                            if (outputItem.Members["Guid"] != null && outputItem.Members["Guid"].Value != null)
                            {
                                strdb.strGUID = outputItem.Members["Guid"].Value.ToString();
                            }
                            // From here each flag is cast to bool only after both the member and
                            // its value are found non-null; a present value of another type throws
                            // InvalidCastException and empties the result through the catch.
                            if (outputItem.Members["AllowFileRestore"] != null && outputItem.Members["AllowFileRestore"].Value != null)
                            {
                                strdb.bAllowFileRestore = (bool)outputItem.Members["AllowFileRestore"].Value;
                            }
                            if (outputItem.Members["BackupInProgress"] != null && outputItem.Members["BackupInProgress"].Value != null)
                            {
                                strdb.bBackupInProgress = (bool)outputItem.Members["BackupInProgress"].Value;
                            }
                            if (outputItem.Members["DatabaseCreated"] != null && outputItem.Members["DatabaseCreated"].Value != null)
                            {
                                strdb.bDatabaseCreated = (bool)outputItem.Members["DatabaseCreated"].Value;
                            }
                            if (outputItem.Members["FirstInstance"] != null && outputItem.Members["FirstInstance"].Value != null)
                            {
                                strdb.bFirstInstance = (bool)outputItem.Members["FirstInstance"].Value;
                            }
                            if (outputItem.Members["HasLocalCopy"] != null && outputItem.Members["HasLocalCopy"].Value != null)
                            {
                                strdb.bHasLocalCopy = (bool)outputItem.Members["HasLocalCopy"].Value;
                            }
                            if (outputItem.Members["IsReadOnly"] != null && outputItem.Members["IsReadOnly"].Value != null)
                            {
                                strdb.bIsReadOnly = (bool)outputItem.Members["IsReadOnly"].Value;
                            }
                            if (outputItem.Members["IsValid"] != null && outputItem.Members["IsValid"].Value != null)
                            {
                                strdb.bIsValid = (bool)outputItem.Members["IsValid"].Value;
                            }
                            if (outputItem.Members["MountAtStartup"] != null && outputItem.Members["MountAtStartup"].Value != null)
                            {
                                strdb.bMountAtStartup = (bool)outputItem.Members["MountAtStartup"].Value;
                            }
                            if (outputItem.Members["Mounted"] != null && outputItem.Members["Mounted"].Value != null)
                            {
                                    strdb.bMounted = (bool)outputItem.Members["Mounted"].Value;
                            }
                            if (outputItem.Members["OnlineMaintenanceInProgress"] != null && outputItem.Members["OnlineMaintenanceInProgress"].Value != null)
                            {
                                strdb.bOnlineMaintenanceInProgress = (bool)outputItem.Members["OnlineMaintenanceInProgress"].Value;
                            }
                            if (outputItem.Members["RestoreInProgress"] != null && outputItem.Members["RestoreInProgress"].Value != null)
                            {
                                strdb.bRestoreInProgress = (bool)outputItem.Members["RestoreInProgress"].Value;
                            }
                            if (outputItem.Members["RetainDeletedItemsUntilBackup"] != null && outputItem.Members["RetainDeletedItemsUntilBackup"].Value != null)
                            {
                                strdb.bRetainDeletedItemsUntilBackup = (bool)outputItem.Members["RetainDeletedItemsUntilBackup"].Value;
                            }

                            // Every result object is added, even one where none of the members
                            // were found.
                            m_PubDbs.Add(strdb);
                        }
                    }
                }
                runspace.Close();
            }
            catch (Exception ex)
            {
                errExceptionMsg = ex.ToString();

                m_PubDbs.Clear();
            }
            return m_PubDbs;
        }

        /// <summary>
        /// Maps each public-folder object in pfListResults to an sPubFolder holding its name,
        /// parent path and settings flags, after resolving strExchSrvr through DNS. Any exception
        /// leaves an empty list and the exception text in errExceptionMsg.
        /// </summary>
        public List<sPubFolder> GetPublicFolders(string strExchSrvr, string strSG, ref string errExceptionMsg)
        {
            List<sPubFolder> m_PubFolders = new List<sPubFolder>();

            // Create command and parameter binding
            ICollection<PSObject> pfListResults = null;

            try
            {
                strExchSrvr = GetHostNameFromIpOrHostName(strExchSrvr);

                string sPubFolderCmd;
                if (strExchSrvr == null)
                {
                    if (strSG != null)
                    {
                        sPubFolderCmd = "Get-PublicFolder -StorageGroup:'" + strSG + "'";
                    }
                }
                else
                {
                    sPubFolderCmd = "Get-PublicFolder -Server:'" + strExchSrvr + "'";
                }

                foreach (PSObject baseObject in pfListResults)
                {
                    // Add member names
                    sPubFolder sg;
                    sg = new sPubFolder();

                    PSPropertyInfo name = baseObject.Properties["Name"];
                    PSPropertyInfo parentPath = baseObject.Properties["ParentPath"];
                    PSPropertyInfo hasSubFolders = baseObject.Properties["HasSubFolders"];
                    PSPropertyInfo IsValid = baseObject.Properties["IsValid"];
                    PSPropertyInfo MailEnabled = baseObject.Properties["MailEnabled"];
                    PSPropertyInfo PerUserReadStateEnabled = baseObject.Properties["PerUserReadStateEnabled"];
                    PSPropertyInfo UseDatabaseAgeDefaults = baseObject.Properties["UseDatabaseAgeDefaults"];
                    PSPropertyInfo UseDatabaseQuotaDefaults = baseObject.Properties["UseDatabaseQuotaDefaults"];
                    PSPropertyInfo UseDatabaseReplicationSchedule = baseObject.Properties["UseDatabaseReplicationSchedule"];
                    PSPropertyInfo UseDatabaseRetentionDefaults = baseObject.Properties["UseDatabaseRetentionDefaults"];

                    if ((name != null) && (name.Value != null))
                    {
                        sg.strName = name.Value.ToString();
                    }
                    if ((parentPath != null) && (parentPath.Value != null))
                    {
                        sg.strParentPath = parentPath.Value.ToString();
                    }
                    // Flags check only that the property exists; a null value fails the bool cast
                    // and empties the whole list through the catch.
                    if (hasSubFolders != null)
                    {
                        sg.bHasSubFolders = (bool)hasSubFolders.Value;
                    }
                    if (IsValid != null)
                    {
                        sg.bIsValid = (bool)IsValid.Value;
                    }
                    if (MailEnabled != null)
                    {
                        sg.bIsMailEnabled = (bool)MailEnabled.Value;
                    }
                    if (PerUserReadStateEnabled != null)
                    {
                        sg.bPerUserReadStateEnabled = (bool)PerUserReadStateEnabled.Value;
                    }
                    if (UseDatabaseAgeDefaults != null)
                    {
                        sg.bUseDatabaseAgeDefaults = (bool)UseDatabaseAgeDefaults.Value;
                    }
                    if (UseDatabaseQuotaDefaults != null)
                    {
                        sg.bUseDatabaseQuotaDefaults = (bool)UseDatabaseQuotaDefaults.Value;
                    }
                    if (UseDatabaseReplicationSchedule != null)
                    {
                        sg.bUseDatabaseReplicationSchedule = (bool)UseDatabaseReplicationSchedule.Value;
                    }
                    if (UseDatabaseRetentionDefaults != null)
                    {
                        sg.bUseDatabaseRetentionDefaults = (bool)UseDatabaseRetentionDefaults.Value;
                    }

                    m_PubFolders.Add(sg);
                }
            }
            catch (System.Exception exc)
            {
                errExceptionMsg = exc.ToString();

                m_PubFolders.Clear();
            }
            return m_PubFolders;
        }

        /// <summary>
        /// Maps each mailbox object in sgListResults to an sMailbox holding its name, distinguished
        /// name, server name and the IsMailboxEnabled flag. Any exception, DNS failures included,
        /// empties the list and stores its text.
        /// </summary>
        public List<sMailbox> GetMailboxes(String strExchSrvr, String strSG, string strMbxDb, ref string errExceptionMsg)
        {
            List<sMailbox> m_strMbx = new List<sMailbox>();

            // Create command and parameter binding
            ICollection<PSObject> sgListResults = null;

            try
            {
                strExchSrvr = GetHostNameFromIpOrHostName(strExchSrvr);

                string cmdgetMbx;
                if (strExchSrvr == null)
                {
                    if (strSG == null)
                    {
                        if (strMbxDb != null)
                        {
                            cmdgetMbx = "get-mailbox -Database:'" + strMbxDb + "'";
                        }
                    }
                    else
                    {
                        if (strMbxDb == null)
                        {
                            cmdgetMbx = "get-mailbox -Database:'" + strSG + "'";
                        }
                        else
                        {
                            cmdgetMbx = "get-mailbox -Database:'" + strSG + "\\" + strMbxDb + "'";
                        }
                    }
                }
                else
                {
                    if (strSG == null)
                    {
                        if (strMbxDb == null)
                        {
                            cmdgetMbx = "get-mailbox -Database:'" + strExchSrvr + "'";
                        }
                        else
                        {
                            cmdgetMbx = "get-mailbox -Database:'" + strExchSrvr + "\\" + strMbxDb + "'";
                        }
                    }
                    else
                    {
                        if (strMbxDb == null)
                        {
                            cmdgetMbx = "get-mailbox -Database:'" + strExchSrvr + "'";
                        }
                        else
                        {
                            cmdgetMbx = "get-mailbox -Database:'" + strExchSrvr + "\\" + strSG + "\\" + strMbxDb + "'";
                        }
                    }
                }

                foreach (PSObject baseObject in sgListResults)
                {
                    // Add member names
                    sMailbox mbx;
                    mbx = new sMailbox();

                    PSPropertyInfo name = baseObject.Properties["Name"];
                    PSPropertyInfo dn = baseObject.Properties["DistinguishedName"];
                    PSPropertyInfo serverName = baseObject.Properties["ServerName"];
                    PSPropertyInfo whenCreated = baseObject.Properties["WhenCreated"];
                    PSPropertyInfo mailboxEnabled = baseObject.Properties["IsMailboxEnabled"];

                    if ((name != null) && (name.Value != null))
                    {
                        mbx.strName = name.Value.ToString();
                    }
                    if ((dn != null) && (dn.Value != null))
                    {
                        mbx.strDistinguishedName = dn.Value.ToString();
                    }
                    if ((serverName != null) && (serverName.Value != null))
                    {
                        mbx.strServerName = serverName.Value.ToString();
                    }
                    // Only the property's presence is checked, so a null IsMailboxEnabled throws
                    // on the cast and clears the list.
                    if (mailboxEnabled != null)
                    {
                        mbx.bIsMbxEnabled = (bool)mailboxEnabled.Value;
                    }

                    m_strMbx.Add(mbx);
                }
            }
            catch (System.Exception exc)
            {
                errExceptionMsg = exc.ToString();

                m_strMbx.Clear();
            }

            return m_strMbx;
        }

        /// <summary>
        /// Runs Get-ClusteredMailboxServerStatus through the Exchange Admin snap-in named directly,
        /// not through ReadExchangeConfig. Returns one sCCRMbxSrvr per result with its identity,
        /// clustered server name and IsValid flag. Missing string members become empty strings
        /// rather than null. An exception empties the list and stores its text.
        /// </summary>
        public List<sCCRMbxSrvr> GetCCRInfo(ref string errExceptionMsg)
        {
            List<sCCRMbxSrvr> strCCRMbxSrvr = new List<sCCRMbxSrvr>();

            // Create command and parameter binding
            ICollection<PSObject> sgListResults = null;

            try
            {
                RunspaceConfiguration runspaceConfiguration = RunspaceConfiguration.Create();
                PSSnapInException warning = null;
                // Fixed snap-in name: if it is not registered on the host, AddPSSnapIn throws and
                // the catch returns an empty list with the message.
                PSSnapInInfo snapin = runspaceConfiguration.AddPSSnapIn("Microsoft.Exchange.Management.PowerShell.Admin", out warning);

                Runspace runspace = RunspaceFactory.CreateRunspace(runspaceConfiguration);
                runspace.Open();

                using (Pipeline pipeline = runspace.CreatePipeline())
                {
                    Command catchResult = new Command("Get-ClusteredMailboxServerStatus");
                    pipeline.Commands.Add(catchResult);

                    // Each result object yields one entry, in the order the cmdlet returns them.
                    sgListResults = pipeline.Invoke();

                    if ((sgListResults != null) && (sgListResults.Count > 0))
                    {
                        foreach (PSObject outputItem in sgListResults)
                        {
                            sCCRMbxSrvr strccr;

                            strccr = new sCCRMbxSrvr();

                            if (outputItem.Members["Identity"] != null && outputItem.Members["Identity"].Value != null)
                            {
                                strccr.strIdentity = outputItem.Members["Identity"].Value.ToString();
                            }
                            else
                                strccr.strIdentity = "";

                            if (outputItem.Members["ClusteredMailboxServerName"] != null && outputItem.Members["ClusteredMailboxServerName"].Value != null)
                            {
                                strccr.strCCRMbxSrvrName = outputItem.Members["ClusteredMailboxServerName"].Value.ToString();
                            }
                            else
                                strccr.strCCRMbxSrvrName = "";

                            // IsValid has no else branch, so a missing or null value leaves
                            // bIsValid at its starting value rather than forcing false.
                            if (outputItem.Members["IsValid"] != null && outputItem.Members["IsValid"].Value != null)
                            {
                                strccr.bIsValid = (bool)outputItem.Members["IsValid"].Value;
                            }
                            strCCRMbxSrvr.Add(strccr);
                        }
                    }
                }
                runspace.Close();
            }
            catch (System.Exception exc)
            {
                errExceptionMsg = exc.ToString();

                strCCRMbxSrvr.Clear();
            }

            return strCCRMbxSrvr;
        }

        /// <summary>
        /// Returns the name of the cluster node marked active in the OperationalMachines member of
        /// Get-ClusteredMailboxServerStatus output. Returns "" when no entry is marked or when an
        /// exception occurs. Only the exception case sets errExceptionMsg, so "" alone does not
        /// tell the caller which of the two happened.
        /// </summary>
        public string GetCCRActiveNode(ref string errExceptionMsg)
        {
            // Create command and parameter binding
            ICollection<PSObject> sgListResults = null;

            string[] opsparams;
            string activeNode = "";

            try
            {
                RunspaceConfiguration runspaceConfiguration = RunspaceConfiguration.Create();
                PSSnapInException warning = null;
                PSSnapInInfo snapin = runspaceConfiguration.AddPSSnapIn("Microsoft.Exchange.Management.PowerShell.Admin", out warning);

                Runspace runspace = RunspaceFactory.CreateRunspace(runspaceConfiguration);
                runspace.Open();

                //CCR
                Pipeline pipeline = runspace.CreatePipeline();

                Command catchResult = new Command("Get-ClusteredMailboxServerStatus");
                pipeline.Commands.Add(catchResult);
                sgListResults = pipeline.Invoke();
                
                if ((sgListResults != null) && (sgListResults.Count > 0))
                {
                    foreach (PSObject baseObject in sgListResults)
                    {
                        if (baseObject.Members["OperationalMachines"] != null && baseObject.Members["OperationalMachines"].Value != null)
                        {
                            // OperationalMachines is cast directly to string[]; a value of any
                            // other type throws InvalidCastException and ends in the catch with ""
                            // returned.
                            opsparams = (string[])baseObject.Members["OperationalMachines"].Value ;
                            for (int i = 0; i < opsparams.Length; i++)
                            {
                                // The first entry containing "<Active" across all result objects
                                // wins. The match is case-sensitive, so "<active" would not match.
                                if (opsparams[i].Contains("<Active"))
                                {
                                    int pos = opsparams[i].IndexOf("<Active");
                                    // The name is everything before the marker, minus one more
                                    // character, which drops the separator just before it. For "N1
                                    // <Active>", IndexOf gives 3 and Substring(0, 2) yields "N1".
                                    // If the marker starts the entry, pos - 1 is -1, Substring
                                    // throws, and the method returns "" with the message set.
                                    activeNode = opsparams[i].Substring(0, pos - 1);

                                    // Pipeline and runspace are released before the early return,
                                    // because this path leaves without reaching the cleanup
                                    // further down.
                                    pipeline.Dispose();
                                    pipeline = null;
                                    runspace.Close();
                                    runspace = null;
                                    return activeNode;
                                }
                            }
                        }
                    }
                }
                // Cleanup for the path where no entry carried the active marker.
                pipeline.Dispose();
                pipeline = null;
                runspace.Close();
                runspace = null;
            }
            catch (System.Exception exc)
            {
                errExceptionMsg = exc.ToString();
            }

            return "";
        }

        /// <summary>
        /// True when an active node, parsed from OperationalMachines as in GetCCRActiveNode, equals
        /// strCCRNode ignoring case. Unlike GetCCRActiveNode, it keeps scanning past an active
        /// entry that does not match, and it reads the member through Properties rather than
        /// Members. False covers no match, no results and exceptions; only an exception sets
        /// errExceptionMsg.
        /// </summary>
        public bool IsNodeActive(string strCCRNode, ref string errExceptionMsg)
        {
            // Create command and parameter binding
            ICollection<PSObject> sgListResults = null;
            string[] opsparams;
            string activeNode = "";

            try
            {
                RunspaceConfiguration runspaceConfiguration = RunspaceConfiguration.Create();
                PSSnapInException warning = null;
                PSSnapInInfo snapin = runspaceConfiguration.AddPSSnapIn("Microsoft.Exchange.Management.PowerShell.Admin", out warning);

                Runspace runspace = RunspaceFactory.CreateRunspace(runspaceConfiguration);
                // The opened runspace is handed to the using block below, which disposes it on
                // every exit, including the return true from inside the loops.
                runspace.Open();

                //CCR
                using (runspace)
                using (Pipeline pipeline = runspace.CreatePipeline())
                {
                    Command catchResult = new Command("Get-ClusteredMailboxServerStatus");
                    pipeline.Commands.Add(catchResult);
                sgListResults = pipeline.Invoke();

                    // A null or empty result falls through to false without touching
                    // errExceptionMsg.
                    if ((sgListResults != null) && (sgListResults.Count > 0))
                    {
                        foreach (PSObject baseObject in sgListResults)
                        {
                            PSPropertyInfo OperationalMachines = baseObject.Properties["OperationalMachines"];
                            if ((OperationalMachines != null) && (OperationalMachines.Value != null))
                            {
                                opsparams = (string[])OperationalMachines.Value;
                                for (int i = 0; i < opsparams.Length; i++)
                                {
                                    if (opsparams[i].Contains("<Active"))
                                    {
                                        int pos = opsparams[i].IndexOf("<Active");
                                        activeNode = opsparams[i].Substring(0, pos - 1);
                                        // Ordinal, case-insensitive comparison: "node1" equals
                                        // "NODE1", but a short name does not equal an entry
                                        // carrying a longer form of the same name.
                                        if (activeNode.Equals(strCCRNode, StringComparison.OrdinalIgnoreCase))
                                            return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception exc)
            {
                errExceptionMsg = exc.ToString();
            }

            return false;
        }

        /// <summary>
        /// Lists every OperationalMachines entry that does not carry "&lt;Active", with any
        /// trailing marker text cut off. Entries from all result objects are appended in output
        /// order. An exception clears the list and stores the message.
        /// </summary>
        public List<string> GetCCRPassiveNodes(ref string errExceptionMsg)
        {
            // Create command and parameter binding
            ICollection<PSObject> sgListResults = null;
            string[] opsparams = null;
            List<string> passiveNodes =new List<string>();
            int ipos = 0;

            try
            {
                RunspaceConfiguration runspaceConfiguration = RunspaceConfiguration.Create();
                PSSnapInException warning = null;
                PSSnapInInfo snapin = runspaceConfiguration.AddPSSnapIn("Microsoft.Exchange.Management.PowerShell.Admin", out warning);

                Runspace runspace = RunspaceFactory.CreateRunspace(runspaceConfiguration);
                runspace.Open();

                using (Pipeline pipeline = runspace.CreatePipeline())
                {
                    Command catchResult = new Command("Get-ClusteredMailboxServerStatus");
                    pipeline.Commands.Add(catchResult);
                    sgListResults = pipeline.Invoke();

                    if ((sgListResults != null) && (sgListResults.Count > 0))
                    {
                        foreach (PSObject baseObject in sgListResults)
                        {
                            if (baseObject.Members["OperationalMachines"] != null && baseObject.Members["OperationalMachines"].Value != null)
                            {

                                opsparams = (string[])baseObject.Members["OperationalMachines"].Value;
                                for (int i = 0; i < opsparams.Length; i++)
                                {
                                    // Entries without any "<" are taken whole. Entries with one
                                    // lose the character before the first "<" and everything after
                                    // it: for "N2 <Passive>", IndexOf gives 3 and Remove(2) leaves
                                    // "N2". A "<" at index 0 makes Remove(-1) throw, which empties
                                    // the list through the catch.
                                    if (!opsparams[i].Contains("<Active"))
                                    {
                                        if (opsparams[i].Contains("<"))
                                        {
                                            ipos = opsparams[i].IndexOf("<");
                                            passiveNodes.Add(opsparams[i].Remove(ipos - 1));
                                        }
                                        else
                                            passiveNodes.Add(opsparams[i]);
                                    }
                                }
                            }
                        }
                    }
                }
                runspace.Close();
            }
            catch (System.Exception exc)
            {
                errExceptionMsg = exc.ToString();

                passiveNodes.Clear();
            }
            return passiveNodes;
        }

        /// <summary>
        /// Returns the SummaryCopyStatus text found among the objects in sgListResults, or "" when
        /// none has one. An exception leaves "" and stores its text in errExceptionMsg.
        /// </summary>
        public string GetSGCopyStatus(string strExchSrvr, string strSG, ref string errExceptionMsg)
        {
            // Create command and parameter binding
            ICollection<PSObject> sgListResults = null;
            string returnValue = "";

            try
            {
                strExchSrvr = GetHostNameFromIpOrHostName(strExchSrvr);

                if ((strExchSrvr != null) && (strSG != null))
                {
                    string sGSCopyStatus = "Get-StorageGroupCopyStatus -Identity:'" + strExchSrvr + "\\" + strSG + "'";
                }

                foreach (PSObject baseObject in sgListResults)
                {
                    // Add member names
                    PSPropertyInfo sumcpStatus = baseObject.Properties["SummaryCopyStatus"];

                    // Later objects overwrite earlier ones, so with several results the last
                    // non-null status is the one returned.
                    if ((sumcpStatus != null) && (sumcpStatus.Value != null))
                    {
                        returnValue = sumcpStatus.Value.ToString();
                    }
                }
            }
            catch (System.Exception exc)
            {
                errExceptionMsg = exc.ToString();
            }

            return returnValue;
        }

        /// <summary>
        /// True when the cluster status cmdlet returns any entry. An exception returns false, after
        /// setting errExceptionMsg.
        /// </summary>
        public bool IsCCREnabled(ref string errExceptionMsg)
        {
            ICollection<PSObject> sgListResults = null;

            try
            {
                RunspaceConfiguration runspaceConfiguration = RunspaceConfiguration.Create();
                PSSnapInException warning = null;
                // Fixed Admin snap-in, as in the other cluster methods; if it cannot be added, the
                // catch returns false with the message.
                PSSnapInInfo snapin = runspaceConfiguration.AddPSSnapIn("Microsoft.Exchange.Management.PowerShell.Admin", out warning);

                Runspace runspace = RunspaceFactory.CreateRunspace(runspaceConfiguration);
                runspace.Open();

                using (Pipeline pipeline = runspace.CreatePipeline())
                {
                    Command catchResult = new Command("Get-ClusteredMailboxServerStatus");
                    pipeline.Commands.Add(catchResult);
                    sgListResults = pipeline.Invoke();
                                        
                    // Any result at all counts as enabled; the objects' contents are never
                    // inspected. The runspace is closed here because the return skips the close
                    // below.
                    if ((sgListResults != null) && (sgListResults.Count > 0))
                    {
                        runspace.Close();
                        return true;
                    }
                }
                runspace.Close();
            }
            catch (System.Exception exc)
            {
                errExceptionMsg = exc.ToString();
                return false;
            }

            return false;
        }

        /// <summary>
        /// Looks up one storage group with Get-StorageGroup and returns the string form of its
        /// Guid, or "" with a message. The runspace is created and opened before the try, so a
        /// snap-in or runspace failure there throws to the caller instead of filling
        /// errExceptionMsg. After that, the finally closes the runspace on every path, including
        /// the early returns inside the using block.
        /// </summary>
        public string GetStorageGroupGUID(String strExchSrvr, String strSG, ref string errExceptionMsg)
        {
            // Create command and parameter binding
            RunspaceConfiguration runspaceConfiguration = RunspaceConfiguration.Create();
            PSSnapInException warning = null;
            // The Admin snap-in is named directly here rather than chosen by ReadExchangeConfig.
            PSSnapInInfo snapin = runspaceConfiguration.AddPSSnapIn("Microsoft.Exchange.Management.PowerShell.Admin", out warning);

            Runspace runspace = RunspaceFactory.CreateRunspace(runspaceConfiguration);

            runspace.Open();
            List<sStorageGroup> m_StorageGroups = new List<sStorageGroup>();

            ICollection<PSObject> results = null;

            try
            {
                using (Pipeline pipeline = runspace.CreatePipeline())
                {
                    Command getStorageGroupCmd = new Command("Get-StorageGroup");
                    // A null group is rejected only after the runspace is already open, and the
                    // finally still closes it. An empty string is not rejected and reaches the
                    // cmdlet as Identity.
                    if (strSG == null)
                    {
                        errExceptionMsg = "Storage group parameter empty.";
                        return "";
                    }
                    else
                    {
                        if (strExchSrvr == null)
                        {
                            getStorageGroupCmd.Parameters.Add("Identity", strSG);
                        }
                        else
                        {
                            // With a server given, Identity becomes "server\group", for example
                            // "S1\SG1". strExchSrvr is used exactly as passed, with no DNS
                            // resolution in this method.
                            string strSgDN = strExchSrvr + "\\" + strSG;
                            getStorageGroupCmd.Parameters.Add("Identity", strSgDN);
                        }
                    }
                    pipeline.Commands.Add(getStorageGroupCmd);
                    results = pipeline.Invoke();

                    if (pipeline.Error != null && pipeline.Error.Count > 0)
                    {
                        foreach (object item in pipeline.Error.ReadToEnd())
                        {
                        }
                    }

                    if ((results != null) && (results.Count > 0))
                    {
                        foreach (PSObject outputItem in results)
                        {
                            if (outputItem.Members["Name"] != null && outputItem.Members["Name"].Value != null)
                            {
                                string strName = outputItem.Members["Name"].Value.ToString();
                                // Results are matched on Name against strSG alone, ignoring case,
                                // so a "server\group" identity still finds a group whose Name is
                                // the bare group; the first match decides the return value.
                                if (strName.Equals(strSG, StringComparison.OrdinalIgnoreCase))
                                {
                                    if (outputItem.Members["Guid"] != null && outputItem.Members["Guid"].Value != null)
                                    {
                                        return outputItem.Members["Guid"].Value.ToString();
                                    }
                                    else
                                    {
                                        // A matching group whose Guid is missing is reported
                                        // through the message string rather than as an exception.
                                        errExceptionMsg = "Storage group GUID return value empty.";
                                        return "";
                                    }
                                }
                            }
                        }
                    }//end if
                }//end using
            }
            catch (Exception ex)
            {
                errExceptionMsg = ex.ToString();
            }
            finally
            {
                runspace.Close();
            }
            // Reached when no result's Name matched or when an exception was caught; only the
            // latter sets errExceptionMsg.
            return "";
        }
        #region E2010 support
        /// <summary>
        /// Runs Get-MailboxDatabaseCopyStatus for one database and returns one sDBCopyStatus per
        /// copy. strDatabaseName is set to the name passed in rather than read from the result.
        /// Throws InvalidOperationException when the host is neither version 14 nor 15. On an
        /// exception, the copies gathered so far are kept and returned with the message set.
        /// </summary>
        public List<sDBCopyStatus> GetDatabaseCopyStatus(string strDBName, ref string errExceptionMsg)
        {
            // The version check sits outside any try, so both its exception and any exception from
            // the registry probes reach the caller directly.
            if (!IsExchange2010() && !IsExchange2013()) throw new System.InvalidOperationException("The method could not be called on this exchange version.");
            // Returns null rather than an empty list, which differs from the case of a valid name
            // with no copies, where the empty list built below comes back.
            if (strDBName == null || strDBName == "") return null;
            // Create command and parameter binding
            ICollection<PSObject> sgListResults = null;
            List<sDBCopyStatus> sgListSorted = new List<sDBCopyStatus>();
            try
            {
                RunspaceConfiguration runspaceConfiguration = RunspaceConfiguration.Create();
                PSSnapInException warning = null;
                PSSnapInInfo snapin = null;

                // Always the version 14 snap-in name, which the check above admits on both version
                // 14 and version 15 hosts, matching ReadExchangeConfig.
                snapin = runspaceConfiguration.AddPSSnapIn("Microsoft.Exchange.Management.PowerShell.E2010", out warning);

                Runspace runspace = RunspaceFactory.CreateRunspace(runspaceConfiguration);
                runspace.Open();

                using (runspace)
                using (Pipeline pipeline = runspace.CreatePipeline())
                {
                    Command getStorageGroupCmd = new Command("Get-MailboxDatabaseCopyStatus");
                    getStorageGroupCmd.Parameters.Add("Identity", strDBName);
                    pipeline.Commands.Add(getStorageGroupCmd);
                    sgListResults = pipeline.Invoke();

                    if (pipeline.Error != null && pipeline.Error.Count > 0)
                    {
                        foreach (object item in pipeline.Error.ReadToEnd())
                        {
                        }
                    }
                    if ((sgListResults != null) && (sgListResults.Count > 0))
                    {
                        foreach (PSObject outputItem in sgListResults)
                        {
                            sDBCopyStatus strg;
                            //loop through the properties and set the values of our properties
                            strg = new sDBCopyStatus();
                            strg.strDatabaseName = strDBName;
                            // MailboxServer and Status are read without null checks; a missing
                            // member or null value throws NullReferenceException and ends the loop
                            // with the earlier copies kept.
                            strg.strServerName = outputItem.Properties["MailboxServer"].Value.ToString();
                            strg.strStatus = outputItem.Properties["Status"].Value.ToString();
                            sgListSorted.Add(strg);
                        }
                    }//end if
                }//end using
            }//end try
            catch (Exception ex)
            {
                // No Clear here, unlike the older methods, so a caller can receive a partial list
                // together with a message.
                errExceptionMsg = ex.ToString();
            }
            return sgListSorted;
        }

        /// <summary>
        /// Comparison for List.Sort. Rows of the same database are ordered by ascending activation
        /// preference; otherwise rows are ordered by database name using string.CompareTo, which is
        /// culture-sensitive. For ("DB1", 2) against ("DB1", 1) it returns a positive value, so
        /// preference 1 sorts first.
        /// </summary>
        private static int CompareDBCopyStatusByDBNameAndActivePref(sDBCopyStatusEx x, sDBCopyStatusEx y)
        {
            if (x.strDatabaseName == y.strDatabaseName)
            {
                return x.iActivationPreference.CompareTo(y.iActivationPreference);
            }
            else
            {
                return x.strDatabaseName.CompareTo(y.strDatabaseName);
            }
        }

        /// <summary>
        /// Builds copy-status rows for every server in Servers, each tagged with its activation
        /// preference, then sorts them by database name and preference. Two passes share one
        /// runspace. The first runs Get-MailboxDatabase per server and records, per database name,
        /// a map from upper-cased server name to preference number. The second runs
        /// Get-MailboxDatabaseCopyStatus per server and looks up each row's preference in that map,
        /// so the first pass must have covered every database and server the second pass reports.
        /// </summary>
        public List<sDBCopyStatusEx> GetDatabaseCopyStatusFromServers(Collection<string> Servers, ref string errExceptionMsg)
        {
            if (!IsExchange2010() && !IsExchange2013()) throw new System.InvalidOperationException("The method could not be called on this exchange version.");
            ICollection<PSObject> results = null;
            List<sDBCopyStatusEx> sgListSorted = new List<sDBCopyStatusEx>();
            Runspace runspace = null;
            try
            {
                RunspaceConfiguration runspaceConfiguration = RunspaceConfiguration.Create();
                PSSnapInException warning = null;
                PSSnapInInfo snapin = null;

                snapin = runspaceConfiguration.AddPSSnapIn("Microsoft.Exchange.Management.PowerShell.E2010", out warning);

                runspace = RunspaceFactory.CreateRunspace(runspaceConfiguration);
                runspace.Open();

                // Keyed by database Name. A database returned for several servers is overwritten
                // by the map from the later server. Server keys are upper-cased so the later
                // lookup ignores the case of server names, but not of database names.
                Dictionary<string, Dictionary<string, int>> dict = new Dictionary<string, Dictionary<string, int>>();
                foreach (string server in Servers)
                {
                    string strServer = server;

                    using (Pipeline pipeline = runspace.CreatePipeline())
                    {
                        Command getStorageGroupCmd = new Command("Get-MailboxDatabase");

                        // An empty server string omits the Server filter, so the cmdlet returns
                        // databases without a server restriction.
                        if (strServer != "")
                            getStorageGroupCmd.Parameters.Add("Server", strServer);
                        pipeline.Commands.Add(getStorageGroupCmd);
                        results = pipeline.Invoke();

                        // The first record in the error stream ends the whole method: its text
                        // goes to errExceptionMsg, and the rows built so far are returned
                        // unsorted. The finally still disposes the runspace.
                        if (pipeline.Error != null && pipeline.Error.Count > 0)
                        {
                            foreach (object item in pipeline.Error.ReadToEnd())
                            {
                                errExceptionMsg = item.ToString();
                                return sgListSorted;
                            }
                        }

                        if ((results != null) && (results.Count > 0))
                        {
                            foreach (PSObject result in results)
                            {
                                Dictionary<string, int> tmp = new Dictionary<string, int>();
                                // ActivationPreference is enumerated as a sequence. Each entry's
                                // text is split on brackets, spaces and commas, with empty parts
                                // dropped. An entry that prints as "[SRV1, 2]" splits into "SRV1"
                                // and "2", giving tmp["SRV1"] = 2. Fewer than two parts, or a
                                // non-numeric second part, throws and ends in the catch.
                                IEnumerable activationPrefList = (IEnumerable)result.Properties["ActivationPreference"].Value;
                                foreach (object activationPref in activationPrefList)
                                {
                                    string strActivationPref = activationPref.ToString();
                                    char[] sep = new char[] { '[', ']', ' ', ',' };
                                    string[] strActivationPrefList = strActivationPref.Split(sep, StringSplitOptions.RemoveEmptyEntries);
                                    // Indexer assignment rather than Add, so a repeated server
                                    // name keeps its last preference instead of throwing on the
                                    // duplicate key.
                                    tmp[strActivationPrefList[0].ToUpper()] = Int32.Parse(strActivationPrefList[1]);
                                }
                                dict[result.Properties["Name"].Value.ToString()] = tmp;

                            }
                        }


                    }//end using
                }
                // The second pass starts only after every server's databases are recorded, so a
                // copy listed under one server can use preferences gathered from another.
                foreach (string server in Servers)
                {
                    string strServer = server;
                    using (Pipeline pipeline = runspace.CreatePipeline())
                    {
                        Command getStorageGroupCmd = new Command("Get-MailboxDatabaseCopyStatus");
                        if (strServer != "")
                            getStorageGroupCmd.Parameters.Add("Server", strServer);
                        pipeline.Commands.Add(getStorageGroupCmd);
                        results = pipeline.Invoke();

                        if (pipeline.Error != null && pipeline.Error.Count > 0)
                        {
                            foreach (object item in pipeline.Error.ReadToEnd())
                            {
                                errExceptionMsg = item.ToString();
                                return sgListSorted;
                            }
                        }
                        if ((results != null) && (results.Count > 0))
                        {
                            foreach (PSObject outputItem in results)
                            {
                                sDBCopyStatusEx strg;
                                //loop through the properties and set the values of our properties
                                strg = new sDBCopyStatusEx();
                                strg.strDatabaseName = outputItem.Properties["DatabaseName"].Value.ToString();
                                strg.strServerName = outputItem.Properties["MailboxServer"].Value.ToString();
                                strg.strStatus = outputItem.Properties["Status"].Value.ToString();
                                // The database name must match a Name key exactly and
                                // case-sensitively, and the upper-cased MailboxServer must be
                                // among that database's keys. Otherwise KeyNotFoundException goes
                                // to the catch, and the unsorted rows gathered so far are returned
                                // with its message.
                                strg.iActivationPreference = dict[strg.strDatabaseName][strg.strServerName.ToUpper()];
                                sgListSorted.Add(strg);
                            }
                        }//end if
                    }//end using
                }
                // Sorting happens only when both passes complete without an error record or
                // exception.
                sgListSorted.Sort(CompareDBCopyStatusByDBNameAndActivePref);
            }//end try
            catch (Exception ex)
            {
                errExceptionMsg = ex.ToString();
            }
            finally
            {
                // Dispose runs on every exit, including the early returns from the error-stream
                // checks.
                if (runspace != null)
                    runspace.Dispose();
            }
            return sgListSorted;
        }

        /// <summary>
        /// Multi-database form of GetDatabaseCopyStatus. One shared runspace runs
        /// Get-MailboxDatabaseCopyStatus for each name in DBNames order and appends rows that carry
        /// the requested name as strDatabaseName. An exception stops the work at that point and
        /// returns the rows gathered so far with the message set; the finally disposes the runspace
        /// either way.
        /// </summary>
        public List<sDBCopyStatus> GetDatabaseCopyStatus(Collection<string> DBNames, ref string errExceptionMsg)
        {
            if (!IsExchange2010() && !IsExchange2013()) throw new System.InvalidOperationException("The method could not be called on this exchange version.");
            // A null or empty collection returns null rather than an empty list, before any
            // runspace is created.
            if (DBNames == null || DBNames.Count == 0) return null;
            // Create command and parameter binding
            ICollection<PSObject> sgListResults = null;
            List<sDBCopyStatus> sgListSorted = new List<sDBCopyStatus>();
            Runspace runspace = null;
            try
            {
                RunspaceConfiguration runspaceConfiguration = RunspaceConfiguration.Create();
                PSSnapInException warning = null;
                PSSnapInInfo snapin = null;

                snapin = runspaceConfiguration.AddPSSnapIn("Microsoft.Exchange.Management.PowerShell.E2010", out warning);

                runspace = RunspaceFactory.CreateRunspace(runspaceConfiguration);
                runspace.Open();

                foreach (string DBName in DBNames)
                {
                    // A fresh pipeline is created per name because a pipeline can only be invoked
                    // once; the runspace itself is reused across names.
                    using (Pipeline pipeline = runspace.CreatePipeline())
                    {
                        Command getStorageGroupCmd = new Command("Get-MailboxDatabaseCopyStatus");
                        getStorageGroupCmd.Parameters.Add("Identity", DBName);
                        pipeline.Commands.Add(getStorageGroupCmd);
                        sgListResults = pipeline.Invoke();

                        if (pipeline.Error != null && pipeline.Error.Count > 0)
                        {
                            foreach (object item in pipeline.Error.ReadToEnd())
                            {
                            }
                        }
                        if ((sgListResults != null) && (sgListResults.Count > 0))
                        {
                            foreach (PSObject outputItem in sgListResults)
                            {
                                sDBCopyStatus strg;
                                //loop through the properties and set the values of our properties
                                strg = new sDBCopyStatus();
                                strg.strDatabaseName = DBName;
                                // These reads are unchecked, as in the single-database form; a
                                // missing member ends the whole loop, not just the current name.
                                strg.strServerName = outputItem.Properties["MailboxServer"].Value.ToString();
                                strg.strStatus = outputItem.Properties["Status"].Value.ToString();
                                sgListSorted.Add(strg);
                            }
                        }//end if
                    }//end using
                }
            }//end try
            catch (Exception ex)
            {
                errExceptionMsg = ex.ToString();
            }
            finally
            {
                if (runspace != null)
                    runspace.Dispose();
            }
            return sgListSorted;
        }
        #endregion

        #region galdalor supports
        /// <summary>
        /// This function gets a list of GaldaLor Backups.
        /// </summary>
        /// <param name="strServer">The exchange server that the backups reside on.</param>
        /// <param name="strExceptionMsg">If any error occurs, this will contain the error message</param>
        /// <returns>List of sGaldaLorBackup which contain vlaues for galdalor backups</returns>
        public List<sGaldaLorBackup> GetGaldaLorBackups(string strServer, ref string strExceptionMsg)
        {
            List<sGaldaLorBackup> galdaLorBackup;
            galdaLorBackup = new List<sGaldaLorBackup>();

            RunspaceConfiguration runspaceConfiguration = RunspaceConfiguration.Create();
            PSSnapInException warning = null;
            // The snap-in is loaded and the runspace opened before the try, so a missing snap-in
            // throws to the caller rather than landing in strExceptionMsg.
            PSSnapInInfo snapin = runspaceConfiguration.AddPSSnapIn("GaldaLor.SnapManager.Exchange.PS.Admin", out warning);

            Runspace runspace = RunspaceFactory.CreateRunspace(runspaceConfiguration);
            runspace.Open();
            Pipeline pipeline = runspace.CreatePipeline();

            //empty out the message
            strExceptionMsg = "";
            // From here on, messages accumulate by concatenation onto the emptied string, so a
            // pipeline-error note can be followed by "No Data Found" or by exception text.
            try
            {
                using (pipeline)
                {
                    Command getBackupCmd = new Command("Get-Backup");

                    // The command is added before its parameters; this works because the pipeline
                    // holds this same Command object, so parameters added below still reach
                    // Invoke.
                    pipeline.Commands.Add(getBackupCmd);

                    // Without a server, the cmdlet runs unfiltered and the registry is not
                    // consulted.
                    if ((strServer != null) && (strServer != ""))
                    {
                        getBackupCmd.Parameters.Add("Server", strServer);

                        //reqired for backup of -thoroughness- backups
                        //check the server's registry for filever

                        Microsoft.Win32.RegistryKey rootKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Network Appliance\\SnapManager for Exchange");
                        // The version comes from this machine's registry, not from strServer. A
                        // missing key or value leads to a NullReferenceException here or on the
                        // next line, and the catch appends its text.
                        string filever = (string)rootKey.GetValue("FileVersion");
                        // Only the first character is tested: a FileVersion of "6.1" adds the
                        // Details switch, which takes no value, while "10.0" does not, because it
                        // starts with "1".
                        if (filever.StartsWith("5") || filever.StartsWith("6"))
                            getBackupCmd.Parameters.Add("Details");

                    }
                    ICollection<PSObject> results = pipeline.Invoke();

                    // A pipeline error sets a message but does not stop processing; any output
                    // objects are still parsed and returned.
                    if (pipeline.Error != null && pipeline.Error.Count > 0)
                    {
                        foreach (object item in pipeline.Error.ReadToEnd())
                        {
                            // Writes one console line per error record; the text of the records
                            // themselves is not kept.
                            Console.WriteLine("Encountered a pipeline error.\n");
                        }
                        strExceptionMsg = "Encountered a pipeline error while reading from GaldaLor powershell.";
                    }

                    if ((results != null) && (results.Count > 0))
                    {
                        // found records whether any object qualified, so the message below
                        // reflects the whole result set rather than the last object.
                        bool found = false;

                        foreach (PSObject outputItem in results)
                        {
                            bool useRecord = false;

                            sGaldaLorBackup CurrentNet;

                            CurrentNet = new sGaldaLorBackup();

                            //loop through the properties and grab the ones we need
                            PSPropertyInfo backup = outputItem.Properties["Backup"];
                            PSPropertyInfo storageGroup = outputItem.Properties["StorageGroup"];
                            PSPropertyInfo BackupTime = outputItem.Properties["BackupTime"];
                            PSPropertyInfo RetentionType = outputItem.Properties["RetentionType"];
                            PSPropertyInfo DatabaseVerification = outputItem.Properties["DatabaseVerification"];
                            PSPropertyInfo LogVerification = outputItem.Properties["LogVerification"];
                            PSPropertyInfo SnapInfoPath = outputItem.Properties["SnapInfoPath"];

                            // Backup is the only member that decides inclusion; objects without it
                            // are skipped even when other members are set.
                            if ((backup != null) && backup.Value != null)
                            {
                                useRecord = true;
                                CurrentNet.strBackup = backup.Value.ToString();
                            }
                            if ((storageGroup != null) && (storageGroup.Value != null))
                            {
                                CurrentNet.strStorageGroup = storageGroup.Value.ToString();
                            }
                            if ((BackupTime != null) && (BackupTime.Value != null))
                            {
                                CurrentNet.strBackupTime = BackupTime.Value.ToString();
                            }
                            if ((RetentionType != null) && (RetentionType.Value != null))
                            {
                                CurrentNet.strRetentionType = RetentionType.Value.ToString();
                            }
                            if ((DatabaseVerification != null) && (DatabaseVerification.Value != null))
                            {
                                CurrentNet.strDatabaseVerification = DatabaseVerification.Value.ToString();
                            }
                            if ((LogVerification != null) && (LogVerification.Value != null))
                            {
                                CurrentNet.strLogVerification = LogVerification.Value.ToString();
                            }
                            if ((SnapInfoPath != null) && (SnapInfoPath.Value != null))
                            {
                                CurrentNet.strSnapInfoPath = SnapInfoPath.Value.ToString();
                            }

                            if (useRecord)
                            {
                                found = true;
                                galdaLorBackup.Add(CurrentNet);
                            }
                        }
                        // "No Data Found" is appended only when there was output but no object had
                        // a Backup value. An empty output adds nothing, so an empty list can
                        // arrive with an empty message.
                        if (!found)
                        {
                            strExceptionMsg = strExceptionMsg + "No Data Found";
                        }
                    }//end if
                }//end using
            }//end try
            catch (System.Exception ex)
            {
                // Exception text is appended after any earlier pipeline-error note, and the
                // returned list may hold rows gathered before the failure.
                strExceptionMsg = strExceptionMsg + "Encountered a error while reading from GaldaLor powershell.\n";
                strExceptionMsg = strExceptionMsg + ex.ToString();
            }
            // This cleanup sits after the catch so it runs on both paths; the using block has
            // already disposed the pipeline by then.
            pipeline = null;
            runspace.Close();
            runspace = null;
            return galdaLorBackup;
        }

        /// <summary>
        /// This function gets a list of GaldaLor Backups from a Backup for SQL server.
        /// </summary>
        /// <param name="strServer">The server instance that holds the SQL backups.</param>
        /// <param name="strExceptionMsg">If any error occurs, this will contain the error message</param>
        /// <returns>List of sGaldaLorBackupSQL which contain vlaues for galdalor backups</returns>
        public List<sGaldaLorBackupSQL> GetGaldaLorBackupsSQL(string strServer, ref string strExceptionMsg)
        {
            List<sGaldaLorBackupSQL> galdaLorBackup;
            galdaLorBackup = new List<sGaldaLorBackupSQL>();

            // Same flow as GetGaldaLorBackups, for the SQL snap-in with a ServerInstance filter.
            RunspaceConfiguration runspaceConfiguration = RunspaceConfiguration.Create();
            PSSnapInException warning = null;
            PSSnapInInfo snapin = runspaceConfiguration.AddPSSnapIn("GaldaLor.SnapManager.SQL.PS.Admin", out warning);

            Runspace runspace = RunspaceFactory.CreateRunspace(runspaceConfiguration);
            runspace.Open();
            Pipeline pipeline = runspace.CreatePipeline();

            //empty out the message
            strExceptionMsg = "";
            try
            {
                using (pipeline)
                {
                    Command getBackupCmd = new Command("Get-Backup");
                    pipeline.Commands.Add(getBackupCmd);

                    // Unlike the Exchange variant, there is no registry probe and no Details
                    // switch here; the server is the only optional filter.
                    if ((strServer != null) && (strServer != ""))
                    {
                        getBackupCmd.Parameters.Add("ServerInstance", strServer);
                    }
                    ICollection<PSObject> results = pipeline.Invoke();

                    if (pipeline.Error != null && pipeline.Error.Count > 0)
                    {
                        foreach (object item in pipeline.Error.ReadToEnd())
                        {
                            Console.WriteLine("Encountered a pipeline error.\n");
                        }
                        strExceptionMsg = "Encountered a pipeline error while reading from GaldaLor powershell.";
                    }

                    if ((results != null) && (results.Count > 0))
                    {
                        bool found = false;

                        foreach (PSObject outputItem in results)
                        {
                            bool useRecord = false;

                            sGaldaLorBackupSQL CurrentNet;

                            CurrentNet = new sGaldaLorBackupSQL();

                            //loop through the properties and grab the ones we need
                            PSPropertyInfo Retention_Type = outputItem.Properties["Retention_Type"];
                            PSPropertyInfo SnapManager_SnapInfo = outputItem.Properties["SnapManager_SnapInfo"];
                            PSPropertyInfo Time_Stamp = outputItem.Properties["Time_Stamp"];
                            PSPropertyInfo Instance = outputItem.Properties["Instance"];
                            PSPropertyInfo Host = outputItem.Properties["Host"];
                            PSPropertyInfo Database = outputItem.Properties["Database"];
                            PSPropertyInfo Backup = outputItem.Properties["Backup"];

                            // SnapManager_SnapInfo, not Backup, decides whether a row is kept
                            // here; rows without it are dropped even when Backup is present.
                            if ((SnapManager_SnapInfo != null) && (SnapManager_SnapInfo.Value != null))
                            {
                                useRecord = true;
                                CurrentNet.strSnapManager_SnapInfo = SnapManager_SnapInfo.Value.ToString();
                            }
                            if ((Time_Stamp != null) && (Time_Stamp.Value != null))
                            {
                                CurrentNet.strTime_Stamp = Time_Stamp.Value.ToString();
                            }
                            if ((Instance != null) && (Instance.Value != null))
                            {
                                CurrentNet.strInstance = Instance.Value.ToString();
                            }
                            if ((Host != null) && (Host.Value != null))
                            {
                                CurrentNet.strHost = Host.Value.ToString();
                            }
                            if ((Database != null) && (Database.Value != null))
                            {
                                CurrentNet.strDatabase = Database.Value.ToString();
                            }
                            if ((Backup != null) && (Backup.Value != null))
                            {
                                CurrentNet.strBackup = Backup.Value.ToString();
                            }
                            if ((Retention_Type != null) && (Retention_Type.Value != null))
                            {
                                CurrentNet.strRetention_Type = Retention_Type.Value.ToString();
                            }
                            if (useRecord)
                            {
                                found = true;
                                galdaLorBackup.Add(CurrentNet);
                            }
                        }
                        // "No Data Found" is appended only when output existed but no row
                        // qualified; empty output leaves the message untouched.
                        if (!found)
                        {
                            strExceptionMsg = strExceptionMsg + "No Data Found";
                        }
                    }//end if
                }//end using
            }//end try
            catch (System.Exception ex)
            {
                strExceptionMsg = strExceptionMsg + "Encountered a error while reading from GaldaLor powershell.\n";
                strExceptionMsg = strExceptionMsg + ex.ToString();
            }
            pipeline = null;
            runspace.Close();
            runspace = null;
            return galdaLorBackup;
        }
        #endregion

        #region Utilities
        /// <summary>
        /// returns true if this host is Exchange 2010
        /// </summary>
        /// <returns></returns>
        private bool IsExchange2010()
        {
            int version = 0;
            RegistryKey LocalKey = Registry.LocalMachine;
            RegistryKey exchangeKey = LocalKey.OpenSubKey("SOFTWARE\\\\Microsoft\\\\ExchangeServer\\\\v14\\\\Setup");
            if (exchangeKey != null)
            {
                // MsiProductMajor is unboxed straight to int, so a missing value, or a registry
                // value of another type, throws instead of returning false.
                version = (int)exchangeKey.GetValue("MsiProductMajor");
                exchangeKey.Close();
                LocalKey.Close();
            }
            // An absent setup key leaves version at 0, so the answer is false rather than an
            // error.
            return (version == 14);
        }

        /// <summary>
        /// Same probe as IsExchange2010, against the v15 setup key; true only when MsiProductMajor
        /// is 15.
        /// </summary>
        private bool IsExchange2013()
        {
            int version = 0;
            RegistryKey LocalKey = Registry.LocalMachine;
            RegistryKey exchangeKey = LocalKey.OpenSubKey("SOFTWARE\\\\Microsoft\\\\ExchangeServer\\\\v15\\\\Setup");
            if (exchangeKey != null)
            {
                version = (int)exchangeKey.GetValue("MsiProductMajor");
                exchangeKey.Close();
                LocalKey.Close();
            }
            return (version == 15);
        }

        /// <summary>
        /// Chooses the snap-in name and per-database-log flag for the running host. The default is
        /// the Admin snap-in with logs not per database; either the version 14 or the version 15
        /// probe switches to the E2010 snap-in with per-database logs. Both probes always run, and
        /// since they set the same values, their order does not matter. Nothing is cached, so each
        /// call reads the registry again.
        /// </summary>
        private sExchangeConfig ReadExchangeConfig()
        {
            sExchangeConfig sExchConfig;
            sExchConfig = new sExchangeConfig();

            sExchConfig.strPowershellSnapinName = "Microsoft.Exchange.Management.PowerShell.Admin";
            sExchConfig.bIsLogPerDatabase = false;
            if (IsExchange2010())
            {
                sExchConfig.strPowershellSnapinName = "Microsoft.Exchange.Management.PowerShell.E2010";
                sExchConfig.bIsLogPerDatabase = true;
            }
            if (IsExchange2013())
            {
                sExchConfig.strPowershellSnapinName = "Microsoft.Exchange.Management.PowerShell.E2010";
                sExchConfig.bIsLogPerDatabase = true;
            }
            return sExchConfig;
        }
        /// <summary>
        /// Turns a server argument into the host name DNS reports. Null and empty come back
        /// unchanged; anything else, a name or an IP address, goes to Dns.GetHostEntry, and the
        /// entry's HostName is returned. An unresolvable value throws a SocketException, which
        /// every caller in this class catches and reports through errExceptionMsg.
        /// </summary>
        private string GetHostNameFromIpOrHostName(string ipOrHostName)
        {
            if (ipOrHostName == null || ipOrHostName == string.Empty) return ipOrHostName;
            IPHostEntry entry = Dns.GetHostEntry(ipOrHostName);
            return entry.HostName;
        }

        #endregion //end utilities
    }//MonadCmdletSrvr
}//end NameSpace
