/*
 * Runs document operations against a SharePoint site over HTTP. Each document method first splits
 * the target URL with UrlToWebUrl into a web path and a file path relative to that web. It then
 * builds an RPC body and POSTs it, through a SendRequest overload, to author.dll under that web.
 * Initialize writes to static fields, so every instance shares the credentials, authentication
 * mode and app type, and CheckForFormsAuthentication keeps one static login session whose cookies
 * are attached when forms or basic authentication is selected. Each successful SendRequest leaves
 * its reply text in ResponseStub, GetWebPart uses the web-part SOAP service instead, and
 * ReadFileDataInChunks downloads a file in 50 KB reads over a stream the caller keeps between
 * calls.
 */
using System;
using System.Text;
using System.IO;
using System.Net;
using System.Net.Sockets;
using ManagedLogging;
using FPSEHandler.WebParts;
using FPSEHandler.fbaAuth;

namespace FPSEHandler
{
    public class FPSEPublish
    {
/// <summary>
/// Set by every SendRequest that gets a reply. Because UrlToWebUrl also calls SendRequest before
/// each document request, after a document method this holds the reply to the second,
/// document-level request; methods that discard the return value leave their result only here.
/// </summary>
public  string ResponseStub;

#region webservice_calls

		/// <summary>
		/// Appended after a slash to the web URL passed to GetWebPart to form the SOAP endpoint
		/// address.
		/// </summary>
		public const string sWebPartServiceName = "_vti_bin/webpartpages.asmx";
		/// <summary>
		/// Cached proxy reused across GetWebPart calls; it is rebuilt only when the computed
		/// endpoint URL differs from the one it already points at.
		/// </summary>
		public FPSEHandler.WebParts.WebPartPagesWebService m_webPartService;
		/// <summary>
		/// Returns 0 and fills webPartData on success, or -1 with sError set; exceptions never
		/// escape to the caller.
		/// </summary>
		public int GetWebPart(
								string	guidVal, 
								string 	pageUrl, 
								string 	sWebURL,
								ref string webPartData, 
								ref string sError)
		{
			// Any failure here, including an unparsable guidVal, lands in one of the two catch
			// blocks below and turns into -1.
			try
			{
				// Checking for a valid format of the Guid.
				Guid testGuid = new Guid(guidVal);

				// Throws UriFormatException for a malformed URL, which the general catch reports
				// as -1.
				Uri sharepointURL = new Uri(sWebURL);
				// The callback is assigned on ServicePointManager, which is process-wide, so it
				// then applies to every later HTTPS request in the process, not just this one.
				if (sharepointURL.Scheme.ToLower() == "https")
				{
					try
					{
						//Set the certificate handling in ServicePointManager.
						ServicePointManager.ServerCertificateValidationCallback = 
							new System.Net.Security.RemoteCertificateValidationCallback (myCertificateValidation);
					}
					catch{}
				}

				// initialize web part service object if it is the first time or if the URL value is different then the last call made!
				if (m_webPartService == null)
				{
					// First call: build the proxy with the current process identity's credentials.
					m_webPartService = new WebPartPagesWebService();
					m_webPartService.Credentials = CredentialCache.DefaultCredentials;
					m_webPartService.Url = sWebURL + "/" + sWebPartServiceName;		
				}
				else if (m_webPartService.Url != sWebURL + "/" + sWebPartServiceName)
				{
					// The old proxy points at another web, so it is disposed before a new one
					// replaces it.
					m_webPartService.Dispose();
					m_webPartService = new WebPartPagesWebService();
					m_webPartService.Credentials = CredentialCache.DefaultCredentials;
					m_webPartService.Url = sWebURL + "/" + sWebPartServiceName;		
				}

				// Cookie lookup is attempted on every call regardless of authentication mode; if
				// it fails the proxy keeps whatever CookieContainer it already had.
				try
				{
					CookieContainer cookieContainerObj = null;
					// Leaves cookieContainerObj null unless a forms login succeeded or a session
					// for this host is already cached, and a null container means no cookies are
					// sent.
					FPSEPublish.CheckForFormsAuthentication(sWebURL, ref cookieContainerObj);

					m_webPartService.CookieContainer = cookieContainerObj;
				}
				catch{}

				// The Guid is parsed again here; the earlier parse only served to reject a
				// malformed value before any network work.
				webPartData = m_webPartService.GetWebPart2(
					pageUrl, 
					new Guid(guidVal), 
					Storage.Shared, 
					SPWebServiceBehavior.Version3);
			}	
			catch (System.Web.Services.Protocols.SoapException e)
			{
				// SOAP faults carry the server's explanation in Detail, so its text is appended on
				// a new line after the message.
				sError = e.Message;
				if (e.Detail != null && e.Detail.InnerText != null)
				{
					sError += "\n";
					sError += e.Detail.InnerText;
				}
				return -1;
			}
			catch (Exception e)
			{
				// Concatenating InnerException appends its full ToString text, stack trace
				// included, with no separator.
				sError = e.Message;
				if (e.InnerException != null)
					sError += e.InnerException;
				return -1;
			}
            
			return 0;
		}
#endregion webservice_calls

