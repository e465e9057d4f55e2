// The restore-all reply of the product's CVGuiDataContract library that 064 reads.
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CVGuiDataContract
{
    [System.SerializableAttribute()]
    public class Error
    {
        [XmlAttribute] public int errorCode { get; set; }
        [XmlAttribute] public string errorString { get; set; }
    }

    [System.SerializableAttribute()]
    public class StartPowerRestoreResp
    {
        public List<Error> errList { get; set; }
    }
}
