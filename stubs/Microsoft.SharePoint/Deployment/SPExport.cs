// Stands in for the document server (Microsoft.SharePoint.dll): content deployment as the backup agent's bridges
// use it. Export writes the exported web's element of farm.xml, with the contents of its files, as Manifest.xml
// into the export folder; import reads that package back into the farm under the site (and parent web) it is given.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Deployment
{
    public enum SPDeploymentObjectType { Site, Web, List, ListItem, File, Folder }

    public enum SPExportMethodType { ExportAll, ExportChanges }

    public enum SPIncludeVersions { LastMajor, CurrentVersion, LastMajorAndMinor, All }

    public enum SPIncludeSecurity { None, WssOnly, All }

    public enum SPIncludeDescendants { None, Content, All }

    public enum SPUpdateVersions { Append, Overwrite, Ignore }

    public enum SPImportUserInfoDateTimeOption { ImportAll, ReplaceAll }

    public class SPDeploymentSettings
    {
        public string SiteUrl { get; set; }

        public string FileLocation { get; set; }

        public string BaseFileName { get; set; }

        public bool FileCompression { get; set; }

        public bool CommandLineVerbose { get; set; }

        public string LogFilePath { get; set; }

        public SPIncludeSecurity IncludeSecurity { get; set; }

        public bool HaltOnNonfatalError { get; set; }

        public bool HaltOnWarning { get; set; }
    }

    public class SPExportSettings : SPDeploymentSettings
    {
        readonly List<SPExportObject> exportObjects = new List<SPExportObject>();

        public SPExportMethodType ExportMethod { get; set; }

        public bool ExcludeDependencies { get; set; }

        public bool OverwriteExistingDataFile { get; set; }

        public SPIncludeVersions IncludeVersions { get; set; }

        public List<SPExportObject> ExportObjects { get { return exportObjects; } }
    }

    public class SPExportObject
    {
        public Guid Id { get; set; }

        public SPDeploymentObjectType Type { get; set; }

        public SPIncludeDescendants IncludeDescendants { get; set; }
    }

    public class SPImportSettings : SPDeploymentSettings
    {
        public string WebUrl { get; set; }

        public bool RetainObjectIdentity { get; set; }

        public SPUpdateVersions UpdateVersions { get; set; }

        public SPImportUserInfoDateTimeOption UserInfoDateTime { get; set; }
    }

    public class SPExport
    {
        readonly SPExportSettings settings;

        public SPExport(SPExportSettings settings) { this.settings = settings; }

        public void Run()
        {
            XElement site = new SPSite(settings.SiteUrl).X;
            XElement package = new XElement("SPObjects", new XAttribute("site", FarmStore.Get(site, "url")));
            foreach (SPExportObject o in settings.ExportObjects)
            {
                XElement web = site.DescendantsAndSelf("web").FirstOrDefault(w => FarmStore.Id(w) == o.Id);
                if (web == null) throw new SPException("The object " + o.Id + " was not found in " + settings.SiteUrl + ".");
                package.Add(new XElement(web));
                foreach (string file in web.Descendants().Select(e => FarmStore.Get(e, "file")).Where(f => f != "").Distinct())
                    if (File.Exists(FarmStore.ContentPath(file)))
                        package.Add(new XElement("content", new XAttribute("file", file), Convert.ToBase64String(File.ReadAllBytes(FarmStore.ContentPath(file)))));
            }
            Directory.CreateDirectory(settings.FileLocation);
            package.Save(Path.Combine(settings.FileLocation, "Manifest.xml"));
        }
    }

    public class SPImport
    {
        readonly SPImportSettings settings;

        public SPImport(SPImportSettings settings) { this.settings = settings; }

        public void Run()
        {
            XElement package = XElement.Load(Path.Combine(settings.FileLocation, "Manifest.xml"));
            XElement site = new SPSite(settings.SiteUrl).X;
            XElement parent = settings.WebUrl == null ? null : site.Descendants("web").FirstOrDefault(w => FarmStore.Same(FarmStore.Get(w, "url"), settings.WebUrl));
            foreach (XElement web in package.Elements("web").Select(w => new XElement(w)))
            {
                string oldUrl = FarmStore.Get(web, "url");
                string url = parent == null ? FarmStore.Get(site, "url") : FarmStore.Get(parent, "url") + oldUrl.Substring(oldUrl.TrimEnd('/').LastIndexOf('/'));
                foreach (XElement w in web.DescendantsAndSelf("web"))
                    w.SetAttributeValue("url", url + FarmStore.Get(w, "url").Substring(oldUrl.Length));
                if (!settings.RetainObjectIdentity)
                    foreach (XElement w in web.DescendantsAndSelf().Where(e => e.Attribute("id") != null && e.Name != "item"))
                        w.SetAttributeValue("id", Guid.NewGuid());
                XElement existing = site.Descendants("web").FirstOrDefault(w => FarmStore.Same(FarmStore.Get(w, "url"), url));
                if (existing != null) existing.ReplaceWith(web);
                else (parent ?? site).Add(web);
            }
            foreach (XElement content in package.Elements("content"))
            {
                string path = FarmStore.ContentPath(FarmStore.Get(content, "file"));
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, Convert.FromBase64String(content.Value));
            }
            FarmStore.Save();
        }
    }
}
