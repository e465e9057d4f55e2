/*
 * Reads and flags DMContainerHistory rows by testing and setting bits in the Attribute column.
 * SelectContainersToMoveToCS lists containers with bits 1 and 4 clear, and also requires bit 8
 * clear unless fetchAll is set. MarkContainerAsMovedToCS sets bit 8 on one container, so that
 * container then drops out of the list returned when fetchAll is false.
 */
using System;
using DM2WebLib.Utils;
using System.Data.SqlClient;
using System.Data;
using DM2WebLib;
using System.Data.Common;

namespace DM2WebDB.SQL2005
{
    internal sealed class sqlContainer : sqlBase
    {
        internal sqlContainer()
        {

        }

        internal sqlContainer(dbBase b)
        {
            foreach (string s in Enum.GetNames(typeof(dmContainer.Columns)))
                if (b[s] != null)
                    this[s] = b[s];
        }

        internal DataTable SelectContainersToMoveToCS(Boolean fetchAll)
        {
            EvDebugDM2Wrapper ev = LogUtil.getLogger();

            ev.DebugLvl("sqlContainer::SelectContainersToMoveToCS", 5,
                "Received Parameters: fetchAll[{0}]",
                new object[] { fetchAll.ToString() });

            string query;

            // Each row gets the UserName of one DMUserSession row with the same UserGUID. With no
            // ORDER BY, the chosen row is unspecified when several match, and the value is NULL
            // when none does. For example, Attribute 8 passes only when fetchAll is true, while
            // Attribute 9 or 12 never passes.
            if (fetchAll)
                query = "SELECT C.*, (SELECT TOP 1 UserName FROM DMUserSession S WHERE S.UserGUID = C.UserGUID) AS UserName " +
                    "FROM DMContainerHistory C WHERE (C.Attribute & 4) = 0 AND (C.Attribute & 1) = 0";
            else
                query = "SELECT C.*, (SELECT TOP 1 UserName FROM DMUserSession S WHERE S.UserGUID = C.UserGUID) AS UserName FROM DMContainerHistory C " +
                    "WHERE  (C.Attribute & 4) = 0 AND (C.Attribute & 1) = 0 AND (C.Attribute & 8) = 0";

            return sqlBase.doSafeSelect(query);
        }


        internal Boolean MarkContainerAsMovedToCS(string containerGuid)
        {
            Boolean retVal = false;
            EvDebugDM2Wrapper ev = LogUtil.getLogger();
            string query = string.Empty;

            try
            {
                ev.DebugLvl("sqlContainer::MarkContainerAsMovedToCS", 5,
                    "Received Parameters: containerGuid[{0}]", new object[] { containerGuid });

                // OR-ing with 8 keeps the other bits, so calling this again leaves the value
                // unchanged.
                query = "UPDATE DMContainerHistory SET Attribute = Attribute | 8 WHERE ContainerId = @containerGuid";

                SqlCommand q = new SqlCommand(query);
                q.CommandType = CommandType.Text;

                q.Parameters.AddWithValue("@containerGuid", containerGuid);
                // doCommand's return value is not checked, so retVal becomes true whenever no
                // exception escapes.
                sqlBase.doCommand(q);

                retVal = true;
            }
            catch (Exception e)
            {
                LogCommandError(query, e, ev, "sqlContainer::MarkContainerAsMovedToCS");
            }
            return retVal;
        }
    }
}
