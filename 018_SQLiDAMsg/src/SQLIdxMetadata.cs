/*
 * Pairs one SQLDBBackupMetadata, written as a child MetaData element, with a path string written
 * as an attribute of SQLiDA_SQLIdxMetadata. Only path has a specified flag, so MetaData's presence
 * is shown only by whether it is null. Instances are collected in SQLIdxMetadataList.
 */
using System;
using System.Xml.Serialization;
using XmlManagedMsg;
namespace SQLiDAMsg
{

    [XmlManagedMsg.ProtoClass(572364414L)]
    [System.SerializableAttribute()]
    [XmlManagedMsg.ProtoContract()]
    [System.Xml.Serialization.XmlRootAttribute("SQLiDA_SQLIdxMetadata", Namespace = "", IsNullable = false)]
    public class SQLIdxMetadata : ProcessingInfoBase
    {

        /// <summary>
        /// Null until assigned, and no flag tracks it; the setter stores the caller's reference
        /// itself.
        /// </summary>
        private SQLDBBackupMetadata MetaDataField;

        private string pathField;

        public bool pathFieldSpecified;

        [XmlManagedMsg.ProtoMember(16339823L)]
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public SQLDBBackupMetadata MetaData
        {
            get
            {
                return this.MetaDataField;
            }
            set
            {
                this.MetaDataField = value;
            }
        }

        [XmlManagedMsg.ProtoMember(3433509L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string path
        {
            get
            {
                return this.pathField;
            }
            // Raises the flag even when the value is null or an empty string.
            set
            {
                this.pathField = value;
                this.pathFieldSpecified = true;
            }
        }
    }
}
