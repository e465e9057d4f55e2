/*
 * Holds one role's record: id, title, description, allow and deny permission masks kept as
 * strings, hidden flag, type, web group id and order, plus the users holding the role and,
 * separately, groups. Neither constructor fills m_listCvSPGroup, so it stays null until assigned.
 */
using System;
using System.Collections.Generic;

namespace SPDirectDip
{
    public class CvSPRole
    {
        public int      m_nRoleId;
        public string	m_sTitle;
        public string   m_sDescription;
        public string	m_s_lPermMask;
        public string	m_s_lPermMaskDeny;
        bool	        m_bHidden;
        short	        m_sType;
        int		        m_nWebGroupId;
        int		        m_nRoleOrder;

        public List<CvSPUser> m_listCvSPUser;
        public bool m_bIsListUserComplete;

        // Wss v3 added for user who assigned group but no direct role.
        public List<CvSPGroup> m_listCvSPGroup;

        public CvSPRole()
        {
            // -1 lies outside the 1-based id range and marks a role not yet loaded.
            m_nRoleId = -1;      // 1 based id
            m_sTitle = "";
            m_sDescription = "";
            m_s_lPermMask = "";
            m_s_lPermMaskDeny = "";
            m_bHidden = false;
            m_sType = -1;
            m_nWebGroupId = -1;
            m_nRoleOrder = -1;

            m_listCvSPUser = null;
        }

        public CvSPRole(int nRoleId, string sTitle, string sDescription, string s_lPermMask, string s_lPermMaskDeny, 
                        bool bHidden, short sType, int nWebGroupId, int nRoleOrder, 
                        List<CvSPUser> listCvSPUser)
        {
            m_nRoleId = nRoleId;
            m_sTitle = sTitle;
            m_sDescription = sDescription;
            m_s_lPermMask = s_lPermMask;
            m_s_lPermMaskDeny = s_lPermMaskDeny;
            m_bHidden = bHidden;
            m_sType = sType;
            m_nWebGroupId = nWebGroupId;
            m_nRoleOrder = nRoleOrder;

            if (listCvSPUser != null)
            {
                // Copies into a new list sized to the input count, so later adds or removes on the
                // caller's list do not change this one, while the CvSPUser objects themselves are
                // shared.
                m_listCvSPUser = new List<CvSPUser>(listCvSPUser.Count);

                foreach (CvSPUser oCvSPUser in listCvSPUser)
                {
                    m_listCvSPUser.Add(oCvSPUser);
                }

                // Set only when a user list is passed; with null the list stays null and the flag
                // keeps its default false.
                m_bIsListUserComplete = true;
            }
        }
    }
}
