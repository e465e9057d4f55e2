/*
 * Only stores the parameters it is given; it has no other members or behavior.
 */
using DM2WebLib;
using DM2WebDB;

namespace CVSearchAndDBWrapper
{
    public class CVWebServer
    {
        private CVSearchAndDBParams m_Params;
        
        //default constructor    
        public CVWebServer(CVSearchAndDBParams p_params) {
            m_Params = p_params;
        }
    }
}
