/*
 * Holds one group's identity, owner data and, optionally, a snapshot of its member users. A flag
 * records whether that member list was supplied when the object was built.
 */
using System;
using System.Collections.Generic;

namespace SPDirectDip
{
	/// <summary>
	/// Summary description for CvSPGroup.
	/// </summary>
	public class CvSPGroup
	{	
		public int m_nGroupId;		
		public string m_sTitle;
		public string m_sDescription;
		public short m_iType;
		public int m_nOwner;
		public string m_sOwnerUser;
		public bool m_bOwnerIsUser;
		public List<CvSPUser> m_listCvSPUser;
		
		/// <summary>
		/// True only when the full constructor received a non-null user list; the parameterless
		/// constructor and a null list leave it false.
		/// </summary>
		private bool m_bIsListUserComplete;

		/// <summary>
		/// Uses -1 for the id and the owner, meaning not set. The member list and m_sOwnerUser stay
		/// null.
		/// </summary>
		public CvSPGroup()
		{
			m_nGroupId = -1;
			m_sTitle = "";
			m_sDescription = "";
			m_iType = 0;
			m_nOwner = -1;
			m_bOwnerIsUser = false;
		}
		
		public CvSPGroup(int nGroupId, string sTitle, string sDescription, short iType, int nOwner, bool bOwnerIsUser, 
			List<CvSPUser> listCvSPUser)
		{
			m_nGroupId = nGroupId;
			m_sTitle = sTitle;
			m_sDescription = sDescription;
			m_iType = iType;
			m_nOwner = nOwner;
			m_bOwnerIsUser = bOwnerIsUser;
			if (listCvSPUser != null)
			{
				// Builds a new list so that later changes to the caller's list do not affect this
				// group. The CvSPUser objects themselves are shared, not cloned.
				m_listCvSPUser = new List<CvSPUser>(listCvSPUser.Count);
				foreach (CvSPUser oCvSPUser in listCvSPUser)
					m_listCvSPUser.Add(oCvSPUser);
				m_bIsListUserComplete = true;
			}
		}

		public bool IsListUserComplete()
		{
			return m_bIsListUserComplete;
		}
	}
}
