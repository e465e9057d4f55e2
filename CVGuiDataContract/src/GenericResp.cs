// The reply contract of the product's CVGuiDataContract library that 066 DM2WebDB uses.
using System.Xml.Serialization;

namespace CVGuiDataContract
{
    [System.SerializableAttribute()]
    public class GenericResp
    {
        [XmlAttribute] public int errorCode { get; set; }
        [XmlAttribute] public string errorMessage { get; set; }
    }
}
