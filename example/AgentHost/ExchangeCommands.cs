using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using MonadCmdlets;

namespace AgentHost
{
    /// <summary>
    /// 015: the native agent's calls into the mail server's cmdlet host. The agent creates MonadCmdletSrvr
    /// through COM and calls it through IMonadCmdletSrvr; each job returns its records and an error string.
    /// An argument left out is passed as null, which the jobs read as "all".
    /// </summary>
    public static class ExchangeCommands
    {
        private static string Arg(string[] args, int i)
        {
            return args.Length > i ? args[i] : null;
        }

        private class Error { public string Text = ""; }

        // runs one job on a new server object and prints its records, or its value, and its error string; a job
        // that throws reaches the agent as a failed COM call
        private static int Run(Func<IMonadCmdletSrvr, Error, object> job)
        {
            Error error = new Error();
            object result;
            try
            {
                result = job(new MonadCmdletSrvr(), error);
            }
            catch (Exception e)
            {
                Console.WriteLine("exception: " + e);
                return 1;
            }
            if (result is IEnumerable list && !(result is string))
            {
                foreach (object item in list)
                    Console.WriteLine(item is string ? item : string.Join(" ", item.GetType().GetFields().Select(f => f.Name + "=" + f.GetValue(item))));
            }
            else
            {
                Console.WriteLine("result: " + (result ?? "null"));
            }
            if (error.Text != "") Console.WriteLine("error: " + error.Text);
            return error.Text == "" ? 0 : 1;
        }

        // exch-servers [server]
        public static int Servers(string[] a) { return Run((s, e) => s.GetExchangeServers(Arg(a, 0), ref e.Text)); }

        // exch-storagegroups [server]
        public static int StorageGroups(string[] a) { return Run((s, e) => s.GetStorageGroups(Arg(a, 0), ref e.Text)); }

        // exch-mailboxdbs [server] [storage group]
        public static int MailboxDatabases(string[] a) { return Run((s, e) => s.GetMailboxDatabase(Arg(a, 0), Arg(a, 1), ref e.Text)); }

        // exch-publicdbs [server] [storage group]
        public static int PublicDatabases(string[] a) { return Run((s, e) => s.GetPublicDatabase(Arg(a, 0), Arg(a, 1), ref e.Text)); }

        // exch-publicfolders [server] [storage group]: on the class, not on the interface
        public static int PublicFolders(string[] a) { return Run((s, e) => ((MonadCmdletSrvr)s).GetPublicFolders(Arg(a, 0), Arg(a, 1), ref e.Text)); }

        // exch-mailboxes [server] [storage group] [database]
        public static int Mailboxes(string[] a) { return Run((s, e) => s.GetMailboxes(Arg(a, 0), Arg(a, 1), Arg(a, 2), ref e.Text)); }

        // exch-journal <database>
        public static int JournalMailboxes(string[] a) { return Run((s, e) => s.GetJournalMailboxes(Arg(a, 0), ref e.Text)); }

        // exch-recoverysgs [server]
        public static int RecoverySGs(string[] a) { return Run((s, e) => s.GetRecoverySGs(Arg(a, 0), ref e.Text)); }

        // exch-ccr
        public static int CCRInfo(string[] a) { return Run((s, e) => s.GetCCRInfo(ref e.Text)); }

        // exch-ccr-active
        public static int CCRActiveNode(string[] a) { return Run((s, e) => s.GetCCRActiveNode(ref e.Text)); }

        // exch-ccr-passive
        public static int CCRPassiveNodes(string[] a) { return Run((s, e) => s.GetCCRPassiveNodes(ref e.Text)); }

        // exch-ccr-isactive <node>
        public static int IsNodeActive(string[] a) { return Run((s, e) => s.IsNodeActive(Arg(a, 0), ref e.Text)); }

        // exch-ccr-enabled
        public static int IsCCREnabled(string[] a) { return Run((s, e) => s.IsCCREnabled(ref e.Text)); }

        // exch-localrepl <storage group>
        public static int IsLocalReplication(string[] a) { return Run((s, e) => s.IsLocalReplication(Arg(a, 0), ref e.Text)); }

        // exch-sgcopystatus <server> <storage group>
        public static int SGCopyStatus(string[] a) { return Run((s, e) => s.GetSGCopyStatus(Arg(a, 0), Arg(a, 1), ref e.Text)); }

        // exch-sgguid <server> <storage group>
        public static int StorageGroupGUID(string[] a) { return Run((s, e) => s.GetStorageGroupGUID(Arg(a, 0), Arg(a, 1), ref e.Text)); }

        // exch-copystatus <database> [database...]: one name takes the single-name call, more the list call
        public static int CopyStatus(string[] a)
        {
            return Run((s, e) => a.Length == 1 ? s.GetDatabaseCopyStatus(a[0], ref e.Text) : s.GetDatabaseCopyStatus(new Collection<string>(a), ref e.Text));
        }

        // exch-copystatus-servers <server> [server...]
        public static int CopyStatusFromServers(string[] a) { return Run((s, e) => s.GetDatabaseCopyStatusFromServers(new Collection<string>(a), ref e.Text)); }

        // exch-mount <database distinguished name>
        public static int Mount(string[] a) { return Run((s, e) => s.MountDatabase(Arg(a, 0), ref e.Text)); }

        // exch-dismount <database distinguished name>
        public static int Dismount(string[] a) { return Run((s, e) => s.DismountDatabase(Arg(a, 0), ref e.Text)); }

        // exch-snapbackups [server]: the snapshot tool's backup history
        public static int SnapBackups(string[] a) { return Run((s, e) => s.GetGaldaLorBackups(Arg(a, 0), ref e.Text)); }

        // exch-snapbackups-sql [server instance]
        public static int SnapBackupsSQL(string[] a) { return Run((s, e) => s.GetGaldaLorBackupsSQL(Arg(a, 0), ref e.Text)); }
    }
}
