// Stands in for the document server (Microsoft.SharePoint.dll): the farm with its solutions and feature
// definitions. A solution package added to the farm is copied to solutions/<name> in the farm folder.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Administration
{
    public partial class SPFarm
    {
        /// <summary>
        /// Each call gives a new farm object here, and never null; Microsoft.SharePoint's
        /// SPFarm.Local gives null on a machine that has not joined a farm.
        /// </summary>
        public static SPFarm Local { get { return new SPFarm(); } }

        public string DisplayName { get { return FarmStore.Get(FarmStore.Root, "name"); } }

        public SPTimerService TimerService { get { return new SPTimerService(); } }

        public SPSolutionCollection Solutions { get { return new SPSolutionCollection(); } }

        public SPFeatureDefinitionCollection FeatureDefinitions { get { return new SPFeatureDefinitionCollection(); } }

        public SPServiceCollection Services { get { return new SPServiceCollection(); } }

        public SPServerCollection Servers { get { return new SPServerCollection(); } }
    }

    public class SPSolution
    {
        internal readonly XElement X;

        internal SPSolution(XElement x) { X = x; }

        public SPSolution() : this(new XElement("solution")) { }

        public Guid Id { get { return FarmStore.Id(X); } }

        public string Name { get { return FarmStore.Get(X, "name"); } }

        // the stand-in has no timer to run the deployment job, so the flag changes at once
        public bool Deployed { get { return FarmStore.Get(X, "deployed") == "true"; } }

        /// <summary>
        /// All three arguments are ignored in this stub, whereas the public method uses the job
        /// time to schedule its deployment job.
        /// </summary>
        public void Deploy(DateTime jobTime, bool globalInstallWPPackDlls, bool force)
        {
            X.SetAttributeValue("deployed", "true");
            FarmStore.Save();
        }

        public void Retract(DateTime jobTime)
        {
            X.SetAttributeValue("deployed", "false");
            FarmStore.Save();
        }
    }

    public class SPSolutionCollection : SPElementCollection<SPSolution>
    {
        internal SPSolutionCollection() : base(() => FarmStore.Root.Elements("solution"), s => new SPSolution(s)) { }

        public SPSolution this[string name]
        {
            get
            {
                XElement s = Find("name", name);
                return s == null ? null : new SPSolution(s);
            }
        }

        public SPSolution this[Guid id]
        {
            get
            {
                XElement s = Find(id);
                return s == null ? null : new SPSolution(s);
            }
        }

        public SPSolution Add(string solutionFilePath)
        {
            string name = solutionFilePath.Substring(solutionFilePath.LastIndexOfAny(new[] { '\\', '/' }) + 1);
            if (Find("name", name) != null)
                throw new SPException("A solution with the same name \"" + name + "\" already exists in the solution store.");
            string file = "solutions/" + name;
            Directory.CreateDirectory(Path.GetDirectoryName(FarmStore.ContentPath(file)));
            File.Copy(solutionFilePath, FarmStore.ContentPath(file), true);
            XElement s = new XElement("solution", new XAttribute("id", Guid.NewGuid()), new XAttribute("name", name),
                new XAttribute("deployed", "false"), new XAttribute("file", file));
            FarmStore.Root.Add(s);
            FarmStore.Save();
            return new SPSolution(s);
        }

        public void Remove(Guid id)
        {
            RemoveElement(Find(id));
        }

        public void Remove(string name)
        {
            RemoveElement(Find("name", name));
        }

        void RemoveElement(XElement s)
        {
            if (s == null) throw new ArgumentException("The solution does not exist in the solution store.");
            if (FarmStore.Get(s, "deployed") == "true") throw new SPException("The solution is still deployed.");
            string file = FarmStore.Get(s, "file");
            if (file != "" && File.Exists(FarmStore.ContentPath(file))) File.Delete(FarmStore.ContentPath(file));
            s.Remove();
            FarmStore.Save();
        }
    }

    public class SPFeatureDefinition
    {
        internal readonly XElement X;

        internal SPFeatureDefinition(XElement x) { X = x; }

        public Guid Id { get { return FarmStore.Id(X); } }

        public void Delete()
        {
            X.Remove();
            FarmStore.Save();
        }
    }

    public class SPFeatureDefinitionCollection : SPElementCollection<SPFeatureDefinition>
    {
        internal SPFeatureDefinitionCollection() : base(() => FarmStore.Root.Elements("featuredefinition"), f => new SPFeatureDefinition(f)) { }

        public SPFeatureDefinition this[Guid featureId]
        {
            get
            {
                XElement f = Find(featureId);
                return f == null ? null : new SPFeatureDefinition(f);
            }
        }
    }
}
