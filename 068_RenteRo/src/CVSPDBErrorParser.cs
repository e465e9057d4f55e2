/*
 * Finds the staging subfolder whose name sorts highest and loads its backup or restore XML report,
 * then reads a failure message for one item from it. Call Initialize and SetItemPath before
 * GetErrorFromXML. The item path's segment count sets how many nested SPBackupNode elements the
 * lookup descends.
 */
using System;
using System.IO;
using System.Xml;
using CVSPUtilsNamespace;

namespace RenteRo
{
    class CVSPDBErrorParser
    {
        private XmlDocument m_xmlDocumentCVData;
        private string m_sXmlFilePath = "";
        private string m_sitemPath = "";

        public CVSPDBErrorParser()
        {
            
        }

        public void SetItemPath(string sItemPath)
        {
            // Backslashes become forward slashes so that GetNumbOfLevelsInPath, which splits on
            // '/', counts every segment.
            m_sitemPath = sItemPath.Replace("\\", "/");
        }

        public bool Initialize(string sStagingLocation, string sOperationType)
        {
            string sStagingSubFolder = "";
            try
            {
                DirectoryInfo stagingDir = new DirectoryInfo(sStagingLocation);
                DirectoryInfo[] subStageDir = stagingDir.GetDirectories();
                // This is the starting value, so if no subfolder sorts higher, "spbr0000" itself
                // is used.
                string sLatestSubFolder = "spbr0000";

                foreach (DirectoryInfo subDir in subStageDir)
                {
                    // The comparison ignores case. A subfolder is kept only when its name sorts
                    // after the current best, so on ties the earlier entry stays.
                    if (!(String.Compare(sLatestSubFolder, subDir.Name, true) < 0))
                        continue;

                    sLatestSubFolder = subDir.Name;
                }

                
                if (String.Compare(sOperationType, "Backup", true) == 0)
                    sStagingSubFolder = "spbackup.xml";
                else
                    sStagingSubFolder = "spRestore.xml";

                m_sXmlFilePath = string.Format(@"{0}\{1}\{2}", sStagingLocation, sLatestSubFolder, sStagingSubFolder);
                m_xmlDocumentCVData = new XmlDocument();

                // A missing or malformed file throws here, and the catch turns that into a false
                // return.
                m_xmlDocumentCVData.Load(m_sXmlFilePath);
            }
            catch(Exception initEx)
            {
                CVSPLogger.Error(System.Reflection.MethodBase.GetCurrentMethod().Name,"Failed to initialize. Exception {0}", initEx.Message);
                return false;
            }
            return true;
        }

        public bool GetErrorFromXML(out string sErrorMessage)
        {
            sErrorMessage = "";
            try
            {
                CVSPLogger.DebugLow(System.Reflection.MethodBase.GetCurrentMethod().Name, "Attempting to get error message for {0}", m_sitemPath);
                int iNumLevel = GetNumbOfLevelsInPath(m_sitemPath);
                // For example, "a/b/c" gives 3 levels, which builds
                // "SPBackup/SPBackupNode/SPBackupNode/SPBackupNode/SPBackupObject/SPFailure".
                string sFormatXMLPath = FormatXmlPath(iNumLevel);
                XmlNode node = m_xmlDocumentCVData.SelectSingleNode(sFormatXMLPath);
                if (node == null)
                    return false;

                // If the matched node has no child, this throws and the method returns false. The
                // same happens if Initialize did not succeed.
                sErrorMessage = node.FirstChild.InnerText;
            }
            catch
            {
                return false;
            }
            if (sErrorMessage.Length > 0)
                return true;

            return false;
        }

        protected static string FormatXmlPath(int numLevels)
        {
            string newPath = "SPBackup";

            for (int i = 0; i < numLevels; i++)
                newPath = String.Format("{0}/SPBackupNode", newPath);

            newPath = String.Format(@"{0}/SPBackupObject/SPFailure", newPath);
            return newPath;
        }

        protected static int GetNumbOfLevelsInPath(string sComponent)
        {
            // A leading slash adds an empty segment, so "/a/b" counts as 3.
            string[] strPathCompArray = sComponent.Split('/');
            return (strPathCompArray.Length);
        } 
    }
}
