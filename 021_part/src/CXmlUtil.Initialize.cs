using System.IO;

partial class CXmlUtil
{
    /// <summary>
    /// Opens the log for appending. Without a file name the log goes to CXmlUtil.log in the temp
    /// folder and the name stays empty.
    /// </summary>
    public void Initialize(string sFileName)
    {
        if (this.m_streamWriter != null)
        {
            this.m_streamWriter.Close();
        }
        this.m_sFileName = sFileName;
        string path = (sFileName.Length == 0) ? Path.Combine(Path.GetTempPath(), "CXmlUtil.log") : sFileName;
        this.m_fileStream = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
        this.m_streamWriter = new StreamWriter(this.m_fileStream);
    }
}