        /// <summary>
        /// Reinterprets each char as one byte and decodes the bytes as UTF-8, turning text whose
        /// UTF-8 bytes were read one-per-char back into real characters; for example chars U+00C3
        /// U+00A9 become bytes C3 A9 and decode to "é".
        /// </summary>
        private static string EncodeToUTF8(string xmlResults)
        {
            string sUTF8Results = null;
            try
            {
                // Convert.ToByte throws OverflowException for any char above U+00FF, which is
                // caught below, so such input yields null.
                char[] toBeConverted = xmlResults.ToCharArray();
                byte[] temp = new byte[toBeConverted.Length];
                for (int i = 0; i < toBeConverted.Length; i++)
                {
                    temp[i] = System.Convert.ToByte(toBeConverted[i]);
                }
                sUTF8Results = System.Text.Encoding.UTF8.GetString(temp);
            }
            catch (Exception ex)
            {
                LogFPSEErrors(
                             1,
                             EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName,
                                 System.Reflection.MethodBase.GetCurrentMethod().Name),
                             "\n Failed in EncodeToUTF8.\n" + ex.Message + "\n---\n" + ex.StackTrace);
            }
            // Null when the conversion failed, otherwise the decoded string.
            return sUTF8Results;
        }

        /// <summary> Log the errors to file when required</summary>
        /// <param name="error"> message to log</param>
        public static void LogFPSEErrors(int debugLevel, string methodName, string error)
        {
            // Exceptions from the logger are swallowed so that logging from inside catch blocks
            // can never raise a second exception.
            try
            {
                EvEventLogger.Instance.DebugLvl(debugLevel, methodName, error);
            }
            catch (Exception)
            {
            }
        }

