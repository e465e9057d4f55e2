/*
 * Holds a user record: a numeric id, two GUIDs, admin, active and domain-group flags, login and
 * contact strings, and an optional role list. The default constructor fills in 0, Guid.Empty and
 * empty strings. The full constructor stores every argument and copies a supplied role list into a
 * new list.
 */
namespace SPDirectDip
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    public class CvSPUser
    {
        public int m_nUserId;
        public bool m_bDomainGroup;
        public Guid m_gGUID;
        public bool m_bSiteAdmin;
        public bool m_bIsActive;
        public String m_sLogin;
        public String m_sTitle;
        public String m_sEmail;
        public String m_sNotes;
        private Guid m_gParentGuid;
        public List<CvSPRole> m_listCvSPRole;

        public CvSPUser()
        {
            // Unlike CvSPGroup, which uses -1, the unset user id here is 0.
            this.m_nUserId = 0;
            this.m_bDomainGroup = false;
            this.m_gGUID = Guid.Empty;
            this.m_bSiteAdmin = false;
            this.m_bIsActive = false;
            this.m_sLogin = "";
            this.m_sTitle = "";
            this.m_sEmail = "";
            this.m_sNotes = "";
            this.m_gParentGuid = Guid.Empty;
            this.m_listCvSPRole = null;
        }

        public CvSPUser(int nUserId, bool bDomainGroup, Guid gGUID, bool bSiteAdmin, bool bIsActive, String sLogin, String sTitle, String sEmail, String sNotes, Guid gParentGuid, List<CvSPRole> listCvSPRole)
        {
            this.m_nUserId = nUserId;
            this.m_bDomainGroup = bDomainGroup;
            this.m_gGUID = gGUID;
            this.m_bSiteAdmin = bSiteAdmin;
            this.m_bIsActive = bIsActive;
            this.m_sLogin = sLogin;
            this.m_sTitle = sTitle;
            this.m_sEmail = sEmail;
            this.m_sNotes = sNotes;
            this.m_gParentGuid = gParentGuid;
            // A null role list leaves m_listCvSPRole null, while an empty one yields an empty
            // list. No completeness flag is kept, so null versus empty is the only signal of
            // whether roles were supplied.
            if (listCvSPRole != null)
            {
                this.m_listCvSPRole = new List<CvSPRole>(listCvSPRole.Count);
                foreach (CvSPRole role in listCvSPRole)
                {
                    this.m_listCvSPRole.Add(role);
                }
            }
        }

        public int getUserId()
        {
            return this.m_nUserId;
        }
    }
}
