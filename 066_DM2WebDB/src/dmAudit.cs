/*
 * Routes audit writes and audit lookups, passing XML request strings through after turning null
 * into an empty string.
 */
using System;
using System.Data;
using DM2WebLib.Utils;
using DM2WebLib;
using DM2WebDB.dmInterface;
using DM2WebDB.SQL2005;
namespace DM2WebDB
{
	public class dmAudit : dmBase
	{
		public enum Col_GetAuditResponse
		{
			eventId = 0,
			ContainerGuid = 1,
			ResultSetId = 2,
			ParamId = 3,
			ParamValue = 4,            
			UserGuid = 5,            
			UserName = 6,
			CreateTime = 7,
		}

		public dmAudit()
		{
		}

		public string Insert(string iXml)
		{
			// A null request becomes an empty string, so the callee never receives null from here.
			iXml = string.IsNullOrEmpty(iXml) ? String.Empty : iXml;
            // Audit events go through the DorneNia service, while item events and lookups go
            // through sqlItemAudit.
            return (new DorneNia.csAudit()).Insert(iXml);
		}

		public string InsertItemEvent(string iXml)
		{
			iXml = string.IsNullOrEmpty(iXml) ? String.Empty : iXml;
			var itemEvent = new sqlItemAudit();
			return itemEvent.InsertItemEvent(iXml);
		}

		/// <summary>
		/// Returns the DataTable from sqlItemAudit as is; a new sqlItemAudit is made on each call.
		/// </summary>
		public DataTable GetAuditValue(string iXml)
		{
			iXml = string.IsNullOrEmpty(iXml) ? String.Empty : iXml;
			var itemEvent = new sqlItemAudit();
			return itemEvent.GetAuditValue(iXml);
		}
	}
}