        public void Initialize(int iAppType, string sAppName, string sInstance, string sBaseDirectory, long nJobId, int iDebugLevel,
            string sUserName, string sPassword, int authMode, bool isAllowAnonymous, bool useBasicAuth, bool useIntegratedWinAuth)
        {
            // All of these targets are static, so calling Initialize on one instance changes the
            // settings for every instance.
            m_iAppType = iAppType;
            m_sUserName = sUserName;
            m_sPassword = sPassword;

            // Called here so the logger is set up before the log call at the end of this method.
            EvEventLogger.Instance.Initialize(sAppName, sInstance, nJobId);

            // The int is cast straight to the enum; a value with no matching member is stored
            // as-is and simply matches no branch that tests m_authMode.
            m_authMode = (AuthenticationMode)authMode;
            m_bAllowAnonymous = isAllowAnonymous;

            m_bUseBasicAuth = useBasicAuth;
            m_bUseIntegWinAuth = useIntegratedWinAuth;

            // Logged at level 5 with the app type and user name.
            LogFPSEErrors(5,
                 EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName,
                     System.Reflection.MethodBase.GetCurrentMethod().Name),
                "\n AppType and UserName \n" + m_iAppType.ToString()+"--"+m_sUserName);
        }

        /// <summary>
        /// SendRequest and ReadFileDataInChunks attach login cookies only when m_iAppType equals
        /// this value; any other app type sends requests with default credentials only.
        /// </summary>
        public static int CV_APPTYPE_MS_SHAREPOINTV2_DOC = 78;
        public static int CV_APPTYPE_SPP_DATA_MIGRATOR = 89;
        /// <summary>
        /// Default app type, which keeps the cookie path enabled until Initialize changes it.
        /// </summary>
        public static int m_iAppType = CV_APPTYPE_MS_SHAREPOINTV2_DOC;

        /// <summary>
        /// Passed to the forms login service by CheckForFormsAuthentication; both stay null until
        /// Initialize runs.
        /// </summary>
        public static string m_sUserName = null;
        public static string m_sPassword = null;
        /// <summary>
        /// Single login session shared by the whole process, keyed by the host root URL stored in
        /// its Url.
        /// </summary>
        public static Authentication m_authService = null;
        public static string m_sFileName = null;
        public static AuthenticationMode m_authMode = AuthenticationMode.None;
        public static bool m_bAllowAnonymous = false;

        public static bool m_bUseBasicAuth = false;
        public static bool m_bUseIntegWinAuth = false;

        /// <summary>
        /// Sends the remove documents RPC for one URL; the reply is not examined, and failures are
        /// only logged.
        /// </summary>
        public void RemoveDocument(String uri)
        {
            try
            {
                Uri sharepointURL = new Uri(uri);

                string webUrl, fileUrl;
                // First HTTP round trip: asks the server which web owns the URL.
                UrlToWebUrl(uri, out webUrl, out fileUrl);

                // fileUrl is already escaped and URL-encoded by UrlToWebUrl, so it is inserted
                // into url_list as-is.
                string results = string.Format(
                    "method=remove+documents:6.0.2.5523&service_name=" +
                    webUrl +
                    "&url_list=[{0}]",
                    fileUrl
                    );

                 SendRequest(
                    sharepointURL.GetLeftPart(UriPartial.Authority) +
                    webUrl +
                    "/_vti_bin/_vti_aut/author.dll",
                   results
                    );
            }
            catch (Exception ex)
            {
                LogFPSEErrors(
                            1,
                            EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName,
                                System.Reflection.MethodBase.GetCurrentMethod().Name),
                            "\n Failed in RemoveDocument.\n" + ex.Message + "\n---\n" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Uploads fileData, overwriting any existing file; returns false when the URL cannot be
        /// resolved, when SendRequest returns null, or on an exception. The reply text itself is
        /// not parsed, so any reply that arrives counts as success.
        /// </summary>
        public bool PutDocument(string uri, byte[] fileData, string metaInfo, string strCheckinComment)
        {
            bool bRet = true;
            try
            {
                Uri sharepointURL = new Uri(uri);

                string webUrl, fileUrl;
                UrlToWebUrl(uri, out webUrl, out fileUrl);   //FPSE RPC method

                // A null meta-info becomes an empty list, so the body carries meta_info=[].
                if (null == metaInfo)
                {
                    metaInfo = "";
                }

                // Both are null when the URL-to-web lookup failed, and fileUrl alone is null when
                // the local path could not be cut.
                if ((null == webUrl) || (null == fileUrl))
                {
                    return false;
                }

                string results;

                // A null comment sends an empty comment field; a non-null one is inserted verbatim
                // with no escaping in this method.
                if (strCheckinComment == null)
                {
                    results = string.Format(
                        "method=put+document:6.0.2.5523&service_name=" +
                        webUrl +
                        "&document=[document_name={0};meta_info=[{1}]]" +
                        "&put_option=overwrite&comment=&keep_checked_out=false\n",
                        fileUrl,
                        metaInfo
                        );
                }
                else
                {
                    results = string.Format(
                        "method=put+document:6.0.2.5523&service_name=" +
                        webUrl +
                        "&document=[document_name={0};meta_info=[{1}]]" +
                        "&put_option=overwrite&comment={2}&keep_checked_out=false\n",
                        fileUrl,
                        metaInfo,
                        strCheckinComment
                        );
                }

                // The body is the ASCII command line, ending in a newline, followed directly by
                // the raw file bytes.
                ASCIIEncoding encoder = new ASCIIEncoding();
                MemoryStream ms = new MemoryStream();
                // Writing results.Length bytes is correct because ASCIIEncoding yields exactly one
                // byte per char, with non-ASCII chars turned into '?'.
                ms.Write(encoder.GetBytes(results), 0, results.Length);
                ms.Write(fileData, 0, fileData.Length);

                // GetBuffer returns the stream's whole internal array, which can be longer than
                // the data, so ms.Length limits the send to the bytes actually written.
                string response = SendRequest(
                    sharepointURL.GetLeftPart(UriPartial.Authority) +
                    webUrl +
                    "/_vti_bin/_vti_aut/author.dll",
                    ms.GetBuffer(), ms.Length
                    );
                // SendRequest returns null only when it caught an exception, such as a network
                // error or a failing HTTP status.
                if (null == response)
                {
                    bRet = false;
                }
                // Not reached if an exception is thrown above.
                ms.Close();
            }
            catch (Exception ex)
            {
                LogFPSEErrors(
                            1,
                            EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName,
                                System.Reflection.MethodBase.GetCurrentMethod().Name),
                             "\n Failed in PutDocument.\n" + ex.Message + "\n---\n" + ex.StackTrace);
                bRet = false;
            }
            return bRet;
        }

        /// <summary>
        /// Same upload as PutDocument except that put_option also carries migrationsemantics, and
        /// an unresolved URL is logged before returning false.
        /// </summary>
        public bool PutDocumentWithMigrationSematics(string uri, byte[] fileData, string metaInfo, string strCheckinComment)
        {
            bool bRet = true;
            try
            {
                Uri sharepointURL = new Uri(uri);

                string webUrl, fileUrl;
                UrlToWebUrl(uri, out webUrl, out fileUrl);   //FPSE RPC method

                if (null == metaInfo)
                {
                    metaInfo = "";
                }

                if ((null == webUrl) || (null == fileUrl))
                {
                    // Logs whichever of the two values came back, so the log shows which lookup
                    // step failed.
                    LogFPSEErrors(
                        1,
                        EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName,
                            System.Reflection.MethodBase.GetCurrentMethod().Name),
                        "\n Failed in PutDocumentWithMigrationSematics.\nWebUrl and FileUrl are.\n" + webUrl + "\n--\n" + fileUrl);
                    return false;
                }

                string results;

                if (strCheckinComment == null)
                {
                    // Identical to the PutDocument body apart from the extra put option.
                    results = string.Format(
                        "method=put+document:6.0.2.5523&service_name=" +
                        webUrl +
                        "&document=[document_name={0};meta_info=[{1}]]" +
                        "&put_option=overwrite,migrationsemantics&comment=&keep_checked_out=false\n",
                        fileUrl,
                        metaInfo
                        );
                }
                else
                {
                    results = string.Format(
                        "method=put+document:6.0.2.5523&service_name=" +
                        webUrl +
                        "&document=[document_name={0};meta_info=[{1}]]" +
                        "&put_option=overwrite,migrationsemantics&comment={2}&keep_checked_out=false\n",
                        fileUrl,
                        metaInfo,
                        strCheckinComment
                        );
                }

                // Command line then file bytes, as in PutDocument.
                ASCIIEncoding encoder = new ASCIIEncoding();
                MemoryStream ms = new MemoryStream();
                ms.Write(encoder.GetBytes(results), 0, results.Length);
                ms.Write(fileData, 0, fileData.Length);

                string response = SendRequest(
                    sharepointURL.GetLeftPart(UriPartial.Authority) +
                    webUrl +
                    "/_vti_bin/_vti_aut/author.dll",
                    ms.GetBuffer(), ms.Length
                    );
                if (null == response)
                {
                    bRet = false;
                }
                ms.Close();
            }
            catch (Exception ex)
            {
                LogFPSEErrors(
                            1,
                            EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName,
                                System.Reflection.MethodBase.GetCurrentMethod().Name),
                            "\n Failed in PutDocumentWithMigrationSematics.\n" + ex.Message + "\n---\n" + ex.StackTrace);
                bRet = false;
            }
            return bRet;
        }

        /// <summary>
        /// Sends a set document meta-info RPC with metaInfo as the value list; despite the name no
        /// separate comment text is sent, and the result is neither checked nor returned.
        /// </summary>
        public void SetDocsCheckinComment(string uri, string metaInfo)
        {
            try
            {
                Uri sharepointURL = new Uri(uri);

                string webUrl, fileUrl;
                UrlToWebUrl(uri, out webUrl, out fileUrl);   //FPSE RPC method

                // No null check on the resolved paths here: a null webUrl or fileUrl renders as an
                // empty string.
                string results = string.Format(
                    "method=set+document+meta-info:6.0.2.5523&service_name=" +
                    webUrl +
                    "&document_name={0}"+
                    "&meta_info=[{1}]",
                    fileUrl,
                    metaInfo
                    );

                // Only the command is written, with no trailing newline and no file bytes.
                ASCIIEncoding encoder = new ASCIIEncoding();
                MemoryStream ms = new MemoryStream();
                ms.Write(encoder.GetBytes(results), 0, results.Length);

                // The return value is discarded; the reply is left in ResponseStub.
                SendRequest(
                            sharepointURL.GetLeftPart(UriPartial.Authority) +
                            webUrl +
                            "/_vti_bin/_vti_aut/author.dll",
                            ms.GetBuffer(), ms.Length
                            );
                ms.Close();
            }
            catch (Exception ex)
            {
                LogFPSEErrors(
                            1,
                            EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName,
                                System.Reflection.MethodBase.GetCurrentMethod().Name),
                            "\n Failed in SetDocsCheckinComment.\n" + ex.Message + "\n---\n" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Bool-returning form of the meta-info update: false for an unresolved URL, a null reply
        /// or an exception.
        /// </summary>
        public bool SetDocsMetaInfo(string uri, string metaInfo)
        {
            bool bRet = true;
            try
            {
                Uri sharepointURL = new Uri(uri);

                string webUrl, fileUrl;
                UrlToWebUrl(uri, out webUrl, out fileUrl);   //FPSE RPC method

                // Logs which of the two resolved values was missing before giving up.
                if ((null == webUrl) || (null == fileUrl))
                {
                    LogFPSEErrors(
                        1,
                        EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName,
                            System.Reflection.MethodBase.GetCurrentMethod().Name),
                        "\n Failed in SetDocsMetaInfo.\nWebUrl and FileUrl are.\n" + webUrl + "\n--\n" + fileUrl);
                    return false;
                }

                // metaInfo is inserted inside the brackets verbatim, so it must already be in the
                // server's meta-info list syntax.
                string results = string.Format(
                    "method=set+document+meta-info:6.0.2.5523&service_name=" +
                    webUrl +
                    "&document_name={0}" +
                    "&meta_info=[{1}]",
                    fileUrl,
                    metaInfo
                    );

                ASCIIEncoding encoder = new ASCIIEncoding();
                MemoryStream ms = new MemoryStream();
                ms.Write(encoder.GetBytes(results), 0, results.Length);

                string response = SendRequest(
                            sharepointURL.GetLeftPart(UriPartial.Authority) +
                            webUrl +
                            "/_vti_bin/_vti_aut/author.dll",
                            ms.GetBuffer(), ms.Length
                            );
                // As with uploads, only a missing reply counts as failure; the reply content is
                // not inspected.
                if (null == response)
                {
                    bRet = false;
                }
                ms.Close();
            }
            catch (Exception ex)
            {
                LogFPSEErrors(
                            1,
                            EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName,
                                System.Reflection.MethodBase.GetCurrentMethod().Name),
                            "\n Failed in SetDocsMetaInfo.\n" + ex.Message + "\n---\n" + ex.StackTrace);
                bRet = false;
            }
            return bRet;
        }


        /// <summary>
        /// Requests the version list of one document; the result is not returned and is left in
        /// ResponseStub.
        /// </summary>
        public void GetDocMetaData(string uri)
        {
            try
            {
                Uri sharepointURL = new Uri(uri);

                string webUrl, fileUrl;
                UrlToWebUrl(uri, out webUrl, out fileUrl);   //FPSE RPC method

                string results = string.Format(
                    "method=list+versions:6.0.2.5523&service_name=" + webUrl + "&document_name={0}",
                    fileUrl
                    );

                SendRequest(
                    sharepointURL.GetLeftPart(UriPartial.Authority) +
                    webUrl +
                    "/_vti_bin/_vti_aut/author.dll",
                    results
                    );
            }
            catch (Exception ex)
            {
                LogFPSEErrors(
                            1,
                            EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName,
                                System.Reflection.MethodBase.GetCurrentMethod().Name),
                                "\n Failed in GetDocMetaData.\n" + ex.Message + "\n---\n" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Fetches a document version through the line-reading SendRequest overload and reports
        /// only whether a reply ending in a closing html tag was read; the text is left in
        /// ResponseStub.
        /// </summary>
        public bool GetDocVersionMetaData(string uri, string version)
        {
            bool bRet = true;
            try
            {
                Uri sharepointURL = new Uri(uri);

                string webUrl, fileUrl;
                UrlToWebUrl(uri, out webUrl, out fileUrl);   //FPSE RPC method

                string results = "";
                // "-1" selects an empty doc_version field; any other string is passed through
                // unchanged, for example "3.0" becomes doc_version=3.0.
                if (version == "-1")
                {
                    results = string.Format(
                         "method=get+document:6.0.2.5523&service_name=" + webUrl +
                         "&document_name={0}&force=true&get_option=none&doc_version=&timeout=0",
                         fileUrl
                         );
                }
                else
                {
                    results = string.Format(
                        "method=get+document:6.0.2.5523&service_name=" + webUrl +
                        "&document_name={0}&force=true&get_option=none&doc_version={1}&timeout=0",
                        fileUrl,
                        version
                        );
                }

                ASCIIEncoding encoder = new ASCIIEncoding();
                // results.Length equals the ASCII byte count, so the whole command is sent.
                bRet = SendRequest(
                                    sharepointURL.GetLeftPart(UriPartial.Authority) +
                                    webUrl +
                                    "/_vti_bin/_vti_aut/author.dll",
                                    encoder.GetBytes(results), results.Length, true
                                    );                
            }
            catch (Exception ex)
            {
                LogFPSEErrors(
                            1,
                            EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName,
                                System.Reflection.MethodBase.GetCurrentMethod().Name),
                            "\n Failed in GetDoc.\n" + ex.Message + "\n---\n" + ex.StackTrace);
                bRet = false;
            }
            return bRet;
        }
        
        /// <summary>
        /// Lists documents under the web that owns the URL. Only webUrl is used, to choose the
        /// endpoint; the body itself is fixed and has an empty service_name and initialURL.
        /// </summary>
        public void ListDocuments(string uri)
        {
            try
            {
                Uri sharepointURL = new Uri(uri);

                string webUrl, fileUrl;
                UrlToWebUrl(uri, out webUrl, out fileUrl);   //FPSE RPC method

                // string.Format with no arguments and no placeholders returns the text unchanged.
                string results = string.Format(
                    "method=list+documents&service_name=" +
                    "&listHiddenDocs=false&listExplorerDocs=false&listRecurse=true&listFiles=true&listFolders=false&listLinkInfo=false&listIncludeParent=false&listDerived=false&listBorders=false&listChildWebs=false&initialURL="
                    );

                // The listing comes back only through ResponseStub.
                SendRequest(
                    sharepointURL.GetLeftPart(UriPartial.Authority) +
                    webUrl +
                    "/_vti_bin/_vti_aut/author.dll",
                    results
                    );
            }
            catch (Exception ex)
            {
                LogFPSEErrors(
                            1,
                            EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName,
                                System.Reflection.MethodBase.GetCurrentMethod().Name),
                                "\n Failed in ListDocuments.\n" + ex.Message + "\n---\n" + ex.StackTrace);
            }
        }


        /// <summary>
        /// Checks the document in with an empty comment and without keeping it checked out;
        /// failures are only logged.
        /// </summary>
        public void CheckinDocument(string uri)
        {
            try
            {
                Uri sharepointURL = new Uri(uri);

                string webUrl, fileUrl;
                UrlToWebUrl(uri, out webUrl, out fileUrl);   //FPSE RPC method

                // The trailing newline matches the command-line format used by the upload bodies.
                string results = string.Format(
                    "method=checkin+document:6.0.2.5523&service_name=" +
                    webUrl +
                    "&document_name={0}&comment=&keep_checked_out=false\n",
                    fileUrl 
                    );

                 SendRequest(
                    sharepointURL.GetLeftPart(UriPartial.Authority) +
                    webUrl +
                    "/_vti_bin/_vti_aut/author.dll",                    
                    results
                    );

            }
            catch (Exception ex)
            {
                LogFPSEErrors(
                       1,
                       EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName,
                           System.Reflection.MethodBase.GetCurrentMethod().Name),
                       "\n Failed in CheckinDocument.\n" + ex.Message + "\n---\n" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Returns, through the ref argument, the cookies of a login session for the host of uri. A
        /// session is created and logged in on the first call or when the host root differs from
        /// the cached one, and a failed login leaves the argument unchanged.
        /// </summary>
        public static void CheckForFormsAuthentication(string uri, ref CookieContainer cookieContainer)
        {
            try
            {
                Uri sharepointURL = new Uri(uri);

                // Only scheme, host and port matter: all webs on one host share the login session.
                string strRootUrl = sharepointURL.GetLeftPart(UriPartial.Authority);

                // Logging in uses the static user name and password set by Initialize.
                if (null == m_authService)
                {
                    // The service object is stored before Login runs, so it stays cached even when
                    // the login fails or throws.
                    m_authService = new Authentication();

                    m_authService.Url = strRootUrl + "/_vti_bin/authentication.asmx";
                    m_authService.CookieContainer = new CookieContainer();
                    // Redirects are followed so that the login reply can still be reached when the
                    // server redirects the request.
                    m_authService.AllowAutoRedirect = true;

                    LoginResult lr = m_authService.Login(m_sUserName, m_sPassword);
                    // Cookies are handed out only on a clean login; any other error code leaves
                    // cookieContainer as the caller passed it, usually null.
                    if (lr.ErrorCode == LoginErrorCode.NoError)
                    {
                        cookieContainer = m_authService.CookieContainer;
                    }
                }
                else if (m_authService.Url != (strRootUrl + "/_vti_bin/authentication.asmx"))
                {
                    // A different host root: the old session is disposed and a fresh login is made
                    // against the new host.
                    m_authService.Dispose();
                    m_authService = new Authentication();

                    m_authService.Url = strRootUrl + "/_vti_bin/authentication.asmx";
                    m_authService.CookieContainer = new CookieContainer();
                    m_authService.AllowAutoRedirect = true;

                    LoginResult lr = m_authService.Login(m_sUserName, m_sPassword);
                    if (lr.ErrorCode == LoginErrorCode.NoError)
                    {
                        cookieContainer = m_authService.CookieContainer;
                    }
                }
                else
                {
                    // Same host as before: the cached container is returned without calling Login
                    // again.
                    cookieContainer = m_authService.CookieContainer;
                }
            }
            catch (Exception ex)
            {
                // Errors, including a failed Login call, are logged and swallowed, leaving
                // cookieContainer as passed.
                LogFPSEErrors(
                       1,
                       EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName,
                           System.Reflection.MethodBase.GetCurrentMethod().Name),
                       "\n Failed in CheckForFormsAuthentication.\n" + ex.Message + "\n---\n" + ex.StackTrace);
            }
        }


        /// <summary>
        /// POSTs postLength bytes of postBody to uri and returns the whole reply decoded as UTF-8,
        /// or null if anything throws, including an error HTTP status from GetResponse.
        /// </summary>
        public string SendRequest(string uri, byte[] postBody, long postLength)
        {
            string responseText = null;

            try
            {
                // Only the certificate setup is guarded here; a bad uri still throws again at
                // WebRequest.Create below and is caught by the outer block.
                try
                {
                    Uri targetUri = new Uri(uri);

                    if (targetUri.Scheme.ToLower() == "https")
                    {
                        //Handle HTTPs cert validation
                        try
                        {
                            // Assigned on ServicePointManager, so it affects every HTTPS
                            // connection in the process from now on.
                            ServicePointManager.ServerCertificateValidationCallback = myCertificateValidation;
                        }
                        catch { }
                    }
                }
                catch{}

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                // Sent as well as the standard Content-Type header, both with the same
                // form-encoded value.
                request.Headers.Add("X-Vermeer-Content-Type", "application/x-www-form-urlencoded");
                // Default credentials supply the current process identity for Windows
                // authentication; login cookies are added below only in the forms or basic case.
                request.Credentials = CredentialCache.DefaultCredentials;

                CookieContainer cookieContainerObj;
                // Cookies are attached only for the default app type combined with forms mode or
                // the basic-auth flag.
                if (m_iAppType == FPSEPublish.CV_APPTYPE_MS_SHAREPOINTV2_DOC)
                {
                    if( m_authMode == AuthenticationMode.Forms
                        || true == m_bUseBasicAuth )
                    {
                        try
                        {
                            cookieContainerObj = null;
                            // Uses the cached session when the host matches, otherwise logs in
                            // first; a null result leaves the request without a cookie container.
                            FPSEPublish.CheckForFormsAuthentication(uri, ref cookieContainerObj);

                            request.CookieContainer = cookieContainerObj;
                        }

                        catch{}
                    }
                }

                // Opening the request stream sends the request headers; the body follows in blocks
                // of at most 4096 bytes.
                Stream PostData = request.GetRequestStream();
                int offset = 0;
                // For example postLength 10000 writes 4096, then 4096, then the remaining 1808 and
                // stops; postLength 0 writes nothing.
                while (postLength > 0)
                {
                    if (postLength > 4096)
                    {
                        PostData.Write(postBody, offset, 4096);
                        postLength -= 4096;
                        offset += 4096;
                    }
                    else
                    {
                        // The last block is always 4096 bytes or fewer, so the conversion to int
                        // cannot overflow.
                        PostData.Write(postBody, offset, Convert.ToInt32(postLength));
                        break;
                    }
                }

                // The body must be closed before GetResponse, which sends the finished request and
                // waits for the reply.
                PostData.Close();

                HttpWebResponse webResponse = (HttpWebResponse)request.GetResponse();
                Stream responseStream = webResponse.GetResponseStream();
                StreamReader myReader = new StreamReader(responseStream, System.Text.Encoding.UTF8);
                // Reads the entire reply into memory, however large it is.
                responseText = myReader.ReadToEnd();

               // Logged at level 3 with the full reply text.
               LogFPSEErrors(
                        3,
                        EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName,
                            System.Reflection.MethodBase.GetCurrentMethod().Name),
                        "\n In SendRequest with ResponseText.\n" + responseText);

                ResponseStub = responseText;
                
                webResponse.Close();
                myReader.Close();
            }
            catch (Exception ex)
            {
                LogFPSEErrors(
                       1,
                       EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName,
                           System.Reflection.MethodBase.GetCurrentMethod().Name),
                       "\n Failed in SendRequest.\n" + ex.Message + "\n---\n" + ex.StackTrace);
            }

            // Null when any step above threw, otherwise the reply text.
            return responseText;
        }

        /// <summary>
        /// Convenience form: the string is sent as ASCII, and its char count is also its byte
        /// count.
        /// </summary>
        public string SendRequest(string uri, string postBody)
        {
            ASCIIEncoding encoder = new ASCIIEncoding();
            return SendRequest(uri, encoder.GetBytes(postBody), postBody.Length);
        }

        /// <summary>
        /// Same request as the string-returning overload, but it reads the reply line by line up to
        /// the first line containing a closing html tag and returns only success or failure. The
        /// bool parameter is never read; it only selects this overload.
        /// </summary>
        public bool SendRequest(string uri, byte[] postBody, long postLength, bool isGetDocVersionMetaData)
        {
            bool bRet = true;
            try
            {
                // Starts null; += treats null as empty, so the first line is appended normally.
                string responseText = null;

                try
                {
                    Uri targetUri = new Uri(uri);

                    if (targetUri.Scheme.ToLower() == "https")
                    {
                        //Handle HTTPs cert validation
                        try
                        {
                            ServicePointManager.ServerCertificateValidationCallback = myCertificateValidation;
                        }
                        catch { }
                    }
                }
                catch{}

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                request.Headers.Add("X-Vermeer-Content-Type", "application/x-www-form-urlencoded");
                request.Credentials = CredentialCache.DefaultCredentials;

                // Cookie handling identical to the string-returning overload.
                CookieContainer cookieContainerObj;
                if (m_iAppType == FPSEPublish.CV_APPTYPE_MS_SHAREPOINTV2_DOC)
                {
                    if (m_authMode == AuthenticationMode.Forms
                        || true == m_bUseBasicAuth)
                    {
                        try
                        {
                            cookieContainerObj = null;
                            FPSEPublish.CheckForFormsAuthentication(uri, ref cookieContainerObj);

                            request.CookieContainer = cookieContainerObj;
                        }

                        catch{}
                    }
                }

                // Same 4096-byte block loop as the string-returning overload.
                Stream PostData = request.GetRequestStream();
                int offset = 0;
                while (postLength > 0)
                {
                    if (postLength > 4096)
                    {
                        PostData.Write(postBody, offset, 4096);
                        postLength -= 4096;
                        offset += 4096;
                    }
                    else
                    {
                        PostData.Write(postBody, offset, Convert.ToInt32(postLength));
                        break;
                    }
                }
                PostData.Close();
                
				HttpWebResponse webResponse = (HttpWebResponse)request.GetResponse();
				Stream responseStream = webResponse.GetResponseStream();
				StreamReader myReader = new StreamReader(responseStream, System.Text.Encoding.UTF8);

				// Each line is stored with "\r\n" appended; nothing after the line that holds the
				// closing tag is read.
				string sTemp = "";
				do
				{
					sTemp = myReader.ReadLine();
					System.Text.StringBuilder tmp = new System.Text.StringBuilder();
					tmp.Append(sTemp);
					tmp.Append(("\r\n"));
					responseText += tmp.ToString();
				}
				while(sTemp.IndexOf("</html>") == -1);


                LogFPSEErrors(
                        3,
                        EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName,
                            System.Reflection.MethodBase.GetCurrentMethod().Name),
                        "\n In SendRequestToFetchVersionMetaData with ResponseText.\n" + responseText);
                
                // The partial reply, up to and including the closing tag line, is kept for the
                // caller.
                ResponseStub = responseText;
                webResponse.Close();
                myReader.Close();
            }
            catch (Exception ex)
            {
                LogFPSEErrors(
                        1,
                        EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName,
                            System.Reflection.MethodBase.GetCurrentMethod().Name),
                        "\n Failed in SendRequestToFetchVersionMetaData.\n" + ex.Message + "\n---\n" + ex.StackTrace);
                // Any failure, including a reply with no closing html tag, gives false.
                bRet = false;
            }
            return bRet;
        }

        /// <summary>
        /// Returns the text between "key=" and the next newline in response, or null when response
        /// is null, the key is absent or no newline follows it.
        /// </summary>
        private string GetReturnValue(ref string response, string key)
        {
            try
            {
                if (response == null)
                    return null;

                // find the key in response
                int pos = response.IndexOf(key + "=");
                // Takes the first occurrence, so a key that ends another name, such as "webUrl"
                // inside "xwebUrl=", would also match.
                if (-1 == pos)
                    return null;

                // find the end of the value which will be the next crlf
                pos += key.Length + 1;
                // With no newline after the value, end is -1 and Substring throws; the catch turns
                // this into null.
                int end = response.IndexOf("\n", pos);

                // return the found value
                return response.Substring(pos, end - pos);
            }
            catch (Exception ex)
            {
                LogFPSEErrors(
                            1,
                            EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName,
                                System.Reflection.MethodBase.GetCurrentMethod().Name),
                            "\n Failed in GetReturnValue.\n" + ex.Message + "\n---\n" + ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Puts a backslash before each of the nine listed characters, then URL-encodes the result.
        /// For example "/x y[1]" becomes "/x y\[1\]" and then "%2fx+y%5c%5b1%5c%5d". A null
        /// argument throws to the caller.
        /// </summary>
        public static string EncodeStringForFPRequest(string str)
        {
            string encodedStr = string.Empty;
            char[] escapableChars = { '\\', ';', ']', '[', '|', '=', '@', '+', '$' };
            int strIndex = 0;
            int strEscapableIndex = -1;

            // An empty string finds no match on the first pass and returns an empty result.
            do
            {
                // IndexOfAny finds the next special char at or after strIndex; when none remains
                // the rest of the string is copied unchanged.
                if ((strEscapableIndex = str.IndexOfAny(escapableChars, strIndex)) == -1)
                {
                    encodedStr += str.Substring(strIndex);
                    break;
                }

                // Copies the plain run before the special char, then the backslash and the char
                // itself.
                encodedStr += str.Substring(strIndex, (strEscapableIndex - strIndex));
                encodedStr += '\\';
                encodedStr += str[strEscapableIndex].ToString();
                strIndex = strEscapableIndex + 1;

            } while (strIndex != str.Length);

            // HttpUtility.UrlEncode also encodes the added backslashes, slashes and spaces, the
            // latter as '+'.
            return System.Web.HttpUtility.UrlEncode(encodedStr);
        }

        /// <summary>
        /// Asks the server which web contains uri and splits its path into webUrl (decoded,
        /// starting with '/') and fileUrl (the rest, escaped and encoded). Both stay null when the
        /// lookup fails, and fileUrl alone stays null if cutting the path throws.
        /// </summary>
        public void UrlToWebUrl(string uri, out string webUrl, out string fileUrl)
        {
            webUrl = null;
            fileUrl = null;

            try
            {
                Uri targetUri = new Uri(uri);
                // LocalPath is already unescaped, so spaces and other chars are encoded here
                // exactly once.
                string encodedPath = EncodeStringForFPRequest(targetUri.LocalPath);
                string results = string.Format(
                   "method=url+to+web+url&url={0}&flags=0",
                    encodedPath
                    );

                // Sent to the host root rather than to any web, since the owning web is not known
                // yet.
                string response = SendRequest(
                    targetUri.GetLeftPart(UriPartial.Authority) +
                    "/_vti_bin/shtml.dll/_vti_rpc", results
                    );
                // The web path is read from the "webUrl=" line of the reply.
                webUrl = GetReturnValue(ref response, "webUrl");
                if (null == webUrl)
                {
                    LogFPSEErrors(
                        1,
                        EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName,
                            System.Reflection.MethodBase.GetCurrentMethod().Name),
                        "\n Failed in UrlToWebUrl, WebUrl is Empty.\n");
                    return;
                }
                // The reply carries the path encoded; it is decoded before being used in endpoints
                // and service_name.
                webUrl = System.Web.HttpUtility.UrlDecode(webUrl);

                // For example LocalPath "/sites/team/docs/a.doc" with webUrl "/sites/team" (11
                // chars) removes 12 chars, the web path plus its slash, leaving "docs/a.doc",
                // which is encoded to "docs%2fa.doc".
                if (webUrl.Length > 1)
                {
                    fileUrl = targetUri.LocalPath.Remove(0, webUrl.Length + 1);
                    fileUrl = EncodeStringForFPRequest(fileUrl);
                }
                else
                {
                    // A web path of one char or less, such as "/" for the root web, only drops the
                    // leading slash.
                    fileUrl = EncodeStringForFPRequest(targetUri.LocalPath.Remove(0, 1));
                }
                
            }
            catch (Exception ex)
            {
                LogFPSEErrors(
                      1,
                      EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName,
                          System.Reflection.MethodBase.GetCurrentMethod().Name),
                      "\n Failed in UrlToWebUrl.\n" + ex.Message + "\n---\n" + ex.StackTrace);
            }
        }


        /// <summary>
        /// Used as the process-wide certificate callback; returns true only when SslPolicyErrors
        /// reports no chain, name or availability problems.
        /// </summary>
        public bool myCertificateValidation(
                               Object sender,
                               System.Security.Cryptography.X509Certificates.X509Certificate cert,
                               System.Security.Cryptography.X509Certificates.X509Chain chain,
                               System.Net.Security.SslPolicyErrors Errors)
        {
            return Errors == System.Net.Security.SslPolicyErrors.None;
		}


        //-------------------------------------------------//

        public int ReadFileDataInChunks(ref string errExceptionMsg, ref byte[] fileData, ref string fileUrl, bool bFirstTime, ref Stream fileStream)
        {
            // Each call returns at most 51200 bytes.
            int bytesToRead = 51200;      //50 KB

            int retVal = 0;
            int bytesRead = 0;

            try
            {
                // On the first call the GET request is made and its response stream is handed back
                // through fileStream; later calls must pass bFirstTime false and the same stream.
                if (bFirstTime)
                {
                    Uri uri = new Uri(fileUrl);
                    if (uri.Scheme.ToLower() == "https")
                    {
                        //Handle HTTPs cert validation
                        try
                        {
                            ServicePointManager.ServerCertificateValidationCallback = myCertificateValidation;
                        }
                        catch { }
                    }

                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                    request.Method = "GET";
                    // -1 is Timeout.Infinite, so the request waits as long as the server takes.
                    request.Timeout = -1;
                    request.Credentials = CredentialCache.DefaultCredentials;

                    CookieContainer cookieContainerObj;
                    // Same cookie rule as SendRequest: only the default app type with forms mode
                    // or the basic-auth flag gets login cookies.
                    if (m_iAppType == FPSEPublish.CV_APPTYPE_MS_SHAREPOINTV2_DOC)
                    {
                        if (m_authMode == AuthenticationMode.Forms
                            || true == m_bUseBasicAuth)
                        {
                            try
                            {
                                cookieContainerObj = null;
                                FPSEPublish.CheckForFormsAuthentication(fileUrl, ref cookieContainerObj);

                                request.CookieContainer = cookieContainerObj;
                            }

                            catch{}
                        }
                    }

                    HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                    // The response object is not kept; the stream is closed when the data ends or
                    // a read fails.
                    fileStream = response.GetResponseStream();
                }

                fileData = new byte[bytesToRead];
                // A read may return fewer bytes than requested before the end is reached. The
                // caller must keep calling until the return value is 1 or -1; if each read fills
                // its buffer, a 120000-byte file comes back as 51200, 51200 and 17600 bytes,
                // followed by 1.
                bytesRead = fileStream.Read(fileData, 0, bytesToRead);
                // Zero bytes means the end of the stream: it is closed, fileData is set to null
                // and 1 is returned.
                if (0 == bytesRead)
                {
                    fileStream.Close();
                    fileData = null;
                    retVal = 1;
                }
                else if (bytesToRead != bytesRead)  // bytesRead has crossed the end of the file.
                {
                    if (bytesRead < bytesToRead
                        && bytesRead > 0)
                    {
                        // A short read returns 0 with fileData cut to exactly bytesRead bytes, so
                        // the caller can use fileData.Length as the count.
                        byte[] tempData = new byte[bytesRead];
                        System.Array.Copy(fileData, tempData, bytesRead);
                        fileData = null;

                        fileData = new byte[bytesRead];
                        tempData.CopyTo(fileData, 0);
                    }
                    else
                    {
                        // Reports -1 with a message and closes the stream.
                        fileData = null;
                        retVal = -1;
                        fileStream.Close();
                        errExceptionMsg = "Stream read returned < 0 no of bytes as ret val.";
                    }
                }
            }
            catch (Exception exp)
            {
                // Any exception, from the request or from a read, gives -1 with the full exception
                // text in errExceptionMsg.
                errExceptionMsg = exp.ToString();
                retVal = -1;
            }

            // 0 means fileData holds the next block, 1 means the end of the file, and -1 means
            // failure.
            return retVal;
        }
    }// class
}// namespace
