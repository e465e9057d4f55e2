/*
 * Builds FrontPage RPC field strings and creates SharePoint list fields during a restore, and
 * reads feature switches from the registry. AddFieldToFPRPCRequest maps a SharePoint type name to
 * an RPC type code and appends one encoded entry to a StringBuilder the caller shares across
 * fields. AddFieldAsXml and IsNewField work directly on an SPList's field collection. The registry
 * switches read their values through getSPAgentRegistryValue, which picks an agent subkey by
 * m_bDMMode via openRegistryKey, and treat a parsed value above zero as on. Failures while
 * building or creating a field are logged and swallowed, not thrown.
 */
#region

using System;
using System.Collections;
using System.Reflection;
using System.Text;
using ManagedLogging;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.Win32;
using SPDocInterface;

#endregion

namespace SP2K3DocServer
{
    public partial class SPRestore : ISPRestore
    {
        #region Protected Methods

        /// <summary>
        /// Appends one field to the request as the encoded key, the type code and the value. For
        /// type "Number" and value "5", the appended text is the encoded key followed by ";IX|5;".
        /// A null key, type or value throws inside the try, so the failure is only logged and
        /// nothing is appended.
        /// </summary>
        protected void AddFieldToFPRPCRequest(ref StringBuilder request, string key, string type, string value)
        {
            try
            {
                const string sVal = "SW";
                const string sXMLType = "SW";
                var sKey = FPSEHandler.FPSEPublish.EncodeStringForFPRequest(SPEncode.HtmlDecode(key));
                // The pattern is the four literal characters backslash, r, backslash, n, which are
                // turned into a real CR LF pair before encoding.
                value = value.Replace("\\r\\n", "\r\n");

                // Matching is case-insensitive because of ToUpper. The "SW" and "TW" cases let
                // values that already carry an RPC type code pass through this mapping.
                switch (type.ToUpper())
                {
                    case "TEXT":
                    case "NOTE":
                    case "LOOKUP":
                    case "FILE":
                    case "URL":
                    case "MULTICHOICE":
                    case "CHOICE":
                    case "USER":
                    case "SW":
                        // Every text-like type is sent as the string code and has its value
                        // HTML-decoded and then RPC-encoded. Numbers and booleans keep their raw
                        // value.
                        type = sVal;
                        value = FPSEHandler.FPSEPublish.EncodeStringForFPRequest(SPEncode.HtmlDecode(value));
                        break;
                    case "NUMBER":
                        type = "IX";
                        break;
                    case "BOOLEAN":
                        type = "BR";
                        break;
                    case "TW":
                    case "DATETIME":
                        // Dates are converted to local time and written in round-trip "o" format;
                        // a value that cannot be parsed throws and the whole field is skipped and
                        // logged by the catch.
                        var time = Convert.ToDateTime(value).ToLocalTime();
                        value = time.ToString("o", format);
                        type = sXMLType;
                        break;
                    // Unknown types fall back to the string code, so an unrecognised type is still
                    // written rather than dropped.
                    default:
                        type = sVal;
                        value = FPSEHandler.FPSEPublish.EncodeStringForFPRequest(SPEncode.HtmlDecode(value));
                        break;
                }

                // Each field is written as key;type|value; and the key is appended only once the
                // type and value are ready, so a failure leaves no partial field in the request.
                request.Append(sKey + ";");
                request.Append(type);
                request.Append("|");
                request.Append(value);
                request.Append(";");
            }
            catch (Exception ex)
            {
                EvEventLogger.Instance.DebugLvl(1,
                                                EvEventLogger.Instance.GetMethodName(
                                                    MethodBase.GetCurrentMethod().ReflectedType.FullName,
                                                    MethodBase.GetCurrentMethod().Name),
                                                ex.ToString());
            }
        }

