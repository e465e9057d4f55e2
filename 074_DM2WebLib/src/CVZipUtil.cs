/*
 * Writes a list of files into one new zip archive at the path given to the constructor, using
 * SharpZipLib. File.Create replaces any existing file at that path. The method reports the outcome
 * as a bool instead of throwing.
 */
using System;
using System.Collections.Generic;

using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace DM2WebLib
{
  public class CVZipUtil
  {
    private string m_zipFileName = null;

    public CVZipUtil(string p_zipFileName)
    {
      m_zipFileName = p_zipFileName;
    }

    public bool addFilesToZip(ref System.Collections.Generic.List<string> listOfFileNames, bool preserveSubFolders)
    {
      bool bResult = false;
      // A null or empty list returns false without creating the archive.
      if (listOfFileNames == null ||
          listOfFileNames.Count <= 0)
      {
        // violation of input contract.....
      }
      else
      {
        try
        {
          using (FileStream fs = File.Create(m_zipFileName))
          using (ZipOutputStream z = new ZipOutputStream(fs))
          if (z != null)
          {
            byte[] buffer = new byte[4096];
            foreach (string fileName in listOfFileNames)
            {
              string entryName = preserveSubFolders ? fileName : Path.GetFileName(fileName);
              ZipEntry entry = new ZipEntry(entryName);
              FileInfo fInfo = new FileInfo(fileName);
              entry.Size = fInfo.Length;
              entry.DateTime = fInfo.LastWriteTime;
              z.PutNextEntry(entry);
              using (FileStream fileStream = File.OpenRead(fileName))
              {
                int srcBytes;
                do
                {
                  // Copies in 4096-byte chunks. The loop ends after a read returns 0, and that
                  // final Write passes a count of zero.
                  srcBytes = fileStream.Read(buffer, 0, buffer.Length);
                  z.Write(buffer, 0, srcBytes);
                }
                while (srcBytes > 0);
              }
              
            }
            z.Finish();
            z.Close();
          }

          // Reached only when every entry was written. Any exception from creating, reading or
          // writing skips this line and leaves bResult false.
          bResult = true;
        }
        catch (System.Exception)
        {
        }
      }

      return (bResult);

    }


  }
}
