using System;
using System.Collections;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;

namespace SP2K3DocServer
{
    // Members of the shared base that the 2007/2010 classes (MOSS2007, MOSS2010) use or override and
    // that the 2003 engine's copy of SPBackup/SPRestore/DMHandler lacks.
    public partial class SPBackup
    {
        // the item version being backed up, and the walk over the other list's items
        protected SPListItemVersion m_spListItemVersion;
        protected IEnumerator m_otherListEnumerator;
    }

    public partial class SPRestore
    {
        protected const int SP_NAME = (int)METADATA_PATH_TYPE.FOLDER_NAME;
        protected const int SP_TITLE = (int)METADATA_PATH_TYPE.DISPLAY_NAME;
        // blog comments whose post is restored later: post title -> ";"-joined comment item ids
        protected Hashtable m_htCommentsLookupFieldValues = new Hashtable();
        protected bool m_bEnableMinorVersions = false;

        // The 2003 server has no publishing: the 2007/2010 classes override this.
        protected virtual void PublishDoc(ref SPFile file, string strComment)
        {
        }

        /// <summary>
        /// Creates the backed-up group i of the site unless it exists, owned by its backed-up owner group
        /// (created first) or owner user, else by the site owner.
        /// </summary>
        protected int CreateGroup(ref string errExceptionMsg, int i, Hashtable htCachedMetaData, Hashtable htGroupsLookup, SPWeb web)
        {
            string sGroupName = (string)htCachedMetaData[string.Format("Group_{0}_Name", i)];
            if (sGroupName == null)
                return -1;
            sGroupName = SPEncode.HtmlDecode(sGroupName);
            foreach (SPGroup group in web.SiteGroups)
                if (string.Compare(group.Name, sGroupName, true) == 0)
                    return 0;
            try
            {
                SPMember owner = web.Site.Owner;
                string ownerGroupId = (string)htCachedMetaData[string.Format("Group_{0}_OwnerGroupID", i)];
                string ownerUser = (string)htCachedMetaData[string.Format("Group_{0}_OwnerUser", i)];
                if (ownerGroupId != null && htGroupsLookup.ContainsKey(ownerGroupId) && (int)htGroupsLookup[ownerGroupId] != i)
                {
                    int ownerIndex = (int)htGroupsLookup[ownerGroupId];
                    if (CreateGroup(ref errExceptionMsg, ownerIndex, htCachedMetaData, htGroupsLookup, web) == 0)
                        owner = web.SiteGroups[SPEncode.HtmlDecode((string)htCachedMetaData[string.Format("Group_{0}_Name", ownerIndex)])];
                }
                else if (ownerUser != null)
                    owner = web.EnsureUser(ownerUser);
                string sDescription = (string)htCachedMetaData[string.Format("Group_{0}_Description", i)];
                web.SiteGroups.Add(sGroupName, owner, null, sDescription == null ? "" : SPEncode.HtmlDecode(sDescription));
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }
            return 0;
        }
    }
}

namespace SP2K3DocServer.DataMigration
{
    public partial class DMHandler
    {
        public static bool IsDocLibSetToForceCheckOutV3(Microsoft.SharePoint.SPDocumentLibrary docLib)
        {
            return docLib.ForceCheckout;
        }
    }
}
