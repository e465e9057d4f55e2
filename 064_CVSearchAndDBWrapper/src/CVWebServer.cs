using DM2WebLib;
using DM2WebBusiness;
using DM2WebDB;
using com.pelvevel.printhandler;
using com.pelvevel.biz;

namespace CVSearchAndDBWrapper
{
    public class CVWebServer
    {
        /// <summary>
        /// Only stores the parameters. The class has no other members.
        /// </summary>
        private CVSearchAndDBParams m_Params;
        
        //default constructor    
        public CVWebServer(CVSearchAndDBParams p_params) {
            m_Params = p_params;
        }
    }
}
