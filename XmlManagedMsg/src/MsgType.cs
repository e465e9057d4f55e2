/*
 * Supplies the shared reflection rules that XMLEncoder and XMLDecoder both use, so that a class is
 * written and read under the same names. Both sides list a class's properties with Members and
 * sort each one with KindOf, which also gives its XML name. IsList, ItemType and IsSimple decide
 * whether a value is repeated, nested or written as text. ToText and FromText convert scalar
 * values in both directions. FindType runs the other way and maps a root element name back to a
 * class when the decoder has no object to fill.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;

namespace XmlManagedMsg
{
    /// <summary>
    /// How a message class maps to XML, read from its System.Xml.Serialization attributes: the
    /// root element is the XmlRoot name (else the class name); an XmlAttribute property is an
    /// attribute, an XmlText property the element text, any other property a child element (the
    /// XmlElement name, else the property name), repeated once per item for a list. A property whose
    /// "...FieldSpecified" or "...Specified" flag is false is not written.
    /// </summary>
    internal static class MsgType
    {
        /// <summary>
        /// KindOf checks these kinds in a fixed order: an XmlAttribute marker wins over XmlText,
        /// and anything with neither marker is an Element.
        /// </summary>
        internal enum Kind { Attribute, Text, Element }

        /// <summary>
        /// For example, a class Order marked [XmlRoot("order")] gives "order", while [XmlRoot] with
        /// no name leaves ElementName empty and gives "Order".
        /// </summary>
        internal static string RootName(Type t)
        {
            XmlRootAttribute root = (XmlRootAttribute)Attribute.GetCustomAttribute(t, typeof(XmlRootAttribute));
            return (root != null && !string.IsNullOrEmpty(root.ElementName)) ? root.ElementName : t.Name;
        }

        /// <summary>
        /// Fields never take part, only properties. The output order follows whatever order
        /// GetProperties returns.
        /// </summary>
        internal static IEnumerable<PropertyInfo> Members(Type t)
        {
            foreach (PropertyInfo p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // A property must be both readable and writable, because the encoder reads it and
                // the decoder sets it; indexers and XmlIgnore properties are left out.
                if (p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && !p.IsDefined(typeof(XmlIgnoreAttribute), true))
                    yield return p;
            }
        }

        /// <summary>
        /// For Text, name keeps the property name, which neither the encoder nor the decoder uses
        /// for that kind.
        /// </summary>
        internal static Kind KindOf(PropertyInfo p, out string name)
        {
            name = p.Name;
            XmlAttributeAttribute a = (XmlAttributeAttribute)Attribute.GetCustomAttribute(p, typeof(XmlAttributeAttribute));
            if (a != null)
            {
                if (!string.IsNullOrEmpty(a.AttributeName)) name = a.AttributeName;
                return Kind.Attribute;
            }
            if (p.IsDefined(typeof(XmlTextAttribute), true))
                return Kind.Text;
            XmlElementAttribute e = (XmlElementAttribute)Attribute.GetCustomAttribute(p, typeof(XmlElementAttribute));
            // An XmlElement with no ElementName keeps the property name, just as no attribute
            // does.
            if (e != null && !string.IsNullOrEmpty(e.ElementName)) name = e.ElementName;
            return Kind.Element;
        }

        /// <summary>
        /// For each flag name, "FieldSpecified" before "Specified", a public bool field is checked
        /// before a bool property, and the first one found decides. A missing or non-bool flag
        /// counts as specified. Example: Count with a public bool CountSpecified = false is
        /// skipped.
        /// </summary>
        internal static bool IsSpecified(object obj, PropertyInfo p)
        {
            Type t = obj.GetType();
            foreach (string flag in new string[] { p.Name + "FieldSpecified", p.Name + "Specified" })
            {
                FieldInfo f = t.GetField(flag, BindingFlags.Public | BindingFlags.Instance);
                if (f != null && f.FieldType == typeof(bool)) return (bool)f.GetValue(obj);
                PropertyInfo fp = t.GetProperty(flag, BindingFlags.Public | BindingFlags.Instance);
                if (fp != null && fp.PropertyType == typeof(bool) && fp.CanRead) return (bool)fp.GetValue(obj, null);
            }
            return true;
        }

        internal static bool IsList(Type t)
        {
            // List<T> qualifies because it is generic and implements non-generic IList. Arrays are
            // not generic, so they never count as lists here.
            return t.IsGenericType && typeof(IList).IsAssignableFrom(t);
        }

        /// <summary>The ListAttribute type when it names one, else the list's generic argument.</summary>
        internal static Type ItemType(PropertyInfo p)
        {
            ListAttribute l = (ListAttribute)Attribute.GetCustomAttribute(p, typeof(ListAttribute));
            if (l != null && !string.IsNullOrEmpty(l.type))
            {
                // The name is looked up in the declaring class's assembly, then through
                // Type.GetType, then as a System type in the core library, so "Int32" ends as
                // System.Int32. If all three fail, the generic argument is used.
                Type named = p.DeclaringType.Assembly.GetType(l.type) ?? Type.GetType(l.type) ?? typeof(string).Assembly.GetType("System." + l.type);
                if (named != null) return named;
            }
            return p.PropertyType.GetGenericArguments()[0];
        }

        internal static bool IsSimple(Type t)
        {
            // Unwrapping makes int? count as simple, just as int does.
            t = Nullable.GetUnderlyingType(t) ?? t;
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime) || t == typeof(Guid) || t == typeof(byte[]);
        }

        internal static string ToText(object v)
        {
            // Strings first get their non-XML characters escaped. DateTime keeps its Kind, so a
            // UTC value ends in "Z", and double and float use XmlConvert forms such as "INF".
            // Everything else, enums included, goes through invariant-culture ToString.
            if (v is string) return XMLEncoder.EncodeInvalidXMLChar((string)v);
            if (v is bool) return XmlConvert.ToString((bool)v);
            if (v is byte[]) return Convert.ToBase64String((byte[])v);
            if (v is DateTime) return XmlConvert.ToString((DateTime)v, XmlDateTimeSerializationMode.RoundtripKind);
            if (v is double) return XmlConvert.ToString((double)v);
            if (v is float) return XmlConvert.ToString((float)v);
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Mirrors ToText for each type, after unwrapping Nullable. Enum.Parse ignores case. Text
        /// that does not parse throws, and ReadXml turns that into a null result.
        /// </summary>
        internal static object FromText(string s, Type t)
        {
            t = Nullable.GetUnderlyingType(t) ?? t;
            if (t == typeof(string)) return XMLDecoder.decodeInvalidXMLChars(s);
            if (t == typeof(bool)) return XmlConvert.ToBoolean(s);
            if (t == typeof(byte[])) return Convert.FromBase64String(s);
            if (t == typeof(DateTime)) return XmlConvert.ToDateTime(s, XmlDateTimeSerializationMode.RoundtripKind);
            if (t == typeof(double)) return XmlConvert.ToDouble(s);
            if (t == typeof(float)) return XmlConvert.ToSingle(s);
            if (t == typeof(Guid)) return new Guid(s);
            if (t.IsEnum) return Enum.Parse(t, s, true);
            return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The message class whose root element is rootName: looked for in the named assembly and
        /// namespace when they are given, else in every loaded assembly built on this library.
        /// </summary>
        internal static Type FindType(string rootName, string namespaceName, string assemblyName)
        {
            List<Assembly> assemblies = new List<Assembly>();
            // Assembly.Load throws for an unknown name, and the decoder's catch then yields null.
            if (!string.IsNullOrEmpty(assemblyName))
            {
                assemblies.Add(Assembly.Load(assemblyName));
            }
            else
            {
                string self = typeof(MsgType).Assembly.GetName().Name;
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    // An assembly is searched only if it references this library by simple name.
                    // This library does not reference itself, so its own types are never
                    // candidates.
                    if (a.IsDynamic) continue;
                    foreach (AssemblyName r in a.GetReferencedAssemblies())
                    {
                        if (r.Name == self) { assemblies.Add(a); break; }
                    }
                }
            }
            foreach (Assembly a in assemblies)
            {
                foreach (Type t in a.GetTypes())
                {
                    // XmlRoot must be declared on the class itself, not inherited. The first match
                    // wins, in the order GetAssemblies and GetTypes return them.
                    if (t.IsClass && !t.IsAbstract && (string.IsNullOrEmpty(namespaceName) || t.Namespace == namespaceName)
                        && t.IsDefined(typeof(XmlRootAttribute), false) && RootName(t) == rootName)
                        return t;
                }
            }
            return null;
        }
    }
}
