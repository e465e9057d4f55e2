using System.IO;
using System.Text;

namespace DM2WebLib
{
    /// <summary>
    /// Writes a data file (a bulk-insert list or an XML document) into a folder. openFile(true)
    /// writes UTF-16 (wide characters, as bulk insert reads), openFile(false) UTF-8.
    /// </summary>
    public class TextFileWriter
    {
        private readonly string m_dataFilePath;
        private StreamWriter m_writer;

        public TextFileWriter(string folderPath, string fileName)
        {
            m_dataFilePath = Path.Combine(folderPath, fileName);
        }

        public string DataFilePath
        {
            get { return m_dataFilePath; }
        }

        /// <summary>Creates the file anew; false when it cannot be created.</summary>
        public bool openFile(bool unicode)
        {
            try
            {
                m_writer = new StreamWriter(m_dataFilePath, false, unicode ? Encoding.Unicode : new UTF8Encoding(false));
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (System.UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>Writes the text, ended by a line break when newLine is set; flush writes it through.</summary>
        public bool write(string text, bool flush, bool newLine)
        {
            if (m_writer == null)
                return false;
            try
            {
                m_writer.Write(text);
                if (newLine)
                    m_writer.WriteLine();
                if (flush)
                    m_writer.Flush();
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        public bool close()
        {
            return close(null);
        }

        /// <summary>Writes lastText (when given) and closes the file.</summary>
        public bool close(string lastText)
        {
            if (m_writer == null)
                return false;
            try
            {
                if (lastText != null)
                    m_writer.Write(lastText);
                m_writer.Close();
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            finally
            {
                m_writer = null;
            }
        }

        /// <summary>Closes the file if open and removes it.</summary>
        public bool delete()
        {
            if (m_writer != null)
                close(null);
            try
            {
                if (File.Exists(m_dataFilePath))
                    File.Delete(m_dataFilePath);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }
    }
}
