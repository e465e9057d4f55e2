/*
 * Restores a SharePoint folder or file from a staged backup by loading a version-specific restore
 * module at run time and driving it through ISPRestore. Initialize stores the SharePoint version,
 * loads the matching module from this assembly's directory and initializes it. The created object
 * is kept in m_pRestoreObject, so Initialize must succeed before Restore is called. Restore reads
 * the staged file's header to learn whether it holds folder or file metadata. It then splits the
 * source or destination location into web application, site collection, web, folder and file name,
 * and calls the matching restore method, turning any exception into -1.
 */
using System;
using System.Reflection;
using System.IO;
using System.Text;
using System.Xml;
using SPDocInterface;

namespace CVSPBackwardCompatibility
{
    public class CVSPBackwardCompatibility
    {
        private const string k2007DocAssembly = "SP2k7DocServer.DLL";
        private const string k2010DocAssembly = "SP2k10DocServer.DLL";
        /// <summary>
        /// Stays null until CreateInstance2010 or CreateInstance2007 succeeds. Restore uses it
        /// without a null check, so calling Restore first ends in its catch block and returns -1.
        /// </summary>
        private ISPRestore m_pRestoreObject = null;
        /// <summary>
        /// Set by Initialize and read by CreateInstance to choose the module. It stays 0 until
        /// Initialize runs.
        /// </summary>
        private int m_SPVersion = 0;

        public CVSPBackwardCompatibility()
        {
        }

        /// <summary>
        /// called by Restore.NET object
        /// </summary>
        /// <param name="spVersion"></param>
        /// <param name="overwrite"></param>
        /// <param name="outofplace"></param>
        /// <returns></returns>
        public bool Initialize(int spVersion, bool overwrite, bool outofplace)
        {
            m_SPVersion = spVersion;
            string pDLLLocation=Assembly.GetExecutingAssembly().Location;
            // Derives this assembly's directory with its trailing separator; the version-specific
            // restore module is loaded from the same directory.
            int last = pDLLLocation.LastIndexOfAny(new[]{'\\','/'});
            // When the path holds no separator, last is -1 and dir becomes an empty string.
            string dir = pDLLLocation.Substring(0, last + 1);

            // CreateInstance reads m_SPVersion, which is why it is assigned first. An unsupported
            // version or a load failure makes Initialize return false without initializing
            // anything.
            bool ok = CreateInstance(dir);
            if (!ok) return false;
            
            long totsize = 0x9600000;

            if (m_pRestoreObject != null)
            {
                // overwrite is inverted before it is passed on, dir is passed in two argument
                // positions, and the job id is widened to long.
                m_pRestoreObject.Initialize(!overwrite, outofplace, false, false, CVSPUtilsNamespace.CVSPLogger.GetAppName(), dir,
                    CVSPUtilsNamespace.CVSPLogger.GetFocus(), 78, (long)(CVSPUtilsNamespace.CVSPLogger.GetJobId()), 3, false /*ffilter*/, totsize, dir, "" /*save-set name*/ ,"");
            }    
            return true;
        }
    
        /// <summary>
        /// Creates an instance for the Restore object
        /// </summary>
        public bool CreateInstance(string sBinDir)
        {
            // Only SP2010 and SP2007 are handled; any other value returns false and leaves
            // m_pRestoreObject as it was.
            switch (m_SPVersion)
            {
                case ((int) CVSPUtilsNamespace.CVSPBase.SPVersion.SP2010 ):
                    return CreateInstance2010(sBinDir);
                case ((int) CVSPUtilsNamespace.CVSPBase.SPVersion.SP2007):
                    return CreateInstance2007(sBinDir);
                default:
                    return false;
            }
        }

        public bool CreateInstance2010(string sBinDir)
        {
            string dll = null;
            try
            {
                dll = Path.Combine(sBinDir, k2010DocAssembly);
                // Assembly.LoadFile needs an absolute path, which here is built from this
                // assembly's directory. If the file or the type is missing, GetType returns null
                // or loading throws, and Activator.CreateInstance throws on a null type. These
                // failures, and a type that does not implement ISPRestore, land in the catch and
                // return false, leaving m_pRestoreObject unchanged.
                Assembly assembly = Assembly.LoadFile(dll);
                Type classType = assembly.GetType("MOSS2010.SPRestoreV4");
                m_pRestoreObject = (ISPRestore)(Activator.CreateInstance(classType));
            }
            catch (Exception e)
            {
                string en = e.ToString();

                return false;
            }
            return true;
        }
    
        public bool CreateInstance2007(string sBinDir)
        {
            string dll = null;
            try
            {
                dll = Path.Combine(sBinDir, k2007DocAssembly);
                // Follows the same steps as CreateInstance2010 with the 2007 module and type name;
                // any failure returns false.
                Assembly assembly= Assembly.LoadFile(dll);
                Type classType = assembly.GetType("MOSS2007.SPRestoreV3");
                m_pRestoreObject = (ISPRestore)(Activator.CreateInstance(classType));
            }
            catch(Exception e)
            {
                string en = e.ToString();

                return false;
            }
           return true;
        }

