using System.ServiceModel;

namespace CVInfoMgmt.Service
{
    /// <summary>
    /// Client side of the content-index search service: one message call that takes a GenericReq
    /// XML string and answers with a GenericResp XML string. The endpoint (address, binding) comes
    /// from the program's configuration file; without a reachable server the call throws.
    /// </summary>
    public static class CVInfoMgmtService
    {
        [ServiceContract]
        public interface ICVSearchSvc
        {
            [OperationContract]
            string processMessage(string request);
        }

        public class CVSearchServiceFactory
        {
            private ChannelFactory<ICVSearchSvc> m_factory;

            public ICVSearchSvc searchServiceInstance()
            {
                if (m_factory == null)
                    m_factory = new ChannelFactory<ICVSearchSvc>("*");
                return m_factory.CreateChannel();
            }
        }
    }
}
