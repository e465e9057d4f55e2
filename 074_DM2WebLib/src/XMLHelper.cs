/*
 * Forwards each call unchanged to XmlManagedMsg's XMLEncoder or XMLDecoder and returns that call's
 * result.
 */
using XmlManagedMsg;

namespace DM2WebLib
{
    /// <summary>Message objects to XML and back, in the message library's format.</summary>
    public class XMLHelper
    {
        public static string encode(object msg)
        {
            return XMLEncoder.encode(msg);
        }

        public static object ReadXml(string xml, object obj)
        {
            return XMLDecoder.ReadXml(xml, obj);
        }

        /// <summary>
        /// Hands the namespace and assembly name on to the decoder together with the XML text and
        /// the target object.
        /// </summary>
        public static object ReadXml(string xml, object obj, string namespaceName, string assemblyName)
        {
            return XMLDecoder.ReadXml(xml, obj, namespaceName, assemblyName);
        }
    }
}
