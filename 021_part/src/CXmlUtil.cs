/*
 * Writes timestamped log lines through m_streamWriter, which Initialize prepares from the file
 * name given to the constructor, an empty name by default. Log calls Initialize again while the
 * stored name is null or empty, then writes the timestamp and the message separated by a tab and
 * flushes. Dispose closes the writer.
 */
using System;
using System.IO;
using System.Globalization;

partial class CXmlUtil : IDisposable
{
    // Fields
    private string m_sFileName;
    private FileStream m_fileStream;
    private StreamWriter m_streamWriter;

    // Constructors
    public CXmlUtil(string sFileName)
    {
        this.Initialize(sFileName);
    }

    public CXmlUtil()
    {
        this.Initialize("");
    }

    // Methods
    public virtual void Dispose()
    {
        this.m_streamWriter.Close();
    }

    public void Log(string sMessage)
    {
        string text1 = null;
        DateTime now1 = DateTime.Now;
        // Month, day and year separated by colons, then 24-hour time; the invariant culture keeps
        // this format the same whatever the machine's locale.
        text1 = now1.ToString("MM:dd:yyyy HH:mm:ss", DateTimeFormatInfo.InvariantInfo);
        if (sMessage == null)
        {
            // A null message writes nothing, although the timestamp has already been computed.
            return;
        }
        if ((this.m_sFileName == null) || (this.m_sFileName.Length == 0))
        {
            this.Initialize("");
        }
        this.m_streamWriter.WriteLine("{0}\t{1}", text1, sMessage);
        // Flushing after every line puts each entry in the file even if Dispose is never called.
        this.m_streamWriter.Flush();
    }

    // Properties
    public string FileName
    {
        get
        {
            return this.m_sFileName;
        }
        set
        {
            // Only stores the name; the open writer is not changed here.
            this.m_sFileName = value;
        }
    }
}