        public int Restore(string sSrcUrl, string sRestoreStagePath, bool overwrite, string sDestUrl, out string errExceptionMsg)
        {
            int ret = 0;
            try
            {
                errExceptionMsg = "";
                int ftype;
                // ftype is 0 for folder metadata, 1 for file metadata and -1 for any other root
                // element. A -1 reaches the default case of the switch below.
                bool ok = ParseXMLFile(sRestoreStagePath, out ftype);
                if (!ok) 
                {
                    errExceptionMsg += "Failed to parse metadata.";
                    return -1;
                }
         
                string spWebApp;
                string spSite;
                string spWeb;
                //MOSS 2007 requires a leading backslash 
                string spFolder;
                //MOSS 2007 does not require a filename
                string spFileName;

                // The folder comes back with forward slashes or backslashes depending on the
                // branch ParseRestorePath took, so the Lists check below accepts either separator.
                ok = ParseRestorePath(ftype, sSrcUrl, sDestUrl, out spWebApp, out spSite, out spWeb, out spFolder, out spFileName);
                if (!ok)
                {
                    errExceptionMsg += "Failed to parse path.";
                    return -1;
                }

                if (spFolder.StartsWith("Lists/") || spFolder.StartsWith("Lists\\"))
                {
                    // Strips the 6-character "Lists/" or "Lists\" prefix, so "Lists/Tasks/Sub" becomes
                    // "Tasks/Sub". Only a leading occurrence is removed.
                    spFolder = spFolder.Substring(6);
                }

                // Folder restores pass no file name and a fixed overwrite type of 0; file restores
                // pass spFileName.
                switch (ftype)
                {
                    case 0:
                        ret=m_pRestoreObject.RestoreFolder(ref errExceptionMsg, sRestoreStagePath, spWebApp, spSite, spWeb,
                          spFolder, 0/*overwrite type*/);
                        break;
                    case 1:
                        ret=m_pRestoreObject.RestoreFile(ref errExceptionMsg, sRestoreStagePath, spWebApp, spSite, spWeb,
                            spFolder, spFileName);
                        break;
                    default:
                        errExceptionMsg = "Invalid type for restore.";
                        ret=-1;
                        break;
                }
            }
            catch (Exception e)
            {
                // Catches everything, including a null m_pRestoreObject when Initialize was not
                // run. The full exception text is returned through errExceptionMsg and also
                // logged.
                errExceptionMsg = e.ToString();

                CVSPUtilsNamespace.CVSPLogger.Error("Restore", "Exception - {0}", errExceptionMsg);

                return -1;
            }

            return ret;
        }

        /// <summary>
        /// Determines the type of backup.
        /// if the backup was a folder, the type will be 0. if the backup file was a file, the type will be 1.
        /// </summary>
        /// <param name="sFilePath"></param>
        /// <param name="fileType"></param>
        /// <returns></returns>
        public bool ParseXMLFile(string sFilePath, out int fileType)
        {
            // The stream is opened outside the try, so a missing file throws to the caller, where
            // Restore's catch turns it into -1.
            Stream fileStream = new FileStream(sFilePath, FileMode.Open, FileAccess.Read);

            try
            {
                // The staged file starts with a 4-byte length, read by BitConverter in the
                // machine's byte order. That many bytes of UTF-16 little-endian XML follow it.
                byte[] buffer = new byte[4];
                fileStream.Read(buffer, 0, 4);
                UInt32 nxmlsize = BitConverter.ToUInt32(buffer, 0);

                byte[] buffer2 = new byte[nxmlsize];
                fileStream.Read(buffer2, 0, (int)nxmlsize);

                Encoding w = Encoding.Unicode;
                string sxml = w.GetString(buffer2, 0, buffer2.Length);

                XmlTextReader reader = new XmlTextReader(new StringReader(sxml));
                reader.WhitespaceHandling = WhitespaceHandling.None;

                fileType = -1;
                string roottag = "";

                // Only the first node is read, with whitespace skipped, so the root element must
                // come first. If an XML declaration or comment precedes it, roottag stays empty
                // and fileType remains -1. A root of "<FolderMetadata>" gives 0, because the
                // comparison ignores case.
                if (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            roottag = reader.Name;
                            break;
                    }
                }
                reader.Close();

                if (String.Compare(roottag, "foldermetadata", true) == 0) fileType = 0;
                else if (String.Compare(roottag, "filemetadata", true) == 0) fileType = 1;

            }
            finally
            {
                if (fileStream != null) fileStream.Dispose();
            }
          
            // Returns true whenever no exception is thrown; an unknown root is signalled only by
            // fileType being -1.
            return true;
        }

