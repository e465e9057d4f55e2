/*
 * Streams a list of staged files back out as a sequence of chunks. Open takes the list, and each
 * Read fills the caller's buffer from the current file, moving on to the next file once one is
 * exhausted. A successful Read with size 0 marks the end of the list, while false means a failure.
 * Each chunk is tagged with its file's name and a buffer type that a subclass derives from the
 * path, and an unknown type stops the stream. EmptyFolder and Cleanup clear staging folders
 * independently of reading.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Principal;
using MileRelInterfaceNamespace;
using CVSPUtilsNamespace;
 


namespace DalriNia
{
    /// <summary>
    /// DATA_FILE_EXTENSION below is an alias with value 1, so converting 1 back to a name may give
    /// either member.
    /// </summary>
    public enum FileExtension
    {
        XML_FILES = 3,
        BAK_FILES = 2,
        ALL_FILES_IN_FOLDER = 0,
        ALL_FILES_IN_FOLDERAND_SUBFOLDER = 1,
        // a staged database item is the whole tree the backup console writes (spbrtoc.xml,
        // spbackup.xml, spbr####\*.bak), so its data files are all files of the folder and below
        DATA_FILE_EXTENSION = ALL_FILES_IN_FOLDERAND_SUBFOLDER
    }
    public abstract class RALNEREXStagedFilesHandler
    {
        protected List<string> m_listFiles;
        /// <summary>
        /// Index of the next file to open, not of the one currently being read.
        /// </summary>
        private int m_nFileListIndex;
        protected string m_sFileName;
        private CVSPBufferType m_fileBufferType;
        private string m_sFileBufferName;

        public RALNEREXStagedFilesHandler()
        {
        }

        public void EmptyFolder(string sFolder)
        {
            string FUNC_NAME = "EmptyFolder";

            try
            {
                // Only an existing folder is deleted and recreated empty, so a missing folder is
                // not created; errors are logged rather than thrown.
                DirectoryInfo dirInfo = new DirectoryInfo(sFolder);
                if (dirInfo.Exists)
                {
                    dirInfo.Delete(true);
                    dirInfo.Create();
                }
            }
            catch (Exception e)
            {
                CVSPLogger.Error(FUNC_NAME, "Exception removing directory {0} - {1}", sFolder, e.ToString());
            }
        }

        public void Cleanup(string sFolder)
        {
            string FUNC_NAME = "Cleanup";

            try
            {
                // Removes the folder and everything below it; failures such as a locked file are
                // logged and the rest is left.
                if (Directory.Exists(sFolder))
                    Directory.Delete(sFolder, true);
            }
            catch (Exception e)
            {
                CVSPLogger.Error(FUNC_NAME, "Exception removing directory {0} - {1}", sFolder, e.ToString());
            }

        }

        /// <summary>
        /// Keeps the caller's list by reference and opens nothing; the first Read opens the first
        /// file.
        /// </summary>
        public bool Open(List<string> listFiles)
        {
            m_listFiles = listFiles;
            m_nFileListIndex = 0;
            m_fileStream = null;

            return true;
        }

        public void Close()
        {
            m_listFiles = null;
            m_nFileListIndex = 0;
            m_fileStream = null;
            m_sFileName = null;
            m_fileBufferType = CVSPBufferType.None;
        }

        /// <summary>
        /// Chunk size is buffer.Length, and the last chunk of a file may be shorter, so callers
        /// must use bufferSize; with a 128 KiB buffer, a 300 KiB file yields 128, 128 and 44 KiB
        /// before the next file opens.
        /// </summary>
        public virtual bool Read(out int bufferType, out string bufferName, out int bufferSize, ref byte[] buffer)
        {
            string FUNC_NAME = "Read";

            bool bOpenNextFile = false;
            bool bError = false;

            int iBytesRead = 0;

            bufferType = 0;
            bufferName = "";
            bufferSize = 0;

            try
            {
                do
                {
                    bOpenNextFile = false;

                    // With no stream open, iBytesRead stays 0 and the next file is opened.
                    if (m_fileStream != null)
                        iBytesRead = m_fileStream.Read(buffer, 0, buffer.Length);

                    // Zero bytes means the current file is finished; empty files are skipped this
                    // way because the loop reads again after each open.
                    if (iBytesRead == 0)
                    {
                        if (!OpenNextFile(out bError))
                        {
                            if (bError)
                                return false;
                            else
                            {
                                // List exhausted: success with size 0 tells the caller there is no
                                // more data.
                                bufferType = 0;
                                bufferName = "";
                                bufferSize = 0;
                                return true;
                            }
                        }

                        bOpenNextFile = true;
                    }
                }
                while (bOpenNextFile);

                     
                // Type and name belong to the file these bytes came from.
                bufferType = (int)m_fileBufferType;
                bufferName = m_sFileBufferName;
                bufferSize = iBytesRead;

                return true;
            }

            catch (Exception e)
            {
                CVSPLogger.Error(FUNC_NAME, "Exception reading from export file - {0}", e.ToString());
                return false;
            }
        }

        private bool OpenNextFile(out bool error)
        {
            string FUNC_NAME = "OpenNextFile";

            error = false;

            try
            {
                if (m_fileStream != null)
                {
                    m_fileStream.Close();
                    m_fileStream = null;
                }

                // Running past the end is the normal stop, not an error.
                if (m_nFileListIndex >= m_listFiles.Count)
                    return false;


                m_sFileName = m_listFiles[m_nFileListIndex];
                m_fileBufferType = GetBufferTypeFromFileName(m_sFileName);

                // An unknown type fails the read, and because the index is not advanced, a later
                // Read meets the same file again.
                if (m_fileBufferType == CVSPBufferType.None)
                {
                    CVSPLogger.Error(FUNC_NAME, "Unknown buffer type for {0}", m_sFileName);
                    error = true;
                    return false;
                }

                m_sFileBufferName = Path.GetFileName(m_sFileName);
                // Advanced before File.Open, so a file that fails to open is not retried.
                m_nFileListIndex++;

                m_fileStream = File.Open(m_sFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                return true;
            }
            catch (Exception e)
            {
                CVSPLogger.Error(FUNC_NAME, "Exception opening next staged file - {0}", e.ToString());
                error = true;

                return false;
            }
        }

        /// <summary>
        /// Subclasses map a staged path to its buffer type; returning None marks the file as
        /// unknown and makes Read fail.
        /// </summary>
        protected abstract CVSPBufferType GetBufferTypeFromFileName(string fileName);

        /// <summary>
        /// Stream of the file being read; null before the first Read and between files.
        /// </summary>
        FileStream m_fileStream = null;
    }
}
