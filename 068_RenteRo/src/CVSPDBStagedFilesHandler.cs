using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using DalriNia;
using MileRelInterfaceNamespace;
using CVSPUtilsNamespace;

namespace RenteRo
{
    /// <summary>
    /// Wraps the base staged-file reader and reports each buffer name relative to the folder
    /// recorded by the last GetFileList call, so GetFileList must run before Read.
    /// </summary>
    public class CVSPDBStagedFilesHandler : RALNEREXStagedFilesHandler
    {
        private CVSPBufferType m_nBufferType = CVSPBufferType.CVSP_NONE;
        public CVSPBufferType BufferType
        {
            get { return m_nBufferType; }
            set { m_nBufferType = value; }
        }
        private string m_sFolderName;

        public override Boolean Read(out int bufferType, out string bufferName, out int bufferSize, ref Byte[] buffer)
        {
            string sFileName = "";
            bufferName = "";

            // A farm-info buffer carries no file data, so Read reports success with zero type and
            // size without touching the base reader or the buffer.
            if (m_nBufferType == CVSPBufferType.CVSP_FARM_INFO)
            {
                bufferType = 0;
                bufferSize = 0;

                return true;
            }

            bufferType = 0;
            bufferSize = 0;

            // Read based on its buffer type.
            if (base.Read(out bufferType, out sFileName, out bufferSize, ref buffer) == false)
            {
                return false;
            }

            // Uses the m_sFileName member rather than the local sFileName that base.Read filled
            // in; the name is made relative to m_sFolderName.
            bufferName = CVSPUtils.GetRelativeFilePath(m_sFolderName, m_sFileName);

            return true;
        }

        /// <summary>
        /// Returns false on an unknown extension type or on any file-system exception; sListfiles
        /// is never null, it is an empty list in both failure cases.
        /// </summary>
        public bool GetFileList(string sFolder, FileExtension fileExtension, out List<String> sListfiles)
        {
            String sSearchString = "";
            sListfiles = new List<String>();

            // Identify the extension to be used for filtering on seleceted folder.
            switch (fileExtension)
            {
                case FileExtension.BAK_FILES:
                    sSearchString = "*.bak";
                    break;
                case FileExtension.XML_FILES:
                    // The LOG option filters on .xml files, not .log files.
                    sSearchString = "*.xml";
                    break;
                    // For ALL_FILES_IN_FOLDER and ALL_FILES_IN_FOLDERAND_SUBFOLDER let the search string be *.*
                case FileExtension.ALL_FILES_IN_FOLDER:
                case FileExtension.ALL_FILES_IN_FOLDERAND_SUBFOLDER:
                    sSearchString = "*.*";
                    break;
                default:
                    CVSPLogger.Error(MethodBase.GetCurrentMethod().Name,
                        "Invalid file extenstion type {0} recieved", fileExtension);
                    return false;
            }

            try
            {
                // Fetch the file list.
                // If search string is for searching all files re self then use DirectoryInfo methods.
                // Else for other selective files search DirectoryInfo methods have been found to be very slow so use 
                // Directory.GetFileSystemEntries methods instead
                if (fileExtension == FileExtension.ALL_FILES_IN_FOLDERAND_SUBFOLDER)
                {
                    DirectoryInfo di = new DirectoryInfo(sFolder);
                    FileInfo[] fileInfos = di.GetFiles(sSearchString, SearchOption.AllDirectories);
                    sListfiles = new List<String>();

                    foreach (FileInfo fi in fileInfos)
                        sListfiles.Add(fi.FullName);

                    m_sFolderName = di.FullName;
                }
                else
                {
                    // GetFileSystemEntries returns subfolder paths as well as files when they
                    // match the pattern, so "*.*" can list folders here.
                    String[] sEntries = System.IO.Directory.GetFileSystemEntries(sFolder, sSearchString);
                    sListfiles = sEntries.ToList<String>();

                    // If the search criteria is select folder then update the folder relative path as the name received is the entire folder directory path.
                    m_sFolderName = new DirectoryInfo(sFolder).Name;
                }
            }
            catch (Exception excep)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name,
                    "Caught Exception {0}", excep.ToString());

                return false;
            }
            return true;
        }

        /// <summary>
        /// The checks run in order and the first matching suffix wins; any name that matches none
        /// of them is treated as a farm backup item.
        /// </summary>
        protected override CVSPBufferType GetBufferTypeFromFileName(String sFileName)
        {
            // In case of local files the folder search is perfromed. Hence all *.bak and *.log files will have there corresponding
            // buffer types defined as CVSP_FARM_BACKUP_ITEM and CVSP_BACKUP_LOG
            // Hence following buffer types are assigned based on file names so that relevant files are moved to staging area.
            // Although for smart backup these buffer types are not used. But they are still retained for backward compatibility.

            // Files with extension .bak
            if (sFileName.EndsWith(".bak", 
                StringComparison.OrdinalIgnoreCase) == true)
                return CVSPBufferType.CVSP_FARM_BACKUP_ITEM;

            // Files with extension .log
            if (sFileName.EndsWith(".log", 
                StringComparison.OrdinalIgnoreCase) == true)
                return CVSPBufferType.CVSP_BACKUP_LOG;

            // Files with extension spbrtoc.xml
            if (sFileName.EndsWith("spbrtoc.xml", 
                StringComparison.OrdinalIgnoreCase) == true)
                return CVSPBufferType.CVSP_BACKUP_METADATA;

            // Files with extension spbackup.xml
            if (sFileName.EndsWith("spbackup.xml",
                StringComparison.OrdinalIgnoreCase) == true)
                return CVSPBufferType.CVSP_BACKUP_XML;

            // Files with extension CVSPInfo.Xml
            if (sFileName.EndsWith("CVSPInfo.Xml", 
                StringComparison.OrdinalIgnoreCase) == true)
                return CVSPBufferType.CVSP_CVSPINFO_XML;

            // Default - CVSP_FARM_BACKUP_ITEM
            return CVSPBufferType.CVSP_FARM_BACKUP_ITEM;
        }
    }
}
