/*
 * Adds one user as site administrator to every site that a SharePoint `stsadm.exe` lists under a
 * given URL. Main parses the command-line options into static fields and maps the version text to
 * a number. It then runs `stsadm -o enumsites` and saves that output to cvsites.xml. Finally it
 * reads the file back with an XmlTextReader. For each Site element whose owner differs from the
 * given login, it runs `stsadm -o adduser`. A failure on one site is reported and the loop carries
 * on with the rest.
 */
using System;
using System.Text;
using System.Xml;
using System.IO;

namespace CVAddSiteAdminNameSpace
{
    class CVAddSiteAdmin
    {
        /// <summary>
        /// Option values filled by Main from the command line; each stays empty until its flag is
        /// seen, and Main refuses to run if any is still empty.
        /// </summary>
        private static string m_sUrl = "";
        private static string m_sUserLogin = "";
        private static string m_sUserEmail = "";
        private static string m_sUserName = "";
        /// <summary>
        /// Folder holding stsadm.exe; both process launches append "\stsadm.exe" to it.
        /// </summary>
        private static string m_sPath = "";
        private static string m_sVersion = "";

        /// <summary>
        /// Relative path, so the file lands in the process's current directory; it is deleted at
        /// startup, appended to once, then read back.
        /// </summary>
        private const string FILE_SITE_XML = "cvsites.xml";

        /// <summary>
        /// Stays -1 until Main maps the version text to 2003, 2007 or 2010; SetSiteAdmin checks it
        /// only for 2003 to pick the role.
        /// </summary>
        private static int m_nVersion = -1;

        // read the number of sites from the current element
        static int GetNumberOfSites(ref string errorMessage, ref XmlTextReader reader)
        {
            // Walks the current element's attributes and matches the name case-insensitively. A
            // non-numeric COUNT makes Convert throw, which lands in the catch and yields -1, the
            // same result as a missing attribute.
            try
            {
                while (reader.MoveToNextAttribute())
                {
                    if (reader.Name.ToUpper() == "COUNT")
                    {
                        return Convert.ToInt32(reader.Value);
                    }
                }
            }

            catch (Exception ex)
            {
                errorMessage = ex.ToString();
                return -1;
            }

            errorMessage = "Error: Cannot find the 'COUNT' attribute in the XML";
            return -1;
        }

        /// <summary>
        /// Reads URL and OWNER from the current Site element's attributes by case-insensitive name.
        /// Success depends on URL alone, so a site without an OWNER attribute still succeeds and
        /// leaves the owner as the caller set it.
        /// </summary>
        static bool GetSite(ref string errorMessage, ref XmlTextReader reader, ref string sSiteUrl, ref string sCurrentSiteOwner)
        {
            bool nFound = false;
            bool oFound = false;
            try
            {
                while (reader.MoveToNextAttribute())
                {
                    if (reader.Name.ToUpper() == "URL")
                    {
                        sSiteUrl = reader.Value;
                        nFound = true;
                    }

                    if (reader.Name.ToUpper() == "OWNER")
                    {
                        sCurrentSiteOwner = reader.Value;
                        oFound = true;
                    }

                    // Stops early once both are seen; otherwise the loop ends after the last
                    // attribute.
                    if (nFound == true && oFound == true) break;
                }
            }

            catch (Exception ex)
            {
                errorMessage = ex.ToString();
                return false;
            }

            return (nFound);
        }

        // wrap a value as a single quoted command-line argument
        static string QuoteArgument(string value)
        {
            // Applies the Windows command-line quoting rule: backslashes count as literal unless
            // they come before a quote. Trace `a\"b`: the backslash is held (count 1), then the
            // quote emits 1*2+1 = 3 backslashes and the quote, giving `"a\\\"b"`. A null or empty
            // value gives `""`.
            StringBuilder sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char ch in (value ?? ""))
            {
                if (ch == '\\')
                {
                    backslashes++;
                    continue;
                }
                // Backslashes before a quote are doubled and one more escapes the quote;
                // backslashes before any other character pass through unchanged.
                if (ch == '"')
                    sb.Append('\\', backslashes * 2 + 1);
                else
                    sb.Append('\\', backslashes);
                sb.Append(ch);
                backslashes = 0;
            }
            // Trailing backslashes are doubled so the closing quote is not escaped: `C:\dir\`
            // becomes `"C:\dir\\"`.
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }

