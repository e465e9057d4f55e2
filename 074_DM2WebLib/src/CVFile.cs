/*
 * Wraps file-system calls so that long paths go to LongPath.LongPathFile and shorter ones go to
 * System.IO. Every method reports failures through the one shared static logger. Exists swallows
 * the exception and reports false, while the other methods log and rethrow so callers still see
 * the error. The split point differs by method: Exists and Delete switch at length 255, while Open
 * and the metadata getters switch at 256.
 */
using System;
using DM2WebLib.Utils;


namespace DM2WebLib
{
  public class CVFile
  {
    private static EvDebugDM2Wrapper logger = LogUtil.getLogger();

    public static bool Exists(string path)
    {
      string methodName = "CVFile::Exists";
      bool ret = false;
      
      try
      {
        if (!string.IsNullOrWhiteSpace(path))
        {
          // Example: a 300-character path skips System.IO.File.Exists and is checked by
          // LongPathFile.Exists. A null or whitespace path leaves ret false without touching the
          // disk.
          ret = path.Length < 255? System.IO.File.Exists(path) : LongPath.LongPathFile.Exists(path);
        }
        // Logs at level 10 when the file is found and at level 3 when it is not, so missing files
        // appear at a lower log level.
        logger.DebugLvl(methodName, ret?10 :3 , "Input file [{0}],value returned [{1}]", path ?? "NULL/Empty", ret);
      }
      catch (Exception ex)
      {
          logger.logException(methodName, ex);
      }

      return ret;
    }

    public static void Delete(string path)
    {
      string methodName = "CVFile::Delete";

      try
      {
        // A null or whitespace path is not an error here: nothing is deleted and only a level-2
        // message is logged.
        if (!string.IsNullOrWhiteSpace(path))
        {
          if (path.Length < 255) 
            System.IO.File.Delete(path);
          else
            LongPath.LongPathFile.Delete(path);
          logger.DebugLvl(methodName, 5,"Input file [{0}] deleted", path);

        }
        else
          logger.DebugLvl(methodName, 2,"Input file is null/empty");
      }
      catch(Exception ex)
      {
        logger.logException(methodName, ex);
        // Rethrown after logging so that a failed delete still reaches the caller.
        throw ex;
      }

    }


    public static System.IO.FileStream  Open(string path, System.IO.FileMode mode, System.IO.FileAccess access)
    {
      try
      {
        // A null or whitespace path is sent to System.IO.File.Open rather than the long-path
        // branch, so the standard argument exception is raised, logged and rethrown.
        return ( (string.IsNullOrWhiteSpace(path) || path.Length <= 255)? 
                  System.IO.File.Open(path, mode, access) :
                  LongPath.LongPathFile.Open(path, mode, access) );
      }
      catch (Exception ex)
      {
        string methodName = "CVFile::Open(1)";
        logger.logException(methodName, ex);
        throw ex;
      }
    }

    public static System.IO.FileStream Open(string path, System.IO.FileMode mode, System.IO.FileAccess access, System.IO.FileShare share)
    {
      try
      {
        return ((string.IsNullOrWhiteSpace(path) || path.Length <= 255) ?
                  System.IO.File.Open(path, mode, access, share) :
                  LongPath.LongPathFile.Open(path, mode, access, share));
      }
      catch (Exception ex)
      {
        string methodName = "CVFile::Open(2)";
        logger.logException(methodName, ex);
        throw ex;
      }

    }

    public static Int64 GetFileLength(string path)
    {
      string methodName = "CVFile::GetFileLength";

      try
      {
        // Uses the same routing as Open. For short paths the length comes from FileInfo, which
        // throws FileNotFoundException when the file is absent.
        return (string.IsNullOrWhiteSpace(path) || path.Length <= 255) ?
                  new System.IO.FileInfo(path).Length :
                  LongPath.LongPathFile.GetFileLength(path);
      }
      catch (Exception ex)
      {
        logger.logException(methodName, ex);
        throw ex;
      }
    }

    public static DateTime GetLastWriteTimeUtc(string path)
    {
      string methodName = "CVFile::GetFileLength";

      try
      {
        return (string.IsNullOrWhiteSpace(path) || path.Length <= 255) ?
                   System.IO.File.GetLastWriteTimeUtc(path) :
                   LongPath.LongPathFile.GetLastWriteTimeUtc(path) ;
      }
      catch (Exception ex)
      {
        logger.logException(methodName, ex);
        throw ex;
      }
    }

    public static DateTime GetLastAccessTimeUtc(string path)
    {
      string methodName = "CVFile::GetFileLength";

      try
      {
        return (string.IsNullOrWhiteSpace(path) || path.Length <= 255) ?
                  System.IO.File.GetLastAccessTimeUtc(path) :
                  LongPath.LongPathFile.GetLastAccessTimeUtc(path);
      }
      catch (Exception ex)
      {
        logger.logException(methodName, ex);
        throw ex;
      }
    }

    public static DateTime GetCreationTimeUtc(string path)
    {
      string methodName = "CVFile::GetFileLength";

      try
      {
        return (string.IsNullOrWhiteSpace(path) || path.Length <= 255) ?
                 System.IO.File.GetCreationTimeUtc(path) :
                 LongPath.LongPathFile.GetCreationTimeUtc(path) ;
      }
      catch (Exception ex)
      {
        logger.logException(methodName, ex);
        throw ex;
      }
    }
  }
}
