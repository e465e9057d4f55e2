/*
 * Exposes helpers to SQL Server as CLR user-defined functions, each a thin static wrapper. Two
 * pass XML strings to a fresh XmlMapping8oTo9o. One turns a text flag into a bool for
 * OwnerFieldPopulation.getOwnerField. Two pass non-blank text to XMLDecoder or XMLEncoder.
 */
using System;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using Microsoft.SqlServer.Server;
using System.Linq;
using System.Xml.Serialization;

namespace Pelvevel.Utils
{
    public class UserDefinedFunctions 
    {
        [Microsoft.SqlServer.Server.SqlFunction]
        public static string  ConvertLegalHoldMetaDataXMLTo900XML(string oldLHMetaDataXML)
      {
          // A new mapper is built on every call, so calls never share the intermediate objects the
          // mapper keeps in its instance fields.
          XmlMapping8oTo9o map = new XmlMapping8oTo9o();
          return map.Map8oXmlTo9oXml(oldLHMetaDataXML);
      }

        [Microsoft.SqlServer.Server.SqlFunction]
        public static string ConvertResultItemXMLTo900XML(string ResultItemID,string oldResultItemXML)
        {
            XmlMapping8oTo9o map = new XmlMapping8oTo9o();
            return map.MapOldResultItemToNewGResultItem(ResultItemID,oldResultItemXML);
        }
        
        /// <summary>
        /// Function to Populate Owner filed(new) from the old fields.
        /// </summary>
        /// <param name="fromField"></param>
        /// <param name="lnks"></param>
        /// <param name="filePath"></param>
        /// <param name="getMailOwnerStr"></param>
        /// <returns></returns>
        [Microsoft.SqlServer.Server.SqlFunction]
        public static string GetOwnerField(string fromField, string lnks, string filePath, string getMailOwnerStr)
        {
            string result = string.Empty;
            bool getMailOwner = false;

            // bool.TryParse accepts "true" or "false" in any letter case. Any other text,
            // including null, leaves getMailOwner false, so the file-owner path is taken.
            bool.TryParse(getMailOwnerStr, out getMailOwner);
            result = OwnerFieldPopulation.getOwnerField(fromField, lnks, filePath, getMailOwner);

            return result;
        }

        [Microsoft.SqlServer.Server.SqlFunction]
        public static string DecodeInvalidXMLCharsHelper(string value)
        {
            string result = string.Empty;
            // Null, empty or whitespace-only input returns an empty string without calling the
            // decoder.
            if (value != null && value.Trim().Length > 0)
            {
                result = XmlManagedMsg.XMLDecoder.decodeInvalidXMLChars(value);
            }

            return result;
        }
        [Microsoft.SqlServer.Server.SqlFunction]
        public static string EncodeInvalidXMLCharsHelper(string value)
        {
            // Follows the same blank-input rule as the decoder helper: whitespace-only input gives
            // an empty string, not null.
            string result = string.Empty;
            if (value != null && value.Trim().Length > 0)
            {
                result = XmlManagedMsg.XMLEncoder.EncodeInvalidXMLChar(value);
            }

            return result;
        }
    }


}
