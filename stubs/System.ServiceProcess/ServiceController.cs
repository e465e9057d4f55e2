// Stands in for the Windows service manager's client (System.ServiceProcess.ServiceController): a service is a
// <windowsservice name=".." state=".." startname=".."/> element of farm.xml in the folder named by SHAREPOINT_FARM,
// the farm that the document-server stand-in keeps; Stop and Start write the new state back to that file.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        Running = 4
    }

    public class TimeoutException : SystemException
    {
        public TimeoutException(string message) : base(message) { }
    }

    public class ServiceController
    {
        readonly string name;

        public ServiceController(string name) { this.name = name; }

        static string File { get { return Path.Combine(Environment.GetEnvironmentVariable("SHAREPOINT_FARM") ?? ".", "farm.xml"); } }

        XElement Find(XDocument doc)
        {
            XElement service = doc.Root.Elements("windowsservice").FirstOrDefault(x => string.Compare((string)x.Attribute("name"), name, true) == 0);
            if (service == null)
                throw new InvalidOperationException("Service " + name + " was not found on computer '.'.");
            return service;
        }

        public ServiceControllerStatus Status
        {
            get { return (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), (string)Find(XDocument.Load(File)).Attribute("state"), true); }
        }

        void SetState(ServiceControllerStatus state)
        {
            XDocument doc = XDocument.Load(File);
            Find(doc).SetAttributeValue("state", state.ToString());
            doc.Save(File);
        }

        public void Stop() { SetState(ServiceControllerStatus.Stopped); }

        public void Start() { SetState(ServiceControllerStatus.Running); }

        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            DateTime end = DateTime.Now + timeout;
            while (Status != desiredStatus)
            {
                if (DateTime.Now > end)
                    throw new TimeoutException("Time out has expired and the operation has not been completed.");
                Thread.Sleep(250);
            }
        }
    }
}
