// Stands in for the document server (Microsoft.SharePoint.dll): asking the timer service to run a job at once.
// The stand-in has no timer of its own, so the request is kept as runnow="true" on the job's <timerjob> element
// until the timer (AgentHost rbs-timerjob-run) runs it and clears the mark.
namespace Microsoft.SharePoint.Administration
{
    public partial class SPJobDefinition
    {
        public void RunNow()
        {
            X.SetAttributeValue("runnow", "true");
            FarmStore.Save();
        }
    }
}
