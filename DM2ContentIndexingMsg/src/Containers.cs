// Console messages that 066 DM2WebDB names in its signatures: containers, item views and
// compliance-director requests. Their members are added as 066's bodies read them.
namespace DM2ContentIndexingMsg
{
    /// <summary>The fields a container item view can filter on.</summary>
    public enum ItemViewFilterOption { APPTYPE, COMMENTSTATUS, CONTAINERGUID, CREATEDTIME, FILENAME, INCLUDEEXCLUDELEGALHOLD, ITEMMODIFIEDTIME, TAGGEDITEMS, TAGSTATUS }

    [System.SerializableAttribute()]
    public class ViewFilterCriteria
    {
    }

    [System.SerializableAttribute()]
    public class ItemViewFilterReq
    {
    }

    [System.SerializableAttribute()]
    public class GetContainerItemReq
    {
    }

    [System.SerializableAttribute()]
    public class GetContainerItemResp
    {
    }

    [System.SerializableAttribute()]
    public class GetFilterContainerItemResp
    {
    }

    [System.SerializableAttribute()]
    public class FilteredContainerItem
    {
    }

    [System.SerializableAttribute()]
    public class GetFilteredResultItemsMetaDataReq
    {
    }

    [System.SerializableAttribute()]
    public class ComplianceDirector
    {
    }

    [System.SerializableAttribute()]
    public class ComplianceDirectorResp
    {
    }

    [System.SerializableAttribute()]
    public class ComplianceOptions
    {
    }

    [System.SerializableAttribute()]
    public class StartLegalHoldRestoreReq
    {
    }

    [System.SerializableAttribute()]
    public class GDownloadCenterResultItems
    {
    }
}
