/*
 * Holds one item's moderation information, check-in comment, publish, checkout and versioning
 * flags, timestamps and user ids as public fields.
 */
using System;
using System.Web;
using Microsoft.SharePoint;
using SP2K3DocServer.DataMigration;

namespace SP2K3DocServer.DataMigration
{
    public class CItemMetaData
    {
        public SPModerationInformation m_spModerationInfo;
        public string m_sCheckinComment = "";
        public bool m_bPublished = false;
        public bool m_bCheckedOut = false;
        /// <summary>
        /// Both dates default to the UTC time of construction.
        /// </summary>
        public DateTime m_ModifiedDate = DateTime.UtcNow;
        public DateTime m_CreatedDate = DateTime.UtcNow;
        /// <summary>
        /// User ids stay -1 until assigned.
        /// </summary>
        public int m_nModifiedUserId = -1;
        public int m_nCreatedByUserId = -1;
        public bool m_majorVersionEnabled = false;
    }
}
