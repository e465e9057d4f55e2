/*
 * Collects what a backup needs for two kinds of SharePoint items: a past version of a document
 * (m_spVersion) and a web-part page (m_spFile), along with agent settings read from the registry.
 * For versions, an FPSEPublish object is set up with the job, instance and credential fields and
 * the current authentication mode, then asked for the version's metadata. Its ResponseStub text is
 * parsed into numbered Field name/value elements inside a FileMetaData XML document. The version
 * and web-part paths then pack that XML as a 4-byte length followed by UTF-16 bytes, copy the
 * content bytes, and join version, author, name and size with a one-character separator into
 * itemAttributes. The registry helpers build a key path under HKEY_LOCAL_MACHINE from m_sInstance
 * and a subkey chosen by m_bIsDM, and the flag methods turn integer values into booleans.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.IO;
using System.Web.Services;

using ManagedLogging ;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.SoapServer;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebPartPages;
using Microsoft.SharePoint.WebPartPages.Communication;

using System.Runtime.InteropServices;
using System.Text.RegularExpressions ;

using SPDocInterface;
using System.Web;
using System.DirectoryServices;
using System.Diagnostics;
using FPSEHandler;

using System.Resources;
using System.Reflection;

using SPSQLConnection;
using Microsoft.SharePoint.Taxonomy;

namespace SP2K3DocServer
{
	public partial class SPBackup : ISPBackup, IDisposable
	{
        #region WebBackup
        /// <summary>
        /// Builds the version's metadata as an XML string plus a separator-joined attribute string,
        /// and returns false with errExceptionMsg set on failure. m_spVersion, m_currentListType
        /// and m_currentOtherListTypeName must describe the version before the call. Unlike
        /// BackupVersion, it always uses the FPSE request and returns text rather than
        /// length-prefixed bytes.
        /// </summary>
        private bool GetBackupFileVersionMetadata(ref string errExceptionMsg, ref string itemAttributes, 
            ref string metadata)
        {
            string szVersionHistoryID = GetVersionString(m_spVersion);

            System.Web.Configuration.AuthenticationMode oAuthMode = System.Web.Configuration.AuthenticationMode.None;
            bool bNtlmImpersonation = false;
            bool bDigestImpersonation = false;
            bool bUseSignServer = false;
            string szAuthModeErr = "";
            // A failed lookup is only logged. Initialize then receives the defaults set above
            // (mode None and all three flags false), so the request is still sent.
            if (!GetAuthenticationMode(ref oAuthMode, ref bUseSignServer, ref bNtlmImpersonation, ref bDigestImpersonation, ref szAuthModeErr))
            {
                ManagedLogging.EvEventLogger.Instance.Debug(3,
                   ManagedLogging.EvEventLogger.Instance.GetMethodName(
                       MethodBase.GetCurrentMethod().ReflectedType.FullName,
                       MethodBase.GetCurrentMethod().Name),
                    "Failed to retrieve Authentication Mode: {0}", szAuthModeErr);
            }

            FPSEHandler.FPSEPublish spf = new FPSEHandler.FPSEPublish();
            spf.Initialize(m_iAppTypeId,
                m_sAppName,
                m_sInstance,
                m_sBaseDirectory,
                m_nJobId,
                m_iDebugLevel, m_sUserName, m_sPassword, Convert.ToInt32(oAuthMode),
                bUseSignServer, bNtlmImpersonation, bDigestImpersonation);

            // The URL is the site URL plus the file's web-relative URL. The version itself is
            // chosen by the second argument, which is "V" followed by the version string.
            string szDavUrlForFile = m_spVersion.File.ParentFolder.ParentWeb.Url + "/" + m_spVersion.File.Url;

            try
            {
                // A false return and an exception produce the same message; in the exception case
                // the exception text is appended after it.
                if (!spf.GetDocVersionMetaData(szDavUrlForFile, String.Format("V{0}", szVersionHistoryID)))
                {
                    errExceptionMsg = String.Format("Error getting meta-data for version " +
                        "'{0}' of file '{1}'.\n\n", szVersionHistoryID, szDavUrlForFile);
                    return false;
                }
            }
            catch (Exception e)
            {
                string strError = String.Format("Error getting meta-data for version " +
                    "'{0}' of file '{1}'.\n\n", szVersionHistoryID, szDavUrlForFile);
                errExceptionMsg = strError + e.ToString();
                return false;
            }

            StringBuilder szBuffer = new StringBuilder();

            String blockBuffer = "<FileMetaData><VersionHistoryID>" + szVersionHistoryID + "</VersionHistoryID>";
            szBuffer.Append(blockBuffer);

            szBuffer.Append("<SPVersion>" + GetSPVersion().ToString() + "</SPVersion>");

            // Here the marker depends only on UseSPDirectDip. BackupVersion also requires
            // non-empty DIP data before writing it.
            if(UseSPDirectDip)
            {
                szBuffer.Append("<spdirectdip>1</spdirectdip>");
            }

            szBuffer.AppendFormat("<ParentFileName>{0}</ParentFileName>", m_spVersion.File.Name);

            // Maps m_currentListType to the library name written into ParentListType; a value
            // matching no case keeps "Document Library". OTHER_LIST ends the method with false and
            // names m_currentOtherListTypeName in the error. The chosen name also steers parsing
            // below, where "Wiki Page Library" triggers an extra replacement.
            String szListType = "Document Library";
            switch (m_currentListType)
            {
                case (int)SP_LIST_TYPE.GENERIC_LIST:
                    szListType = "Document Library";
                    break;

                case (int)SP_LIST_TYPE.WIKI_PAGE_LIST:
                    szListType = "Wiki Page Library";
                    break;

                case (int)SP_LIST_TYPE.TRANS_LIST:
                    szListType = "Translation Management Library";
                    break;

                case (int)SP_LIST_TYPE.SLIDE_LIST:
                    szListType = "Slide Library";
                    break;
                case (int)SP_LIST_TYPE.PAGES_LIST:
                    szListType = "Pages Library";
                    break;


                case (int)SP_LIST_TYPE.REPORT_LIST:
                    szListType = "Report Library";
                    break;

                case (int)SP_LIST_TYPE.DATA_CONN_LIST:
                    szListType = "Data Connection Library";
                    break;

                case (int)SP_LIST_TYPE.PICTURE_LIST:
                    szListType = "Picture Library";
                    break;

                case (int)SP_LIST_TYPE.XML_FORM_LIST:
                    szListType = "XmlForm Library";
                    break;

                case (int)SP_LIST_TYPE.SITE_PAGES_LIST:
                    szListType = "HomePageLibrary";
                    break;

                case (int)SP_LIST_TYPE.KNOWLEDGEBASE_LIST:
                    szListType = "KnowledgeBase";
                    break;

                case (int)SP_LIST_TYPE.OTHER_LIST:
                    szListType = m_currentOtherListTypeName;
                    errExceptionMsg = String.Format("Error: Version History backup isn't for List type '{0}'", szListType);
                    return false;
            }
            szBuffer.AppendFormat("<ParentListType>{0}</ParentListType>", szListType);

            szBuffer.Append("<FileType>DocumentFromVersionHistory</FileType>");
            // The creation time is converted to UTC, then formatted with the current culture's
            // default date format.
            szBuffer.AppendFormat("<TimeCreated>{0}</TimeCreated>", m_spVersion.File.TimeCreated.ToUniversalTime().ToString());


            // Author and check-in comment are best effort. Any exception while reading them is
            // swallowed, which leaves NOT_AVAILABLE or omits the CheckinComment element. Both
            // values are HTML-encoded so markup characters can't break the surrounding XML.
            String szVersionAuthor = "NOT_AVAILABLE";
            try
            {
                if (m_spVersion.File.Author != null)
                    szVersionAuthor = m_spVersion.File.Author.LoginName;
            }
            catch (Exception)
            { }
            szBuffer.AppendFormat("<Author>{0}</Author>", SPEncode.HtmlEncode(szVersionAuthor));

            try
            {
                string szCheckinCommentVal = m_spVersion.CheckInComment;
                if (szCheckinCommentVal != null)
                {
                    szBuffer.AppendFormat("<CheckinComment>{0}</CheckinComment>",
                        SPEncode.HtmlEncode(szCheckinCommentVal));
                }
            }
            catch (Exception)
            { }

            // Builds a one-character string from this single byte through ASCII. It temporarily
            // replaces semicolons inside field values while the text is split on semicolons, and
            // is turned back into ';' when each value is written.
            byte[] dataBuff = { 0x14 };
            Encoding unicode = Encoding.ASCII;

            char[] recordSepChar = new char[unicode.GetCharCount(dataBuff, 0, dataBuff.Length)];
            unicode.GetChars(dataBuff, 0, dataBuff.Length, recordSepChar, 0);
            string sRecordSepChar = new string(recordSepChar);

            // Only the text before the first "</html>" in ResponseStub is parsed. If that tag is
            // missing, the response is treated as unusable and the method fails.
            int intPos = spf.ResponseStub.IndexOf("</html>");
            String xmlInfo = "";
            if (intPos > -1)
            {
                xmlInfo = spf.ResponseStub.Substring(0, intPos);
            }
            else
            {
                string strError = String.Format("Error backing version '{0}' of file " +
                    "'{1}'.\n\n", GetVersionString(m_spVersion), m_spVersion.File.Name);
                errExceptionMsg = strError + "Cannot find proper HTML tags.";
                return false;
            }

            // Splitting on "meta_info=" gives the text before the first marker plus one part per
            // marker. boolMetaHeaderFinished starts true, so the first pass skips that leading
            // text; it is then set false, so every later part is parsed. With no marker at all, no
            // Field elements and no TotalFields are written.
            string[] xmlMeta = Regex.Split(xmlInfo, "meta_info=");
            string regStr = "[\\r\\n]+";
            bool boolMetaHeaderFinished = true;
            foreach (string str in xmlMeta)
            {
                // Each part is flattened to text by removing everything from '<' to the nearest
                // '>'. Singleline lets a tag span line breaks.
                if (!boolMetaHeaderFinished)
                {
                    // regex - strip xml node tags
                    string sTempBuffer = Regex.Replace(str, "\\<.*?>", "",
                       RegexOptions.IgnoreCase |
                       RegexOptions.Compiled |
                       RegexOptions.Singleline);

                    // The literal text "&#194;" is removed only for wiki page libraries; other
                    // list kinds keep it.
                    if (szListType == "Wiki Page Library")
                    {
                        sTempBuffer = Regex.Replace(sTempBuffer, "&#194;", "");
                    }

                    // regex - sub chars based on regExp
                    string sTempBuffer3 = Regex.Replace(sTempBuffer, "[;]+", sRecordSepChar);

                    // Order matters here. Existing semicolons (runs collapsed to one) are first
                    // swapped for the separator, and only then are line-break runs turned into
                    // ';', so the split below breaks only at line boundaries. Example: a value
                    // "a;;b" becomes a, separator, b, and is written back as "a;b".
                    string sTempBuffer2 = Regex.Replace(sTempBuffer3, @regStr, ";");

                    // Empty strings appear where the text begins or ends with a line break, and
                    // they take part in the position count below.
                    string[] sSplitBuffer1 = Regex.Split(sTempBuffer2, ";");

                    // Entries are paired by position. i0 counts entries other than document_name=
                    // ones, and on each odd count after the first, the previous entry becomes a
                    // field name and the current one its value. For ["", "A", "x", "B", "y"], i0 3
                    // writes Field_0 A=x and i0 5 writes Field_1 B=y; the leading empty entry is
                    // dropped. A document_name= entry is not counted and clears skipDocName, so
                    // the entry after it is only remembered, never written as a value.
                    bool skipDocName = false;
                    string sPrevField = "";
                    int i1 = 0, i0 = 0;
                    foreach (string sCurrField in sSplitBuffer1)
                    {
                        i0++;
                        if (sCurrField.StartsWith("document_name="))
                        {
                            i0--;
                            skipDocName = false;
                            continue;
                        }
                        if ((skipDocName) && ((i0 % 2) != 0))
                        {
                            // Only the value has the separator turned back into ';'. A name keeps
                            // the separator character if it contained a semicolon.
                            szBuffer.AppendFormat("<Field_{0}_Name>{1}</Field_{2}_Name>", i1, sPrevField, i1);
                            szBuffer.AppendFormat("<Field_{0}_Value>{1}</Field_{2}_Value>", i1,
                               sCurrField.Replace(sRecordSepChar, ";"), i1);
                            i1++;
                        }
                        skipDocName = true;
                        sPrevField = sCurrField;
                    }
                    // i1 is declared per part, so a response with several meta_info= parts
                    // restarts numbering at Field_0 and writes one TotalFields element per part.
                    szBuffer.AppendFormat("<TotalFields>{0}</TotalFields>", i1.ToString());
                }
                boolMetaHeaderFinished = false;
            }

            szBuffer.Append("</FileMetaData>");
            metadata = szBuffer.ToString();

            // The attribute string uses a different one-byte separator from the parsing step. Its
            // fields are version string, author login, file name and version size, so a version of
            // a.docx with 1024 bytes ends in separator, a.docx, separator, 1024.
            dataBuff = new byte[] { 0x12 };
            recordSepChar = new char[unicode.GetCharCount(dataBuff, 0, dataBuff.Length)];
            unicode.GetChars(dataBuff, 0, dataBuff.Length, recordSepChar, 0);
            sRecordSepChar = new string(recordSepChar);

            itemAttributes = String.Format("{0}{1}{2}{3}{4}{5}{6}", szVersionHistoryID,
                sRecordSepChar, szVersionAuthor, sRecordSepChar, m_spVersion.File.Name,
                sRecordSepChar, m_spVersion.Size.ToString());

            return true;
        }

		/// <summary>
		/// Reads dwIncludeExportDependency from the agent's registry key, defaulting to "0"; any
		/// value above zero gives true. Text that isn't a decimal integer makes int.Parse throw,
		/// and nothing here catches it.
		/// </summary>
		private bool IsIncludeExportDependency()
		{
			string szEntryName = "dwIncludeExportDependency";
			int iInitVal = 0;

			string szVal = getSPAgentRegistryValue(szEntryName, iInitVal.ToString());
            ManagedLogging.EvEventLogger.Instance.DebugLvl(3,
                   ManagedLogging.EvEventLogger.Instance.GetMethodName(
               MethodBase.GetCurrentMethod().ReflectedType.FullName, 
               MethodBase.GetCurrentMethod().Name),
               String.Format("Using Object Model Approach: {0}", (int.Parse(szVal) > 0) ? true : false));
			if(int.Parse(szVal) <= 0)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Returns dwGetItemCollRetryCount from the agent's registry key, or 5 when the key or
		/// value is missing. The stored text is parsed as it is, so zero or a negative number is
		/// returned unchanged, and non-numeric text throws.
		/// </summary>
		private int GetSP2k3ItemCollRetryCount()
		{
			string szEntryName = "dwGetItemCollRetryCount";
			int iInitVal = 5;

			string szVal = getSPAgentRegistryValue(szEntryName, iInitVal.ToString());

            ManagedLogging.EvEventLogger.Instance.DebugLvl(3,
                ManagedLogging.EvEventLogger.Instance.GetMethodName(
                MethodBase.GetCurrentMethod().ReflectedType.FullName,
                MethodBase.GetCurrentMethod().Name),
                String.Format("SP2k3 Item Coll Retry Count: {0}", int.Parse(szVal)));

            return int.Parse(szVal);
		}
        #endregion

        /// <summary>
        /// Returns true as soon as the SharePointDM subkey exists under the instance key, whatever
        /// dwUseOmApi holds. Only without that subkey is dwUseOmApi read (default 0) through
        /// getSPAgentRegistryValue, and values above zero mean true.
        /// </summary>
        private bool IsUseOMAPI()
        {
            string szEntryName = "dwUseOmApi";
            int iInitVal = 0;

            Microsoft.Win32.RegistryKey resKey = openRegistryKey("SharePointDM");
            if (resKey != null)
            {
                return true;
            }

            string szVal = getSPAgentRegistryValue(szEntryName, iInitVal.ToString());
            ManagedLogging.EvEventLogger.Instance.DebugLvl(3,
                   ManagedLogging.EvEventLogger.Instance.GetMethodName(
               MethodBase.GetCurrentMethod().ReflectedType.FullName,
               MethodBase.GetCurrentMethod().Name),
               String.Format("Using Object Model Approach: {0}", (int.Parse(szVal) > 0) ? true : false));
            if (int.Parse(szVal) <= 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A missing key or value yields the default 0 and therefore false. Non-numeric text throws
        /// from int.Parse.
        /// </summary>
        private bool IsUseExportAPIForASPXFileBackup()
        {
             string szEntryName = "dwUseExportApiForAspxFiles";
            int iInitVal = 0;

            string szVal = getSPAgentRegistryValue(szEntryName, iInitVal.ToString());
            ManagedLogging.EvEventLogger.Instance.DebugLvl(3,
                   ManagedLogging.EvEventLogger.Instance.GetMethodName(
               MethodBase.GetCurrentMethod().ReflectedType.FullName,
               MethodBase.GetCurrentMethod().Name),
               String.Format("Use Export Interface for ASPX files: {0}", (int.Parse(szVal) > 0) ? true : false));
            if (int.Parse(szVal) <= 0)
            {
                return false;
            }

            return true;
        }

		/// <summary>
		/// Opens a read-only subkey of HKEY_LOCAL_MACHINE made of the fixed software path, then
		/// m_sInstance, then key when key is non-empty. An empty key opens the instance key itself.
		/// The result is null when the key doesn't exist or opening throws, for example for lack of
		/// permission. Callers must check for null and own the returned key.
		/// </summary>
		private Microsoft.Win32.RegistryKey openRegistryKey(string key)
		{
			string path = String.Format("SOFTWARE\\PelveVel Systems\\Galaxy\\{0}", m_sInstance);

			if (key.Length > 0)
			{
				path += "\\";
				path += key;
			}

            Microsoft.Win32.RegistryKey regKey = null;
            try
            {
                regKey =  Microsoft.Win32.Registry.LocalMachine.OpenSubKey(path);
            }
            catch
            {
                regKey = null;
            }

            return regKey;
		}

        /// <summary>
        /// Reads one value from the agent's key: SharePointDM when m_bIsDM is set,
        /// MSSharepointDocAgent otherwise. defaultValue is returned both when the key is absent and
        /// when the value is missing. A stored value comes back through ToString, so a DWORD 3
        /// becomes "3". The key is closed after the read.
        /// </summary>
        private string getSPAgentRegistryValue(string entry, string defaultValue)
		{
            Microsoft.Win32.RegistryKey regKey;
            if( m_bIsDM )
            {
                regKey = openRegistryKey("SharePointDM");
            }
            else
            {
                regKey = openRegistryKey("MSSharepointDocAgent");               
            }
			string val = defaultValue;
			if (regKey != null)
			{
                val = regKey.GetValue(entry,defaultValue).ToString();
				regKey.Close();
			}

			return val;
		}

		/*
		return 0 if backup is successful
		return 1 if the file data is read through the large file path
		return negative if there is an exception occurs while doing the backup
		*/
		private int BackupVersion(ref string errExceptionMsg, ref string itemAttributes,
			ref byte[] fileMetaData, ref byte[] fileData, ref string sUserSID)
		{
			// fileSizeRead only records which read path ran: it is set to 1 after a successful
			// chunked read and selects return value 1 at the end; it holds no size. On success,
			// fileMetaData holds the length-prefixed XML, fileData holds any DIP bytes followed by
			// the content, itemAttributes holds the separator-joined summary, and sUserSID holds
			// the creator's SID when it can be read.
			long fileSizeRead = 0;

			try
			{
				StringBuilder szBuffer = new StringBuilder();
				Encoding unicode = Encoding.ASCII;	

				// A buffer for converted characters.

				char[] recordSepChar = null;
				string sRecordSepChar = null;
				byte[] dataBuff = null;

                byte[] dipData = null;
                bool getDipSuccessful = true;

                // DIP data is fetched first so its size can be recorded in the metadata. A failed
                // fetch leaves getDipSuccessful false, and the backup continues without the
                // spdirectdip elements.
                if (UseSPDirectDip)
                {
                    // NEW API: Make sure we get the DIP metadata for VerionHistory item and append.
                    getDipSuccessful = GetBackupVersionDataWithDD(ref errExceptionMsg, ref dipData, null, this.m_spVersion, false);
                }

				//get the FPSE header/meta header/document contents
				string szFileVersion = GetVersionString(m_spVersion);

                // For NTLM impersonation
                System.Web.Configuration.AuthenticationMode oAuthMode = System.Web.Configuration.AuthenticationMode.None;
                bool bNtlmImpersonation = false;
                bool bDigestImpersonation = false;
                bool bUseSignServer = false;

                // A failure is logged but not fatal. errExceptionMsg serves as the out-parameter
                // here, so its text stays in place, and later metadata errors are appended after
                // it.
                if (!GetAuthenticationMode(ref oAuthMode, ref bUseSignServer, ref bNtlmImpersonation, ref bDigestImpersonation, ref errExceptionMsg))
                {
                    ManagedLogging.EvEventLogger.Instance.Debug(3,
                       ManagedLogging.EvEventLogger.Instance.GetMethodName(
                           MethodBase.GetCurrentMethod().ReflectedType.FullName,
                           MethodBase.GetCurrentMethod().Name),
                        "Failed to retrieve Authentication Mode: {0}", errExceptionMsg);
                }

                FPSEHandler.FPSEPublish spPublish = new FPSEHandler.FPSEPublish();
                spPublish.Initialize(m_iAppTypeId,
                    m_sAppName,
                    m_sInstance,
                    m_sBaseDirectory,
                    m_nJobId,
                    m_iDebugLevel, m_sUserName, m_sPassword, Convert.ToInt32(oAuthMode),
                    bUseSignServer, bNtlmImpersonation, bDigestImpersonation);

				string szDavUrlForFile = m_spVersion.File.ParentFolder.ParentWeb.Url
					+ "/" + m_spVersion.File.Url;

                // The version's creator is best effort; any exception keeps NOT_AVAILABLE. The
                // value feeds both the Author element and itemAttributes.
                String szCreatedBy = "NOT_AVAILABLE";
                try
                {
                    if (m_spVersion.CreatedBy != null)
                    {
                        szCreatedBy = m_spVersion.CreatedBy.LoginName;

                    }
                }
                catch (Exception)
                { }

                // Exactly one metadata source runs. With m_bIsUseOMAPIForBackup set,
                // GetVersionMetaDataUsingOMAPI fills szBuffer itself; otherwise the FPSE response
                // below is parsed. Either failure appends the generic message to errExceptionMsg
                // and returns -1.
                if( m_bIsUseOMAPIForBackup)
                {
                    if (!GetVersionMetaDataUsingOMAPI(ref errExceptionMsg, ref szBuffer))
                    {
                        string strError = String.Format("Error getting meta-data for version " +
                        "'{0}' of file '{1}'.\n\n", szFileVersion, szDavUrlForFile);
                        errExceptionMsg = errExceptionMsg + strError;
                        return -1;    
                    }
                }

                if (!m_bIsUseOMAPIForBackup)
                {
                    if (!spPublish.GetDocVersionMetaData(szDavUrlForFile, String.Format("V{0}", szFileVersion)))
                    {
                        string strError = String.Format("Error getting meta-data for version " +
                            "'{0}' of file '{1}'.\n\n", szFileVersion, szDavUrlForFile);
                        errExceptionMsg = errExceptionMsg + strError;
                        return -1;
                    }

                    String blockBuffer = "<FileMetaData><VersionHistoryID>" + szFileVersion + "</VersionHistoryID>";
                    szBuffer.Append(blockBuffer);

                    szBuffer.Append("<SPVersion>" + GetSPVersion().ToString() + "</SPVersion>");
                    szBuffer.AppendFormat("<ParentFileName>{0}</ParentFileName>", m_spVersion.File.Name);

                    // The DIP marker and its length are written only when the fetch succeeded and
                    // returned bytes. The length equals the count of DIP bytes placed at the start
                    // of fileData: 512 DIP bytes before a 10,000-byte document give
                    // spdirectdipdatalength 512 and a 10,512-byte fileData.
                    if(UseSPDirectDip)
                    {
                        if (getDipSuccessful && dipData != null && dipData.Length > 0)
                        {
                            szBuffer.Append("<spdirectdip>1</spdirectdip>");

                            szBuffer.Append("<spdirectdipdatalength>" + dipData.Length + "</spdirectdipdatalength>");
                        }
                    }

                    // Same mapping as in GetBackupFileVersionMetadata, except that OTHER_LIST
                    // returns -1.
                    String szListType = "Document Library";
                    switch (m_currentListType)
                    {
                        case (int)SP_LIST_TYPE.GENERIC_LIST:
                            szListType = "Document Library";
                            break;

                        case (int)SP_LIST_TYPE.WIKI_PAGE_LIST:
                            szListType = "Wiki Page Library";
                            break;

                        case (int)SP_LIST_TYPE.TRANS_LIST:
                            szListType = "Translation Management Library";
                            break;

                        case (int)SP_LIST_TYPE.SLIDE_LIST:
                            szListType = "Slide Library";
                            break;
                        case (int)SP_LIST_TYPE.PAGES_LIST:
                            szListType = "Pages Library";
                            break;


                        case (int)SP_LIST_TYPE.REPORT_LIST:
                            szListType = "Report Library";
                            break;

                        case (int)SP_LIST_TYPE.DATA_CONN_LIST:
                            szListType = "Data Connection Library";
                            break;

                        case (int)SP_LIST_TYPE.PICTURE_LIST:
                            szListType = "Picture Library";
                            break;

                        case (int)SP_LIST_TYPE.XML_FORM_LIST:
                            szListType = "XmlForm Library";
                            break;

                        case (int)SP_LIST_TYPE.SITE_PAGES_LIST:
                            szListType = "HomePageLibrary";
                            break;

                        case (int)SP_LIST_TYPE.KNOWLEDGEBASE_LIST:
                            szListType = "KnowledgeBase";
                            break;

                        case (int)SP_LIST_TYPE.OTHER_LIST:
                            szListType = m_currentOtherListTypeName;
                            errExceptionMsg = String.Format("Error: Version History backup isn't for List type '{0}'", szListType);
                            return -1;
                    }
                    szBuffer.AppendFormat("<ParentListType>{0}</ParentListType>", szListType);

                    szBuffer.Append("<FileType>DocumentFromVersionHistory</FileType>");
                    // In this path TimeCreated stays in local time, and TimeLastModified is the
                    // version's own creation time.
                    szBuffer.AppendFormat("<TimeCreated>{0}</TimeCreated>", m_spVersion.File.TimeCreated.ToString());
                    szBuffer.AppendFormat("<TimeLastModified>{0}</TimeLastModified>", m_spVersion.Created.ToString()); ;

                    szBuffer.AppendFormat("<Author>{0}</Author>", szCreatedBy);

                    try
                    {
                        string szCheckinCommentVal = m_spVersion.CheckInComment;
                        if (szCheckinCommentVal != null)
                        {
                            szBuffer.AppendFormat("<CheckinComment>{0}</CheckinComment>",
                                SPEncode.HtmlEncode(szCheckinCommentVal));
                        }
                    }
                    catch (Exception)
                    { }

                    dataBuff = new byte[] { 0x14 };
                    recordSepChar = new char[unicode.GetCharCount(dataBuff, 0, dataBuff.Length)];
                    unicode.GetChars(dataBuff, 0, dataBuff.Length, recordSepChar, 0);
                    sRecordSepChar = new string(recordSepChar);

                    // Parsing from here matches GetBackupFileVersionMetadata: take the text before
                    // </html>, split it on meta_info=, and pair entries into Field_N elements.
                    int intPos = spPublish.ResponseStub.IndexOf("</html>");
                    String xmlInfo = "";
                    if (intPos > -1)
                    {
                        xmlInfo = spPublish.ResponseStub.Substring(0, intPos);
                    }
                    else
                    {
                        string strError = String.Format("Error backing version '{0}' of file " +
                            "'{1}'.\n\n", GetVersionString(m_spVersion), m_spVersion.File.Name);
                        errExceptionMsg = strError + "Cannot find proper HTML tags.";
                        return -1;
                    }

                    string[] xmlMeta = Regex.Split(xmlInfo, "meta_info=");
                    string regStr = "[\\r\\n]+";
                    bool boolMetaHeaderFinished = true;
                    foreach (string str in xmlMeta)
                    {
                        if (!boolMetaHeaderFinished)
                        {
                            // regex - strip xml node tags
                            string sTempBuffer = Regex.Replace(str, "\\<.*?>", "",
                                RegexOptions.IgnoreCase |
                                RegexOptions.Compiled |
                                RegexOptions.Singleline);

                            if (szListType == "Wiki Page Library")
                            {
                                sTempBuffer = Regex.Replace(sTempBuffer, "&#194;", "");
                            }

                            // regex - sub chars based on regExp
                            string sTempBuffer3 = Regex.Replace(sTempBuffer, "[;]+", sRecordSepChar);

                            string sTempBuffer2 = Regex.Replace(sTempBuffer3, @regStr, ";");

                            string[] sSplitBuffer1 = Regex.Split(sTempBuffer2, ";");

                            bool skipDocName = false;
                            string sPrevField = "";
                            int i1 = 0, i0 = 0;
                            foreach (string sCurrField in sSplitBuffer1)
                            {
                                i0++;
                                if (sCurrField.StartsWith("document_name="))
                                {
                                    i0--;
                                    skipDocName = false;
                                    continue;
                                }
                                if ((skipDocName) && ((i0 % 2) != 0))
                                {
                                    szBuffer.AppendFormat("<Field_{0}_Name>{1}</Field_{2}_Name>", i1, sPrevField, i1);
                                    szBuffer.AppendFormat("<Field_{0}_Value>{1}</Field_{2}_Value>", i1,
                                        sCurrField.Replace(sRecordSepChar, ";"), i1);
                                    i1++;
                                }
                                skipDocName = true;
                                sPrevField = sCurrField;
                            }
                            szBuffer.AppendFormat("<TotalFields>{0}</TotalFields>", i1.ToString());
                        }
                        boolMetaHeaderFinished = false;
                    }

                    szBuffer.Append("</FileMetaData>");
                }

				// The XML is encoded as UTF-16 little-endian without a byte order mark and
				// prefixed with its byte count as a 4-byte unsigned integer in the machine's byte
				// order. A 100-character XML string gives 200 bytes, so fileMetaData is 204 bytes
				// long and, on a little-endian host, starts C8 00 00 00.
				Encoding encoding_Unicode = new UnicodeEncoding();
				byte[] meta_header = encoding_Unicode.GetBytes(szBuffer.ToString());

				// get the header size
				// we should be able to use the Length before copy
				// stream.copy thus speeding up the process
				byte[] lenth = BitConverter.GetBytes((UInt32)meta_header.Length);
				fileMetaData = new byte[lenth.Length+meta_header.Length];
				lenth.CopyTo(fileMetaData, 0);
				meta_header.CopyTo(fileMetaData, lenth.Length);

				byte[] readBuff = null;

				// The chunked path through FPSEPublish.ReadFileDataInChunks, which uses the
				// m_FileInStream field, applies only when m_bIsDM is false and the version size is
				// at or above m_nLargeFileSizeThresholdVal. Both -1 and 1 from that call count as
				// failures here.
				if (!m_bIsDM && (Int64)m_spVersion.Size >= m_nLargeFileSizeThresholdVal)
				{
					String fileNameForClient = "";
					// Knowledge-base and wiki lists are requested by the file's own URL; other
					// lists by the version's URL.
					if((m_spVersion.File.Item.ParentList.BaseTemplate == (SPListTemplateType)SP_LIST_TYPE.KNOWLEDGEBASE_LIST) ||
						(m_spVersion.File.Item.ParentList.BaseTemplate == (SPListTemplateType)SP_LIST_TYPE.WIKI_PAGE_LIST))
					{
						fileNameForClient = m_spVersion.File.ParentFolder.ParentWeb.Url + "/" + m_spVersion.File.Url ;
					}
					else
					{
						fileNameForClient = m_spVersion.File.ParentFolder.ParentWeb.Url + "/" + m_spVersion.Url ;
					}
					int backupRet = spPublish.ReadFileDataInChunks(ref errExceptionMsg, ref readBuff, ref fileNameForClient, true, ref m_FileInStream);

					if (-1 == backupRet)
					{
						return -1;
					}

					if(1 == backupRet)
					{
						errExceptionMsg = string.Concat("Error reading file. Could not read data for file....[", m_spFile.ServerRelativeUrl,"]");
						fileSizeRead = 0;
						return -1;
					}

					fileSizeRead = 1;
				}
				else
				{
                    // For knowledge-base and wiki lists, the current file content is read rather
                    // than the version's. For other lists, the version stream is read, and if that
                    // throws, the current file content is used instead.
                    if ((m_spVersion.File.Item.ParentList.BaseTemplate == (SPListTemplateType)SP_LIST_TYPE.KNOWLEDGEBASE_LIST) ||
                        (m_spVersion.File.Item.ParentList.BaseTemplate == (SPListTemplateType)SP_LIST_TYPE.WIKI_PAGE_LIST))
                    {
                        readBuff = new byte[m_spVersion.File.OpenBinary().Length];
						m_spVersion.File.OpenBinary().CopyTo(readBuff, 0);
					}
					else
					{
                        try
                        {
                            readBuff = new byte[m_spVersion.OpenBinary().Length];
                            m_spVersion.OpenBinary().CopyTo(readBuff, 0);
                        }
                        catch
                        {
                            readBuff = new byte[m_spVersion.File.OpenBinary().Length];
                            m_spVersion.File.OpenBinary().CopyTo(readBuff, 0);
                        }
					}
				}

                // DIP bytes go first and the document follows at offset dipDataSize. With no DIP
                // data, fileData is simply a copy of readBuff.
                int dipDataSize = dipData == null ? 0 : dipData.Length;

                int bufferSize = readBuff.Length + dipDataSize;

                fileData = new byte[bufferSize];

                if (dipDataSize > 0)
                {
                    dipData.CopyTo(fileData, 0);
                }

                readBuff.CopyTo(fileData, dipDataSize);

                // Same separator and field order as GetBackupFileVersionMetadata, but the author
                // here is the version's creator rather than the file's author.
                dataBuff = new byte[] { 0x12 };
                recordSepChar = new char[unicode.GetCharCount(dataBuff, 0, dataBuff.Length)];
                unicode.GetChars(dataBuff, 0, dataBuff.Length, recordSepChar, 0);
                sRecordSepChar = new string(recordSepChar);

                itemAttributes = String.Format("{0}{1}{2}{3}{4}{5}{6}", szFileVersion,
                sRecordSepChar, szCreatedBy, sRecordSepChar, m_spVersion.File.Name,
                sRecordSepChar, m_spVersion.Size.ToString());

                // The SID lookup is best effort. If CreatedBy is null or throws, sUserSID keeps
                // its incoming value.
                try
                {
                    sUserSID = m_spVersion.CreatedBy.Sid;
                }
                catch (Exception e)
                {
                    e.ToString();
                }

				dataBuff = null;
				recordSepChar = null;
				sRecordSepChar = null;
				meta_header = null;
				lenth= null;
				szBuffer = null;
			}
			catch(Exception e)
			{
				// Any exception in the try block, including from reading content or list
				// properties, becomes -1 with the version and file name in the message.
				// fileSizeRead is then never consulted.
				string strError = String.Format("Error backing version '{0}' of file " +
					"'{1}'.\n\n", GetVersionString(m_spVersion), m_spVersion.File.Name);
				errExceptionMsg = strError + e.ToString();
				return -1;
			}

			// This is reached only on success: 0 for the direct read, 1 when the chunked path
			// supplied the data.
			if (1 != fileSizeRead)
			{
				return 0;
			}

			return 1;
		}

		#region WebBackup

		/// <summary>
		/// Fetches one web part's shared-storage XML through the web part pages service for the
		/// given web. guidVal must be a GUID string, or the Guid constructor throws
		/// FormatException.
		/// </summary>
		private string GetWebPart(string guidVal, string pageUrl, SPWeb web)
		{
			WebPartPagesWebService sdws = new WebPartPagesWebService(web);
			System.Guid gidVal = new Guid(guidVal);
			return sdws.GetWebPart(pageUrl, gidVal, Storage.Shared);
		}

		/// <summary>
		/// Backs up the web-part page in m_spFile. It produces an XML header with the file details
		/// and one GUID/data pair per web part, the page bytes, and a summary attribute string. It
		/// returns 0 on success and -1 with errExceptionMsg set when anything in the main try block
		/// throws. The author and editor lookups come first, and their failures are swallowed.
		/// </summary>
		private int BackupWebMetaDataFile(ref string errExceptionMsg, ref string itemAttributes, 
			ref byte[] fileMetaData, ref byte[] fileData)
		{
			// get the author name
			String szAuthor = "NOT_AVAILABLE";
			String szModifiedBy = "NOT_AVAILABLE";
            try
            {
                if(m_spFile.Author != null)
                    szAuthor = m_spFile.Author.LoginName;
            }
            catch (Exception)
            { }

            try
            {
                if (m_spFile.ModifiedBy != null)
                    szModifiedBy = m_spFile.ModifiedBy.LoginName;
            }
            catch (Exception)
            { }

			try
			{
				StringBuilder szBuffer = new StringBuilder();
				// TimeCreated is converted to UTC, while TimeLastModified stays local. UserEmail
				// is read from m_spDocUser, so if that user or its email is null, the exception
				// ends the method with -1.
				szBuffer.Append("<FileMetaData><Name>" + m_spFile.Name + 
					"</Name><Author>" + SPEncode.HtmlEncode(szAuthor) + "</Author><ModifiedBy>" + 
					SPEncode.HtmlEncode(szModifiedBy) + 
					"</ModifiedBy><Size>" + m_spFile.TotalLength.ToString() + 
					"</Size><Url>" + m_spFile.Url +
					"</Url><ServerRelativeUrl>" + m_spFile.ServerRelativeUrl +
					"</ServerRelativeUrl><Version>" + GetVersionString(m_spFile) +
					"</Version><TimeCreated>" + m_spFile.TimeCreated.ToUniversalTime().ToString() + 
					"</TimeCreated><TimeLastModified>" + m_spFile.TimeLastModified.ToString() + 
					"</TimeLastModified><UserEmail>" + m_spDocUser.Email.ToString() + "</UserEmail>");

				szBuffer.Append("<ParentListType>WebMetaDataFolder</ParentListType>");
				szBuffer.Append("<SPVersion>" + GetSPVersion().ToString() + "</SPVersion>");
				// this is used by document server
				szBuffer.Append("<FileType>WebMetaDataDocument</FileType>");

				// get the parent web information, then web parts
				int counter = 0;
				// Web parts are read from the parent web by the file's name in shared storage. If
				// that throws, bGotWebPartColl stays false and the header is written with
				// TotalWebParts 0.
				SPWeb parentWeb = m_spFile.ParentFolder.ParentWeb;

				SPWebPartCollection webPartColl = null;
				bool bGotWebPartColl = false;
				try
				{
					webPartColl = parentWeb.GetWebPartCollection(m_spFile.Name, Storage.Shared);
					bGotWebPartColl = true;
				}
                catch(Exception)
                {
                    // Supress as this method will throw exception for Dashboards.aspx.
                }

				if (bGotWebPartColl)
				{
                    bool bNtlmImpersonation = false;
                    bool bDigestImpersonation = false;
                    bool bUseSignServer = false;
                    System.Web.Configuration.AuthenticationMode oAuthMode = System.Web.Configuration.AuthenticationMode.None;

                    // A failed lookup is logged and defaults are used. Any message it wrote stays
                    // in errExceptionMsg even when the method later returns 0.
                    if (!GetAuthenticationMode(ref oAuthMode, ref bUseSignServer, ref bNtlmImpersonation, ref bDigestImpersonation, ref errExceptionMsg))
                    {
                        ManagedLogging.EvEventLogger.Instance.Debug(3,
                               ManagedLogging.EvEventLogger.Instance.GetMethodName(
                            MethodBase.GetCurrentMethod().ReflectedType.FullName,
                            MethodBase.GetCurrentMethod().Name),
                             "Failed to retrieve Authentication Mode: {0}", errExceptionMsg);
                    }

                    webPartColl.Storage.ToString();
				    string metaDataUrl = parentWeb.Url + "/" + m_spFile.Name;

                    FPSEHandler.FPSEPublish spPublish = new FPSEHandler.FPSEPublish();

                    spPublish.Initialize(m_iAppTypeId,
                        m_sAppName,
                        m_sInstance,
                        m_sBaseDirectory,
                        m_nJobId,
                        m_iDebugLevel, m_sUserName, m_sPassword, Convert.ToInt32(oAuthMode),
                        bUseSignServer, bNtlmImpersonation, bDigestImpersonation);

				    // counter advances only for web parts fetched successfully, so indices stay
				    // contiguous: with three parts where the second fails, the output has
				    // WebPart_0 and WebPart_1 and TotalWebParts 2. A negative GetWebPart result is
				    // logged at level 0 and skipped; an exception is skipped silently.
				    foreach(WebPart webPart in webPartColl)
				    {
					    Guid storageKeyGuid = webPart.StorageKey;
					    String guidVal = storageKeyGuid.ToString();
					    String itemMetaData = "";
					    try
					    {
                            int retVal = 0;
						    String errString = "";
						    if ((retVal = spPublish.GetWebPart(guidVal, metaDataUrl, parentWeb.Url, ref itemMetaData, ref errString)) < 0)
						    {
							    ManagedLogging.EvEventLogger.Instance.Debug(0,
                                   ManagedLogging.EvEventLogger.Instance.GetMethodName(
                                   MethodBase.GetCurrentMethod().ReflectedType.FullName,
                                   MethodBase.GetCurrentMethod().Name),
                                   errString);
							    continue;
						    }
					    }
					    catch(Exception)
					    {
						    continue;
					    }

                       String matchPattern0 = String.Format("<WebPart_{0}_GUID>{1}</WebPart_{2}_GUID>", counter, guidVal, counter);
                       // The web part XML is HTML-encoded so it is stored as text inside the DATA
                       // element rather than as nested elements.
                       String matchPattern1 = String.Format("<WebPart_{0}_DATA>{1}</WebPart_{2}_DATA>", counter, SPEncode.HtmlEncode(itemMetaData), counter);
					
					    szBuffer.Append(matchPattern0);
					    szBuffer.Append(matchPattern1);
					    counter++;
				    }
				}

				szBuffer.AppendFormat("<TotalWebParts>{0}</TotalWebParts>", counter);
				szBuffer.Append("</FileMetaData>");
				// Same layout as in BackupVersion: a 4-byte length in machine byte order, followed
				// by the UTF-16 XML bytes.
				Encoding encoding_Unicode = new UnicodeEncoding();
				byte[] meta_header = encoding_Unicode.GetBytes(szBuffer.ToString());
						
				// get the header size
				// we should be able to use the Length before copy
				// stream.copy thus speeding up the process
				byte[] lenth = BitConverter.GetBytes((UInt32)meta_header.Length);
				fileMetaData = new byte[lenth.Length+meta_header.Length];
				lenth.CopyTo(fileMetaData, 0);
				meta_header.CopyTo(fileMetaData, lenth.Length);

				// get the file content now
				fileData = new byte[m_spFile.OpenBinary().Length];
				// The page's full content becomes fileData, with no DIP prefix in front of it.
				m_spFile.OpenBinary().CopyTo(fileData, 0);

				// get the item attributes
				byte[] dataBuff = new byte[] { 0x12 };
				Encoding unicode = Encoding.ASCII;
				char[] recordSepChar = new char[unicode.GetCharCount(dataBuff, 0, dataBuff.Length)];
				unicode.GetChars(dataBuff, 0, dataBuff.Length, recordSepChar, 0);
				string sRecordSepChar = new string(recordSepChar);

				// Unlike the version methods, a '!' follows the version string before the first
				// separator. The size is the file's TotalLength, and the author is the file's
				// author login or NOT_AVAILABLE.
				itemAttributes = String.Format("{0}!{1}{2}{3}{4}{5}{6}", GetVersionString(m_spFile),
					sRecordSepChar, szAuthor, sRecordSepChar, m_spFile.Name,
					sRecordSepChar, m_spFile.TotalLength.ToString());

				dataBuff = null;
				recordSepChar = null;
				sRecordSepChar = null;
				meta_header = null;
				lenth= null;
				szBuffer = null;
			}
			catch(Exception e)
			{
				string strError = "Error backing up web meta-data file.\n\n";
				errExceptionMsg = strError + e.ToString();
				return -1;
			}

			return 0;
		}
		#endregion

	}
}
