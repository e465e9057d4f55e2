using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

namespace CVSPRBSTimerJobNamespace.Features.Feature1
{
    /// <summary>
    /// This class handles events raised during feature activation, deactivation, installation, uninstallation, and upgrade.
    /// </summary>
    /// <remarks>
    /// The GUID attached to this class may be used during packaging and should not be modified.
    /// </remarks>

    [Guid("19f5924f-f609-43c1-b6c6-863e750ada38")]
    public class Feature1EventReceiver : SPFeatureReceiver
    {
        /// <summary>
        /// Job definitions are matched by this name, so activation and deactivation find and delete
        /// earlier copies through it; changing it leaves old jobs registered.
        /// </summary>
        const string sJobName = "CVSPRBS Timer";
        public override void FeatureInstalled(SPFeatureReceiverProperties properties)
        {

        }

        public override void FeatureUninstalling(SPFeatureReceiverProperties properties)
        {
           
        }

        public override void FeatureActivated(SPFeatureReceiverProperties properties)
        {
            // Only the farm timer service's job list is searched, because that is where activation
            // registers the job.
            SPService service = SPFarm.Local.TimerService;
            foreach (SPJobDefinition job in service.JobDefinitions)
            {
                // Every match is deleted, so duplicates left from earlier activations are all
                // removed before a new one is created.
                if (job.Name == sJobName)
                {
                    // unregister the existing job
                    job.Delete();
                }
            }

            // A fresh definition is created after the old ones are gone, giving one job under this
            // name.
            CVSPRBSTimerJob jobTELTAVIKTimer = new CVSPRBSTimerJob(sJobName, SPFarm.Local.TimerService);
            // now it will run once a day
            SPDailySchedule schedule = new SPDailySchedule(); schedule.BeginSecond = 0; schedule.EndSecond = 59;
            // With BeginSecond 0 and EndSecond 59, the daily run starts within the first minute of
            // the window.
            jobTELTAVIKTimer.Schedule = schedule;
            // Update persists the job to the farm; without it the job never runs.
            jobTELTAVIKTimer.Update();
        }

        public override void FeatureDeactivating(SPFeatureReceiverProperties properties)
        {
            SPService service = SPFarm.Local.TimerService;
            foreach (SPJobDefinition job in service.JobDefinitions)
            {
                if (job.Name == sJobName)
                {
                    // unregister the existing job
                    job.Delete();
                }
            }
        }        
    }
}
