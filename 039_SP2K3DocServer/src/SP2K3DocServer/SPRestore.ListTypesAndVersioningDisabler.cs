namespace SP2K3DocServer
{
    using System;
    using System.IO;
    using System.Text;
    using Microsoft.SharePoint;
    using System.Reflection;
    using System.Collections;
    using ManagedLogging;
    using SPDocInterface;

    public partial class SPRestore : ISPRestore
    {
        /// <summary>
        /// These two paths are not read anywhere in this class; any change to them only matters to
        /// derived classes that use them.
        /// </summary>
        protected static string DELETEDOCQUERYFILE = "C:\\DeleteQuery.sql";
        protected static string INSERTDOCQUERYFILE = "C:\\InsertQuery.sql";
        // all the list types supported by SPSScan.
        public static SharePointListTemplateType[] SPListTypes =
        {
			new SharePointListTemplateType( (int)SPListTemplateType.Announcements, "Announcements" ),
			new SharePointListTemplateType( (int)SPListTemplateType.Contacts, "Contacts" ),
			new SharePointListTemplateType( (int)SPListTemplateType.CustomGrid, "CustomGrid" ),
			new SharePointListTemplateType( (int)SPListTemplateType.DiscussionBoard, "DiscussionBoard" ),
			new SharePointListTemplateType( (int)SPListTemplateType.Events, "Events" ),
			new SharePointListTemplateType( (int)SPListTemplateType.GenericList, "GenericList" ),
			new SharePointListTemplateType( (int)SPListTemplateType.IssueTracking, "IssueTracking" ),
			new SharePointListTemplateType( (int)SPListTemplateType.Links, "Links" ),
			new SharePointListTemplateType( (int)SPListTemplateType.ListTemplateCatalog, "ListTemplateCatalog" ),
			new SharePointListTemplateType( (int)SPListTemplateType.Survey, "Survey" ),
			new SharePointListTemplateType( (int)SPListTemplateType.Tasks, "Tasks" ),
			new SharePointListTemplateType( (int)SPListTemplateType.WebPartCatalog, "WebPartCatalog" ),
			new SharePointListTemplateType( (int)SPListTemplateType.WebTemplateCatalog, "WebTemplateCatalog" ), 
			new SharePointListTemplateType( (int)SPListTemplateType.DocumentLibrary, "DocumentLibrary" ), 
			new SharePointListTemplateType( (int)SPListTemplateType.PictureLibrary, "PictureLibrary" ),
			new SharePointListTemplateType( (int)SPListTemplateType.XMLForm, "XMLForm" )
		};

        /// <summary>
        /// Holds null, so any formatting call that is given this provider falls back to the current
        /// culture.
        /// </summary>
        private static IFormatProvider format = null;

        #region API ImplementationHelpers

        /// <summary>
        /// Takes the name of a combined metadata + binary file and splits it into two files - one containing
        /// metadata and the other only binary data
        /// </summary>
        /// <param name="errExceptionMsg">"string for Exception or Error, passed as ref"</param>
        /// <param name="sFilePathContaingMetaAndBinaryData">"Full name to read input metadata and binary data from"</param>
        /// <param name="sFilePathContaingMetaData">"Full name of file to save metadata in, if null don't produce metadata file"</param>
        /// <param name="sFilePathContaingMetaBinaryData">"Full name of file to save binary data in, if null don't produce binary data"</param>
        /// <returns>int: 0(Split suceeded), -1(Split failed, reason is in errExceptionMsg)</returns>
        /// see ISPRestore in API for description.
        public int SplitFileIntoMetaAndBinaryData(ref string errExceptionMsg,
                                                         string sFilePathContaingMetaAndBinaryData,
                                                         string sFilePathContaingMetaData,
                                                         string sFilePathContaingMetaBinaryData)
        {
            // The metadata block is decoded as UTF-16, so every character takes two bytes and the
            // length prefix counts bytes, not characters.
            Encoding enc = Encoding.Unicode;
            UInt32 uLength = 0;
            string sMethodName = EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName,
                           MethodBase.GetCurrentMethod().Name);

            try
            {
                EvEventLogger.Instance.DebugLvl(3, sMethodName, "Recieved file {0} to split", sFilePathContaingMetaAndBinaryData);

                Stream sFileStreamInputMetaAndBinaryData = new FileStream(sFilePathContaingMetaAndBinaryData,
                                                          FileMode.Open, FileAccess.Read);

                // File layout: a 4-byte little-endian length N, then N bytes of metadata, then all
                // the remaining bytes as content.
                byte[] number = new byte[4];
                sFileStreamInputMetaAndBinaryData.Read(number, 0, 4);
                // For example, prefix bytes 10 00 00 00 give N = 16, which is eight UTF-16
                // characters of metadata.
                uLength = BitConverter.ToUInt32(number, 0); // to be Used to combine binary needed for backward compatibility
                byte[] metadata = new byte[uLength];
                // A single Read call is expected to fill the whole buffer, and the count it
                // returns is not checked.
                sFileStreamInputMetaAndBinaryData.Read(metadata, 0, (int)uLength);
                string docpath = enc.GetString(metadata, 0, metadata.Length);
                // read the full remaining data for backward compatibility     
                long fileLength = 0;
                // The content size is everything after the prefix and the metadata: a 1,000-byte
                // file with N = 16 leaves 1000 - 4 - 16 = 980 bytes.
                fileLength = sFileStreamInputMetaAndBinaryData.Length - 4 - metadata.Length;
                byte[] binarydata = new byte[fileLength];
                // The cast to int limits the content to less than 2 GB, and the whole of it is
                // held in memory at once.
                sFileStreamInputMetaAndBinaryData.Read(binarydata, 0, (int)fileLength);
                // The input stream is closed only on the normal path; if an earlier read throws,
                // it stays open until it is finalized.
                sFileStreamInputMetaAndBinaryData.Close();
                Stream sFileStreamToWriteInputMetaData;
                // CreateNew throws if the target file already exists, so the caller must supply
                // fresh paths; the catch below then turns that into a return of -1.
                if (sFilePathContaingMetaData != null)
                {
                    // write back the file with only version file name
                    sFileStreamToWriteInputMetaData = new FileStream(sFilePathContaingMetaData, FileMode.CreateNew, FileAccess.Write);
                    sFileStreamToWriteInputMetaData.Write(metadata, 0, (int)uLength);
                    sFileStreamToWriteInputMetaData.Close();
                }
                // The content file is written only after the metadata file, so a failure here can
                // leave the metadata file behind.
                if (sFilePathContaingMetaBinaryData != null)
                {
                    // write back the binay data to a separate file
                    sFileStreamToWriteInputMetaData = new FileStream(sFilePathContaingMetaBinaryData, FileMode.CreateNew, FileAccess.Write);
                    sFileStreamToWriteInputMetaData.Write(binarydata, 0, (int)fileLength);
                    sFileStreamToWriteInputMetaData.Close();
                }

            }
            catch (Exception splitExc)
            {
                EvEventLogger.Instance.DebugLvl(1, sMethodName, "Recieved file {0} to split", sFilePathContaingMetaAndBinaryData);
                // Only the exception message is passed back to the caller; the stack trace is
                // dropped.
                errExceptionMsg = "Exception: " + splitExc.Message;
                return -1;
            }
            // Output for the successful split
            EvEventLogger.Instance.DebugLvl(3, EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName,
                                                                            MethodBase.GetCurrentMethod().Name),
                                                                            "Successfully split file {0}", sFilePathContaingMetaAndBinaryData);
            return 0;
        }



        /// <summary>
        /// Do nothing in case the restore driver is running on SPS2K3, this is mainly
        /// used to override functionality in the SPSSPRestore.
        /// see ISPRestore in API for description.
        /// </summary>
        /// <param name="errExceptionMsg"></param>
        /// <param name="htCachedMetaData"></param>
        /// <param name="spListItem"></param>
        /// <returns></returns>
        protected virtual int addDocumentVersionMetaData(ref string errExceptionMsg, Hashtable htCachedMetaData, ref SPListItem spListItem)
        {
            // The base implementation adds no version metadata and always reports success; derived
            // restorers override it.
            return 0;
        }

        /// <summary>
        /// Empty by default, so calling it has no effect unless a derived class overrides it.
        /// </summary>
        protected virtual void DelinkFieldFromContentType(ref SPList list, string strDisplayName)
        {
        }
        #endregion
    }

    /// <summary>
    /// Use it in a using block: the constructor turns versioning off at once, and Dispose restores
    /// the original setting.
    /// </summary>
    public class TemporaryVersioningDisabler : IDisposable
    {
        protected SPDocumentLibrary spDocumentLibrary = null;
        protected bool bEnableVersioning = false;
        protected bool bEnableMinorVersions = false;
        private bool bDisabled = false;

        // Track whether Dispose has been called.
        private bool is_disposed = false;

        public TemporaryVersioningDisabler(SPDocumentLibrary docLib)
        {
            spDocumentLibrary = docLib;
            // The original setting must be captured before Disable runs, because EnableBack
            // compares the library against it later.
            bEnableVersioning = spDocumentLibrary.EnableVersioning;

            Disable();
        }

        private TemporaryVersioningDisabler()
        {
            // This constructor leaves the library null, so Disable or Dispose would fail on any
            // instance built through it.
            bEnableVersioning = false; // this is default in Version and MinorVersion
        }

        // Dispose(bool disposing) executes in two distinct scenarios.
        // If disposing equals true, the method has been called directly
        // or indirectly by a user's code. Managed and unmanaged resources
        // can be disposed. (Override this method)
        // If disposing equals false, the method has been called by the
        // runtime from inside the finalizer and nothing is done.
        protected virtual void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!this.is_disposed)
            {
                // If disposing equals true, dispose all managed
                // and unmanaged resources.
                if (disposing)
                {
                    // This runs only when Dispose is called explicitly; the finalizer path never
                    // touches the SharePoint object.
                    EnableBack();

                    // Note disposing has been done.
                    is_disposed = true;
                }
            }
        }

        public void Dispose()
        {
            // Call the method that takes one parameter, amd pass true
            // for the disposing parameter.
            Dispose(true);

            // Take yourself off of the Finalization queue
            // to prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        // Destructor in C#
        ~TemporaryVersioningDisabler()
        {
            Dispose(false);
        }

        public SPDocumentLibrary DocumentLibrary
        {
            set
            {
                // Replacing the library after construction makes EnableBack apply the saved flag
                // to the new library, not the one that was disabled.
                spDocumentLibrary = value;
            }
            get
            {
                return spDocumentLibrary;
            }
        }

        public bool Disabled
        {
            get
            {
                return bDisabled;
            }
        }
        /// <summary>
        /// Disable Versioningis in spDocumentLibrary
        /// </summary>
        /// <returns> 0 - Success </returns>
        public int Disable()
        {
            bool blVersioningEnabled;
            return this.Disable(out blVersioningEnabled);
        }

        /// <summary>
        /// Disable Versioningis in spDocumentLibrary
        /// </summary>
        /// <param name="bPreviouslyEnabled"></param>
        /// <returns> 0 - Success </returns>
        public int Disable(out bool bPreviouslyEnabled)
        {
            bPreviouslyEnabled = false;
            // The check uses the flag saved at construction, not the library's live state, so
            // calling it a second time still calls Update again.
            if (bEnableVersioning == true)
            {
                bPreviouslyEnabled = true;
                spDocumentLibrary.EnableVersioning = false;
                bDisabled = true;

                // Changing the property alone is not enough; Update is needed to save the change
                // to the library.
                spDocumentLibrary.Update();
            }
            return 0;
        }

        /// <summary>
        /// Enables Versioning back into spDocumentLibrary if it was originally done so.
        /// </summary>
        /// <returns> 0 - Success </returns>
        private int EnableBack()
        {
            bool bUpdateRequired = false;
            // Update is called only when the live state differs from the saved flag, which avoids
            // a needless write when nothing changed.
            if (bEnableVersioning != spDocumentLibrary.EnableVersioning)
            {
                spDocumentLibrary.EnableVersioning = bEnableVersioning;
                bUpdateRequired = true;
            }

            if (!bUpdateRequired) return 0;

            spDocumentLibrary.Update();
            return 0;
        }
    }
}
