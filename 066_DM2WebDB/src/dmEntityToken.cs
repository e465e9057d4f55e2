/*
 * Returns whatever a new csEntityToken's getEntityTokens call yields; no values stored on this
 * object are read.
 */
using DM2WebDB.dmInterface;
using DM2WebLib;
using DM2WebDB.DorneNia;

namespace DM2WebDB
{
    sealed internal class dmEntityToken : dbBase, IdmEntityToken,IdmBase
    {
        public object getEntityTokenList()
        {
            csEntityToken token = new csEntityToken();
            return token.getEntityTokens();
        }
    }
}
