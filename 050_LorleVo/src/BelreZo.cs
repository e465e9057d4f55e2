using System;
using System.Collections;
using System.Reflection;
using System.IO;
using CVSPUtilsNamespace;
// declaire the namespace in global
using LorleVo;
using System.Xml.Linq;
using System.Xml;
using System.Linq;
using System.Collections.Generic;

namespace LorleVo
{
    /// <summary>
    /// Turns blob file paths into store ids, joins them to document metadata, and applies the rules
    /// to build the list of blobs to stub.
    /// </summary>
    public class BelreZo
    {
        /// <summary>
        /// m_blobSqlWrapper - for interacting with database. 
        /// </summary>
        private RALNEREXRbsSqlWrapper m_blobSqlWrapper;
        /// <summary>
        /// m_aRules Collection of rules against which the current item will be verified before 
        /// putting it into the stub list.
        /// </summary>
        private IRule m_aRules;
        /// <summary>
        /// m_hStubList Name of the files which needs to be migrated.
        /// </summary>
        private HashSet<String> m_hStubList = new HashSet<String>();
        /// <summary>
        /// Dictionary containing the blob ids which have been saved by the t-sql to db.
        /// This gets populated after enumerating the blobs
        /// the key is guid.
        /// </summary>
        private Hashtable m_hDbStoreIdToBlobFilePath = new Hashtable();
        /// <summary>
        /// Dictionary containing the finalized blob files for association with matadata. 
        /// This gets populated after doing GetBlobDetails after the t-sql has stored the metadata info in db.
        /// The key is converted fully qualified BLOB path given as input from command line.
        /// </summary>
        private Hashtable m_hBlobFilePathToItemMetaData = new Hashtable();

