// Stands in for the document server (Microsoft.SharePoint.dll): the base of feature receivers, which the server
// calls when a feature is installed, activated, deactivated or uninstalled.
namespace Microsoft.SharePoint
{
    public abstract class SPFeatureReceiver
    {
        public virtual void FeatureActivated(SPFeatureReceiverProperties properties) { }

        public virtual void FeatureDeactivating(SPFeatureReceiverProperties properties) { }

        public virtual void FeatureInstalled(SPFeatureReceiverProperties properties) { }

        public virtual void FeatureUninstalling(SPFeatureReceiverProperties properties) { }
    }

    public class SPFeatureReceiverProperties
    {
    }

    // the approval state of a list item
    public partial class SPModerationInformation
    {
        public string Comment { get; set; }
    }
}
