// Data contracts that 066 DM2WebDB names in its signatures; members are added as its bodies read them.
namespace DM2ContentIndexingDataContract
{

    [System.SerializableAttribute()]
    public class GroupItem
    {
    }

    [System.SerializableAttribute()]
    public class AdvancedFilter
    {
    }

    [System.SerializableAttribute()]
    public class GetResultItemsMetaDataReq
    {
    }

    [System.SerializableAttribute()]
    public class GetBrowseIndexingPathReq
    {
    }

    [System.SerializableAttribute()]
    public class GetBrowseIndexingPathResp
    {
    }

    [System.SerializableAttribute()]
    public class CIServer
    {
    }

    [System.SerializableAttribute()]
    public class GetContainersResp
    {
    }

    [System.SerializableAttribute()]
    public class GetAllUserAndGroupListReq
    {
    }

    [System.SerializableAttribute()]
    public class GetAllUserAndGroupListResp
    {
    }
}
