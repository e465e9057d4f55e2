/*
 * Holds a group record with an id, title, description, owner, flags and optional lists of roles
 * and users. The full constructor copies each supplied list into a new list and marks that list
 * complete. The default constructor leaves the id, owner and flags at -1 and both lists unset, so
 * IsListRoleComplete and IsListUserComplete report false until a list is supplied.
 */
namespace SPDirectDip
{
    using System;
    using System.Collections.Generic;

    public class CvSPGroup
    {
        public int m_nGroupId;
        public String m_sTitle;
        public String m_sDescription;
        public int m_nOwner;
        public String m_sOwnerUser;
        public bool m_bOwnerIsUser;
        public int m_nFlags;
        public List<CvSPRole> m_listCvSPRole;
        public List<CvSPUser> m_listCvSPUser;
        /// <summary>
        /// True only when the full constructor received a non-null role list; nothing else in this
        /// class sets it.
        /// </summary>
        private bool m_bIsListRoleComplete;
        private bool m_bIsListUserComplete;

        /// <summary>
        /// Here -1 marks the id, owner and flags as unset. m_listCvSPUser and m_sOwnerUser are not
        /// assigned and stay null.
        /// </summary>
        public CvSPGroup()
        {
            this.m_nGroupId = -1;
            this.m_sTitle = "";
            this.m_sDescription = "";
            this.m_nOwner = -1;
            this.m_bOwnerIsUser = false;
            this.m_nFlags = -1;
            this.m_listCvSPRole = null;
            this.m_bIsListRoleComplete = false;
        }

        /// <summary>
        /// m_sOwnerUser is not set by this constructor either, so it stays null.
        /// </summary>
        public CvSPGroup(int nGroupId, String sTitle, String sDescription, int nOwner, bool bOwnerIsUser, int nFlags, List<CvSPRole> listCvSPRole, List<CvSPUser> listCvSPUser)
        {
            this.m_nGroupId = nGroupId;
            this.m_sTitle = sTitle;
            this.m_sDescription = sDescription;
            this.m_nOwner = nOwner;
            this.m_bOwnerIsUser = bOwnerIsUser;
            this.m_nFlags = nFlags;
            // A null list leaves the field null and its complete flag false, so an unloaded list
            // can be told apart from an empty one. An empty list with Count 0 still sets the flag
            // to true.
            if (listCvSPRole != null)
            {
                this.m_listCvSPRole = new List<CvSPRole>(listCvSPRole.Count);
                foreach (CvSPRole role in listCvSPRole)
                {
                    this.m_listCvSPRole.Add(role);
                }
                this.m_bIsListRoleComplete = true;
            }
            if (listCvSPUser != null)
            {
                this.m_listCvSPUser = new List<CvSPUser>(listCvSPUser.Count);
                foreach (CvSPUser currentUser in listCvSPUser)
                {
                    this.m_listCvSPUser.Add(currentUser);
                }
                this.m_bIsListUserComplete = true;
            }
        }

        public bool IsListRoleComplete()
        {
            return this.m_bIsListRoleComplete;
        }

        public bool IsListUserComplete()
        {
            return this.m_bIsListUserComplete;
        }

        public int getGroupId()
        {
            return this.m_nGroupId;
        }
    }
}
