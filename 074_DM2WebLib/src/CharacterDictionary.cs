/*
 * Escapes text for XML in two ways. The constructor runs the original string through XmlTextWriter
 * as an attribute value and keeps the escaped result, which is exposed by EncodedString. The
 * static helpers use a lazily built map from each of 32 ASCII punctuation codes to a decimal
 * character reference. They either substitute that reference or a caller-chosen character for each
 * mapped character.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;

namespace DM2WebLib
{
  public class CharacterDictionary
  {
    public string EncodedString
    {
      get { return _encodedString; }
    }
    //Need these here for processing
    private string _originalString;
    private string _encodedString;

    //Need these here for functions
    private const string SINGLEELEMENTNAME = "SingleElement";
    private const string SINGLEATTRIBUTENAME = "SingleAttribute";
    private const string ENTITYREFERENCEFORMAT = "&#{0};";

    private static System.Collections.Generic.IDictionary<int, string>  ENCODEMAP;
    /// <summary>
    /// Lists the 32 printable ASCII punctuation characters. Letters, digits and space are absent,
    /// so they pass through the static helpers unchanged. Each code must appear only once, because
    /// Dictionary.Add in GetXMLEncoding throws on a duplicate.
    /// </summary>
    private static int[] UNICODECHARACTERCODES = new int[] { Convert.ToInt32('!'),
                                        Convert.ToInt32('"'),
                                        Convert.ToInt32('#'),
                                        Convert.ToInt32('$'),                                        
                                        Convert.ToInt32('%'),
                                        Convert.ToInt32('&'),
                                        Convert.ToInt32('\''),
                                        Convert.ToInt32('('),
                                        Convert.ToInt32(')'),
                                        Convert.ToInt32('*'),
                                        Convert.ToInt32('+'),
                                        Convert.ToInt32(','),
                                        Convert.ToInt32('-'),
                                        Convert.ToInt32('.'),
                                        Convert.ToInt32('/'),
                                        Convert.ToInt32(':'),
                                        Convert.ToInt32(';'),
                                        Convert.ToInt32('<'),
                                        Convert.ToInt32('='),
                                        Convert.ToInt32('>'),
                                        Convert.ToInt32('?'),
                                        Convert.ToInt32('@'),
                                        Convert.ToInt32('['),
                                        Convert.ToInt32('\\'),
                                        Convert.ToInt32(']'),
                                        Convert.ToInt32('^'),
                                        Convert.ToInt32('_'),
                                        Convert.ToInt32('`'),
                                        Convert.ToInt32('{'),
                                        Convert.ToInt32('|'),
                                        Convert.ToInt32('}'),
                                        Convert.ToInt32('~')

                                      };

    //&#8217; Right single quote
    private static string[] XMLCHARACTERS = new string[] { "&#8217;" };



    public CharacterDictionary(string origStr)
    {
      _originalString = origStr;
      _encodedString = GetXMLWriterEncodedString(_originalString);
    }

    public static string GetXMLEncoding(int key)
    {
      // The map is built on the first call and reused afterwards by every static helper.
      if (ENCODEMAP == null)
      {
        ENCODEMAP = new Dictionary<int, string>();
        foreach (int c in UNICODECHARACTERCODES)
        {
          // Entry is "&#" plus the decimal code and a closing semicolon, e.g. '!' gives "&#33;".
          ENCODEMAP.Add(c, String.Format(ENTITYREFERENCEFORMAT, c.ToString()));
        }
      }
      string ret;
      // Returns null for any code not in the map; for example, key 65 ('A') gives null. Callers
      // treat null as "leave the character unchanged".
      if (ENCODEMAP.TryGetValue(key, out ret))
      {
        return ret;
      }
      else
      {
        return (null);
      }
    }
    
    
    
    
    private string GetXMLWriterEncodedString(string inString)
    {
      MemoryStream ms = new MemoryStream();
      // Writing the string as an attribute value lets XmlTextWriter apply its own escaping, which
      // includes turning embedded double quotes into entities. That leaves the two delimiting
      // quotes as the only literal quote characters in the output.
      XmlTextWriter writer = new XmlTextWriter(ms, UnicodeEncoding.UTF8);
      writer.WriteStartElement(SINGLEELEMENTNAME);
      writer.WriteAttributeString(SINGLEATTRIBUTENAME, inString);
      writer.WriteEndElement();
      writer.Flush();
      // Rewinds the memory stream so the reader starts at the beginning of what was written.
      ms.Seek(0, SeekOrigin.Begin);
      StreamReader sr = new StreamReader(ms, System.Text.Encoding.UTF8);
      string str = sr.ReadToEnd();
      int firstIndexOfQuotes = str.IndexOf('"');
      int lastIndexOfQuotes = str.LastIndexOf('"');
      // For input a<b the output is <SingleElement SingleAttribute="a&lt;b" />, so this returns
      // a&lt;b.
      StringBuilder sb = new StringBuilder(str, firstIndexOfQuotes + 1, lastIndexOfQuotes - firstIndexOfQuotes - 1, lastIndexOfQuotes - firstIndexOfQuotes);
      return sb.ToString();
    }

    public static string EncodeSpecialUnicodeCharacters(string inString)
    {
      StringBuilder buffer = new StringBuilder();
      string encodedValue = null;      
      // Each char converts implicitly to its int code for the lookup. A null inString throws
      // NullReferenceException at inString.Length.
      for (int i = 0; i < inString.Length; i++)
      {
          if ((encodedValue = GetXMLEncoding(inString[i])) == null)
          {
            buffer.Append(inString[i]);
          }
          else
          {
            // Example: for "a&b" the '&' (code 38) is swapped, giving "a&#38;b".
            buffer.Append(encodedValue);
          }
        }
      return buffer.ToString();
    }


    private string ConvertNonAsciiToEntityReferences(string inString)
    {
      StringBuilder encodedString = new StringBuilder();
      int intVal;
      // Iterates UTF-16 code units, so a character outside the Basic Multilingual Plane becomes
      // two references, one per surrogate half.
      foreach (char currChar in inString)
      {
        if ((intVal = Convert.ToInt32(currChar)) > 127)
        {
          // Characters above 127 become decimal references, e.g. 'é' becomes "&#233;".
          encodedString.Append(String.Format(ENTITYREFERENCEFORMAT, intVal.ToString()));
        }
        else
        {
          encodedString.Append(currChar);
        }
      }
      return encodedString.ToString();
    }

    public static string ReplaceSpecialUnicodeCharacters(string inString, char replaceChar)
    {
      StringBuilder buffer = new StringBuilder();
      for (int i = 0; i < inString.Length; i++)
      {
        // Uses the same lookup as EncodeSpecialUnicodeCharacters, but each mapped character is
        // replaced by replaceChar; for example, ("a&b", '_') gives "a_b".
        if (GetXMLEncoding(inString[i]) == null)
        {
          buffer.Append(inString[i]);
        }
        else
        {
          buffer.Append(replaceChar);
        }
      }
      return buffer.ToString();
    }
  }
}
