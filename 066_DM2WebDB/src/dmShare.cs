/*
 * Holds the column values of a shared-download record on top of dbBase and forwards each insert or
 * query to a new SQL2005.sqlDMShare built from this object.
 */
using System;
using System.Data;

namespace DM2WebDB
{
    public class dmShare:dbBase
    {
        public enum Columns
        {
            DownloadID,
            EmailList,
            DownloadLink,
            Token,
            DownloadInfo,
            SharedFileName,
            Type,
            Message
        }

        public dmShare() : base() 
		{ }

        public dmShare(dbBase v, string userGUID)
            : this()
        {
            // Only keys named in Columns are copied, and only when the source holds a non-null
            // value, so other keys and null fields keep this object's defaults.
            String[] colArr = Enum.GetNames(typeof(Columns));
            foreach (string key in colArr)
            {
                if (v[key] != null)
                    this[key] = v[key];
            }
        }

        public bool Insert(string downloadID, string emailList, string downloadLink, string token, string message, int type)
        {
            return (new SQL2005.sqlDMShare(this)).Insert(downloadID, emailList, downloadLink, token, message, type);
        }

        public DataTable Select(string downloadId, string token, int mode)
        {
            return (new SQL2005.sqlDMShare(this)).Select(downloadId, token, mode);
        }

        public DataTable SelectSharedFileName(String downloadID)
        {
            return (new SQL2005.sqlDMShare(this)).SelectSharedFileName(downloadID);
        }

    }
}
