using System;
using System.Linq;
using MileRelInterfaceNamespace;
using CVSPUtilsNamespace;
using System.IO;

namespace ZenriVio
{
    /// <summary>
    /// Files are read in list order, one at a time; each chunk is tagged with the current file's
    /// content kind and bare file name.
    /// </summary>
    class CVSPExportReader
    {
        string[] m_fileList;
        int m_fileListIndex;

        string m_fileName;
        CVSPBufferType m_fileBufferType;
        string m_fileBufferName;
        FileStream m_fileStream = null;

        CMessageInfo m_lastexportreadererror = new CMessageInfo();

        /// <summary>
        /// Open only stores the list; files are opened lazily by Read, and nothing here checks that
        /// the list is non-null or that the paths exist.
        /// </summary>
        public bool Open(string[] files)
        {
            this.m_fileList = files;
            this.m_fileListIndex = 0;
            if (this.m_fileStream != null)
                this.m_fileStream.Close();
            this.m_fileStream = null;
            return (true);
        }

        public CMessageInfo GetLastExportReaderError()
        {
            return this.m_lastexportreadererror;
        }

        public void Close()
        {
            this.m_fileList = null;
            this.m_fileListIndex = 0;
            // Close any open file stream before dropping the reference.
            if (this.m_fileStream != null)
                this.m_fileStream.Close();
            this.m_fileStream = null;
            this.m_fileName = null;
            this.m_fileBufferType = CVSPBufferType.UNKNOWN;
        }

        public bool Read(out int bufferType, out string bufferName, out int bufferSize, ref byte[] buffer)
        {
            const string theFunctionName = "Read";
            bool open;
            bool error = false;
            int bytesRead = 0;

            bufferType = 0;
            bufferName = "";
            bufferSize = 0;

            try
            {
                // Keep opening the next file until a read returns more than 0 bytes.
                do
                {
                    open = false;

                    // If the file stream is not null, then read from the file stream,
                    // otherwise pretend an eof has been reached which will cause the 
                    // code to attempt to open a next file to read from
                    if (this.m_fileStream != null)
                        bytesRead = this.m_fileStream.Read(buffer, 0, buffer.Length);

                    // When the stream is null, bytesRead is still 0 from its initial value, so the
                    // first call always falls through to opening the first file.
                    if (bytesRead == 0)
                    {
                        // if no file could be open, then either an error occurred, 
                        // or we have finished everything
                        if (!this.OpenNextFile(out error))
                        {
                            // If an error occured, return false, otherwise the buffer is returned
                            // to indiciate no more data exists.
                            if (error)
                                return (false);

                            // A true result with bufferSize 0 and type UNKNOWN is the end-of-data
                            // signal; false is reserved for errors.
                            bufferType = (int)CVSPBufferType.UNKNOWN;
                            bufferName = "";
                            bufferSize = 0;
                            return (true);
                        }
                        // After a successful open the loop reads again; an empty file returns 0
                        // bytes and simply moves on to the next file, so callers never see a
                        // zero-length chunk for a file.
                        open = true;
                    }
                } while (open);

                // Data was read, so set all the buffer fields
                bufferType = (int)this.m_fileBufferType;
                bufferName = this.m_fileBufferName;
                // bufferSize may be less than buffer.Length, so only the first bufferSize bytes of
                // buffer are valid.
                bufferSize = bytesRead;
                return (true);
            }
            catch (Exception e)
            {
                CVSPLogger.Error(theFunctionName, "Exception reading from export file - {0}", e.ToString());
                // The same message ID is used for both read and open failures; AddArguments is
                // called on each failure, so arguments accumulate on the same object across
                // errors.
                this.m_lastexportreadererror.MessageID = 452985043;
                this.m_lastexportreadererror.AddArguments(e.Message);
                return (false);
            }
        }

