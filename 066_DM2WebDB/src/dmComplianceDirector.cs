using System.Data.Common;
using System.Data.SqlClient;
using DM2WebDB.SQL2005;
using DM2WebDB.DorneNia;
using DM2ContentIndexingMsg;
using System.Web.UI.WebControls;

namespace DM2WebDB
{
	/// <summary>
	/// Thin wrapper that hands compliance director item updates and tag lookups to
	/// sqlComplianceDirector with this object's keys.
	/// </summary>
	public class dmComplianceDirector : dmBase
	{
		public enum Columns_ItemTags
		{
			TagGuids
		}
		public dmComplianceDirector()
		{

		}

		public dmComplianceDirector(dbBase v)
		{
			foreach (string k in v.dmKeys())
			{
				this[k] = v[k];
			}
		}

		#region fn. get documents for compliance director
		/// <summary>
		/// Updates the item status for the compliance director policy
		/// </summary>
		/// <param name="retainOption">After Writting into EV, should documents will be on source mailbox or will be removed from user mailbox. if 0=== MOVE (no stub), 1=== RETAIN (Stub), 2=== RETAIN (No Stub), 3=== DELETE</param>
		/// <param name="UserGUID"></param>
		/// <param name="containerID"></param>
		/// <param name="operationTypeFlags"></param>
		/// <param name="jobId"></param>
		/// <returns></returns>
		public bool UpdateItemStatusForCompDirectorPolicy(int retainOption, string UserGUID, string containerID, int operationTypeFlags, int jobId)
		{
			// retainOption: 0 move without stub, 1 retain with stub, 2 retain without stub, 3
			// delete.
			sqlComplianceDirector dmQuery = new sqlComplianceDirector(this);

			return dmQuery.UpdateItemStatusForCompDirectorPolicy(retainOption, UserGUID, containerID, operationTypeFlags, jobId);
		}


		/// <summary>
		/// Returns the item tags of the result set
		/// </summary>
		/// <param name="resultSetID"></param>
		public string GetResultItemTags(string resultSetID)
		{
			sqlComplianceDirector dmQuery = new sqlComplianceDirector(this);
			return dmQuery.GetResultItemTags(resultSetID);
		}

		#endregion fn. get documents for Comp Director policy

	}
}
