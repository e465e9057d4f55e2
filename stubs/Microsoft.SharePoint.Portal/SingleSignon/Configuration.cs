// Stands in for the document server's portal assembly (Microsoft.SharePoint.Portal.dll): the single sign-on
// service's configuration, kept as <sso admin=".." app=".." server=".." database=".." tickettimeout=".."
// auditpurge=".." masterkey="base64"/> in farm.xml.
using System;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Portal.SingleSignon
{
    public static class Configuration
    {
        static XElement Sso { get { return FarmStore.Root.Element("sso"); } }

        public static byte[] MasterSecret
        {
            get
            {
                if (Sso == null || FarmStore.Get(Sso, "masterkey") == "")
                    throw new InvalidOperationException("The single sign-on service has no master secret.");
                return Convert.FromBase64String(FarmStore.Get(Sso, "masterkey"));
            }
        }

        public static void ConfigureSecretServer(string adminAccount, string appAccount, string server, string database, uint ticketTimeout, uint auditPurge)
        {
            XElement sso = Sso;
            if (sso == null) FarmStore.Root.Add(sso = new XElement("sso"));
            sso.SetAttributeValue("admin", adminAccount);
            sso.SetAttributeValue("app", appAccount);
            sso.SetAttributeValue("server", server);
            sso.SetAttributeValue("database", database);
            sso.SetAttributeValue("tickettimeout", ticketTimeout);
            sso.SetAttributeValue("auditpurge", auditPurge);
            FarmStore.Save();
        }

        // puts the restored secret in place, replacing the one there when overwrite is set
        public static void RestoreMasterSecret(byte[] secret, bool overwrite)
        {
            if (Sso == null) throw new InvalidOperationException("The single sign-on service is not configured.");
            if (FarmStore.Get(Sso, "masterkey") != "" && !overwrite) throw new InvalidOperationException("A master secret already exists.");
            Sso.SetAttributeValue("masterkey", Convert.ToBase64String(secret));
            FarmStore.Save();
        }
    }
}
