using System;

namespace ManagedUtils
{
    /// <summary>
    /// The agent's per-process state of the external blob store (EBS): whether the job runs in EBS mode, the archive
    /// flag of the last read file and the file that a restore uploads. The document-server engines set and read it
    /// around each file they read or write.
    /// </summary>
    public class Utils
    {
        static int ebsArchiveFlag;
        static int storeDataFlag;
        static string uploadedFileId = "";
        static long uploadedFileSize;

        // EBS mode is on when the agent names an external blob store for the job
        public static bool IsEBSMode()
        {
            return !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("CV_EBS_STORE"));
        }

        public static void WrapSetEBSArchiveFlag(int flag)
        {
            ebsArchiveFlag = flag;
        }

        public static int WrapGetEBSArchiveFlag()
        {
            return ebsArchiveFlag;
        }

        public static void WrapSetStoreDataFlag(int flag)
        {
            storeDataFlag = flag;
        }

        public static int WrapSetUploadedFileInfo(string sEBSId, long lFileSize)
        {
            uploadedFileId = sEBSId ?? "";
            uploadedFileSize = lFileSize;
            return 0;
        }

        // the size of the file the store holds under this id: the one last uploaded, else none
        public static int WrapGetFileSizeFromEBSId(string sEBSId)
        {
            return sEBSId == uploadedFileId && sEBSId != "" ? (int)uploadedFileSize : -1;
        }

        // where the store left the temporary copy of the last uploaded file's contents on its share: none outside EBS mode
        public static int WrapGetFileLocationOnNetShare(ref string sFileName)
        {
            sFileName = IsEBSMode() && uploadedFileId != "" ? System.IO.Path.Combine(Environment.GetEnvironmentVariable("CV_EBS_STORE"), uploadedFileId) : "";
            return 0;
        }
    }
}
