/*
 * Represents a SharePoint location as four levels (web application, site collection, web and a
 * folder sub-path). These are kept both as separate fields and as one backslash string of the form
 * "\MB\<webApp>\<siteCollection>\<web>\<sub\path>". GeneratePath builds that string, replacing '/'
 * and '\' inside the first three levels with control characters so that each URL stays one
 * component; ParsePath splits the string and decodes it again. Every setter regenerates the
 * string, so the fields and m_spPath stay in step. Static helpers derive object URLs,
 * server-relative URLs and relative paths from the parts.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace CVSPUtilsNamespace
{
    public class CVSPPath
    {
        public const string BROWSE_VIEW_DIRECTORY_NAME = "{20d03aa2-7726-42d8-8381-fdda7a8a1c47}";

        private string m_spPath = "";
        private string m_spDecodedPath = "";

        private string m_webApp = "";
        private string m_siteCollection = "";
        private string m_web = "";
        private string m_subPath = "";

        #region const variables

        /// <summary>
        /// EncodePathComponent puts 0x11 in place of '\' and 0x13 in place of '/', and
        /// DecodePathComponent turns them back.
        /// </summary>
        public static string backslashReplacementString = ((char)0x11).ToString();
        public static string forwardSlashReplacementString = ((char)0x13).ToString();
        #endregion

        public string GetSPPath()
        {
            return m_spPath;
        }

        public string GetDecodedSPPath()
        {
            return DecodePathComponent(m_spPath);
        }

        public string GetWebApp()
        {
            return m_webApp;
        }

        public string GetSiteCollection()
        {
            return m_siteCollection;
        }

        public string GetWeb()
        {
            return m_web;
        }

        public string GetSubPath()
        {
            return m_subPath;
        }

        public CVSPPath()
        {
            m_spPath = GeneratePath("", "", "", "");
        }

        /// <summary>
        /// Expects a string in the GeneratePath form; the levels are decoded, and the sub-path
        /// comes back with '/' separators.
        /// </summary>
        public CVSPPath(string spPath)
        {
            m_spPath        = spPath;
            m_spDecodedPath = DecodePathComponent(spPath);
            ParsePath(m_spPath, out m_webApp, out m_siteCollection, out m_web, out m_subPath);
        }

        //Field web passed may include host name prepended ...so, remove it
        public CVSPPath(string webApp, string siteCollection, string web, string subPath, bool isRestorePath = false)
        {
            m_webApp = webApp;
            if (isRestorePath == false)
            {
                m_webApp = m_webApp.TrimEnd('/');
                if (!String.IsNullOrEmpty(siteCollection))
                {
                    // Only a value containing both the web app and ':' is cut. Anything else, such
                    // as a URL on another host, is stored whole, and IsHostNamedSiteCollection
                    // then reports true for it.
                    if (siteCollection.Contains(m_webApp) && siteCollection.Contains(":"))
                    {
                        m_siteCollection = siteCollection.Substring(m_webApp.Length);
                        // The root site collection becomes "/" so the levels below it are not dropped.
                        if (0 == m_siteCollection.Length)
                            m_siteCollection = "/";
                    }
                    else
                        m_siteCollection = siteCollection;
                }
                if (!String.IsNullOrEmpty(web))
                {
                    if (web.Contains(siteCollection) && web.Contains(":"))
                    {
                        m_web = web.Substring(siteCollection.Length);
                        // A web equal to the site collection becomes "/" rather than empty, so
                        // GeneratePath still writes the sub-path below it.
                        if (0 == m_web.Length)
                            m_web = "/";
                    }
                    else
                        m_web = web;
                }
            }
            else
            {
                m_siteCollection = siteCollection;
                m_web = web;
            }

            m_subPath = subPath;
            m_spPath = GeneratePath(m_webApp, m_siteCollection, m_web, m_subPath);
        }

        public bool IsHostNamedSiteCollection()
        {
            bool isHostNamedUrl = false;
            if ((m_siteCollection.StartsWith("http://") || m_siteCollection.StartsWith("https://")))
                isHostNamedUrl = true;

            return isHostNamedUrl;
        }

        /// <summary>
        /// Round-trips through ParsePath and GeneratePath, which normalises the input: text before
        /// the first backslash is dropped, a leading "MB" is skipped, and a sub-path written with
        /// '/' comes out with '\'.
        /// </summary>
        public static string EncodeSPPath(string spPath)
        {
            string webApp;
            string sitecoll;
            string web;
            string subpath;

            ParsePath(spPath, out webApp, out sitecoll, out web, out subpath);
            return GeneratePath(webApp, sitecoll, web, subpath);
        }

        /// <summary>
        /// Each setter rebuilds m_spPath from all four fields; setting a lower level while a higher
        /// one is empty leaves the string unchanged.
        /// </summary>
        public void SetWebApp(string webAppPath)
        {
            m_webApp = webAppPath;
            m_spPath = GeneratePath(m_webApp, m_siteCollection, m_web, m_subPath);
        }

        public void SetSiteCollection(string scPath)
        {
            m_siteCollection = scPath;
            m_spPath = GeneratePath(m_webApp, m_siteCollection, m_web, m_subPath);
        }

        public void SetWeb(string webPath)
        {
            m_web = webPath;
            m_spPath = GeneratePath(m_webApp, m_siteCollection, m_web, m_subPath);
        }

        public void SetSubPath(string subPath)
        {
            m_subPath = subPath;
            m_spPath = GeneratePath(m_webApp, m_siteCollection, m_web, m_subPath);
        }

        /// <summary>
        /// Requires all four levels to be empty, which is stricter than IsRoot, which looks only at
        /// the web app.
        /// </summary>
        public bool IsEmpty()
        {
            if (GetWebApp().Length != 0 ||
                GetSiteCollection().Length != 0 ||
                GetWeb().Length != 0 ||
                GetSubPath().Length != 0)
                return false;

            return true;
        }

        /// <summary>
        /// A top folder is a non-empty sub-path with one component, such as "Lists" but not
        /// "Lists/Docs".
        /// </summary>
        public bool IsTopFolder()
        {
            if (String.IsNullOrEmpty(m_subPath))
                return false;

            return !m_subPath.Contains('\\') && !m_subPath.Contains('/');
        }

        public bool IsRoot()
        {
            if (GetWebApp().Length == 0)
                return true;
            else
                return false;
        }

        public bool IsWebApp()
        {
            if (GetWebApp().Length > 0 &&
                GetSiteCollection().Length == 0 &&
                GetWeb().Length == 0 &&
                GetSubPath().Length == 0)
                return true;

            return false;
        }

        public bool IsSiteCollection()
        {
            if (GetWebApp().Length > 0 &&
                GetSiteCollection().Length > 0 &&
                GetWeb().Length == 0 &&
                GetSubPath().Length == 0)
                return true;

            return false;
        }

        public bool IsWeb()
        {
            if (GetWebApp().Length > 0 &&
                GetSiteCollection().Length > 0 &&
                GetWeb().Length > 0 &&
                GetSubPath().Length == 0)
                return true;

            return false;
        }

        public bool HasSubPath()
        {
            if (String.IsNullOrEmpty(m_subPath))
                return false;

            return true;
        }

        /// <summary>
        /// Returns what follows the parent's path and separator, "" when the two are equal, or this
        /// whole path when it is not under the parent. Unlike CVSPDBPath.GetRelativeSPPath, the
        /// result stays encoded.
        /// </summary>
        public string GetRelativeSPPath(CVSPPath parentSPPath)
        {
            string parentSPPathStr = parentSPPath.GetSPPath();
            int index = 0;

            if (m_spPath.StartsWith(parentSPPathStr + "\\"))
                index = parentSPPathStr.Length + 1; //Take care of the backslash too.
            else if (m_spPath == parentSPPathStr)
                index = m_spPath.Length;

            return m_spPath.Substring(index);
        }

        /// <summary>
        /// Encode the path
        /// </summary>
        public static string GetEncodedPath(string spPath)
        {
            return EncodePathComponent(spPath);
        }

        /// <summary>
        /// Decode the path
        /// </summary>
        public static string GetDecodedPath(string spPath)
        {
            return DecodePathComponent(spPath);
        }

        public static string GetSPObjectUrl(CVSPPath spPath, bool isWeb)
        {
            string retVal = "";
            if (spPath.IsHostNamedSiteCollection())
            {
                if (isWeb)
                {
                    if (spPath.GetWeb().StartsWith("http:") || spPath.GetWeb().StartsWith("https:"))
                    {
                        retVal = spPath.GetWeb();
                    }
                    else
                    {
                        string url = spPath.GetSiteCollection() + spPath.GetWeb();
                        retVal = url;
                    }
                }
                else
                {
                    retVal = spPath.GetSiteCollection();
                }
            }
            else
            {
                string siterelurl = spPath.GetWebApp() + spPath.GetSiteCollection();
                if (isWeb)
                {
                    retVal = siterelurl.TrimEnd('/') + spPath.GetWeb();
                }
                else
                {
                    retVal = siterelurl;
                }
            }
            retVal = retVal.TrimEnd('/');
            return retVal;
        }

        public static string GetServerRelURL(CVSPPath spPath, bool isWeb)
        {
            string serverRelUrl = "";
            try
            {
                serverRelUrl = spPath.GetSiteCollection().TrimEnd('/');
                if ((spPath.IsHostNamedSiteCollection()))
                {
                    int lastIndex = serverRelUrl.LastIndexOf("://");
                    int relStart = serverRelUrl.IndexOf("/", lastIndex + 3);
                    if (relStart > 0)
                        serverRelUrl = serverRelUrl.Substring(relStart);
                    else
                        serverRelUrl = "";
                }
                serverRelUrl = serverRelUrl + "/" + spPath.GetWeb().Trim('/');
                if (!isWeb && (spPath.GetSubPath().Length > 0))
                {
                    serverRelUrl = serverRelUrl.TrimEnd('/') + '/' + spPath.GetSubPath();
                }
            }
            catch { }

            return serverRelUrl;
        }

        /// <summary>
        /// Trims delim from both ends of each part, skips parts that become empty and joins the
        /// rest with one delim: ('/', "a/", "/b", "", "c") gives "a/b/c", with no leading
        /// delimiter.
        /// </summary>
        public static string CombineSPUrl(char delim, params string[] paths)
        {
            string url = "";

            for( int i = 0; i < paths.Length; ++i)
            {
                string trimmedPath = paths[i].Trim(delim);
                if (!string.IsNullOrEmpty(trimmedPath))
                {
                    url += trimmedPath + delim;
                }
            }

            return url.TrimEnd(delim);
        }

        public static string GeneratePath(string webApp, string siteCollection, string web, string subPath)
        {
            StringBuilder sbSPPath = new StringBuilder(CVSPConstants.S_MB_PREFIX_BACK_SLASH);

            if (webApp.Length > 0)
            {
                sbSPPath.Append("\\");
                sbSPPath.Append(EncodePathComponent(webApp));
                if (siteCollection.Length > 0)
                {
                    sbSPPath.Append("\\");
                    sbSPPath.Append(EncodePathComponent(siteCollection));
                    if (web.Length > 0)
                    {
                        sbSPPath.Append("\\");
                        sbSPPath.Append(EncodePathComponent(web));
                        if (subPath.Length > 0)
                        {
                            sbSPPath.Append("\\");
                            sbSPPath.Append(ConvertSlashesToBackslashes(subPath));
                        }
                    }
                }
            }

            return sbSPPath.ToString();
        }

        /// <summary>
        /// Reverses GeneratePath. Text before the first backslash is discarded, so a string with no
        /// backslash yields four empty levels. Empty components are removed and a leading "MB" is
        /// skipped. The next three components are decoded into the levels, and everything left is
        /// joined with '/' into the sub-path, so "\MB\A\B\C\x\y" gives A, B, C and "x/y".
        /// </summary>
        public static void ParsePath(string spPath, out string webApp, out string siteCollection, out string web, out string subPath)
        {
            webApp = "";
            siteCollection = "";
            web = "";
            subPath = "";

            if (!spPath.StartsWith("\\"))
            {
                int firstBackslash = spPath.IndexOf("\\");
                spPath = firstBackslash >= 0 ? spPath.Substring(firstBackslash) : "";
            }
            if (spPath.Length == 0 || spPath[0] != '\\')
                return;
            char[] delimiterChars = { '\\' };
            String[] elements = spPath.Split(delimiterChars, StringSplitOptions.RemoveEmptyEntries);

            int index = 0;

            if (elements.Length == 0)
                return;

            if (elements[index] == CVSPConstants.S_MB_PREFIX)
            {
                index++;
            }

            if (elements.Length > index && elements[index].Length > 0)
            {
                webApp = DecodePathComponent(elements[index++]);
                if (elements.Length > index && elements[index].Length > 0)
                {
                    siteCollection = DecodePathComponent(elements[index++]);
                    if (elements.Length > index && elements[index].Length > 0)
                    {
                        web = DecodePathComponent(elements[index++]);
                        subPath = String.Join("/", elements, index, elements.Length - index);
                    }
                }
            }
        }

        private static string EncodePathComponent(string str)
        {
            MatchEvaluator evaluator = new MatchEvaluator(EncodePathComponentMatchEvaluator);
            return Regex.Replace(str, @"[/\\]", evaluator);
        }

        private static string EncodePathComponentMatchEvaluator(Match match)
        {
            switch (match.Value)
            {
                case "/":
                    return forwardSlashReplacementString;
                case "\\":
                    return backslashReplacementString;
            }
            return match.Value;
        }

        private static string DecodePathComponent(string str)
        {
            MatchEvaluator evaluator = new MatchEvaluator(DecodePathComponentMatchEvaluator);
            string replacementStrings = string.Format(@"[{0}{1}]", forwardSlashReplacementString, backslashReplacementString);
            return Regex.Replace(str, replacementStrings, evaluator);
        }

        private static string DecodePathComponentMatchEvaluator(Match match)
        {
            if (match.Value == forwardSlashReplacementString)
                return "/";

            if (match.Value == backslashReplacementString)
                return "\\";

            return match.Value;
        }

        private static string ConvertSlashesToBackslashes(string str)
        {
            return str.Replace("/", "\\");
        }

        /// <summary>
        /// Check if the path is already encoced for escape sequence
        /// </summary>
        /// <param name="str">path string</param>
        /// <returns>bool true or false</returns>
        public static bool IsPathEncoded(string str)
        {
            // Looks only for the forward-slash replacement, so a string holding only backslash
            // replacements reports false.
            if (str.Contains(forwardSlashReplacementString))
                return true;

            return false;
        }

        /// <summary>
        /// Replaces every '/' in the whole string, separators included, and leaves backslashes
        /// alone, which differs from the per-level encoding in GeneratePath.
        /// </summary>
        public static string GetEncodedSPPath(string str)
        {
            return str.Replace("/", CVSPPath.forwardSlashReplacementString);
        }

        public bool IsAltViewPath()
        {
            return m_spPath.StartsWith(BROWSE_VIEW_DIRECTORY_NAME);
        }

        /// <summary>
        /// Returns url2 relative to url1 without a leading '/': "/sites/a" and "/sites/a/w/x" give
        /// "w/x". A url2 not below url1 is returned unchanged. An exception, such as from a null
        /// url2, is logged and gives "/".
        /// </summary>
        public static string GetRelativeUrl(string url1, string url2)
        {
            string sRelative = "/";

            try
            {
                if (url2.StartsWith(url1 + "/") && string.Compare(url1, url2, true) != 0)
                {
                    int startIndex = url1.Length;
                    sRelative = url2.Substring(startIndex + 1);
                }
                else
                    sRelative = url2;
            }
            catch (Exception e)
            {
                CVSPLogger.Debug("GetRelativeUrl", "Exception - {0}", e.Message);
            }
            return sRelative;
        }

        /*
         * This method assumes that input url would be of format as  - 
         * protocol://server/relative path
         * In this example, relative Url should be /relative path
         */
        public static bool GetServerRelativeUrl(string inputUrl, out string relativeUrl)
        {
            relativeUrl = "/";

            try
            {
                //Calculate start of hostname's end. Note, it may not be 7 everytime because of https
                int hostEnd = inputUrl.LastIndexOf("://") + 3;

                if (hostEnd > -1)
                {
                    //Calculate where first / appears after protocol and server name. This is the beginning of relative path.
                    int relStart = inputUrl.IndexOf("/", hostEnd);
                    if (relStart > -1)
                        relativeUrl = inputUrl.Substring(relStart);
                }
                else
                {
                    relativeUrl = inputUrl;
                }
            }
            catch (Exception e)
            {
                CVSPLogger.debug("Exception forming relative Url - {0}", e.Message);
                return false;
            }

            return true;
        }
    }
}
