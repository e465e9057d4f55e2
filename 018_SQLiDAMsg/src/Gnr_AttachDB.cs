/*
 * Defines two data-only messages for attaching databases: AttachDB pairs one database name with a
 * list of file names, and AttachDBMsg groups several AttachDB entries under an instance name. The
 * string properties use the set-flag pattern. The lists have no flag, stay null until assigned,
 * and are written as repeated XML elements, one per item.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using XmlManagedMsg;

namespace SQLiDAMsg
{
#pragma warning disable 1591

[System.Serializable, ProtoContract, ProtoClass(586603939), XmlRootAttribute("SQLiDA_AttachDB", Namespace = "", IsNullable = false)]
public class AttachDB: ProcessingInfoBase
{
    /// <summary>
    /// Starts null, and the getter never allocates, so callers must assign a list before adding
    /// names. The setter keeps the caller's own List instance, so later edits to it show up here.
    /// </summary>
    private List<string> fileNamesField;

    private string databaseNameField;

    public bool databaseNameFieldSpecified;

    [XmlElement("fileNames", Form=System.Xml.Schema.XmlSchemaForm.Unqualified), ListAttribute("String")]
    [ProtoMember(9633580)]
    public List<string> fileNames
    {
        get
        {
            return this.fileNamesField;
        }
        set
        {
            this.fileNamesField = value;
        }
    }

    [ProtoMember(10668710), XmlAttributeAttribute()]
    public string databaseName
    {
        get
        {
            return this.databaseNameField;
        }
        set
        {
            this.databaseNameField = value;
            this.databaseNameFieldSpecified = true;
        }
    }
}

/// <summary>
/// This ProtoClass value equals TagType.Tag_AttachDBMsg, just as AttachDB's equals Tag_AttachDB.
/// </summary>
[System.Serializable, ProtoContract, ProtoClass(571165406), XmlRootAttribute("SQLiDA_AttachDBMsg", Namespace = "", IsNullable = false)]
public class AttachDBMsg : ProcessingInfoBase
{
    private string instanceNameField;

    public bool instanceNameFieldSpecified;

    private List<AttachDB> databaseListField;
    
    [XmlAttributeAttribute()]
    [ProtoMember(340160)]
    public string instanceName
    {
        get
        {
            return this.instanceNameField;
        }
        set
        {
            this.instanceNameField = value;
            this.instanceNameFieldSpecified = true;
        }
    }

    [XmlElement("databaseList", Form=System.Xml.Schema.XmlSchemaForm.Unqualified), ListAttribute("SQLiDAMsg.AttachDB")]
    [ProtoMember(10617017)]
    public List<AttachDB> databaseList
    {
        get
        {
            return this.databaseListField;
        }
        set
        {
            this.databaseListField = value;
        }
    }
}

#pragma warning restore 1591
}
