// The entity messages of the product's CvEntitiesMsg library that 066 DM2WebDB uses.
using System.Xml.Serialization;

namespace CvEntitiesMsg
{
    /// <summary>What a task runs against: CommCell, client, application, instance and backup set.</summary>
    [System.SerializableAttribute()]
    public class GenericEntity
    {
        [XmlAttribute] public int commCellId { get; set; }
        [XmlAttribute] public long applicationId { get; set; }
        [XmlAttribute] public int clientId { get; set; }
        [XmlAttribute] public int instanceId { get; set; }
        [XmlAttribute] public int backupsetId { get; set; }
    }

    [System.SerializableAttribute()]
    public class ClientEntity
    {
        [XmlAttribute] public int clientId { get; set; }
    }

    [System.SerializableAttribute()]
    public class BackupSetEntity
    {
        [XmlAttribute] public int backupsetId { get; set; }
        [XmlAttribute] public int clientId { get; set; }
    }
}