        protected virtual void UpdateLookupField(SPFieldLookup spLookup, Hashtable htCachedMetaData, int nField)
        {
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Adds a field to the list from an XML fragment and then sets its title and Required flag
        /// through the object model. WorkflowStatus fields are skipped. An Invalid type is not
        /// added and only goes to VerifyIfFieldExists.
        /// </summary>
        private void AddFieldAsXml(SPList list, string strInternalName,
                                   string strDisplayName, SPFieldType type,
                                   bool bRequired)
        {
            try
            {
                if (type.ToString() == "WorkflowStatus")
                {
                    return;
                }
                const string sXml = @"<Field Type=""{0}"" DisplayName=""{1}"" Name=""{2}"" Required=""{3}""/>";
                var sXmlFinal = String.Format(sXml, type.ToString(),
                                              strInternalName, strDisplayName, bRequired.ToString());

                // The built XML is escaped only when the XML-modification switch held in
                // m_bIsEnableXmlModification is on.
                if (m_bIsEnableXmlModification)
                {
                    sXmlFinal = EscapeXMLData(sXmlFinal);
                }
                if (type == SPFieldType.Invalid)
                {
                    VerifyIfFieldExists(ref list, strInternalName, strDisplayName);
                }
                else
                {
                    // AddFieldAsXml returns the new field's internal name, which is then used to
                    // fetch the field for the follow-up update.
                    var strID = list.Fields.AddFieldAsXml(sXmlFinal);
                    var field = list.Fields.GetField(strID);
                    field.Title = strDisplayName; // getfield does not return by display name
                    field.Required = bRequired; // in case of restoring required field
                    field.Update();
                }
            }
            catch (Exception ex)
            {
                EvEventLogger.Instance.DebugLvl(1,
                                                EvEventLogger.Instance.GetMethodName(
                                                    MethodBase.GetCurrentMethod().ReflectedType.FullName,
                                                    MethodBase.GetCurrentMethod().Name),
                                                ex.ToString());
            }
        }

        /// <summary>
        /// Reads bEnableUpdateOfDefaultUserFields, which defaults to "0" (off). A non-numeric
        /// registry value makes int.Parse throw out of this method, because nothing here catches
        /// it.
        /// </summary>
        private bool IsEnableUpdateOfDefaultUserFields()
        {
            var nDefaultVal = 0;
            var value = getSPAgentRegistryValue("bEnableUpdateOfDefaultUserFields",
                                                nDefaultVal.ToString());
            EvEventLogger.Instance.DebugLvl(3,
                                            EvEventLogger.Instance.GetMethodName(
                                                MethodBase.GetCurrentMethod().ReflectedType.FullName,
                                                MethodBase.GetCurrentMethod().Name),
                                            "Enable Update Of Default User Fields: " +
                                            (int.Parse(value) > 0));

            return
                (int.Parse(value) > 0);
        }

        /// <summary>
        /// Returns true as soon as the SharePointDM subkey exists, without reading any value.
        /// Otherwise it uses dwUseOmApi from the agent subkey, which defaults to off.
        /// </summary>
        private bool IsUseOMAPI()
        {
            var nDefaultVal = 0;
            if (openRegistryKey("SharePointDM") != null) return true;
            var value = getSPAgentRegistryValue("dwUseOmApi",
                                                nDefaultVal.ToString());
            EvEventLogger.Instance.DebugLvl(3,
                                            EvEventLogger.Instance.GetMethodName(
                                                MethodBase.GetCurrentMethod().ReflectedType.FullName,
                                                MethodBase.GetCurrentMethod().Name),
                                            "Using Object Model Approach: " +
                                            (int.Parse(value) > 0));
            return
                (int.Parse(value) > 0);
        }


        /// <summary>
        /// Reads dwEnableXmlModification, which defaults to off. Its result decides whether
        /// AddFieldAsXml escapes its XML.
        /// </summary>
        private bool IsEnableXmlModification()
        {
            var nDefaultVal = 0;
            var value = getSPAgentRegistryValue("dwEnableXmlModification",
                                                nDefaultVal.ToString());
            EvEventLogger.Instance.Debug(3,
                                         EvEventLogger.Instance.GetMethodName(
                                             MethodBase.GetCurrentMethod().ReflectedType.FullName,
                                             MethodBase.GetCurrentMethod().Name),
                                         "Enable wait for xml modification: " +
                                         (int.Parse(value) > 0));

            return
                (int.Parse(value) > 0);
        }

        /// <summary>
        /// Reads dwEnableListItemTitleCheck, which defaults to off, and logs nothing. A non-numeric
        /// value throws from int.Parse.
        /// </summary>
        protected bool IsEnableListItemTitleCheck()
        {
            var nDefaultVal = 0;
            var value = int.Parse(getSPAgentRegistryValue("dwEnableListItemTitleCheck",
                                                nDefaultVal.ToString()));

            return
              (value > 0);
        }

        /// <summary>
        /// Opens a subkey of the instance's key under HKLM for reading, or the instance key itself
        /// when the key is empty. It returns null when the key is missing or opening it throws.
        /// Callers own the returned key.
        /// </summary>
        private RegistryKey openRegistryKey(string key)
        {
            var reg =
               "SOFTWARE\\PelveVel Systems\\Galaxy\\" + m_sInstance;
            if (key.Length > 0)
            {
                reg += "\\";
                reg += key;
            }
            RegistryKey regKey;
            try
            {
                regKey = Registry.LocalMachine.OpenSubKey(reg);
            }
            catch
            {
                regKey = null;
            }
            return regKey;
        }

        /// <summary>
        /// m_bDMMode chooses which agent subkey holds the settings. The default is returned when
        /// that subkey or the entry is missing, and the value is always handed back as a string.
        /// </summary>
        private string getSPAgentRegistryValue(string entry, string defaultValue)
        {
            RegistryKey key;
            if (m_bDMMode)
                key = openRegistryKey("SharePointDM");
            else
                key = openRegistryKey("MSSharepointDocAgent");
            var value = defaultValue;
            if (key != null)
            {
                // The default is passed to GetValue as well, so a missing entry yields it. The key
                // is closed only on this path, because the other path opened nothing.
                value =
                    key.GetValue(entry, defaultValue).ToString();
                key.Close();
            }

            return value;
        }

        /// <summary>
        /// A field counts as existing only when both its title and its internal name match. A match
        /// on just one of them, or an empty field collection, reports the field as new.
        /// </summary>
        protected virtual bool IsNewField(SPList list, string strDisplayName,
                                          string strInternalName)
        {
            foreach (SPField field in list.Fields)
            {
                if (field.Title == strDisplayName &&
                    field.InternalName == strInternalName)
                {
                    return false;
                }
            }
            return true;
        }

        #endregion

        /// <summary>
        /// Overload for callers without a document key, which forwards an empty docKey to the full
        /// AddListMetaData.
        /// </summary>
        private int AddListMetaData(ref string errExceptionMsg, SPList list, Hashtable htCachedMetaData, int listType)
        {
            string docKey = "";
            return AddListMetaData(ref errExceptionMsg, list, htCachedMetaData, listType, docKey);
        }
    }
}
