/*
 * Holds one user's account data together with an optional list of roles. The full constructor
 * copies the supplied role list into a new list, while the parameterless one leaves every field
 * empty.
 */
using System;
using System.Collections.Generic;

namespace SPDirectDip
{
	/// <summary>
	/// Summary description for CvSPUser.
	/// </summary>
	public class CvSPUser
	{	
		public int m_nUserId;
		public bool m_bDomainGroup;
		public Guid m_gGUID;

		public bool m_bSiteAdmin;
		public string m_sLogin;
		public string m_sTitle;
		
		public string m_sEmail;
		public string m_sNotes;
		
		private Guid m_gParentGuid;
		public List<CvSPRole> m_listCvSPRole;

		public CvSPUser()
		{
			m_nUserId = 0;
			m_bDomainGroup = false;
			m_gGUID = Guid.Empty;
			m_bSiteAdmin = false;
			m_sLogin = "";
			m_sTitle = "";
			m_sEmail = "";
			m_sNotes = "";
			m_gParentGuid = Guid.Empty;
			// Null marks that no roles were given, as distinct from an empty list.
			m_listCvSPRole = null;
		}

		public CvSPUser(int nUserId, bool bDomainGroup, Guid gGUID, bool bSiteAdmin, string sLogin, string sTitle,
			string sEmail, string sNotes, Guid gParentGuid, List<CvSPRole> listCvSPRole)
		{
			m_nUserId = nUserId;
			m_bDomainGroup = bDomainGroup;
			m_gGUID = gGUID;
			m_bSiteAdmin = bSiteAdmin;
			m_sLogin = sLogin;
			m_sTitle = sTitle;
			m_sEmail = sEmail;
			m_sNotes = sNotes;
			m_gParentGuid = gParentGuid;
			// A null list leaves m_listCvSPRole null, the same state as the parameterless
			// constructor.
			if (listCvSPRole != null)
			{
				// A copy of the list, not of the roles: the CvSPRole objects are shared with the
				// caller.
				m_listCvSPRole = new List<CvSPRole>(listCvSPRole.Count);
				foreach (CvSPRole oCvSPRole in listCvSPRole)
					m_listCvSPRole.Add(oCvSPRole);
			}
		}
	}
}
