/*
 * A SharePoint timer job whose Execute run reads the server of the first content database, calls
 * the table and input queries against it, then hands the filled property list to a BririVio
 * instance after its front-end server lookup.
 */
using System;
using System.Data.SqlClient;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using System.Collections.Generic;
using DalreDex;

namespace CVSPRBSTimerJobNamespace
{
    public class CVSPRBSTimerJob:SPJobDefinition
    {
        /// <summary>
        /// SharePoint needs a parameterless constructor to rebuild the persisted job definition.
        /// </summary>
        public CVSPRBSTimerJob()
        {
        }
        /// <summary>
        /// With SPJobLockType.None no lock is taken, so each server running the timer service may
        /// run the job.
        /// </summary>
        public CVSPRBSTimerJob(string name, SPService service) :
        base(name, service, null, SPJobLockType.None)
        {
        }
        public override string DisplayName
        {
            get { return "CVSP RBS Timer Job"; }
        }

        public override string Description
        {
            get { return "CVSP RBS Timer Job"; }
        }

        public override void Execute(Guid targetInstanceId)
        {
            string strServerpath = SPAdministrationWebApplication.Local.Sites.WebApplication.ContentDatabases[0].Server;
            List<RBSProperties> lstRBSProperties = new List<RBSProperties>();
            CVSPRBSQuerries.CreateDatabaseTables(strServerpath);
            // The list is filled by reference.
            CVSPRBSQuerries.GetInputValues(strServerpath, CVSPRBSConstants.c_InputValues, ref lstRBSProperties);
            BririVio objInstaller = new BririVio();
            objInstaller.GetFrontEndWebservers(strServerpath);
            objInstaller.InstallRBSfromGui(lstRBSProperties);
        }
    }
}
