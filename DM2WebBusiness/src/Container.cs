using DM2ContentIndexingDataContract;
using DM2WebDB;

namespace com.pelvevel.biz.container
{
    // Container requests of the console's business layer: 066's dmContainer sends them to the
    // database as XML and decodes its reply.
    public class ContainerManagement
    {
        public GetContainersResp getContainers(GetContainersReq req)
        {
            return new dmContainer().GetContainerList(req) as GetContainersResp;
        }

        public ContainerOperationResp performContainerOperation(ContainerOperationReq req)
        {
            return new dmContainer().CreateContainerReq(req) as ContainerOperationResp;
        }

        public ContainerOperationResp PerformContainerItemOperation(ContainerItemOpearationReq req, EventOperation evtOp)
        {
            return new dmContainer().CreateContainerReq(req) as ContainerOperationResp;
        }
    }

    public class ContainerUtils
    {
        /// <summary>Owner name from a mail sender: "Name &lt;a@b&gt;" gives the address, a plain value is returned trimmed.</summary>
        public static string getOwnerName(string from)
        {
            int start = from.IndexOf('<');
            int end = from.IndexOf('>', start + 1);
            if (start >= 0 && end > start)
                return from.Substring(start + 1, end - start - 1).Trim();
            return from.Trim();
        }
    }
}
