/*
 * Holds metadata captured for one item: moderation information, publish and checkout state, the
 * check-in comment, dates that default to the current UTC time, and user IDs that stay -1 until
 * set.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebPartPages;
namespace SP2K3DocServer.DataMigration
{
    public class CItemMetaData
    {
        public SPModerationInformation m_spModerationInfo;
        public bool m_bPublished;
        public bool m_bCheckedOut;
        public string m_sCheckinComment = "";
        public DateTime m_ModifiedDate = DateTime.UtcNow;
        public DateTime m_CreatedDate = DateTime.UtcNow;
        public int m_nModifiedUserId = -1;
        public int m_nCreatedByUserId = -1;
        public bool m_majorVersionEnabled = false;
    }
}