        static int WriteSTSADMOutputToFile(ref string errorMessage, string sXml)
        {
            // Remember to write to the file
            try
            {
                // Opens in append mode with UTF-8; Main deletes the file beforehand, so it holds
                // only this run's enumeration.
                StreamWriter sw = new StreamWriter(FILE_SITE_XML, true, System.Text.Encoding.UTF8);
                sw.WriteLine(sXml);
                sw.Flush();
                sw.Close();
            }
            catch (Exception ex)
            {
                errorMessage = ex.ToString();
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Returns 0 on success, -2 when stsadm exits with -1 (its output is printed instead of
        /// saved), and -1 on a launch or write exception.
        /// </summary>
        static int GenerateSiteXml(ref string errorMessage)
        {
            try
            {
                string scriptPath = string.Format("{0}\\stsadm.exe", m_sPath);

                // Use ProcessStartInfo class
                System.Diagnostics.ProcessStartInfo StartInfo = new System.Diagnostics.ProcessStartInfo();
                StartInfo.FileName = scriptPath;
                // The URL is quoted so spaces or quotes in it reach stsadm as a single argument.
                StartInfo.Arguments = string.Format("-o enumsites -url {0}", QuoteArgument(m_sUrl));
                StartInfo.RedirectStandardOutput = true;
                StartInfo.UseShellExecute = false;

                // Start the process.
                System.Diagnostics.Process proc = System.Diagnostics.Process.Start(StartInfo);

                string results;
                // Output is drained before WaitForExit; if the order were reversed, a child that
                // filled the redirected pipe would block and the wait would never return.
                results = proc.StandardOutput.ReadToEnd();

                proc.WaitForExit();
                if (proc.HasExited)
                {
                    // Only exit code -1 counts as failure; any other exit code has its output
                    // written to the XML file as is.
                    if (proc.ExitCode == -1)
                    {
                        Console.WriteLine(results);
                        return -2;
                    }
                    else
                    {
                        // Write the results to a file
                        if (WriteSTSADMOutputToFile(ref errorMessage, results) < 0) 
                            return -1;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error enumerating sites: '{0}'", ex.ToString());
                return -1;
            }

            return 0;
        }
        /// <summary>
        /// Grants the configured user site-admin rights on one site; returns 0, -2 when stsadm
        /// exits with -1, or -1 on an exception.
        /// </summary>
        static int SetSiteAdmin(ref string errorMessage, string sSiteUrl)
        {
            // Execute STSADM
            try
            {
                string scriptPath = string.Format("{0}\\stsadm.exe", m_sPath);

                // Use ProcessStartInfo class
                System.Diagnostics.ProcessStartInfo StartInfo = new System.Diagnostics.ProcessStartInfo();
                StartInfo.FileName = scriptPath;
                // Version 2003 uses the role "Administrator"; 2007 and 2010 both take the else
                // branch with "Full Control".
                if (m_nVersion == 2003)
                {
                    StartInfo.Arguments = string.Format("-o adduser -url {0} -userlogin {1} -useremail {2} -username {3} -role \"Administrator\" -siteadmin",
                        QuoteArgument(sSiteUrl), QuoteArgument(m_sUserLogin), QuoteArgument(m_sUserEmail), QuoteArgument(m_sUserName));
                }
                else
                {
                    StartInfo.Arguments = string.Format("-o adduser -url {0} -userlogin {1} -useremail {2} -username {3} -role \"Full Control\" -siteadmin",
                        QuoteArgument(sSiteUrl), QuoteArgument(m_sUserLogin), QuoteArgument(m_sUserEmail), QuoteArgument(m_sUserName));
                }

                StartInfo.RedirectStandardOutput = true;
                StartInfo.UseShellExecute = false;

                // Start the process.
                System.Diagnostics.Process proc = System.Diagnostics.Process.Start(StartInfo);
                System.IO.StreamReader myOutput = proc.StandardOutput;

                proc.WaitForExit();
                if (proc.HasExited)
                {
                    string results = myOutput.ReadToEnd();
                    if (proc.ExitCode == -1)
                    {
                        Console.WriteLine(results);
                        return -2;
                    }
                }
            }
            catch (Exception ex)
            {
                errorMessage = ex.ToString();
                return -1;
            }

            return 0;
        }

		static int Main(string[] args)
        {
            string errorMessage = "";
            string sSiteUrl = "";
            string sCurrentSiteOwner = "";
            int nSitesTotal = 0;
            int nSitesSpecified = 0;

            int i = 0;
            // `option` and `argvs` are overwritten inside the loop; flags are matched
            // case-insensitively after stripping a leading '-' or '/'.
            string argvs = (args.Length > 0) ? args[0] : "";

            string option = "i";
            for (i = 0; i < args.Length; i++)
            {
                argvs = args[i];
                if (argvs[0] == '-' || argvs[0] == '/')
                {
                    option = argvs.Substring(1);

                    if (option.ToUpper() == "URL")
                    {
                        // Pre-increment consumes the next argument as the value; if the flag is
                        // last, i still advances, the loop ends, and the field stays empty.
                        if (args.Length > ++i)
                            m_sUrl = args[i];
                    }

                    if (option.ToUpper() == "VER")
                    {
                        if (args.Length > ++i)
                            m_sVersion = args[i];
                    }
                    if (option.ToUpper() == "UL")
                    {
                        if (args.Length > ++i)
                            m_sUserLogin = args[i];
                    }

                    if (option.ToUpper() == "UE")
                    {
                        if (args.Length > ++i)
                            m_sUserEmail = args[i];
                    }

                    if (option.ToUpper() == "UN")
                    {
                        if (args.Length > ++i)
                            m_sUserName = args[i];
                    }

                    if (option.ToUpper() == "SPATH")
                    {
                        if (args.Length > ++i)
                            m_sPath = args[i];
                    }
                }
            }

            // Every option is required; an empty value also counts as missing.
            if (m_sUrl == "" || m_sVersion == "" || m_sUserEmail == "" || m_sUserName == "" || m_sUserLogin == "" || m_sPath == "")
            {
                Console.WriteLine("Usage: CVAddSiteAdmin -VER <SharePoint Version> -URL <Virual Server URL> -UL <User Login> -UE <User Email> -UN <User Name> -SPATH <STSADM location>");
                return -1;
            }

            // Clears output from an earlier run, since the writer appends.
            if (File.Exists(FILE_SITE_XML)) File.Delete(FILE_SITE_XML);

            // Both the V-form and the year form are accepted; V4/2010 is mapped too, although the
            // message below names only the first four.
            switch (m_sVersion.ToUpper())
            {
                case "V2":
                case "2003":
                    m_nVersion = 2003;
                    break;
                case "V3":
                case "2007":
                    m_nVersion = 2007;
                    break;
                case "V4":
                case "2010":
                    m_nVersion = 2010;
                    break;
                default:
                    Console.WriteLine("Unknown version '{0}'. Allowable values: V2/2003/V3/2007", m_sVersion);
                    return -1;
            }

            // generate the xml file for all sites from stsadm
            Console.WriteLine(string.Format("Enumerating the list of sites in '{0}'. Please wait ...", m_sUrl));
            int nSuccess = GenerateSiteXml(ref errorMessage);
            // A -2 result already printed stsadm's output, so only a -1 result gets the extra
            // message here.
            if (nSuccess == -1)
            {
                Console.WriteLine("Error enumerating list of sites in '{0}'", m_sUrl);
                return -1;
            }
            else if (nSuccess == -2)
            {
                return -1;
            }

            // read the ouput file
            XmlTextReader reader = new XmlTextReader(FILE_SITE_XML);
            // With a null resolver the reader does not fetch external DTDs or entities that the
            // stsadm output might reference.
            reader.XmlResolver = null;
            while (reader.Read())
            {
                // Node Types: http://msdn.microsoft.com/library/en-us/cpref/html/frlrfsystemxmlxmlnodetypeclasstopic.asp

                XmlNodeType nType = reader.NodeType;
                if (nType == XmlNodeType.Element)
                {
                    if (reader.Name.ToUpper() == "SITES")
                    {
                        // Reads COUNT from the Sites element; an empty server ends the run with
                        // success before any Site is processed.
                        nSitesTotal = GetNumberOfSites(ref errorMessage, ref reader);

                        // Any positive count simply continues; the count does not bound the Site
                        // loop below.
                        switch (nSitesTotal)
                        {
                            case 0:
                                Console.WriteLine(string.Format("No Sites Found in the Virtual Server '{0}'.", m_sUrl));
                                return 0;
                            case -1:
                                Console.WriteLine(string.Format("Error: '{0}'", errorMessage));
                                return -1;
                        }
                    }

                    else if (reader.Name.ToUpper() == "SITE")
                    {
                        // Reset because GetSite leaves the owner untouched when the attribute is
                        // absent, which would otherwise carry the previous site's owner over.
                        sCurrentSiteOwner = "";

                        // We have a site, grab the url
                        if (GetSite(ref errorMessage, ref reader, ref sSiteUrl, ref sCurrentSiteOwner) == false)
                        {
                            Console.WriteLine(string.Format("Error: '{0}'", errorMessage));
                            return -1;
                        }

                        // Comparison ignores case; a site with no owner is always processed.
                        if (sCurrentSiteOwner.Length > 0 && sCurrentSiteOwner.ToUpper() == m_sUserLogin.ToUpper())
                        {
                            Console.WriteLine(string.Format("Current Owner of site '{0}' is already '{1}'. Skipping...", sSiteUrl, m_sUserLogin));
                        }
                        else
                        {
                            // Set ACL for this site
                            if (SetSiteAdmin(ref errorMessage, sSiteUrl) < 0)
                            {
                                Console.WriteLine(string.Format("Error setting site '{0}' as admin of site '{1}'", m_sUserLogin, sSiteUrl));
                                // just report error, but we do not stop
                            }
                            else
                            {
                                Console.WriteLine(string.Format("Successfully set '{0}' as admin of site '{1}'", m_sUserLogin, sSiteUrl));
                            }
                        }
                    }

                    // Counts every element read, including Sites and any other element, not only
                    // processed sites.
                    nSitesSpecified++;
                }
            }

            // Reaching the end of the XML returns 0 even if some sites failed to update.
            return 0;
        }
    }
}
