/*
 * Converts SharePoint backup paths between several string forms and walks an XML document by path.
 * The single-string constructor takes a backslash path such as "\MB\SharePointHive\a b" and
 * derives four forms: a full SP path with a "\MB" prefix, an XML path of XmlConvert-encoded names
 * joined by '/', a farm path without the prefix, and a Simpana path. The two-argument constructor
 * builds a child from a parent instance and one encoded name. The other methods read these fields
 * to split names, compute parent and relative paths, classify folders and create staging folders.
 * GetChildNodes searches the XmlDocument given to the constructor or through XmlDoc, and fails
 * while that is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.IO;
using System.Reflection;

namespace CVSPUtilsNamespace
{
    public class CVSPDBPath
    {
        public const string K_SHAREPOINT_SERVER       = "SharePointServer";
        public const string K_IIS_WEB_APP             = "SharePointIISWebApplications";
        public const string K_IIS_Certs               = "IISCerts";
        public const string K_WEB_SERVICES            = "SharePointWebServices";
        public const string K_SP_HIVE                 = "SharePointHive";
        public const string K_SP_GAC                  = "GACAssemblies";
        public const string K_SP_GAC_MSIL             = "GAC_MSIL";
        public const string K_SP_GAC_32               = "GAC_32";
        public const string K_SP_GAC_64               = "GAC_64";
        public const string K_CUSTOM_FEATURES         = "CustomFeatures";
        public const string K_SP_SITE_DEFS            = "SiteDefinitions";
        public const string SP_REGISTRY               = "SharepointRegistry";

        public string GetSPPath()
        {
            return m_spPath;
        }

        public string GetSubPath()
        {
            return m_subPath;
        }

        public string GetXmlPath()
        {
            return m_sXmlPath;
        }

        public string GetFarmPath()
        {
            return m_sFarmPath;
        }

        public string GetSimpanaPath()
        {
            return m_sSimpanaPath;
        }

        /// <summary>
        /// The document GetChildNodes queries; replacing it changes the tree later calls search but
        /// leaves every path field as it was.
        /// </summary>
        public XmlDocument XmlDoc
        {
            get { return m_xmlDocument; }
            set { m_xmlDocument = value; }
        }

        private string m_spPath                       = "";
        private string m_subPath                      = "";
        private string m_sXmlPath                     = "";
        private string m_sFarmPath                    = "";
        private string m_sSimpanaPath                 = "";

        private XmlDocument m_xmlDocument             = null;

        /// <summary>
        /// All path fields stay empty, so IsFarmRoot returns true and GetChildName returns "".
        /// </summary>
        public CVSPDBPath()
        {
            m_spPath = string.Empty;
        }

        public CVSPDBPath(XmlDocument xmlDoc)
        {
            m_xmlDocument = xmlDoc;
        }

        /// <summary>
        /// Example with "SharePointHive\a b": the SP path is "\MB\SharePointHive\a b", the XML path
        /// "SharePointHive/a_x0020_b", the farm path "SharePointHive\a b" and the Simpana path
        /// "\MB\SharePointHive\a b". An input that already starts with "\MB" gives the same four
        /// results.
        /// </summary>
        public CVSPDBPath(string sDecodedPath)
        {
            m_spPath = GenerateFullSpPath(sDecodedPath);
            m_sXmlPath = GenerateXmlEncodedPath(sDecodedPath);
            m_sFarmPath = GenerateFarmPath(sDecodedPath);
            m_sSimpanaPath = GenerateSimpanaPath(sDecodedPath);
      }

         /// <summary>
         /// sEncodedPath is one XML-encoded name below the parent. A parent built from
         /// "SharePointHive" and the name "a_x0020_b" give the SP path "\MB\SharePointHive\a b",
         /// the XML path "SharePointHive/a_x0020_b" and the farm path "SharePointHive\a b"; the
         /// Simpana path is not set here and stays empty.
         /// </summary>
         public CVSPDBPath(string sEncodedPath, CVSPDBPath cvSpDbParentPath)
         {
           string sDecPath = GenerateXmlDecodedPath(sEncodedPath);
           m_spPath = GenerateFullSpPath( cvSpDbParentPath.GetSPPath() + "\\" + sDecPath);
            m_sXmlPath = cvSpDbParentPath.GetXmlPath() + "/" + sEncodedPath;
            // The XML path is separated by '/', not '\', so the decode step sees one component and
            // decodes it whole; only afterwards do the separators become backslashes.
            m_sFarmPath = GenerateXmlDecodedPath(m_sXmlPath).Replace('/', '\\');
  }

      /// <summary>
      /// Returns true for an XML path that is empty, equals "\MB", or is a single component with no
      /// '/' or '\'; "SharePointHive" gives true, "SharePointHive/a" gives false.
      /// </summary>
      public bool IsFarmRoot()
      {
        if( (m_sXmlPath.CompareTo(CVSPConstants.S_MB_PREFIX_BACK_SLASH) == 0) || (0 == m_sXmlPath.Length) )
          return true;

        if(m_sXmlPath.Contains('/') || m_sXmlPath.Contains('\\'))
          return false;

        return true;
      }

        /// <summary>
        /// Splits on '\' only, drops empty components and any component exactly "MB", encodes the
        /// rest with XmlConvert.EncodeLocalName and joins them with '/'. "\MB\SharePointHive\a b"
        /// becomes "SharePointHive/a_x0020_b", and "\MB" alone becomes "".
        /// </summary>
        public string GenerateXmlEncodedPath(string sInSpPath)
        {
            string sOutXmlPath = "";

            char[] delimiterChars = { '\\' };
            string[] sPathComponents = sInSpPath.Split(delimiterChars);

            foreach (string sPathComponent in sPathComponents)
            {
                if (sPathComponent == CVSPConstants.S_MB_PREFIX)
                {
                    //Skip. Local farm will not exist in the path.
                }
                else if (sPathComponent.Length == 0)
                {
                    //Skip. There is a green colored \ at the beginning.
                }
                else
                    sOutXmlPath += XmlConvert.EncodeLocalName(sPathComponent) + "/";
            }

            sOutXmlPath = sOutXmlPath.TrimEnd('/');
            return sOutXmlPath;
        }

        /// <summary>
        /// Ensures a "\MB\" prefix: "SharePointHive\x" becomes "\MB\SharePointHive\x", and input
        /// already starting with "\MB" is returned unchanged.
        /// </summary>
        private string GenerateSimpanaPath(string sDecodedPath)
        {
            string sOutSpPath = "";

            if (sDecodedPath.StartsWith(CVSPConstants.S_MB_PREFIX_BACK_SLASH))
            {
                sOutSpPath = sDecodedPath;
            }
            else
            {
                string replaceStringPath = @"\MB\";
                sOutSpPath = sDecodedPath.Insert(0, replaceStringPath);
            }

            return sOutSpPath;
            }

        /// <summary>
        /// Strips a leading "\MB" and then any leading backslashes, so "\MB\SharePointHive\x"
        /// becomes "SharePointHive\x".
        /// </summary>
        private string GenerateFarmPath(string sDecodedPath)
        {
            string sOutSpPath = "";

            if (sDecodedPath.StartsWith(CVSPConstants.S_MB_PREFIX_BACK_SLASH))
            {
                //Skip. Local farm is part of the path.
                sOutSpPath = sDecodedPath.Remove(0, CVSPConstants.S_MB_PREFIX_BACK_SLASH.Length);
            }
            else
            {
                sOutSpPath = sDecodedPath;
            }

            sOutSpPath = sOutSpPath.TrimStart('\\');
                return sOutSpPath;
            }

        /// <summary>
        /// Mirrors GenerateXmlEncodedPath but uses XmlConvert.DecodeName. The input is split on '\'
        /// yet the output is joined with '/', so "\MB\SharePointHive\a_x0020_b" becomes
        /// "SharePointHive/a b".
        /// </summary>
        public string GenerateXmlDecodedPath(string sInSpPath)
        {
            string sOutXmlPath = "";

            char[] delimiterChars = { '\\' };
            string[] sPathComponents = sInSpPath.Split(delimiterChars);

            foreach (string sPathComponent in sPathComponents)
            {
                if (sPathComponent == CVSPConstants.S_MB_PREFIX)
                {
                    //Skip. Local farm will not exist in the path.
                }
                else if (sPathComponent.Length == 0)
                {
                    //Skip. There is a green colored \ at the beginning.
                }
                else
                    sOutXmlPath += XmlConvert.DecodeName( sPathComponent ) + "/";
            }

            sOutXmlPath = sOutXmlPath.TrimEnd('/');
            return sOutXmlPath;
        }

        /// <summary>
        /// Adds "\MB" plus a separator unless the input already starts with "\MB", then turns every
        /// '/' into '\'. "" gives "\MB", "SharePointHive" gives "\MB\SharePointHive", and "a/b"
        /// gives "\MB\a\b".
        /// </summary>
        public string GenerateFullSpPath(string sSubPath)
        {
            StringBuilder sOutSpPath = new StringBuilder("");

            if (!sSubPath.StartsWith(CVSPConstants.S_MB_PREFIX_BACK_SLASH))
            {
                sOutSpPath.Append(CVSPConstants.S_MB_PREFIX_BACK_SLASH);
                if (sSubPath.Length > 0)
                    sOutSpPath.Append("\\");
            }

            sOutSpPath.Append(sSubPath);
            sOutSpPath.Replace('/', '\\');

            return sOutSpPath.ToString();
        }

        /// <summary>
        /// Adds the children of the node at sXmlPath, taken as an XPath expression, to the caller's
        /// set without clearing it, so repeated calls accumulate and the HashSet drops duplicates.
        /// An empty path adds the document's top-level child at index 1 instead. Returns false when
        /// no document is set, when SelectSingleNode throws (the error is logged) or when nothing
        /// matches. A match with no children still returns true.
        /// </summary>
        public bool GetChildNodes(string sXmlPath, ref HashSet<XmlNode> hashChildNodes)
        {
            if (m_xmlDocument == null)
                return false;

            if (sXmlPath.Length == 0)
            {
                hashChildNodes.Add(m_xmlDocument.ChildNodes[1]);
                return true;
            }
                
            XmlNode xmlSelectedNode = null;
            XmlNodeList nodeChildren = null;

            try
            {
                xmlSelectedNode = m_xmlDocument.SelectSingleNode(sXmlPath);
            }
            catch (Exception e)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Could not find node {0}. Exception. Error {1}. StackTrace {2}", sXmlPath, e.Message, e.StackTrace);
                return false;
            }

            if (xmlSelectedNode == null)
                return false;

            nodeChildren = xmlSelectedNode.ChildNodes;

            for (int i = 0; i < nodeChildren.Count; ++i)
            {
                hashChildNodes.Add(nodeChildren.Item(i));
            }
            return true;
        }

        /// <summary>
        /// Removes the parent's SP path and its separator from this SP path, then decodes the
        /// remainder with GenerateXmlDecodedPath. A parent "\MB\SharePointHive" and a child
        /// "\MB\SharePointHive\a\b" give "a/b", and equal paths give "". A path not under the
        /// parent is decoded whole, so "\MB\Other\x" gives "Other/x".
        /// </summary>
        public string GetRelativeSPPath(CVSPDBPath parentSPPath)
        {
            string sParentSPPath = parentSPPath.GetSPPath();
            string sRelativePath = "";
            int index = 0;

            if (m_spPath == sParentSPPath || m_spPath.StartsWith(sParentSPPath + "\\"))
                index = Math.Min(sParentSPPath.Length + 1, m_spPath.Length);   //skip the end backslash too.

            sRelativePath = m_spPath.Substring(index);

            return GenerateXmlDecodedPath(sRelativePath);
        }

        /// <summary>
        /// After trimming trailing backslashes, drops the last component: "\MB\SharePointHive\a"
        /// gives "\MB\SharePointHive", "\MB" gives "", and a path with no backslash is returned as
        /// it is.
        /// </summary>
        public string GetParentPath()
        {
            int index = 0;
            string tempstr = "";
            string spTrimmedPath = m_spPath.TrimEnd('\\');

            index = spTrimmedPath.LastIndexOf('\\');
            if (index == -1)
                return m_spPath;

            tempstr = spTrimmedPath.Substring(0, index);

            return tempstr;
        }

        /// <summary>
        /// Returns the text after the last backslash, ignoring trailing backslashes:
        /// "\MB\SharePointHive\a" gives "a" and "\MB" gives "MB".
        /// </summary>
        public string GetChildName()
        {
            int index = 0;
            string tempstr = "";
            string spTrimmedPath = m_spPath.TrimEnd('\\');

            index = spTrimmedPath.LastIndexOf('\\');
            if (index == -1)
                return m_spPath;

            index += 1;
            tempstr = spTrimmedPath.Substring(index);

            return tempstr;
        }

        /// <summary>
        /// This is required because, Simpana later unescapes path components especially '\' and '/'. 
        /// Without escaping, writing of metadata fails because Simpana the last path component contains a '\'. Q.
        /// </summary>
        public string GetChildNameAscii(string sReplacementString)
        {
            string sChildName = GetChildName();
            return ReplaceInvalidPathChars(sChildName, sReplacementString);
        }

        /// <summary>
        /// Scope - This function should be in use until we have implemented 'METADB'.
        /// This function replaces invalid stuffs / characters in the path that can lead to problems while writting the database,
        /// searching inside database, or backup and restore. 
        /// </summary>
        public string ReplaceInvalidPathChars(string sInputString, string sReplacementString)
        {
            // Regex.Escape is needed because the characters go inside a character class. Each run
            // of invalid characters collapses into one replacement, so on Windows "a\/b:c" with
            // "_" becomes "a_b_c".
            var invalidChars = System.Text.RegularExpressions.Regex.Escape(new string(System.IO.Path.GetInvalidFileNameChars()));
            var invalidRegStr = string.Format(@"[{0}]+", invalidChars);

            return System.Text.RegularExpressions.Regex.Replace(sInputString, invalidRegStr, sReplacementString);
        }

        /// <summary>
        /// These checks compare against the stored SP path, which the constructors give a "\MB"
        /// prefix, so the folder name is matched after that prefix.
        /// </summary>
        public bool IsPathForGacAsseblies()
        {
            if (m_spPath.StartsWith(GenerateFullSpPath(K_SP_GAC)))
                return true;

            return false;
        }

        public bool IsPathForCustomFeatures()
        {
            if (m_spPath.StartsWith(GenerateFullSpPath(K_CUSTOM_FEATURES)))
                return true;

            return false;
        }

        public bool IsPathForSiteDefinitions()
        {
          if (m_spPath.StartsWith(GenerateFullSpPath(K_SP_SITE_DEFS)))
            return true;

          return false;
        }

        /// <summary>
        /// Flattens the SP path by putting "_" in place of invalid characters and backslashes, so
        /// "\MB\SharePointHive\a" becomes "_MB_SharePointHive_a". The result of
        /// CVSPUtils.ConvertStringToGuid on that string names the folder, which goes under
        /// "&lt;parent&gt;\Backup\". An existing folder is reused, and null is returned only when
        /// creating the folder throws.
        /// </summary>
        public string GenerateStagingLocation( string sParentStagingFolder )
        {
          string sStagingFolder = ReplaceInvalidPathChars(m_spPath, "_");
          sStagingFolder        = sStagingFolder.Replace('\\','_');
          sStagingFolder        = CVSPUtils.ConvertStringToGuid(sStagingFolder);
          string sBackupPath    = sParentStagingFolder + "\\Backup\\" + sStagingFolder;

          CVSPLogger.Trace( MethodBase.GetCurrentMethod().Name, "Staging location is {0}", sBackupPath );

          if (false == Directory.Exists(sBackupPath))
          {
              try
              {
                DirectoryInfo dir = Directory.CreateDirectory(sBackupPath);
              }
              catch (Exception e)
              {
                  CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Failed to create dir {0}. Error {1}", sBackupPath, e.ToString());
                  return null;
              }
          }

          return sBackupPath;
        }

        /// <summary>
        /// Only the "\MB" prefix is checked.
        /// </summary>
        public static bool IsPathValid(string sPath)
        {
            if (sPath.StartsWith(CVSPConstants.S_MB_PREFIX_BACK_SLASH))
                return true;

            return false;
        }
    }
}
