/*
 * Web part storage scopes, serialized under the web part pages XML namespace.
 */
using System.Xml.Serialization;

namespace PelveVel.WebPartPagesSvcClient.WebpartpagesSvc
{
    [XmlType(Namespace = "http://microsoft.com/sharepoint/webpartpages")]
    public enum Storage
    {
        None = 0,
        Personal = 1,
        Shared = 2,
    }
}
