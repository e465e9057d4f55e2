/*
 * Writes incoming data chunks to files under a staging root. Open takes a relative path, refuses
 * any that resolve outside the root, and records the target folder and file name. Write then
 * streams consecutive chunks with the same type and name into one file and closes it to start
 * another when either changes. Close ends the current file and forgets which paths were used. Open
 * has to come before Write, because Write builds its path from what Open stored.
 */
using System;
using System.Collections;
using System.IO;

using MileRelInterfaceNamespace;
using CVSPUtilsNamespace;

namespace DalriNia
{
    public class RALNEREXStageFilesWriter
    {
        private string m_sStagingLocation = null;
        private string m_currentItemDir = null;

        /// <summary>
        /// Paths created since the last Close; Write refuses to create the same path twice.
        /// </summary>
        private ArrayList m_currentItemFileList = new ArrayList();

        private FileStream m_currentItemFileWriter = null;
        private string m_sFileName;

        private CVSPBufferType m_lastBufferType = CVSPBufferType.None;
        private string m_lastBufferName = "";

        /// <summary>
        /// A failure to create the root is swallowed, so construction always succeeds.
        /// </summary>
        public RALNEREXStageFilesWriter(string sStagingLocation)
        {
            m_sStagingLocation = sStagingLocation;
            try
            {
                Directory.CreateDirectory(m_sStagingLocation);
            }
            catch { }
        }

        public string GetStagedLocation()
        {
            return m_sStagingLocation;
        }

        public bool Open(string bufferName)
        {
            string FUNC_NAME = "Open";

            // An empty name targets the staging root itself and leaves m_sFileName as a previous
            // Open set it.
            if (bufferName.Length > 0)
            {
                string strDir = "";
                // Any exception in this block is swallowed and Open still returns true.
                try
                {
                   if ( !CVSPUtils.SplitFolderAndFileName(bufferName, out strDir, out m_sFileName))
                   {
                       CVSPLogger.Error(FUNC_NAME, "Failed to parse file path {0}", bufferName);
                       return false;
                   }

                    string itemDir = CVSPUtils.AppendPath(m_sStagingLocation, strDir);
                    // Both the folder and the full file path are checked, so a name such as
                    // "..\..\x.bak" that climbs out of the root is rejected before any directory
                    // is created.
                    if (!IsWithinStagingLocation(itemDir) ||
                        !IsWithinStagingLocation(CVSPUtils.AppendPath(itemDir, m_sFileName)))
                    {
                        CVSPLogger.Error(FUNC_NAME, "File path {0} is outside the staging location", bufferName);
                        return false;
                    }

                    m_currentItemDir = itemDir;
                    if (!Directory.Exists(m_currentItemDir))
                        Directory.CreateDirectory(m_currentItemDir);
                }
                catch { }
            }
            else
            {
                m_currentItemDir = m_sStagingLocation;
            }

            return true;
        }

        private bool IsWithinStagingLocation(string path)
        {
            try
            {
                // Both sides are made absolute and then given exactly one trailing separator, so
                // the root C:\stage matches C:\stage\a but not the sibling C:\stage2; the
                // comparison ignores case.
                string basePath = Path.GetFullPath(string.IsNullOrEmpty(m_sStagingLocation) ? "." : m_sStagingLocation)
                    .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                string fullPath = Path.GetFullPath(path)
                    .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                // A path that GetFullPath cannot resolve counts as outside.
                return false;
            }
        }

        public bool Write(CVSPBufferType bufferType, string bufferName, int bufferSize, byte[] buffer)
        {
            string FUNC_NAME = "Write";

            // A change of type or name starts a new component: the open file is closed and another
            // begins, while repeated calls with the same pair append to the open file.
            if (bufferType != m_lastBufferType || bufferName != m_lastBufferName)
            {
                CloseCurrentComponent();

                // The path comes from Open, not from bufferName, so a second component written
                // after the same Open resolves to the same path and is refused as a duplicate.
                string currentFileName = CVSPUtils.AppendPath(m_currentItemDir, m_sFileName);
                if (m_currentItemFileList.IndexOf(currentFileName) != -1)
                {
                    CVSPLogger.Error(FUNC_NAME, "File {0} is already allocated for type {1}", currentFileName, bufferType);
                    return false;
                }
               
                m_currentItemFileList.Add(currentFileName);
                // FileMode.Create truncates any file already at that path.
                m_currentItemFileWriter = new FileStream(currentFileName, System.IO.FileMode.Create);

                m_lastBufferType = bufferType;
                m_lastBufferName = bufferName;
            }

            if (m_currentItemFileWriter != null)
                m_currentItemFileWriter.Write(buffer, 0, bufferSize);

            return true;
        }

        private void CloseCurrentComponent()
        {
            // Clearing the last type and name forces the next Write to start a new file, even if
            // it repeats the same pair.
            m_lastBufferType = CVSPBufferType.None;
            m_lastBufferName = "";

            if (m_currentItemFileWriter != null)
            {
                m_currentItemFileWriter.Close();
                m_currentItemFileWriter = null;
            }
        }

        public bool Close()
        {
            CloseCurrentComponent();

            if (m_currentItemFileWriter != null)
            {
                m_currentItemFileWriter.Close();
                m_currentItemFileWriter = null;
            }

            // Forgetting the used paths lets a later session write to the same paths again.
            m_currentItemFileList.Clear();

            return true;
        }
    }
}