        bool OpenNextFile(out bool error)
        {
            const string theFunctionName = "OpenNextFile";

            error = false;
            try
            {
                // Close any existing file stream
                if (this.m_fileStream != null)
                {
                    this.m_fileStream.Close();
                    this.m_fileStream = null;
                }

                // If the list of files has been exhausted, return false
                if (this.m_fileListIndex >= this.m_fileList.Length)
                    return (false);

                this.m_fileName = this.m_fileList[m_fileListIndex];

                // Get the buffer type from the file name
                m_fileBufferType = this.GetBufferTypeFromFileName(this.m_fileName);
                if (m_fileBufferType == CVSPBufferType.UNKNOWN)
                {
                    CVSPLogger.Error(theFunctionName, "Unknown buffer type for {0}", this.m_fileName);
                    error = true;
                    return (false);
                }

                // Get the buffer name
                m_fileBufferName = System.IO.Path.GetFileName(this.m_fileName);

                // Open the file for reading
                this.m_fileListIndex++;
                this.m_fileStream = File.Open(this.m_fileName, FileMode.Open, FileAccess.Read);

                return (true);
            }
            catch (Exception e)
            {
                CVSPLogger.Error(theFunctionName, "Exception opening next export file - {0}", e.ToString());
                error = true;
                this.m_lastexportreadererror.MessageID = 452985043;
                this.m_lastexportreadererror.AddArguments(e.Message);
                return (false);
            }
        }

        /// <summary>
        /// Matching is a case-insensitive suffix check tested in order, so any name ending with one
        /// of these strings matches, including ones with a longer prefix before the listed name.
        /// </summary>
        CVSPBufferType GetBufferTypeFromFileName(string fileName)
        {
            // Check for dat file
            if (fileName.EndsWith(".dat", StringComparison.OrdinalIgnoreCase))
                return (CVSPBufferType.LIST_ITEMS);

            // Check for log file
            if (fileName.EndsWith(".log", StringComparison.OrdinalIgnoreCase))
                return (CVSPBufferType.VALIDATION_ERROR);

            // Check for Manifest.xml
            if (fileName.EndsWith("Manifest.xml", StringComparison.OrdinalIgnoreCase))
                return (CVSPBufferType.MANIFEST);

            // Check for ExportSettings.xml
            if (fileName.EndsWith("ExportSettings.xml", StringComparison.OrdinalIgnoreCase))
                return (CVSPBufferType.EXPORT_SETTINGS);

            // Check for Requirements.xml
            if (fileName.EndsWith("Requirements.xml", StringComparison.OrdinalIgnoreCase))
                return (CVSPBufferType.EXPORT_REQUIREMENTS);

            // Check for RootObjectMap.xml
            if (fileName.EndsWith("RootObjectMap.xml", StringComparison.OrdinalIgnoreCase))
                return (CVSPBufferType.ROOT_OBJECT_MAP);

            // Check for SystemData.xml
            if (fileName.EndsWith("SystemData.xml", StringComparison.OrdinalIgnoreCase))
                return (CVSPBufferType.SYSTEM_DATA);

            // Check for UserGroup.xml
            if (fileName.EndsWith("UserGroup.xml", StringComparison.OrdinalIgnoreCase))
                return (CVSPBufferType.USER_GROUP);

            // Check for ViewFormsList.xml
            if (fileName.EndsWith("ViewFormsList.xml", StringComparison.OrdinalIgnoreCase))
                return (CVSPBufferType.VIEW_FORMS_LIST);

            // Check for LookupListMap.xml
            if (fileName.EndsWith("LookupListMap.xml", StringComparison.OrdinalIgnoreCase))
                return (CVSPBufferType.LOOKUP_LIST_MAP);

            // Check for ListUniquePermissions.xml
            if (fileName.EndsWith("ListUniquePermissions.xml", StringComparison.OrdinalIgnoreCase))
                return (CVSPBufferType.LIST_UNIQUE_PERMISSIONS);

            return (CVSPBufferType.UNKNOWN);
        }
    }
}
