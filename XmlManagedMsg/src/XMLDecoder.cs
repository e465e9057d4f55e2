using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Xml;

namespace XmlManagedMsg
{
    /// <summary>
    /// Reads the XML written by XMLEncoder (or sent by a peer in the same format) into a message
    /// object. Attributes and elements the class does not know are skipped.
    /// </summary>
    public class XMLDecoder
    {
        /// <summary>
        /// Fills obj from xml and returns it. Returns null when the document is malformed, its root
        /// is not obj's message, or a value does not fit its member.
        /// </summary>
        public static object ReadXml(string xml, object obj)
        {
            return ReadXml(xml, obj, null, null);
        }

        /// <summary>
        /// As ReadXml(xml, obj); when obj is null, the object is created as the class of the
        /// namespace and assembly given whose root element is the document's root.
        /// </summary>
        public static object ReadXml(string xml, object obj, string namespaceName, string assemblyName)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.PreserveWhitespace = true;
                doc.LoadXml(xml);
                XmlElement root = doc.DocumentElement;
                if (obj == null)
                {
                    Type t = MsgType.FindType(root.Name, namespaceName, assemblyName);
                    if (t == null) return null;
                    obj = Activator.CreateInstance(t);
                }
                else if (root.Name != MsgType.RootName(obj.GetType()))
                {
                    return null;
                }
                ReadObject(root, obj);
                return obj;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The tag of the document's message class (its TagType member where the class's namespace
        /// has one, else the ProtoClass number), or null when the root names no known message.
        /// </summary>
        public static object getTagType(string xml)
        {
            try
            {
                XmlReader r = XmlReader.Create(new StringReader(xml));
                r.MoveToContent();
                Type t = MsgType.FindType(r.Name, null, null);
                ProtoClassAttribute pc = t == null ? null : (ProtoClassAttribute)Attribute.GetCustomAttribute(t, typeof(ProtoClassAttribute));
                if (pc == null) return null;
                Type tags = t.Assembly.GetType(t.Namespace + ".TagType");
                object tag = (tags != null && tags.IsEnum) ? Enum.ToObject(tags, pc.tag) : null;
                return (tag != null && Enum.IsDefined(tags, tag)) ? tag : pc.tag;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>Undoes XMLEncoder.EncodeInvalidXMLChar: each "&amp;#xHEX;" becomes its character.</summary>
        public static string decodeInvalidXMLChars(string value)
        {
            if (value == null || value.IndexOf("&#x", StringComparison.Ordinal) < 0) return value;
            System.Text.StringBuilder sb = new System.Text.StringBuilder(value.Length);
            int i = 0;
            while (i < value.Length)
            {
                int end = string.CompareOrdinal(value, i, "&#x", 0, 3) == 0 ? value.IndexOf(';', i + 3) : -1;
                int code;
                if (end > i + 3 && end - i <= 7 && int.TryParse(value.Substring(i + 3, end - i - 3), System.Globalization.NumberStyles.AllowHexSpecifier, null, out code))
                {
                    sb.Append((char)code);
                    i = end + 1;
                }
                else
                {
                    sb.Append(value[i++]);
                }
            }
            return sb.ToString();
        }

        private static void ReadObject(XmlElement e, object obj)
        {
            foreach (PropertyInfo p in MsgType.Members(obj.GetType()))
            {
                string name;
                MsgType.Kind kind = MsgType.KindOf(p, out name);
                if (kind == MsgType.Kind.Attribute)
                {
                    XmlAttribute a = e.GetAttributeNode(name);
                    if (a != null) p.SetValue(obj, MsgType.FromText(a.Value, p.PropertyType), null);
                }
                else if (kind == MsgType.Kind.Text)
                {
                    if (e.HasChildNodes) p.SetValue(obj, MsgType.FromText(e.InnerText, p.PropertyType), null);
                }
                else if (MsgType.IsList(p.PropertyType))
                {
                    Type itemType = MsgType.ItemType(p);
                    IList list = null;
                    foreach (XmlNode child in e.ChildNodes)
                    {
                        if (child.NodeType != XmlNodeType.Element || child.Name != name) continue;
                        if (list == null) list = (IList)Activator.CreateInstance(p.PropertyType);
                        list.Add(ReadValue((XmlElement)child, itemType));
                    }
                    if (list != null) p.SetValue(obj, list, null);
                }
                else
                {
                    XmlElement child = e[name];
                    if (child != null) p.SetValue(obj, ReadValue(child, p.PropertyType), null);
                }
            }
        }

        private static object ReadValue(XmlElement e, Type t)
        {
            if (MsgType.IsSimple(t)) return MsgType.FromText(e.InnerText, t);
            object obj = Activator.CreateInstance(t);
            ReadObject(e, obj);
            return obj;
        }
    }
}
