using System;

namespace XmlManagedMsg
{
    /// <summary>
    /// Tag number of a message class. The TagType enum of a message namespace holds the same
    /// numbers, and XMLDecoder.getTagType hands it back for a document of that class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class ProtoClassAttribute : Attribute
    {
        public long tag;

        public ProtoClassAttribute(long tag)
        {
            this.tag = tag;
        }
    }

    /// <summary>Marks a class as a tagged message.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class ProtoContractAttribute : Attribute
    {
    }

    /// <summary>Tag number of a member, unique within its class.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class ProtoMemberAttribute : Attribute
    {
        public long tag;

        public ProtoMemberAttribute(long tag)
        {
            this.tag = tag;
        }
    }

    /// <summary>
    /// Names the item type of a list member ("SQLiDAMsg.DBFile", or "String" for a System type).
    /// The decoder creates the items as this type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class ListAttribute : Attribute
    {
        public string type;

        public ListAttribute(string type)
        {
            this.type = type;
        }
    }

    /// <summary>Display name of a member; it does not change the XML.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class TextAttribute : Attribute
    {
        public string text;
    }

    /// <summary>Base of the message classes.</summary>
    [Serializable]
    public class ProcessingInfoBase
    {
    }
}
