using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;
using System.Collections;

namespace DM2WebLib.Utils
{
    /// <summary>
    /// Static helpers for removing temporary files and cleaning file names. Every method logs
    /// failures and returns a count, a flag or the input instead of throwing.
    /// </summary>
    public class FileOperation
    {
        /// <summary>
        /// Deletes the file list.
        /// </summary>
        /// <param name="filePathList">The file path list.</param>
        /// <param name="isDeleteWithFileName">If set to <c>true</c> [is delete with file name].</param>
        /// <returns></returns>
        public static int DeleteFileList(List<string> filePathList, bool isDeleteWithFileName)
        {
            LogUtil.getLogger().DebugLvl("FileOperation::DeleteFileList", 3, "Request Received....");
            int deletedCount = 0;
            try
            {
                if (filePathList != null && filePathList.Count > 0)
                {
                    // The flag picks between removing every file that shares the base name and
                    // removing only the exact path.
                    if (isDeleteWithFileName)
                    {
                        LogUtil.getLogger().DebugLvl("FileOperation::DeleteFileList", 5, "Request for the delete all files with matching filename");
                        foreach (var filePath in filePathList)
                        {
                            if (DeleteMatchingFile(filePath))
                            {
                                deletedCount++;
                            }
                        }
                    }
                    else
                    {
                        LogUtil.getLogger().DebugLvl("FileOperation::DeleteFileList", 5, "Request for the delete exact file");
                        foreach (var filePath in filePathList)
                        {
                            if (DeleteFile(filePath))
                            {
                                deletedCount++;
                            }
                        }
                    }
                }
                else
                {
                    LogUtil.getLogger().DebugLvl("FileOperation::DeleteFileList", 3, "FilePAthList is null or count is 0");
                }
            }
            catch (Exception oException)
            {
                LogUtil.getLogger().logException("FileOperation::DeleteFileList",oException);
            }
            LogUtil.getLogger().DebugLvl("FileOperation::DeleteFileList", 3, "Request Received....with totalCount deleted : [{0}]", deletedCount);
            return deletedCount;
        }

        /// <summary>
        /// Deletes the file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns></returns>
        public static bool DeleteFile(string filePath)
        {
            bool isDeleted = false;
            try
            {
                LogUtil.getLogger().DebugLvl("FileOperation::DeleteFile", 5, "FilePaath : [{0}]", string.IsNullOrEmpty(filePath) ? "Empty File Path" : filePath);
                // The existence check uses CVFile, but DeleteMatchingFile uses System.IO.File, so
                // the two methods can behave differently for the same path.
                if (CVFile.Exists(filePath))
                {
                    CVFile.Delete(filePath);
                    isDeleted = true;
                }
                else
                {
                    LogUtil.getLogger().DebugLvl("FileOperation::DeleteFile", 5, "Path Doesnt exists....");
                }
            }
            catch (Exception oException)
            {
                LogUtil.getLogger().DebugLvl("FileOperation::DeleteFile", 4, oException.Message);
            }
            return isDeleted;
        }

