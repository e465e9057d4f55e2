/*
 * Wraps a list of SQLIdxMetadata records in an SQLiDA_SQLIdxMetadataList message derived from
 * ProcessingInfoBase. The list starts null, and its setter stores the caller's list reference as
 * given, with no flag.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using XmlManagedMsg;
namespace SQLiDAMsg
{

    [XmlManagedMsg.ProtoClass(578178108L)]
    [System.SerializableAttribute()]
    [XmlManagedMsg.ProtoContract()]
    [System.Xml.Serialization.XmlRootAttribute("SQLiDA_SQLIdxMetadataList", Namespace = "", IsNullable = false)]
    public class SQLIdxMetadataList : ProcessingInfoBase
    {

        private System.Collections.Generic.List<SQLIdxMetadata> MetaDataListField;

        /// <summary>
        /// Each item becomes a sibling MetaDataList element with no wrapper, so null and empty
        /// lists write nothing. The ListAttribute string must be kept in step by hand with
        /// SQLIdxMetadata's name.
        /// </summary>
        [XmlManagedMsg.ProtoMember(5777581L)]
        [System.Xml.Serialization.XmlElementAttribute("MetaDataList", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [XmlManagedMsg.ListAttribute("SQLiDAMsg.SQLIdxMetadata")]
        public System.Collections.Generic.List<SQLIdxMetadata> MetaDataList
        {
            get
            {
                return this.MetaDataListField;
            }
            set
            {
                this.MetaDataListField = value;
            }
        }
    }
}