        /// <summary>
        /// Returns 1) target web application, sitecollection, www, site folder, and filename (if it's a file)
        /// </summary>
        /// <param name="type">Type of backup (folder or file)</param>
        /// <param name="itemUrl">Source URL of the item, e.g., Teamroom\SampleUser\Wiki</param>
        /// <param name="destUrl">Destination URL of the item, e.g., CEO\Extranet Test Team Site\Wiki</param>
        /// <param name="spWebApp">Target web app, e.g., http://portal.example:84 </param>
        /// <param name="spSite">Target sitecollection, e.g, /Test(No trailing backslash)</param>
        /// <param name="spWeb">Target www, e.g., /Test </param>
        /// <param name="spFolder">Full folder path with leading backslash, e.g., \Test/Customer/new Customer i</param>
        /// <param name="spFileName">Filename</param>
        /// <returns></returns>

        private bool ParseRestorePath(int type, string itemUrl, string destUrl,
            out string spWebApp, out string spSite, out string spWeb, 
            out string spFolder, out string spFileName)
        {
            bool restoreToDest = false;

            // A non-empty destUrl is decoded as XML into a SharePointItem rather than split as a
            // path. Its content path supplies the folder, with backslashes turned into slashes and
            // trailing slashes trimmed.
            if (destUrl.Length > 0)
            {
                restoreToDest = true;
                string destUrlM = "\\" + destUrl;
                EVGuiMsg.SharePointItem destSPItem = new EVGuiMsg.SharePointItem();
                destSPItem = (EVGuiMsg.SharePointItem) XmlManagedMsg.XMLDecoder.ReadXml(destUrl, destSPItem);
                spWebApp = destSPItem.webAppPath;
                spSite = destSPItem.siteCollectionPath;
                spWeb = destSPItem.webPath;
                CVSPUtilsNamespace.CVSPPath tmppath = new CVSPUtilsNamespace.CVSPPath(destSPItem.contentPath);
                spFolder = tmppath.GetSubPath().Replace('\\', '/').TrimEnd('/');
                spFileName = "";


            }
            else
            {
                // Without a destination, every part comes from the source item path.
                CVSPUtilsNamespace.CVSPPath tmppath0 = new CVSPUtilsNamespace.CVSPPath(itemUrl);
                spWebApp = tmppath0.GetWebApp();
                spSite = tmppath0.GetSiteCollection();
                spWeb = tmppath0.GetWeb();
                spFolder = tmppath0.GetSubPath().Replace('\\', '/');
                spFileName = "";
            }


            if (type == 1)
            {
                // The file name is the text after the last backslash of itemUrl, so
                // "Team\Docs\a.txt" gives "a.txt". With no backslash, LastIndexOf is -1 and the
                // whole string is used.
                spFileName = itemUrl.Substring(itemUrl.LastIndexOf("\\") + 1);

                // When a destination yielded no folder, the folder is rebuilt from the source sub
                // path instead.
                if (restoreToDest && spFolder.Length == 0)
                {
                    //sPathOriginal expected to contain only file path, no file name.
                    CVSPUtilsNamespace.CVSPPath tmppath = new CVSPUtilsNamespace.CVSPPath(itemUrl);
                    if (tmppath.GetSubPath().Length > 0)
                    {
                        string tmpFolder = tmppath.GetSubPath();
                        // A sub path of "Docs/Sub/a.txt" gives posfilename 9, so the folder
                        // becomes "Docs\Sub". A sub path with no slash gives 0, and the folder
                        // stays empty.
                        int posfilename = tmpFolder.LastIndexOf("/") + 1;

                        if (posfilename > 0)
                            spFolder = tmpFolder.Substring(0, posfilename - 1).Replace('/', '\\');
                    }
                }
                else
                {
                    // With spFolder "Docs/Sub/a.txt" and name "a.txt", IndexOf gives 9 and the
                    // folder becomes "Docs\Sub". IndexOf finds the first occurrence. If the name
                    // is absent (-1) or at position 0, the folder is left unchanged with its
                    // forward slashes.
                    int posfilename = spFolder.IndexOf(spFileName);

                    if (posfilename > 0)
                        spFolder = spFolder.Substring(0, posfilename - 1).Replace('/', '\\');
                }
            }
            else
            {
                // A folder restore to a destination that gave no folder falls back to the source
                // sub path, with slashes turned into backslashes.
                if (restoreToDest && spFolder.Length == 0)
                {
                    //sPathOriginal expected to contain only file path, no file name.
                    CVSPUtilsNamespace.CVSPPath tmppath = new CVSPUtilsNamespace.CVSPPath(itemUrl);
                    if (tmppath.GetSubPath().Length > 0)
                    {
                        spFolder = (tmppath.GetSubPath()).Replace('/', '\\');
                    }
                }
            }

            // Always returns true; any exception raised above propagates to Restore's catch.
            return true;
        }
    }
}