        /// <summary>
        /// Deletes the matching file.
        /// This method is used to delete if reduplication file and its ideax matching to same file exists.
        /// Because for every CompressedFile We are generating Metas always now last file will have one or
        /// more Metas counterparts in the file location.
        /// eg 'abc__1234567890.ide',abc__1234567890.idex,abc__1234567890.wd.ide.
        /// Will come into the location as no clean up is required already temp file deletion is in place.
        /// Now to Delete All of the file matching the pattern abc__1234567890.*..we need to use this method
        /// because if single file has to be deleted 'DeleteFile' method is also good enough.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns></returns>
        public static bool DeleteMatchingFile(string filePath)
        {
            bool isDeleted = false;
            try
            {
                LogUtil.getLogger().DebugLvl("FileOperation::DeleteMatchingFile", 5, "FilePath : [{0}]", string.IsNullOrEmpty(filePath) ? "Empty File Path" : filePath);
                if (File.Exists(filePath))
                {
                    FileInfo fInfo =  new FileInfo(filePath);
                    // Only the last extension is stripped, so "abc__1.wd.ide" gives the pattern
                    // "abc__1.wd.*". For "abc__1.ide" the pattern is "abc__1.*", which also
                    // matches "abc__1.wd.ide".
                    var searchPattern = string.Format("{0}.*", Path.GetFileNameWithoutExtension(filePath));
                    string[] files = Directory.GetFiles(Path.GetDirectoryName(filePath), searchPattern);
                    for(int i=0; i<files.Length; i++)
                    {
                        string pathToDelete = files[i];
                        // The list of matches includes the file at filePath itself, so the anchor
                        // file is deleted here too.
                        File.Delete(pathToDelete);
                        LogUtil.getLogger().DebugLvl("FileOperation::DeleteMatchingFile", 5, "Deleted FilePath : [{0}]", pathToDelete);
                    }
                    isDeleted = true;
                }
                else
                {
                    LogUtil.getLogger().DebugLvl("FileOperation::DeleteMatchingFile", 5, "Path Doesnt exists....");
                }
            }
            catch (Exception oException)
            {
                LogUtil.getLogger().DebugLvl("FileOperation::DeleteMatchingFile", 4, oException.Message);
            }
            return isDeleted;
        }

        #region RemoveInvalidFileNameCharacter

        /// <summary>
        /// Also replaces the command-shell characters listed in the three-argument overload.
        /// </summary>
        public static string RemoveInvalidFileNameCharacter(string inputFileName, char replaceChar)
        {
            return RemoveInvalidFileNameCharacter(inputFileName, replaceChar, false);
        }

        /// <summary>
        /// Removes the invalid file name character.
        /// </summary>
        /// <param name="inputFileName">Name of the input file.</param>
        /// <param name="replaceChar">The replace character.</param>
        /// <param name="ignoreInvalidCmdChar">invalid chars &<>()@^|%</param>
        /// <returns></returns>
        public static String RemoveInvalidFileNameCharacter(string inputFileName, char replaceChar, bool ignoreInvalidCmdChar)
        {
            String MethodName = "RemoveInvalidFileNameCharacter";
            String result = inputFileName;
            try
            {
                if (!string.IsNullOrWhiteSpace(inputFileName))
                {
                    ArrayList invalidCharArr = new ArrayList(Path.GetInvalidFileNameChars());
                    // Passing true keeps characters that are legal in file names but special to a
                    // command shell.
                    if (!ignoreInvalidCmdChar)
                    {
                        char[] invalidCmdChars = { '&', '<', '>', '(', ')', '@', '^', '|', '%' };
                        invalidCharArr.AddRange(invalidCmdChars);
                    }

                    // A replacement that is itself invalid would leave the name invalid, so '_' is
                    // used instead.
                    if (invalidCharArr.Contains(replaceChar))
                    {
                        LogUtil.getLogger().DebugLvl(MethodName, 1, "Input replace char [{0}] is itself an invalid char, so using default char '_'", replaceChar);
                        replaceChar = '_';
                    }

                    StringBuilder sbUpdatedFileName = new StringBuilder(inputFileName.Length);
                    
                    // ArrayList.Contains compares boxed chars with Equals, so the char lookups
                    // match by value.
                    char[] charArray = inputFileName.ToCharArray().Select(c => invalidCharArr.Contains(c) ? replaceChar : c).ToArray();

                    sbUpdatedFileName.Append(charArray);

                    result = sbUpdatedFileName.ToString();

                    //Check if there are any file names modified
                    if (!String.Equals(result, inputFileName))
                    {
                        LogUtil.getLogger().DebugLvl(MethodName, 1, "Input Name [{0}] and after validation [{1}]", inputFileName, result);
                    }
                }
                else
                {
                    LogUtil.getLogger().DebugLvl(MethodName, 1, "Input filename is empty.");
                }
            }
            catch (Exception exe)
            {
                LogUtil.getLogger().logException(MethodName, exe);
                // On any failure the caller gets the original name back, not a partly cleaned one.
                result = inputFileName;
            }
            return result;
        }
        #endregion
    }
}
