/*
 * Hands each XML request to a new XMLHandlerManaged instance, passing user, locale, message type
 * and, in the second overload, a feature string; XML and error strings go by ref so the handler's
 * changes reach the caller, and its int result is returned unchanged.
 */
using SelreTix;
using xmlMessaging;

namespace DM2WebDB.DorneNia
{
    public class XMLHandler
    {
        public static int HandleXMLReq(uint userId, uint localeId, uint messageType, ref string strXML, ref string strError)
        {
            XMLHandlerManaged oXMLHandlerMgr = new XMLHandlerManaged();            
            return oXMLHandlerMgr.handleXMLReq(userId, localeId, messageType, ref strXML, ref strError);
        }

        public static int HandleXMLReq(uint userId, uint localeId, uint messageType, ref string strXML, ref string strError, string strXMLFeature)
        {
            XMLHandlerManaged oXMLHandlerMgr = new XMLHandlerManaged();
            return oXMLHandlerMgr.handleXMLReq(userId, localeId, messageType, ref strXML, ref strError, strXMLFeature);
        }
    }
}
