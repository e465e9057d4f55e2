/*
 * Restores a document's metadata and list columns on a SharePoint site during a restore job, and
 * reads the agent's on/off switches from the registry. addDocumentMetaData turns a hashtable of
 * cached backup properties into one semicolon-delimited FPSEPublish request. It writes the fixed
 * document properties first, then every Field_n entry through AddFieldToFPRPCRequest. It then
 * either uploads the file with that metadata or sets the metadata on a file already at the URL.
 * AddFieldAsXml creates list columns from a Field XML string, briefly changing the thread UI
 * culture and AllowUnsafeUpdates and restoring both in a finally block. The switch methods read
 * integer registry values through getSPAgentRegistryValue, which picks a subkey by DM mode and
 * opens it with openRegistryKey.
 */
using System;
using System.Text;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Web;
using System.Web.Configuration;

using Microsoft.Win32;
using System.DirectoryServices;

// sharepoint related dll
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebPartPages;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Security;

using SPDocInterface;
using SPSQLConnection;
using CvSQLLite3Connection;
using CVSqlLite;
using FPSEHandler;

namespace SP2K3DocServer
{
    public partial class SPRestore : ISPRestore
    {
        /// <summary>
        /// Returns 0 on success and -1 on any failure, with an exception's message in
        /// errExceptionMsg. The request holds name;type|value entries joined by ';'. For example, a
        /// title of Budget and an owner of Sales give vti_title;SW|Budget;Owner;SW|Sales once the
        /// trailing ';' is removed. fileData is only sent when m_bAddDocWithFPRPC is set.
        /// </summary>
        private int addDocumentMetaData(ref string errExceptionMsg, string destFileUrl, Hashtable htCachedMetaData, ref byte[] fileData)
        {
            try
            {
                string checkinComment = "";

                // Every built-in text property is sent with the SW type code; multiFieldType holds
                // the same code and is used for the picture library image date.
                string textFieldType = "SW";

                string multiFieldType = "SW";

                // Pattern used to rewrite the image date as a UTC-style string ending in Z.
                string dateFieldFormat = "yyyy-MM-ddTHH:mm:ssZ";

                AuthenticationMode authMode = AuthenticationMode.None;

                bool useSSL = false;

                bool useBasic = false;

                bool useNTLM = false;

                // The authentication settings found here are passed into fp.Initialize below, so
                // this call has to come first.
                GetAuthenticationMode(ref authMode, ref useNTLM, ref useSSL, ref useBasic, ref errExceptionMsg);

                FPSEPublish fp = new FPSEPublish();

                fp.Initialize(m_iAppTypeId, m_sAppName, m_sInstance, m_sBaseDirectory,
                              m_lJobID, m_iDebugLevel, m_sUserName, m_sPassword,
                              Convert.ToInt32(authMode), useNTLM, useSSL, useBasic);

                // A missing TotalFields entry casts to a null string, which Convert.ToInt32 turns
                // into 0, so no custom fields are read. A non-numeric value throws and the method
                // returns -1.
                int nTotalFields = Convert.ToInt32((string)(htCachedMetaData["TotalFields"]));

                StringBuilder sRequest = new StringBuilder();

                // Counts the built-in properties appended so far, which decides whether a ';' is
                // needed before the next one; it is later reused as the Field_n index.
                int nField = 0;

                // Build a FrontPage request to set the metadata
                string metaData;

                // add builtin docs properties
                metaData = (string)htCachedMetaData["vti_title"];

                // Empty or missing values are skipped. Each value is HTML-decoded from its cached
                // form and then encoded for the request.
                if (metaData != null && metaData.Length > 0)
                {
                    // add title
                    sRequest.Append("vti_title;" + textFieldType + "|");
                    sRequest.Append(EncodeStringForFPRequest(SPEncode.HtmlDecode(metaData)));
                    nField++;
                }

                metaData = (string)htCachedMetaData["SPSDescription"];

                if (metaData != null && metaData.Length > 0)
                {
                    // add description
                    if (nField > 0)
                    {
                        sRequest.Append(";");
                    }

                    sRequest.Append("SPSDescription;" + textFieldType + "|");
                    sRequest.Append(EncodeStringForFPRequest(SPEncode.HtmlDecode(metaData)));
                    nField++;
                }

                metaData = (string)htCachedMetaData["CheckinComment"];

                // The comment is kept separately for the upload call and is also sent as the
                // vti_sourcecontrolcheckincomment property.
                if (metaData != null && metaData.Length > 0)
                {
                    checkinComment = EncodeStringForFPRequest(SPEncode.HtmlDecode(metaData));

                    if (nField > 0)
                    {
                        sRequest.Append(";");
                    }

                    sRequest.Append("vti_sourcecontrolcheckincomment;" + textFieldType + "|");
                    sRequest.Append(EncodeStringForFPRequest(SPEncode.HtmlDecode(metaData)));
                    nField++;
                }

                metaData = (string)htCachedMetaData["Owner"];

                if (metaData != null && metaData.Length > 0)
                {
                    // add owner
                    if (nField > 0)
                    {
                        sRequest.Append(";");
                    }

                    sRequest.Append("Owner;" + textFieldType + "|");
                    sRequest.Append(EncodeStringForFPRequest(SPEncode.HtmlDecode(metaData)));
                    nField++;
                }

                metaData = (string)htCachedMetaData["Status"];

                if (metaData != null && metaData.Length > 0)
                {
                    // add Status
                    if (nField > 0)
                    {
                        sRequest.Append(";");
                    }

                    sRequest.Append("Status;" + textFieldType + "|");
                    sRequest.Append(EncodeStringForFPRequest(SPEncode.HtmlDecode(metaData)));
                    nField++;
                }

                // Add Picture Library fields
                metaData = (string)htCachedMetaData["ParentListType"];

                // Image date, keywords and image description are restored only when the parent
                // list was a picture library; other lists ignore these keys even if they are
                // present.
                if (metaData != null && metaData == "Picture Library")
                {
                    metaData = (string)htCachedMetaData["vti_imgdate"];

                    if (metaData != null && metaData.Length > 0)
                    {
                        if (nField > 0)
                        {
                            sRequest.Append(";");
                        }

                        sRequest.Append("vti_imgdate;" + multiFieldType + "|");

                        DateTime dt;
                        // GetDateTime parses the stored value, and the result is reformatted with
                        // the class's format provider before encoding.
                        dt = GetDateTime(metaData, true);
                        //The date in backup data is ISO-8601 format with time zone "Z", which represent UTC.
                        metaData = dt.ToString(dateFieldFormat, format);
                        sRequest.Append(EncodeStringForFPRequest(SPEncode.HtmlDecode(metaData)));
                        nField++;
                    }


                    metaData = (string)htCachedMetaData["vti_keywords"];

                    if (metaData != null && metaData.Length > 0)
                    {
                        // add keywords
                        if (nField > 0)
                        {
                        	sRequest.Append(";");
                        }

                        sRequest.Append("vti_keywords;" + textFieldType + "|");
                        sRequest.Append(EncodeStringForFPRequest(SPEncode.HtmlDecode(metaData)));
                        nField++;
                    }

                    metaData = (string)htCachedMetaData["vti_description"];

                    if (metaData != null && metaData.Length > 0)
                    {
                        // add description
                        if (nField > 0)
                        {
                            sRequest.Append(";");
                        }

                        sRequest.Append("vti_description;" + textFieldType + "|");
                        sRequest.Append(EncodeStringForFPRequest(SPEncode.HtmlDecode(metaData)));
                        nField++;
                    }
                }

                // Closes the last built-in entry so that custom fields, which
                // AddFieldToFPRPCRequest starts with their name, stay separated. With no built-in
                // fields, the request starts directly with the first custom field.
                if (nField > 0)
                {
                    sRequest.Append(";");
                }

                // A one-character string built from a single ASCII byte separates a field's type
                // from its value in the two tables below; each field is split again with IndexOf
                // before it is written.
                byte[] bytes = new byte[1];

                bytes[0] = 18;

                Encoding encoding = Encoding.ASCII;

                char[] chars = new char[encoding.GetCharCount(bytes, 0, bytes.Length)];

                encoding.GetChars(bytes, 0, bytes.Length, chars, 0);

                string strChar = new string(chars);
                string key;
                string value;
                string type;

                // Then stick any other fields into the request, only use field name fields and not display names
                // So if there are multiple display names with the same field name (stsadm create list)
                // then they will all get the same value
                Hashtable htFPMetaInfo = new Hashtable();

                // Store the Field_x_Types here
                Hashtable htFileFieldTypes = new Hashtable();

                // For each index n below TotalFields, Field_n_Title gives the field name and
                // Field_n_Value its value; entries lacking either are skipped. A present
                // Field_n_FPRPC_Type puts the pair in htFPMetaInfo. Otherwise Field_n_Type,
                // falling back to Field_n_TypeAsString, puts it in htFileFieldTypes. A later index
                // with the same title overwrites an earlier one.
                for (nField = 0; nField < nTotalFields; nField++)
                {
                    key = "";
                    key = string.Format("Field_{0}_Title", nField);
                    value = (string)htCachedMetaData[key];
                    if (value != null)
                    {
                        key = string.Format("Field_{0}_Value", nField);
                        metaData = (string)htCachedMetaData[key];

                        if (metaData != null)
                        {
                            key = string.Format("Field_{0}_FPRPC_Type", nField);
                            type = (string)htCachedMetaData[key];

                            if (type != null)
                            {
                                // Stored as type, separator, value; for example, Text followed by
                                // the separator and Draft.
                                string fieldValueMapString = string.Format("{0}{1}{2}", type, strChar, metaData);
                                // For a DirectAccessBackup, a field titled wikifield in any letter
                                // case is left out of the typed table.
                                if (!(((string)htCachedMetaData["DirectAccessBackup"] == "True") &&
                                   (value.ToLower() == "wikifield")))
                                {
                                    htFPMetaInfo[value] = fieldValueMapString;
                                }
                            }
                            else
                            {
                                key = string.Format("Field_{0}_Type", nField);
                                type = (string)htCachedMetaData[key];

                                if (type == null)
                                {
                                    key = string.Format("Field_{0}_TypeAsString", nField);
                                    type = (string)htCachedMetaData[key];
                                }

                                if (type != null)
                                {
                                    string fieldValueMapString = string.Format("{0}{1}{2}", type, strChar, metaData);
                                    htFileFieldTypes[value] = fieldValueMapString;
                                }
                            }
                        }
                    }
                }

                // Writes each field from the second table once, using the typed entry instead when
                // the same name is in both tables. For example, Status found with both an FPRPC
                // type and a Type is written only with its FPRPC type.
                foreach (string sUpdatedDataFileKey in htFileFieldTypes.Keys)
                {
                    string sFieldType = "";
                    string sFieldValue = "";
                    string sFileFieldTypes = "";

                    // In case a field exists in both tables, we prefer the FrontPage RPC typed one
                    if (htFPMetaInfo.ContainsKey(sUpdatedDataFileKey))
                    {
                        sFileFieldTypes = (string)htFPMetaInfo[sUpdatedDataFileKey];
                    }
                    else
                    {
                        sFileFieldTypes = (string)htFileFieldTypes[sUpdatedDataFileKey];
                    }


                    // Splits at the first separator, so the value may itself contain it. Without a
                    // separator, type and value stay empty and the field is written as empty text.
                    int i = sFileFieldTypes.IndexOf(strChar);

                    if (i != -1)
                    {
                        sFieldType = sFileFieldTypes.Substring(0, i);
                        sFieldValue = sFileFieldTypes.Substring(i + 1);
                    }

                    AddFieldToFPRPCRequest(ref sRequest, sUpdatedDataFileKey, sFieldType, sFieldValue);
                }

                // Writes the typed fields not already covered by the loop above, so each name
                // appears at most once in the request.
                foreach (string sKey in htFPMetaInfo.Keys)
                {
                    string sFieldType = "";
                    string sFieldValue = "";
                    string sFPMetaInfo = "";

                    if (htFileFieldTypes.ContainsKey(sKey))
                    {
                        continue;
                    }

                    sFPMetaInfo = (string)htFPMetaInfo[sKey];

                    int i = sFPMetaInfo.IndexOf(strChar);

                    if (i != -1)
                    {
                        sFieldType = sFPMetaInfo.Substring(0, i);
                        sFieldValue = sFPMetaInfo.Substring(i + 1);
                    }

                    AddFieldToFPRPCRequest(ref sRequest, sKey, sFieldType, sFieldValue);
                }

                htFileFieldTypes.Clear();
                htFPMetaInfo.Clear();


                // Every appended entry ends with ';', so one trailing separator is dropped before
                // sending.
                if (sRequest.ToString().EndsWith(";"))
                {
                    sRequest.Remove(sRequest.ToString().Length - 1, 1);
                }

                // With m_bAddDocWithFPRPC, the file bytes, metadata and check-in comment go in one
                // upload; otherwise only the metadata is set on the file at destFileUrl. A false
                // result from either call becomes -1.
                if (m_bAddDocWithFPRPC)
                {
                    if (!fp.PutDocumentWithMigrationSematics(destFileUrl,
                                                         fileData,
                                                         sRequest.ToString(),
                                                         checkinComment))
                    {
                        return -1;
                    }
                }
                else if (!fp.SetDocsMetaInfo(destFileUrl, sRequest.ToString()))
                {
                    return -1;
                }
            }
            catch (Exception e)
            {
                errExceptionMsg = e.Message;
                return -1;
            }

            return 0;
        }

