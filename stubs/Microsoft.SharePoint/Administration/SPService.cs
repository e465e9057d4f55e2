// Stands in for the document server (Microsoft.SharePoint.dll): the farm's services. The web service (content
// and administration), the timer service whose jobs are kept as <timerjob name=".." type=".." schedule=".."/>
// in farm.xml, and the database service whose instances are the <dbinstance> elements of the servers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Administration
{
    public enum SPObjectStatus
    {
        Online,
        Disabled,
        Offline,
        Unprovisioning,
        Provisioning,
        Upgrading
    }

    public partial class SPService
    {
        internal readonly string name;

        internal SPService(string name) { this.name = name; }

        public string Name { get { return name; } }

        public string DisplayName { get { return name; } }

        /// <summary>
        /// The status is fixed at Online here; the public class reports the service's actual
        /// status.
        /// </summary>
        public SPObjectStatus Status { get { return SPObjectStatus.Online; } }

        public SPServiceInstanceCollection Instances
        {
            // In this stub only the database service has instances, so the web and timer services
            // give an empty collection, unlike the public class.
            get { return new SPServiceInstanceCollection(() => this is SPDatabaseService ? FarmStore.Root.Elements("server").Elements("dbinstance") : Enumerable.Empty<XElement>()); }
        }

        public SPJobDefinitionCollection JobDefinitions
        {
            get { return new SPJobDefinitionCollection(() => FarmStore.Root.Elements("timerjob").Where(j => FarmStore.Get(j, "service") == name)); }
        }
    }

    public class SPDatabaseService : SPService
    {
        internal SPDatabaseService() : base("MSSQL") { }
    }

    public class SPTimerService : SPService
    {
        internal SPTimerService() : base("SPTimerV4") { }
    }

    public partial class SPWebService : SPService
    {
        readonly bool admin;

        SPWebService(bool admin) : base(admin ? "WSS_Administration" : "") { this.admin = admin; }

        public static SPWebService ContentService { get { return new SPWebService(false); } }

        public static SPWebService AdministrationService { get { return new SPWebService(true); } }

        public SPFarm Farm { get { return SPFarm.Local; } }

        public SPWebApplicationCollection WebApplications
        {
            get
            {
                return new SPWebApplicationCollection(() => FarmStore.Root.Elements("webapp").Where(w => (FarmStore.Get(w, "admin") == "true") == admin));
            }
        }
    }

    public partial class SPServiceCollection : SPElementCollection<SPService>
    {
        static readonly Dictionary<string, Func<SPService>> services = new Dictionary<string, Func<SPService>>
        {
            { "content", () => SPWebService.ContentService },
            { "admin", () => SPWebService.AdministrationService },
            { "timer", () => new SPTimerService() },
            { "database", () => new SPDatabaseService() }
        };

        internal SPServiceCollection() : base(() => services.Keys.Select(k => new XElement(k)), x => services[x.Name.LocalName]()) { }

        public T GetValue<T>() where T : class
        {
            return this.OfType<T>().FirstOrDefault();
        }
    }

    public class SPWebServiceCollection : SPElementCollection<SPWebService>
    {
        public SPWebServiceCollection(SPFarm farm)
            : base(() => new[] { new XElement("content"), new XElement("admin") },
                   x => x.Name == "admin" ? SPWebService.AdministrationService : SPWebService.ContentService) { }
    }

    public enum SPJobLockType
    {
        None,
        ContentDatabase,
        Job
    }

    public class SPSchedule
    {
    }

    public class SPDailySchedule : SPSchedule
    {
        public int BeginSecond { get; set; }

        public int EndSecond { get; set; }

        public override string ToString()
        {
            return string.Format("daily between {0} and {1}", BeginSecond, EndSecond);
        }
    }

    // A job kept in the farm; reading the jobs back makes each one again from its type, as the timer does.
    public partial class SPJobDefinition
    {
        internal XElement X;

        public SPJobDefinition() { X = new XElement("timerjob"); }

        /// <summary>
        /// The server and lock type are ignored in this stub, whereas the public constructor keeps
        /// them on the job.
        /// </summary>
        public SPJobDefinition(string name, SPService service, SPServer server, SPJobLockType lockType) : this()
        {
            X.SetAttributeValue("name", name);
            X.SetAttributeValue("service", service.Name);
            X.SetAttributeValue("type", GetType().AssemblyQualifiedName);
        }

        public string Name { get { return FarmStore.Get(X, "name"); } }

        public virtual string DisplayName { get { return Name; } }

        public virtual string Description { get { return ""; } }

        public SPSchedule Schedule { get; set; }

        public virtual void Execute(Guid targetInstanceId) { }

        public void Update()
        {
            if (Schedule != null) X.SetAttributeValue("schedule", Schedule.ToString());
            if (X.Parent == null) FarmStore.Root.Add(X);
            FarmStore.Save();
        }

        public void Delete()
        {
            X.Remove();
            FarmStore.Save();
        }
    }

    public class SPJobDefinitionCollection : SPElementCollection<SPJobDefinition>
    {
        internal SPJobDefinitionCollection(Func<IEnumerable<XElement>> select) : base(select, Make) { }

        static SPJobDefinition Make(XElement x)
        {
            Type type = Type.GetType(FarmStore.Get(x, "type"));
            SPJobDefinition job = type == null ? new SPJobDefinition() : (SPJobDefinition)Activator.CreateInstance(type, true);
            job.X = x;
            return job;
        }
    }
}
