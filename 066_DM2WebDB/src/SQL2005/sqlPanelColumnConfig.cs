/*
 * Reads panel-to-column configuration rows through a stored procedure, and can build an instance
 * by copying column values from another dbBase object, keyed by the names of the
 * dmPanelColumnConfig.Columns enum.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using DM2WebLib;
using DM2WebLib.Utils;

namespace DM2WebDB.SQL2005
{
    internal sealed class sqlPanelColumnConfig : sqlBase
    {
        internal sqlPanelColumnConfig()
            : base()
        { }

        internal sqlPanelColumnConfig(dbBase v)
            : this()
        {
            // Only names in the Columns enum are copied, so any other fields of v are ignored.
            string[] names = Enum.GetNames(typeof(DM2WebDB.dmPanelColumnConfig.Columns));
            string nm;

            foreach (string name in names)
            {
                nm = name;
                // Null values are skipped, so those keys are not assigned here.
                if (v[nm] != null)
                    this[nm] = v[nm];
            }

        }

        internal DataTable Select(string siteMode, string panelType)
        {
            EvDebugDM2Wrapper log = LogUtil.getLogger();
            /****************************************************
             ** TRACK
             ***************************************************/
            log.DebugLvl("sqlPanelColumnConfig::Select",
                5,
                "Received Parameters: SiteMode[{0}], PanelType[{1}]",
                siteMode, panelType);

            SqlCommand sqlComm = new SqlCommand("sp_dm2_GetPaneltoColumnConfig");
            sqlComm.CommandType = CommandType.StoredProcedure;
            sqlComm.Parameters.AddWithValue("@i_SiteMode ", siteMode);
            // panelType is passed as the procedure's @i_Name parameter.
            sqlComm.Parameters.AddWithValue("@i_Name", panelType);

            // The DataTable comes from the inherited doSelectCommand, which runs the prepared
            // command.
            return doSelectCommand(sqlComm);
        }
    }
}
