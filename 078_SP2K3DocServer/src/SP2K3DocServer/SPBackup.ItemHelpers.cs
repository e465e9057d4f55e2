using System;
using System.IO;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Deployment;
using Microsoft.SharePoint.Navigation;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Taxonomy;
using System.Web.Services.Protocols;
using System.Web.Security;
using System.Text;
using System.Web;
using System.Net;
using System.Runtime.InteropServices;
using SPDocInterface;
using System.Threading;
using FPSEHandler;
using SPSQLConn;

namespace SP2K3DocServer
{
	public partial class SPBackup : ISPBackup, IDisposable
	{
        protected virtual bool GetListVersioning ( SPList list )
        {
            return false;    // By default, assume no versioning is on.
        }

        /// <summary>
        /// Reading OnQuickLaunch can throw for some lists, so any failure is reported as false.
        /// </summary>
        protected virtual bool GetQuickLaunchProperty(SPList list)
        {
            try
            {
                return list.OnQuickLaunch;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Each overload returns success with an empty permission string, so callers must accept
        /// empty permissions as valid.
        /// </summary>
        protected virtual int GetPermissions(ref string errExceptionMsg, SPListItem item, ref string sPermissionString)
        {
            sPermissionString = "";    // Not supported in this version.
            return SPWSHelper.SPReturnCode.SP_SUCCESS;
        }
        protected virtual int GetPermissions(ref string errExceptionMsg, SPListItem item, SPFile spFile, ref string sPermissionString)
        {
            sPermissionString = "";    // Not supported in this version.
            return SPWSHelper.SPReturnCode.SP_SUCCESS;
        }
        protected virtual int GetPermissions(ref string errExceptionMsg, SPList list, ref string sPermissionString)
        {
            sPermissionString = "";    // Not supported in this version.
            return SPWSHelper.SPReturnCode.SP_SUCCESS;
        }

        /// <summary>
        /// Type names are matched without regard to case. Any type not listed here is treated as
        /// unsupported.
        /// </summary>
        protected bool IsSupportedProppertyType(string sType)
        {
            if (sType.ToUpper() == "TEXT")
                return true;
            if (sType.ToUpper() == "NUMBER")
                return true;
            if (sType.ToUpper() == "BOOLEAN")
                return true;
            if (sType.ToUpper() == "DATETIME")
                return true;
            if (sType.ToUpper() == "FILE")
                return true;
            if (sType.ToUpper() == "URL")
                return true;
            if (sType.ToUpper() == "LOOKUP")
                return true;
            if (sType.ToUpper() == "NOTE")
                return true;
            if (sType.ToUpper() == "MULTICHOICE")
                return true;
            if (sType.ToUpper() == "CHOICE")
                return true;
            if (sType.ToUpper() == "CURRENCY")
                return true;
            if (sType.ToUpper() == "USER")
                return true;
            return false;
        }

        /// <summary>
        /// Returns true only for a file directly inside a folder named "Forms" whose parent is a
        /// document library root. That root's own parent must not belong to any library. The name
        /// compare is case-sensitive.
        /// </summary>
        protected virtual bool IsUnderFormsFolder(SPFile spFile)
        {
            if (spFile.ParentFolder.Name.CompareTo("Forms") != 0)
                return false;
            Guid g = spFile.ParentFolder.ParentFolder.ContainingDocumentLibrary;
            if (g.Equals(Guid.Empty))
                return false;
            if (!spFile.ParentFolder.ParentFolder.ParentFolder.ContainingDocumentLibrary.Equals(Guid.Empty))
                return false;
            return true;
        }

        public int HasLargeAttachments()
        {
            if(!m_bHasLargeAttachments)
                return 0;    // No large attachments found
            return 1;
        }
        /// <summary>
        /// Hands out one queued large attachment per call, removing it from the queue. The URL list
        /// and size list are parallel, so index 0 of each must belong to the same file, and both
        /// must always be added to and removed from together.
        /// </summary>
        public int GetNextLargeAttachmentFileInfo(ref string errExceptionMsg, ref string strFileUrl, ref byte[] fileSize)
        {
            int iRet = SPWSHelper.SPReturnCode.SP_SUCCESS; ;
            try
            {
                if (m_alistLargeAttachmentFileUrls.Count > 0)
                {
                    strFileUrl = (string)m_alistLargeAttachmentFileUrls[0];
                    m_alistLargeAttachmentFileUrls.RemoveAt(0);
                    long lFileSize = (long) m_alistLargeAttachmentSize[0];
                    // NOTE: Directory listing sizes are not right if file is versioned and you access 
                    // using a URL that doesn't point to the exact version you want to see.
                    byte[] sizeBytes = BitConverter.GetBytes(lFileSize);
                    fileSize = new byte[sizeBytes.Length];
                    sizeBytes.CopyTo(fileSize, 0);
                    m_alistLargeAttachmentSize.RemoveAt(0);
                }
                else
                {
                    // Once the queue is empty, the flag is cleared so HasLargeAttachments reports
                    // 0 until more attachments are queued.
                    iRet = SPWSHelper.SPReturnCode.SP_END_OF_ITEMS;
                    m_bHasLargeAttachments = false;
                }
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
                iRet = SPWSHelper.SPReturnCode.SP_ERR_BACKUP;
            }
            return iRet;
        }

        /// <summary>
        /// Streams one file in chunks of at most 50 KB across repeated calls. The caller passes
        /// bFirstTime true on the first call so the GET request is opened, then false until
        /// SP_END_OF_DATA or SP_ERR_BACKUP comes back. The open stream is held in m_FileInStream
        /// between calls, so only one file can be read at a time per instance.
        /// </summary>
        public int ReadFileDataInChunks(ref string errExceptionMsg, ref byte[] fileData, ref string fileUrl, bool bFirstTime)
        {
            //Once having entered from backup interface (1st time ReadFileData() is being called), 
            //file content is built in fileData.ToString() for error checking and only for a portion (50 KB blocks)
            //and transfered through web service proxy to SPWSearch.
            int iFileChunkSize = 50 * 1024;

            int iRead;
            int iRet = SPWSHelper.SPReturnCode.SP_SUCCESS;
            try
            {
                if (bFirstTime)
                {
                    Uri httpUrl = new Uri(fileUrl);
                    WebRequest webReq = WebRequest.Create(httpUrl);
                    webReq.Method = "GET";
                    // A timeout of -1 means the request never times out, so large files are not
                    // cut off while the response is pending.
                    webReq.Timeout = -1;
                    // The request runs under the process's default credentials, so the portal must
                    // grant that account read access to the file URL.
                    webReq.Credentials = CredentialCache.DefaultCredentials;

                    WebResponse webResp = webReq.GetResponse();
                    // only GET data, no POST (Write POST)
                    m_FileInStream = webResp.GetResponseStream();
                }

                fileData = new byte[iFileChunkSize];
                // Stream.Read may return fewer bytes than asked before the end of the stream, so a
                // short chunk does not by itself mean the file is finished. Only a return of 0
                // ends the transfer.
                iRead = m_FileInStream.Read(fileData, 0, iFileChunkSize);
                // m_FileInStream.ReadByte() reads 1 by at a time, too slow slow slow !!
                if (iRead == 0)
                {
                    //Buffer is empty, no need to free memory, there is no buffer created yet.
                    m_FileInStream.Close();
                    fileData = null;
                    iRet = SPWSHelper.SPReturnCode.SP_END_OF_DATA;    // End of Data
                }
                else
                {
                    // A short read is resized to exactly iRead bytes so the web service never
                    // sends trailing unused bytes. For example, a 120 KB file arrives as 50 KB, 50
                    // KB, 20 KB, and then a fourth call returns SP_END_OF_DATA with null data.
                    if (iFileChunkSize != iRead)
                    {
                        if (iRead < iFileChunkSize && iRead > 0)
                        {
                            //We got a small portion of data than the array size we have declared, we can't utilize the
                            //whole array in here while we are passing it to Web service because the array would contain some
                            //extra unused bytes
                            byte[] NewByte = new byte[iRead];
                            Array.Copy(fileData, NewByte, iRead);
                            fileData = null;
                            fileData = new byte[iRead];
                            NewByte.CopyTo(fileData, 0);
                        }
                        else
                        {
                            //This condition occurs while there is no data in the stream or something has gone wrong
                            iRet = SPWSHelper.SPReturnCode.SP_ERR_BACKUP;
                            fileData = null;
                            m_FileInStream.Close();
                            errExceptionMsg = "Stream read returned < 0 no of bytes as ret val.";
                        }
                    }
                }
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
                iRet = SPWSHelper.SPReturnCode.SP_ERR_BACKUP;
            }
            return iRet;
        }

        protected virtual void BackupAudienceList(ref StringBuilder xmlDataString, ref SPListItem spLI)
        {
            // THis returns a list of target audences that a specific page should be targeted at.
            return;
        }
        
        /// <summary>
        /// The comment is HTML-encoded before it is put into the XML, because user text may contain
        /// markup characters. The status comes from an enum name and is written as it is.
        /// </summary>
        protected void BackupListItemModerationInfo(ref StringBuilder xmlDataString, ref SPListItem spLI)
        {
            SPModerationInformation modInfo = spLI.ModerationInformation;
            if (modInfo != null)
            {
                string modInfoComment = (string)modInfo.Comment;
                if (modInfoComment != null)
                    xmlDataString.AppendFormat("<ModerationInfo_Comment>{0}</ModerationInfo_Comment>", SPEncode.HtmlEncode(modInfoComment));
                string modInfoStatus = modInfo.Status.ToString();
                if (modInfoStatus != null)
                    xmlDataString.AppendFormat("<ModerationInfo_Status>{0}</ModerationInfo_Status>", modInfoStatus);
            }
        }
        
        protected virtual bool IsListItemHasUniqueRoleAssignments(SPListItem listItem)
        {
            return false;
        }
    
        /// <summary>
        /// Runs the export on a background thread. Exceptions are caught and logged here, since an
        /// unhandled exception on a worker thread would end the process.
        /// </summary>
        private void ExportThread()
        {
            try
            {
                ManagedLogging.EvEventLogger.Instance.DebugLvl(1, "BackupItem", "Invoke export.");
                SPExport spExport = new SPExport(m_exportSettings);
                spExport.Run();
            }
            catch (Exception ex)
            {
                ManagedLogging.EvEventLogger.Instance.DebugLvl(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(System.Reflection.MethodInfo.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodInfo.GetCurrentMethod().Name), "Error exporting:" + ex.ToString());
            }
        }
	}
}
