/*
 * Declares the COM-visible contract for restoring SharePoint files and folders. Two setup methods
 * both take application name, base directory, instance, app type, job id, debug level and
 * credentials. The restore methods name each target by virtual server, site, web and folder path.
 * The restore and split methods return an int and hand text back through a by-reference
 * errExceptionMsg.
 */
using System;
using System.Runtime.InteropServices;


namespace SPDocInterface
{
    // Interface for C SPRestore object
    [Guid("800A77FC-3916-4575-BD3B-283D6AEF800B")]
    public interface ISPRestore
    {
        /// <summary>
        /// Shorter setup whose only restore option is bSkipIfFileExist.
        /// </summary>
        void InitializeDM(                    
                            string sAppName,
                            string sBaseDirectory,
                            string sInstance,
                            int iAppTYpe,
                            Int64 lJobId,
                            int iDebugLevel,
                            bool bSkipIfFileExist,
                            string sUserName,
                            string sPassword
                        );

        /// <summary>
        /// Fuller setup: beyond the shared settings it takes restore flags, a large-file size
        /// threshold and a staging directory.
        /// </summary>
        void Initialize
            (
            bool bSkipIfExist,
            bool bIsOutOfPlaceRestore,
            bool bCheckinAfterRestore,
            bool bRestoreMinorAsVersions,
            string sAppName,
            string sBaseDirectory,
            string sInstance,
            int iAppType,
            Int64 lJobId,
            int iDebugLevel,
            bool bRestoreViewToolbar,
            Int64 nLargeFileSizeThresholdVal,
		    string rstrStagingDir,
            string sUserName,
            string sPassword
            );

        /// <summary>
        /// Takes the data's filepath separately from the destination, which is split into virtual
        /// server, site, web, folder and file name.
        /// </summary>
        int RestoreFile
            (
            ref string errExceptionMsg, 
            string filepath,
            string sVirtualServerUrl, 
			string sSiteUrl,
			string sWebUrl,
			string sFolderPath,
			string sFilename
            );

        /// <summary>
        /// Mirrors RestoreFile, but the destination ends at a folder path and an int folderType is
        /// added.
        /// </summary>
        int RestoreFolder
            ( 
            ref string errExceptionMsg, 
            string filepath,
            string sVirtualServerUrl, 
			string sSiteUrl,
			string sWebUrl,
            string sFolderPath,
            int    folderType
            );

        /// <summary>
        /// Has the same signature as ISPBackup.Is2007VirtualServer and takes the virtual server as
        /// a string.
        /// </summary>
        bool Is2007VirtualServer
        (
            string sVirtualServer
        );

        //added for Sharepoint V2 migrated files restore
        void SetXMLModificationValue(int dwWaitForXmlModification);

        /// <summary>
        /// Takes three paths: a source holding both parts and one destination for each part.
        /// </summary>
        int SplitFileIntoMetaAndBinaryData(
            ref string errExceptionMsg,
            string sFilePathContaingMetaAndBinaryData,
            string sFilePathContaingMetaData,
            string sFilePathContaingMetaBinaryData
        );


    }
}
