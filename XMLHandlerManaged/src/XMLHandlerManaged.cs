// The managed half of the product's XML request handler: it hands a request to the native handler
// library, which replaces the request text with its response and fills in the error text.
using System.Runtime.InteropServices;

namespace xmlMessaging
{
    public class XMLHandlerManaged
    {
        /// <summary>The native library that carries out the requests.</summary>
        public const string Library = "XMLHandler.dll";

        [DllImport(Library, EntryPoint = "handleXMLReq", CharSet = CharSet.Unicode)]
        private static extern int HandleXMLReqNative(uint userId, uint localeId, uint messageType, ref string strXML, ref string strError, string strXMLFeature);

        public int handleXMLReq(uint userId, uint localeId, uint messageType, ref string strXML, ref string strError)
        {
            return HandleXMLReqNative(userId, localeId, messageType, ref strXML, ref strError, null);
        }

        public int handleXMLReq(uint userId, uint localeId, uint messageType, ref string strXML, ref string strError, string strXMLFeature)
        {
            return HandleXMLReqNative(userId, localeId, messageType, ref strXML, ref strError, strXMLFeature);
        }
    }
}
