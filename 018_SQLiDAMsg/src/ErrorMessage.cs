/*
 * Defines a data-only error record carrying an integer code, a text message and four reserved
 * values, all declared as XML attributes of a root element named SQLiDA_ErrorMessage. Each
 * property keeps its value in a private backing field next to a public bool flag. The setter
 * stores the value and raises that flag, so a reader can tell a property that was assigned from
 * one that was never touched. The class adds no logic of its own beyond what it inherits from
 * ProcessingInfoBase.
 */
using System;
using System.Xml.Serialization;
using XmlManagedMsg;

namespace SQLiDAMsg
{
#pragma warning disable 1591

/// <summary>
/// The ProtoClass number here equals TagType.Tag_ErrorMessage, so the two must be changed together.
/// </summary>
[System.Serializable, ProtoContract, ProtoClass(579027199), XmlRootAttribute("SQLiDA_ErrorMessage", Namespace = "", IsNullable = false)]
public class ErrorMessage : ProcessingInfoBase
{
    private string reservedOption1Field;

    /// <summary>
    /// Any assignment to reservedOption1 raises this flag, including an assignment of null. Nothing
    /// in this class lowers it again, so only direct code on the public field can clear it.
    /// </summary>
    public bool reservedOption1FieldSpecified;

    private string messageField;

    public bool messageFieldSpecified;

    private string reservedOption2Field;

    public bool reservedOption2FieldSpecified;

    private int reservedOption3Field;

    public bool reservedOption3FieldSpecified;

    private int reservedOption4Field;

    public bool reservedOption4FieldSpecified;

    private int errorCodeField;

    public bool errorCodeFieldSpecified;

    [XmlAttributeAttribute()]
    [ProtoMember(9319956)]
    public string reservedOption1
    {
        get
        {
            return this.reservedOption1Field;
        }
        set
        {
            this.reservedOption1Field = value;
            this.reservedOption1FieldSpecified = true;
        }
    }

    [ProtoMember(15400967), XmlAttributeAttribute()]
    public string message
    {
        get
        {
            return this.messageField;
        }
        set
        {
            this.messageField = value;
            this.messageFieldSpecified = true;
        }
    }

    [ProtoMember(9319957), XmlAttributeAttribute()]
    public string reservedOption2
    {
        get
        {
            return this.reservedOption2Field;
        }
        set
        {
            this.reservedOption2Field = value;
            this.reservedOption2FieldSpecified = true;
        }
    }

    [ProtoMember(9319958), XmlAttributeAttribute()]
    public int reservedOption3
    {
        get
        {
            return this.reservedOption3Field;
        }
        set
        {
            this.reservedOption3Field = value;
            this.reservedOption3FieldSpecified = true;
        }
    }

    [ProtoMember(9319959), XmlAttributeAttribute()]
    public int reservedOption4
    {
        get
        {
            return this.reservedOption4Field;
        }
        set
        {
            this.reservedOption4Field = value;
            this.reservedOption4FieldSpecified = true;
        }
    }

    /// <summary>
    /// Because an int defaults to 0, errorCodeFieldSpecified is the only way to tell an explicit
    /// code of 0 from one that was never set. The same holds for reservedOption3 and
    /// reservedOption4.
    /// </summary>
    [ProtoMember(10268693), XmlAttributeAttribute()]
    public int errorCode
    {
        get
        {
            return this.errorCodeField;
        }
        set
        {
            this.errorCodeField = value;
            this.errorCodeFieldSpecified = true;
        }
    }
}

#pragma warning restore 1591
}
