using System;
using System.Runtime.InteropServices;

namespace SPDocInterface
{
    // Interface of SPBackup class
    [Guid("E67A2FB5-6FE4-4d1c-A8E7-B12062E00E83")]
    public interface ISPBackup
    {
        /// <summary>
        /// V2 document library state is kept through paired getter and setter calls.
        /// </summary>
        bool checkIsV2DocumentLibrary();
        void setIsV2DocumentLibrary(bool bIsV2DocumentLibrary);
        int getNoOfFilesInV2DocumentLibrary();
        void setNoOfFilesInV2DocumentLibrary(int nNoOfFilesInV2DocumentLibrary);

        string GetDocumentLibName();

        //
        // START OF NEW INTERFACES FOR SPDA ///////////////////////////////////////
        //    

        // bBackupAllVersions enables backup of all versions of a document
        int Initialize
        (
            ref string errExceptionMsg, 
            string sAgentDirectory, 
            string sBaseDirectory, 
            string sInstance, 
            string sAppName, 
            int iAppType,
            Int64 nJobId,
            int iDebugLevel,
            bool bBackupAllVersions,
            bool bBackupAlerts,
            Int64 nLargeFileSizeThresholdVal,
            string sUserName,
            string sPassword
        );


        /// <summary>
        /// Each URL part narrows the scope; the resulting list is handed back through the filename.
        /// </summary>
        int GetFileList(
            ref string errExceptionMsg, 
            ref string filename,
            string sVirtualServerUrl,  
            string sSiteUrl,
            string sWebUrl,
            string sFolderPath
        );

        int GetBrowseInfo(  ref string errExceptionMsg, 
                        ref string filename,
						string sVirtualServerUrl, 
			  			string sSiteUrl,
			  			string sWebUrl,
			  			string sFolderPath
                        );

        int GetTimeInfo
        (   
            ref string errExceptionMsg,
            ref DateTime modifyTime,
            string sVirtualServerUrl,
            string sSiteUrl,
            string sWebUrl,
            string sFolderPath,
            string sFileName
        );

        /// <summary>
        /// Fills every ref argument for the current item: attributes, metadata and content bytes,
        /// and the owner SID.
        /// </summary>
        int BackupItem(
            ref string errExceptionMsg, 
            ref string itemAttributes,
            ref byte[] fileMetaData, 
            ref byte[] fileData,
            ref string sUserSID
        );

        int BackupFolder
        (       
            ref string errorMsg,
            ref byte[] folderData
        );

        /// <summary>
        /// Marks the object for data migration use.
        /// </summary>
        void SetDMFlag();

        // SPDA
        // Code to do post stub operations like creating stub files, 
        // database updates etc which was done earlier in the Initialize function has 
        // been moved to a separate InitializeDM function.
        // We wont be required to create stubs for Failed Index IDA, 
        // so for that we will initialize this object using Initialize function. 
        // Everywhere else we will require this object to be initialized using InitializeDM function.
        int InitializeDM(   
                            ref string errExceptionMsg, 
                            string sAgentDirectory, 
                            string sBaseDirectory, 
                            string sInstance, 
                            string sAppName, 
                            int iAppType,
                            Int64 nJobId,
                            int iDebugLevel,
                            string strDbPath,
                            bool bCreateIfDbNotFound,
                            bool createStubs,// This determines whether to try writing stub files or not.
                            UInt32 referenceTime,
                            string sUserName,
                            string sPassword
                        );

        /// <summary>
        /// Stubbing identifiers are passed as strings and recorded under the kAfileID, kCommCellId,
        /// kGroupId and kFileOffset names.
        /// </summary>
        int MigrateDocument
        (
            ref string errExceptionMsg,
            string sVirtualServerUrl, 
			string sSiteUrl,
			string sWebUrl,
			string sFolderPath,
			string sFileName,
            string sVersion,
			string commCellId, 
			string commCellNumber,
			string aGroupNumber,
			string  aFileId,
			string  Offset,
            string sStubFileContents
        );

        /// <summary>
        /// Takes the rule matrix as a string.
        /// </summary>
        int SetRuleMatrix
        (
            ref string errExceptionMsg,
            string strRuleMatrix
        );

        // SPDA
        // Function designed to :
        // 1. Determine the last updated database time stamp 
        // 2. Instruct SharePoint backup COM object to determine a list of files 
        //    which have been updated after the database timestamp was put in.
        // 3. Determine a list of Stub ids from the database which need to deleted...

        int PrunePostStub
        (
            ref string errExceptionMsg,
            ref IXMLHelper fileIds
        );


        /// <summary>
        /// Returns the ids through the supplied IXMLHelper.
        /// </summary>
        int GetAFileIdsFromPostStub
        (
            ref string errExceptionMsg,
            ref IXMLHelper fileIds
        );

        void SetRules(IRule rule);

        void ResetScan();

        void DeleteTemporaryFiles();

        // SPDA
        // Prunes stub files which are older than the number of days passed.
        // The file used is $DATADIR\Temp\timestamp.txt which is written by the Rule Matrix
        int PruneStubsOlderThan
        (
            ref string errExceptionMsg,
            int iNumDays
        );

        void Dispose();
        /// <summary>
        /// Releases the database lock so pruning can open the file.
        /// </summary>
        void CloseDatabase(); // This could be used to unlock the database file especially for pruning

        /// <summary>
        /// Reports through the ref flags whether web.config was changed and whether the recall menu
        /// was added.
        /// </summary>
        int UpdateAllWebConfigFiles
        (
            ref string errExceptionMsg,
            string sClientName,
            string sBinDir,
            string sInstance,
            ref bool bWebConfigModified,
            ref bool bRecallMenuAdded
        );

        /// <summary>
        /// bAppendToFile adds to the existing output file instead of replacing it.
        /// </summary>
        int GetVirtualServers
        (
	        ref string errExceptionMsg, 
	        ref string filename,
	        bool bAppendToFile,
	        string sClientName,
	        string sBinDir,
	        string sInstance,
	        bool bUpdateRecallMenu,
            ref bool bWebConfigModified,
            ref bool bRecallMenuAdded
        );

        bool Is2007VirtualServer
        (
            string sVirtualServer
        );

        /// <summary>
        /// Pairs with GetNextLargeAttachmentFileInfo and ReadFileDataInChunks.
        /// </summary>
        int HasLargeAttachments();

        int GetNextLargeAttachmentFileInfo(
            ref string errException, 
            ref string strFileUrl,
            ref byte[] fileSize
        );

        /// <summary>
        /// bFirstTime starts reading at the beginning of fileUrl; later calls continue where the
        /// last one stopped.
        /// </summary>
        int ReadFileDataInChunks(
            ref string errExceptionMsg, 
            ref byte[] fileData,
            ref string fileUrl,
            Boolean bFirstTime
            );

        void setUseSPDirectDip(bool value);
    }
}
