// The power-restore messages of the product's CVGuiMsg library that 066 DM2WebDB uses;
// members are added as 066's bodies read them.
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CVGuiMsg
{
    [System.SerializableAttribute()]
    public class InsertPowerRstSearchPathReq
    {
        [XmlAttribute] public int searchId { get; set; }
        public List<PowerRstSearchItem> paths { get; set; }
    }

    [System.SerializableAttribute()]
    public class PowerRstSearchItem
    {
        [XmlAttribute] public int ccNumber { get; set; }
        [XmlAttribute] public long archiveFileId { get; set; }
        [XmlAttribute] public long archiveFileOffset { get; set; }
    }
}
