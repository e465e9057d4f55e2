/*
 * Turns a message object into an XML string. encode opens the root element through WriteObject,
 * which walks the class's members twice: first for attributes, because XmlWriter needs them before
 * any content, then for text and child elements. WriteValue recurses into nested objects.
 * EncodeInvalidXMLChar prepares strings for both of these writers.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;

namespace XmlManagedMsg
{
    /// <summary>
    /// Writes a message object as the XML its attributes describe (see MsgType), with no XML
    /// declaration. XMLDecoder.ReadXml reads it back into an equal object.
    /// </summary>
    public class XMLEncoder
    {
        public static string encode(object msg)
        {
            StringBuilder sb = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.OmitXmlDeclaration = true;
            // Entitize writes newlines in text as character references, so they come back
            // unchanged instead of being normalised when parsed.
            settings.NewLineHandling = NewLineHandling.Entitize;
            // Disposing the writer flushes it into sb, which must happen before sb is read below.
            using (XmlWriter w = XmlWriter.Create(new StringWriter(sb), settings))
            {
                WriteObject(w, MsgType.RootName(msg.GetType()), msg);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Makes a string safe for XML: each character that XML 1.0 cannot hold, and each '&amp;'
        /// that starts "&amp;#x", becomes "&amp;#xHEX;". decodeInvalidXMLChars undoes it.
        /// </summary>
        public static string EncodeInvalidXMLChar(string value)
        {
            if (value == null) return null;
            StringBuilder sb = new StringBuilder(value.Length);
            for (int i = 0; i < value.Length; i++)
            {
                char c = value[i];
                // A valid surrogate pair is copied whole, while a lone surrogate fails IsXmlChar
                // and gets escaped.
                bool pair = char.IsHighSurrogate(c) && i + 1 < value.Length && char.IsLowSurrogate(value[i + 1]);
                if (pair)
                {
                    sb.Append(c).Append(value[++i]);
                }
                else if ((c == '&' && string.CompareOrdinal(value, i, "&#x", 0, 3) == 0) || !XmlConvert.IsXmlChar(c))
                {
                    sb.Append("&#x").Append(((int)c).ToString("X")).Append(';');
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        private static void WriteObject(XmlWriter w, string name, object obj)
        {
            w.WriteStartElement(name);
            foreach (PropertyInfo p in MsgType.Members(obj.GetType()))
            {
                string pname;
                object v = p.GetValue(obj, null);
                if (v == null || MsgType.KindOf(p, out pname) != MsgType.Kind.Attribute || !MsgType.IsSpecified(obj, p)) continue;
                w.WriteAttributeString(pname, MsgType.ToText(v));
            }
            foreach (PropertyInfo p in MsgType.Members(obj.GetType()))
            {
                string pname;
                object v = p.GetValue(obj, null);
                MsgType.Kind kind = MsgType.KindOf(p, out pname);
                if (v == null || kind == MsgType.Kind.Attribute || !MsgType.IsSpecified(obj, p)) continue;
                // Text goes straight into the current element. A list writes one element per item
                // under the same name, so an empty list writes nothing and the decoder leaves that
                // property unset.
                if (kind == MsgType.Kind.Text)
                    w.WriteString(MsgType.ToText(v));
                else if (MsgType.IsList(p.PropertyType))
                    foreach (object item in (IList)v) WriteValue(w, pname, item);
                else
                    WriteValue(w, pname, v);
            }
            w.WriteEndElement();
        }

        private static void WriteValue(XmlWriter w, string name, object v)
        {
            if (v == null) return;
            // Uses the value's runtime type, not the property's declared type.
            if (MsgType.IsSimple(v.GetType()))
                w.WriteElementString(name, MsgType.ToText(v));
            else
                WriteObject(w, name, v);
        }
    }
}