        // Helper method which adds a field to the sRequest string with a certain type against a certain field name
        protected void AddFieldToFPRPCRequest(ref StringBuilder request, string key, string type, string value)
        {
            // Appends one name;type|value; entry, mapping the backup type name case-insensitively
            // to a request type code. Text-like types and any unknown type become SW with an
            // encoded value. NUMBER becomes IX and BOOLEAN becomes BR, both with the value left
            // unencoded. TW and DATETIME become SW with a converted date. Exceptions are
            // swallowed, so one bad value does not stop the remaining fields.
            try
            {
                string textFieldType = "SW";
                string multiFieldType = "SW";

                // directly put in request
                string key2 = EncodeStringForFPRequest(SPEncode.HtmlDecode(key));
                // The field name is HTML-decoded and encoded the same way as text values before
                // the ';' that precedes its type.
                request.Append(key2 + ";");

                // Convert the value as well
                value = value.Replace("\\r\\n", "\r\n");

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
                        type = textFieldType;
                        // Encode text before appending here
                        value = EncodeStringForFPRequest(SPEncode.HtmlDecode(value));
                        break;
                    case "NUMBER":
                        type = "IX";
                        break;
                    case "BOOLEAN":
                        type = "BR";
                        break;
                    case "TW":
                    case "DATETIME":
                        DateTime dt;
                        // The value is parsed with Convert.ToDateTime, converted to local time and
                        // written in the round-trip "o" pattern, which keeps the UTC offset. An
                        // unparsable value throws and is swallowed by the catch.
                        dt = Convert.ToDateTime(value).ToLocalTime();
                        value = dt.ToString("o", format);
                        type = multiFieldType;
                        break;
                    default:
                        type = textFieldType;
                        // Encode text before appending here
                        value = EncodeStringForFPRequest(SPEncode.HtmlDecode(value));
                        break;
                }

                request.Append(type);
                request.Append("|");

                request.Append(value);
                request.Append(";");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Does nothing in this class and returns at once; a derived class can override it to
        /// update lookup columns.
        /// </summary>
        protected virtual void UpdateLookupField(SPFieldLookup spLookup,
                                                 Hashtable htCachedMetaData,
                                                 int nField)
        {
            return;
        }

        /// <summary>
        /// Adds a column to the list from a one-element Field XML string. WorkflowStatus columns
        /// are never added, and an Invalid type is only passed to VerifyIfFieldExists. Errors are
        /// logged at debug level 1 and not rethrown.
        /// </summary>
        private void AddFieldAsXml(SPList list, string strInternalName, string strDisplayName, SPFieldType type, bool bRequired)
        {
            try
            {
                if (type.ToString() == "WorkflowStatus")
                {
                    return;
                }

                string sXml = @"<Field Type=""{0}"" DisplayName=""{1}"" Name=""{2}"" Required=""{3}""/>";

                // The type name and Required are written with ToString, so Required appears as
                // True or False.
                sXml = string.Format(sXml, type.ToString(), strInternalName, strDisplayName, bRequired.ToString());

                // EscapeXMLData runs on the whole string only when the XML modification switch is
                // on.
                if (m_bIsEnableXmlModification == true)
                {
                    sXml = EscapeXMLData(sXml);
                }

                if (type == SPFieldType.Invalid)
                {
                    VerifyIfFieldExists(ref list, strInternalName, strDisplayName);
                }
                else
                {
                    // AddFieldAsXml returns the internal name the server assigned, which can
                    // differ from the requested one, so the field is fetched back by that name.
                    string strInternalNameOfAddedField = list.Fields.AddFieldAsXml(sXml);

                    SPField addedField = list.Fields.GetField(strInternalNameOfAddedField);

                    CultureInfo oldUiCultureInfo = System.Threading.Thread.CurrentThread.CurrentUICulture;
                    // Save current value of AllowUnsafeUpdates
                    bool bOldAllowUnsafeUpdates = list.ParentWeb.AllowUnsafeUpdates;

                    // Without an SPContext, as in a stand-alone agent, the thread's UI culture is
                    // switched to the web's language before Title is set, so the display name is
                    // stored for that language. AllowUnsafeUpdates is enabled for the Update call.
                    try
                    {
                        // IF stand-alone agent, SPContext.Current is NULL, thus we need following code
                        if (SPContext.Current == null)
                        {
                            // The web's Language is a numeric locale identifier, used here to
                            // build the culture.
                            CultureInfo newCulture = new CultureInfo((int)list.ParentWeb.Language);

                            if (newCulture != oldUiCultureInfo)
                            {
                                System.Threading.Thread.CurrentThread.CurrentUICulture = newCulture;
                                list.ParentWeb.AllowUnsafeUpdates = true;
                                addedField.Title = strDisplayName;
                                addedField.Update();
                            }
                            else
                            {
                                addedField.Title = strDisplayName;
                            }
                        }
                    }
                    finally
                    {
                        // Restore value
                        list.ParentWeb.AllowUnsafeUpdates = bOldAllowUnsafeUpdates;

                        // The culture is only changed when there is no context, so it is only
                        // restored in that case; AllowUnsafeUpdates is put back either way.
                        if (SPContext.Current == null)
                        {
                            System.Threading.Thread.CurrentThread.CurrentUICulture = oldUiCultureInfo;
                        }
                    }

                    // Some custom type and foundational field need to be set to required since the existing schema does not take
                    // into consideration that Sharepoint validates against this required attribute
                    addedField.Required = bRequired;
                    // Required is applied after creation and saved with a second Update, including
                    // when no culture switch happened.
                    addedField.Update();
                }

            }
            catch (Exception e)
            {
                ManagedLogging.EvEventLogger.Instance.DebugLvl(
                    1,
                    ManagedLogging.EvEventLogger.Instance.GetMethodName(
                        MethodInfo.GetCurrentMethod().ReflectedType.FullName,
                        MethodInfo.GetCurrentMethod().Name),
                    e.ToString());
            }
        }
        
        
        /// <summary>
        /// Reads bEnableUpdateOfDefaultUserFields; any integer above 0 means true, so 2 gives true
        /// while 0 or -1 give false. A missing key gives the default of 0, and a non-integer value
        /// makes int.Parse throw to the caller.
        /// </summary>
        private bool IsEnableUpdateOfDefaultUserFields()
        {
            int defaultValue = 0;

            string sValue = getSPAgentRegistryValue("bEnableUpdateOfDefaultUserFields", defaultValue.ToString());

            ManagedLogging.EvEventLogger.Instance.DebugLvl(
                3,
                ManagedLogging.EvEventLogger.Instance.GetMethodName(
                    MethodInfo.GetCurrentMethod().ReflectedType.FullName,
                    MethodInfo.GetCurrentMethod().Name),
                    "Enable Update Of Default User Fields: " +
                    ((int.Parse(sValue) > 0 ? 1 : 0) == 1).ToString());

            if (int.Parse(sValue) <= 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The SharePointDM subkey existing is enough to return true without reading dwUseOmApi;
        /// otherwise, a dwUseOmApi value above 0 selects the object model approach.
        /// </summary>
        private bool IsUseOMAPI()
        {
            int defaultValue = 0;

            RegistryKey skDMKey = openRegistryKey("SharePointDM");
            if (skDMKey != null)
            {
                // When the registry hive exists, operate like DM0
                return true;
            }

            string sValue = getSPAgentRegistryValue("dwUseOmApi", defaultValue.ToString());

            ManagedLogging.EvEventLogger.Instance.DebugLvl(
                3,
                ManagedLogging.EvEventLogger.Instance.GetMethodName(
                    MethodInfo.GetCurrentMethod().ReflectedType.FullName,
                    MethodInfo.GetCurrentMethod().Name),
                    "Using Object Model Approach: " +
                    ((int.Parse(sValue) > 0 ? 1 : 0) == 1).ToString());

            if (int.Parse(sValue) <= 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads dwEnableXmlModification with the same rule: above 0 is true, and a missing value
        /// is false.
        /// </summary>
        private bool IsEnableXmlModification()
        {
            int defaultValue = 0;

            string sValue = getSPAgentRegistryValue("dwEnableXmlModification", defaultValue.ToString());

            ManagedLogging.EvEventLogger.Instance.Debug(
                3,
                ManagedLogging.EvEventLogger.Instance.GetMethodName(
                    MethodInfo.GetCurrentMethod().ReflectedType.FullName,
                    MethodInfo.GetCurrentMethod().Name),
                    "Enable wait for xml modification: " +
                    ((int.Parse(sValue) > 0 ? 1 : 0) == 1).ToString());

            if (int.Parse(sValue) <= 0)
            {
                return false;
            }

            return true;
        }

        // By default multiple list items are allowed, this refers to situations where we have lists with items
        // that have the same Title field value. By default this registry key is disabled so multiple
        // items are allowed to exist, if its enabled then we will not allow such items to exist with
        // duplicate Title values
        protected bool IsEnableListItemTitleCheck()
        {
            int defaultValue = 0;

            string sValue = getSPAgentRegistryValue("dwEnableListItemTitleCheck", defaultValue.ToString());

            // Same parsing rule as the other switches, but nothing is logged.
            if (int.Parse(sValue) <= 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Opens, read-only, the path under HKEY_LOCAL_MACHINE\SOFTWARE that ends in m_sInstance,
        /// plus the given subkey; an empty key opens the instance key itself. A missing key, or an
        /// exception such as denied access, gives null.
        /// </summary>
        private RegistryKey openRegistryKey(string key)
        {
            string regpath = "SOFTWARE\\PelveVel Systems\\Galaxy\\" + m_sInstance;
            
            if (key.Length > 0)
            {
                regpath += "\\";
                regpath += key;
            }
            
            RegistryKey regkey = null;
            
            try
            {
                regkey = Registry.LocalMachine.OpenSubKey(regpath);
            }
            catch
            {
                regkey = null;
            }
            
            return regkey;
        }

        // If key does not exist: return un-change value of defaultValue
        // value: not null
        private string getSPAgentRegistryValue(string entry, string defaultValue)
        {
            RegistryKey regkey;

            // DM mode reads from the SharePointDM subkey, otherwise from MSSharepointDocAgent.
            if (m_bDMMode == true)
            {
                regkey = openRegistryKey("SharePointDM");
            }
            else
            {
                regkey = openRegistryKey("MSSharepointDocAgent");
            }
            
            string retValue = defaultValue;

            if (regkey != null)
            {
                // GetValue returns defaultValue when the entry is missing, and the key is closed
                // right after reading.
                retValue = regkey.GetValue(entry, defaultValue).ToString();
                regkey.Close();
            }

            return retValue;
        }

        /// <summary>
        /// Verify if the field already exists in list, and the two parameters equal to the existing field
        /// </summary>
        /// <returns><c>true</c> - The field is new</returns>
        protected virtual bool IsNewField(SPList list, string strDisplayName, string strInternalName)
        {
            // Both names are compared ordinally and case-sensitively; a field that matches in only
            // one of them still counts as new.
            bool bIsNewField = true;
            foreach (SPField f in list.Fields)
            {
                if (f.Title == strDisplayName && f.InternalName == strInternalName)
                {
                    bIsNewField = false;
                    break;
                }
            }

            return bIsNewField;
        }

        /// <summary>
        /// Forwards to the overload that takes a checkout user, passing an empty string.
        /// </summary>
        private int AddListMetaData(
            ref string errExceptionMsg,
            SPList list,
            Hashtable htCachedMetaData,
            int listType)
        {
            string strCheckoutUser = "";

            return AddListMetaData(
                ref errExceptionMsg,
                list,
                htCachedMetaData,
                listType,
                strCheckoutUser);
        }
    }
}