        /// <summary>
        /// Initialize the RBS server
        /// </summary>
        /// <returns></returns>
        public bool Initialize(String sUserName, String sPassword)
        {
            // Rules are reset on each Initialize and must be set through Rules before
            // ApplyMigrationRules, or nothing is stubbed.
            m_aRules = null;
            // allocate memory for sql wrapper
            m_blobSqlWrapper = new RALNEREXRbsSqlWrapper();
            // initialize everything
            if (!m_blobSqlWrapper.Initialize(sUserName, sPassword))
            {
                // failed to init
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gets the list of rules set for the migration process.
        /// </summary>
        public IRule Rules
        {
            get { return m_aRules; }
            set { m_aRules = value; }
        }

        /// <summary>
        /// Opens the sql connection to the database specified with SqlServer and Content db
        /// </summary>
        /// <param name="sqlServer"></param>
        /// <param name="contentDB"></param>
        /// <returns></returns>
        public bool OpenSqlConnection(string sqlServer, string contentDB)
        {
            // do the job
            if (!m_blobSqlWrapper.Open(sqlServer, contentDB))
            {
                // failed to open sql connection
                return false;
            }
            return true;
        }

        /// <summary>
        /// Query the metainfo and verify if we need to migrate the stub file.
        /// </summary>
        /// <param name="inputBlobs">List of blobs to be departmented according to the migration.</param>
        /// <returns></returns>
        public bool QueryBlobMetainfo(ArrayList inputBlobs)
        {
            // The two steps must run in this order: GetBlobDetails joins on the id-to-path map
            // that EnumerateBlobs fills.
            ArrayList currentStoreIds = new ArrayList();

            // Step 1: Enumerate all the blobs present at the RBS store locations
            if (!EnumerateBlobs(inputBlobs, ref currentStoreIds))
            {
                return false;
            }

            // Step 2: Get url information dictionary associated with blob Stores ids
            if (!GetBlobDetails(currentStoreIds))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Apply migration rule after fetching the information and populate the stub 
        /// list.
        /// </summary>
        /// <returns></returns>
        public bool ApplyMigrationRules()
        {
            // process the list which have metadata associated with them
            foreach (String sBlobFile in m_hBlobFilePathToItemMetaData.Keys)
            {
                // Keys in this map are full blob paths, but the rules receive only the file name.
                String sBlobMetaInfo = (String)m_hBlobFilePathToItemMetaData[sBlobFile];
                // get the file
                String sBlobFileName = Path.GetFileName(sBlobFile);
                // create file information object
                FileInformation fileInformation = new FileInformation(sBlobFileName, sBlobMetaInfo);
                if (fileInformation.IsValid())
                {
                    // verify the information with the passed on rules.
                    if ((m_aRules != null) && (m_aRules.Evaluate(fileInformation)))
                    {
                        // A blob is stubbed only when rules are set and they pass; a null rule set
                        // stubs nothing, even though the method still returns true.
                        if (!m_hStubList.Contains(sBlobFile))
                        {
                            // add the file to the list.
                            m_hStubList.Add(sBlobFile);
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Cleanup
        /// </summary>
        public void Cleanup()
        {
            // close connection
            if (m_blobSqlWrapper != null)
            {
                m_blobSqlWrapper.Close();
            }
        }

        /// <summary>
        /// Gets the stub list hash set out.
        /// </summary>
        public HashSet<String> hStubList
        {
            get
            {
                return m_hStubList;
            }
        }

        /// <summary>
        /// Enumerate all the Rbs Blobs present at the path(s) - fully qualified paths..
        /// </summary>
        bool EnumerateBlobs(ArrayList inputBlobs, ref ArrayList currentStoreIds)
        {
            // blob file extension
            string sBlobFileExtension;
            // Only the id-to-path map is cleared here; the path-to-metadata map keeps growing
            // across calls.
            try
            {
                // clear the comparison hashes
                m_hDbStoreIdToBlobFilePath.Clear();
                // enum all the files
                foreach (string blobFilePath in inputBlobs)
                {
                    // The comparison is case-sensitive, so a ".RBSBLOB" extension is skipped.
                    sBlobFileExtension = Path.GetExtension(blobFilePath);
                    // if ext is empty or not BLOB ext. Skip the file
                    if (string.IsNullOrEmpty(sBlobFileExtension) ||
                        (sBlobFileExtension != ".rbsblob"))
                    {
                        continue;
                    }
                    // A name that is not a GUID throws inside ConvertToDBStoreId. This inner catch
                    // skips that file and keeps going with the rest.
                    try
                    {
                        // get the blob file without the extension
                        string sBlobFileId = Path.GetFileNameWithoutExtension(blobFilePath);

                        // convert the guid format in the format 0x<guid>{blob_number}
                        string sDbStoreId = ConvertToDBStoreId(sBlobFileId);
                        // add the dbStoreId .. Make sure we donot get any empty blob ids.
                        if (!string.IsNullOrEmpty(sDbStoreId))
                        {
                            // if yes, that blob has been uncommited and is useless now.
                            // so add this id to temp table.
                            // Temp table is Collection of blobs for which we need the url associated.
                            currentStoreIds.Add(sDbStoreId);
                            // add main hash table containing the current store id to blob file mapping
                            m_hDbStoreIdToBlobFilePath.Add(sDbStoreId, blobFilePath);
                        }
                    }
                    catch
                    {
                        // some exception occured, but we need to populate the rest of the dirs / blobs
                        // Need to be procesed. So be it.
                        CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "exception enumerating blob {0} ", blobFilePath);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Failed to enumerate blobs with error {0}", e.ToString());
            }
            return false;
        }


        /// <summary>
        /// Convert the file name <guid> to DB Store Id format.
        /// RBA Guid is in the format - 0x<HEX string for file>{blob_number} - 
        /// </summary>
        string ConvertToDBStoreId(string sBlobFileId)
        {
            // reset the store id
            string sDbStoreId = string.Empty;
            // convert into guid
            Guid nBlobGuid = new Guid(sBlobFileId);
            // convert the blob guid into byte array
            byte[] nBlobByteArray = nBlobGuid.ToByteArray();
            // convert the byte array into hex string.
            String sHexString = BitConverter.ToString(nBlobByteArray);
            // generate the guid for generating the Store id
            sDbStoreId = "0x" + sHexString.Replace("-", "");
            // return value - We will handle {number} issue in the sql portion of the code.
            return sDbStoreId;
        }

        /// <summary>
        /// Get the Blob details for the input blob ids. We query the metadata along with the url
        /// associated with each Blob Id
        /// </summary>
        bool GetBlobDetails(ArrayList lCurrentStoreBlobIDs)
        {
            // get document metadata for the list of store ids 
            if (!m_blobSqlWrapper.FetchBlobItemInfo(lCurrentStoreBlobIDs))
            {
                // coul not fetch blob item info
                return false;
            }
            // get the info
            Hashtable hStoreBlobToItemInfo = m_blobSqlWrapper.RetrieveBlobToItemMetaInfoMap();
            // build the final hash
            foreach (string key in hStoreBlobToItemInfo.Keys)
            {
                // Metadata rows with no enumerated file are dropped. Add throws if the same path
                // is added in a later call, because this map is never cleared.
                if (m_hDbStoreIdToBlobFilePath.Contains(key))
                {
                    // present.
                    m_hBlobFilePathToItemMetaData.Add(m_hDbStoreIdToBlobFilePath[key], hStoreBlobToItemInfo[key]);
                }
            }
            // success
            return true;
        }
        /// <summary>
        /// Dumps the metainfo about the remaining blobs that are still in RBSCache after migration.
        /// It creates one single file per path/fileshare in the format supplied in the meatinfo section.
        /// </summary>
        void DumpMetaInfo()
        {
            // create a generic error string
            const string errorMessageTag = "DumpMetaInfo";
            // Writes one manifest entry per blob and logs failures without stopping.
            // WriteManifestInfo throws on I/O errors instead of returning false, so an I/O error
            // ends the loop.
            if (m_hBlobFilePathToItemMetaData.Keys.Count == 0)
            {
                return;
            }
            string sMetaInf = string.Empty;
            // Loop through all folders present in hash table.
            foreach (object blobFilePath in m_hBlobFilePathToItemMetaData.Keys)
            {
                // generate the meta info for this path.
                sMetaInf = m_hBlobFilePathToItemMetaData[blobFilePath].ToString();
                if (!WriteManifestInfo(blobFilePath.ToString(), sMetaInf))
                {
                    // failed to write exit
                    CVSPLogger.Error(errorMessageTag, "Failed to update manifest info.");
                }
            }
        }
        /// <summary>
        /// Writes the manifest information containing the metadata of the individual Blobs present in 
        /// the RBS cache.
        /// </summary>
        /// <param name="blobFilePath"></param>
        /// <param name="metaInfo"></param>
        /// <returns></returns>
        private bool WriteManifestInfo(String blobFilePath, String metaInfo) 
        {
            String sStubFilePath = string.Empty;
            // Only a backslash counts as a directory separator; a path with none gives an empty
            // directory, so the manifest is written relative to the working directory.
            int nLastIndexOfSlash = blobFilePath.LastIndexOf('\\');
            //Extract directory path
            if (nLastIndexOfSlash > -1) 
            {
                sStubFilePath = blobFilePath.Substring(0, nLastIndexOfSlash);
            }
            //Append file name
            String sManifestFile = Path.Combine(sStubFilePath, "CVManifest");
            //Append JobId
            sManifestFile =  sManifestFile + '_' + CVSPLogger.GetJobId().ToString() + ".xml";

            //Check for the file if it is not present then create and write the 
            //root element if present then simply append the new entry to the file
            if (!File.Exists(sManifestFile))
            {
                // When the manifest for this job does not exist yet, one older "CVManifest*" file
                // in the folder is deleted first, so each folder keeps one manifest per job.
                String[] filesToDelete = Directory.GetFiles(sStubFilePath, "CVManifest*");
                if(filesToDelete.Length > 0)
                {
                    File.Delete(filesToDelete[0]);
                }

                XmlWriterSettings settingsWriter = new XmlWriterSettings();
                // CheckCharacters is off so that characters not allowed in XML do not stop the
                // root element from being written.
                settingsWriter.CheckCharacters = false;

                XmlWriter writerXML = XmlWriter.Create(sManifestFile, settingsWriter);

                writerXML.WriteStartElement("MetaInfo");
                writerXML.WriteEndElement();
                writerXML.Close();
            }

            XElement currentItem =  new XElement("item", new XAttribute("BlobFilePath", blobFilePath));

            //Split the meta data string with delimiter 
            String[] sArrMetaData = metaInfo.Split(new Char[]{'|'});

            for (int nItem = 0; nItem < sArrMetaData.Length; nItem++)
            { 
                // The metadata field order maps onto the RALNEREXMetaData enum by position, so the
                // order in the "|" string and the order of that enum must stay in step.
                currentItem.Add(new XElement(((RALNEREXMetaData)nItem).ToString(), sArrMetaData[nItem])); 
            }

            //Check if the blob is getting stubbed
            if(m_hStubList.Contains(blobFilePath))
            {
                currentItem.Add(new XElement("IsStub", "True"));
            }

            // The whole file is loaded and saved again for every item, so writing n items to one
            // folder costs O(n²) in work.
            XElement doc = XElement.Load(sManifestFile);
            doc.Add(currentItem);
            doc.Save(sManifestFile);
            return true;
        }
    }
}
