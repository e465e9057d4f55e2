// Stands in for the interop assembly of the 2003 portal's search administration (mssctlbm): the permission to back
// up an index server, held by one operation at a time and kept in farm.xml as <searchbackuplock host=".."
// signature=".." time=".."/>.
using System;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SharePoint;

namespace mssctlbm
{
    public class SearchAdminClass
    {
        public string HostName { get; set; }

        XElement Held
        {
            get { return FarmStore.Root.Elements("searchbackuplock").FirstOrDefault(l => string.Compare(FarmStore.Get(l, "host"), HostName, true) == 0); }
        }

        // status 0 and the new owner's signature when granted; otherwise 1 and the holder's signature and time
        public void AcquireBackupPermission(string operation, out int status, out string ownerSignature, out DateTime ownerUtcTime)
        {
            XElement held = Held;
            if (held != null)
            {
                status = 1;
                ownerSignature = FarmStore.Get(held, "signature");
                ownerUtcTime = DateTime.Parse(FarmStore.Get(held, "time")).ToUniversalTime();
                return;
            }
            status = 0;
            ownerSignature = operation + ":" + Guid.NewGuid();
            ownerUtcTime = DateTime.UtcNow;
            FarmStore.Root.Add(new XElement("searchbackuplock", new XAttribute("host", HostName), new XAttribute("signature", ownerSignature), new XAttribute("time", ownerUtcTime.ToString("o"))));
            FarmStore.Save();
        }

        public void ReleaseBackupPermission(string ownerSignature)
        {
            XElement held = Held;
            if (held == null || FarmStore.Get(held, "signature") != ownerSignature) return;
            held.Remove();
            FarmStore.Save();
        }
    }
}
